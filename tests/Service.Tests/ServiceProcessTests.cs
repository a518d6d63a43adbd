/*
 * Starts the built service as a child dotnet process and waits for the line that reports the host
 * started. It then sends SIGTERM through the kill command and returns the combined output, whether
 * the service started and stopped, and its exit code. The two tests compare default and verbose
 * logging using that result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Thorlabs.ManagedDevice.EthernetPortDriver.Connect;
using Xunit;
using ServiceProgram = Thorlabs.CctSdkDotNetService.ConsoleApp.Program;

namespace Service.Tests;

/// <summary>
/// Runs the service as its start command does, from its output folder with the shipped
/// appsettings.json, and stops it with SIGTERM.
/// </summary>
public class ServiceProcessTests
{
    private const string HostStartedLine = "End of waiting the .NET Host start.";

    private static (string Output, bool Started, bool Stopped, int ExitCode) RunUntilStartedThenSigterm(params string[] arguments)
    {
        var output = new StringBuilder();
        // Falls back to the dotnet found on PATH when DOTNET_HOST_PATH is not set.
        var startInfo = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Thorlabs.CctSdkDotNetService.ConsoleApp.dll"));
        foreach (var argument in arguments)
            startInfo.ArgumentList.Add(argument);
        startInfo.Environment[DmEthernetPort.DiscoveryAddressVariable] = "127.0.0.1";
        using var service = new Process { StartInfo = startInfo };
        // Both streams write into one builder under a lock, because the data handlers run on
        // threads other than the test's.
        service.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        service.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        service.Start();
        service.BeginOutputReadLine();
        service.BeginErrorReadLine();

        string Output() { lock (output) return output.ToString(); }
        var deadline = DateTime.UtcNow.AddSeconds(60);
        // Polls every 100 ms until the start line appears, the process exits, or 60 s pass.
        while (!Output().Contains(HostStartedLine) && !service.HasExited && DateTime.UtcNow < deadline)
            Thread.Sleep(100);
        bool started = Output().Contains(HostStartedLine);
        // Sends the signal only to a process that is still running, so the host is asked to shut
        // down rather than being killed.
        if (!service.HasExited)
            Process.Start("kill", ["-TERM", service.Id.ToString()])!.WaitForExit();
        // Allows 30 s for a graceful exit. After that the whole process tree is killed so the test
        // cannot hang, and Stopped is reported as false.
        bool stopped = service.WaitForExit(30000);
        if (!stopped) service.Kill(true);
        // The WaitForExit overload without a timeout also waits until the redirected output has
        // been drained, so Output() is complete when it is read.
        service.WaitForExit();
        return (Output(), started, stopped, service.ExitCode);
    }

    [Fact]
    public void Service_StartsWithItsSettings_AndStopsCleanlyOnSigterm()
    {
        var run = RunUntilStartedThenSigterm();

        Assert.True(run.Started, run.Output);
        Assert.Contains("Adding IP Address 127.0.0.1", run.Output);
        // "dbug:" is the console logger's prefix for Debug messages, which the default settings
        // leave out.
        Assert.DoesNotContain("dbug:", run.Output);
        Assert.True(run.Stopped, run.Output);
        Assert.Equal(0, run.ExitCode);
        Assert.Contains(".NET Host stopped.", run.Output);
    }

    [Fact]
    public void Service_WithVerboseArgument_LogsTrace()
    {
        var run = RunUntilStartedThenSigterm(ServiceProgram.VerboseModeArgument);

        Assert.True(run.Started, run.Output);
        Assert.Contains("dbug:", run.Output);
    }
}
