/*
 * Runs the spectrograph request handler inside a .NET generic host, started from Main and stopped
 * from native code through an exported entry point. The constructor builds the host. The log
 * level, console output and log destination come from the argument or from configuration, Ethernet
 * addresses are read from configuration, and the startup helper and request handler are registered
 * as singletons. Once the host reports it has started, the addresses go to the helper, and the
 * logger and request handler go to UnmanagedCallersService. StopApplication cancels the shared
 * token, the host stops, HostStopped sets the exit event, and Main returns after waiting on it.
 */
using System.Runtime.InteropServices;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.ManagedDevice.Trace;
using Thorlabs.UnmanagedClient.CompactSpectrograph;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Endpoint;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Operation;

namespace Thorlabs.CctSdkDotNetService.ConsoleApp;

public class Program
{
    /// <summary>
    /// Main lower-cases each argument and looks for this text as a substring, so "--VERBOSE" or
    /// "x--verbose" also selects Trace.
    /// </summary>
    public const string VerboseModeArgument = "--verbose";
    public const LogLevel DefaultLogLevel = LogLevel.Information;
    public const LogLevel RequestedVerboseLogLevel = LogLevel.Trace;
    internal const string LogPrefix = "[.NET App]: \t";

    public static readonly string DefaultLogsDestination = Path.Combine(Path.GetTempPath(), "Thorlabs", "CCT_SDK", "HostedService");
    /// <summary>
    /// Main swaps this to 1 atomically; any later call sees 1 and returns before building a second
    /// host.
    /// </summary>
    private static int _started;

    /// <summary>
    /// Filled while the host is built in the constructor and read in HostStarted, so it is complete
    /// before the start callback runs.
    /// </summary>
    private readonly List<string> _ipAddresses = [];

    /// <summary>
    /// Static, so the exported StopApplication can reach the token that Main passed to the host's
    /// RunAsync.
    /// </summary>
    private static readonly CancellationTokenSource s_gracefulStopTokenSource = new();
    /// <summary>
    /// Only HostStopped sets this, and Main blocks on it until then.
    /// </summary>
    private static ManualResetEvent s_exit = new(false);

    private readonly IHost _host;
    /// <summary>
    /// Cleared only when configuration asks to disable the console. It also decides whether
    /// configuration failures are printed.
    /// </summary>
    private bool _withConsole = true;

    public Program()
        : this(DefaultLogLevel)
    {
    }

    /// <summary>
    ///     Builds the host (registering <see cref="StartupHelperCompactSpectrometer" /> and the logger)
    ///     and hooks the host start and stop events.
    /// </summary>
    /// <exception cref="InvalidOperationException" />
    public Program(LogLevel logLevel)
    {
        // The host must exist first, because the lifetime events below are resolved from its
        // services.
        _host = BuildHost_ModernWay(logLevel);

        IHostApplicationLifetime lifetime = _host.Services.GetRequiredService<IHostApplicationLifetime>();
        // ApplicationStarted fires after the hosted services, including the startup helper, have
        // started.
        lifetime.ApplicationStarted.Register(() =>
        {
            HostStarted();
        });
        lifetime.ApplicationStopped.Register(() =>
        {
            HostStopped();
        });
    }

    /// <summary>
    ///     Starts application.
    /// </summary>
    /// <exception cref="OperationCanceledException" />
    public async Task RunAsync(CancellationToken cancellationToken)
    {
        UnmanagedCallersService.WriteLog($"{LogPrefix}Start .NET Host App");
        await _host.RunAsync(cancellationToken);
    }

    /// <summary>
    ///     .NET App starting logic: set logger, start request handler responder.
    /// </summary>
    private void HostStarted()
    {
        try
        {
            IServiceProvider provider = _host.Services;
            ILogger logger = provider.GetRequiredService<ILogger>();

            //Add any IP Address for the Ethernet Driver
            //  used in the Device Discovery
            try
            {
                // This is the same instance the host runs as a hosted service, because the
                // hosted-service registration resolves this singleton.
                StartupHelperCompactSpectrometer helper = provider.GetRequiredService<StartupHelperCompactSpectrometer>();
                foreach (var addr in _ipAddresses)
                {
                    if (!string.IsNullOrEmpty(addr))
                    {
                        helper.RegisterEthernetIpAddress(addr);
                        logger.LogInformation($"{LogPrefix}Adding IP Address {addr} to the list of connections for Device Discovery.");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and the request handler is still initialized
                // below.
                logger.LogError(ex, $"{LogPrefix}Cannot apply list of ID Addresses for configuration of Device Discovery.");
            }

            // The logger is handed over before the request handler, so it is already in place when
            // InitializeService is called.
            UnmanagedCallersService.SetLogger(logger);
            UnmanagedCallersService.InitializeService(_host.Services.GetRequiredService<IRequestHandler>());
            UnmanagedCallersService.WriteLog($"{LogPrefix}End of waiting the .NET Host start.");
        }
        catch (Exception ex)
        {
            // Failures from resolving the logger or the request handler also end up here.
            UnmanagedCallersService.WriteError(ex, $"{LogPrefix}Cannot initialize Request Handler.");
        }
    }

    private void HostStopped()
    {
        try
        {
            UnmanagedCallersService.WriteLog($"{LogPrefix}.NET Host stopped.");
        }
        catch
        {
            // Eat all exception when trace is stopping
        }
        finally
        {
            // Kept in finally so Main's wait is released even if writing the log throws.
            s_exit.Set();
        }
    }

    private IHost BuildHost_ModernWay(LogLevel logLevel)
    {
        HostApplicationBuilder builder = Host.CreateApplicationBuilder();
        IServiceCollection services = builder.Services;

        try
        {
            string defaultLogsDestination = DefaultLogsDestination;
            bool disableConsole = false;

            // Configuration is read only when the level equals the default. A --verbose run
            // (Trace) ignores the configured level, DisableConsole and the log destination. If
            // "Logging:LogLevel:Default" is absent, GetValue returns default(LogLevel), which is
            // Trace.
            if (logLevel == DefaultLogLevel)
            {
                logLevel = builder.Configuration.GetValue<LogLevel>("Logging:LogLevel:Default");
                disableConsole = builder.Configuration.GetValue<bool>("Program:Services:DisableConsole");
                string logDestinationFromConfig = builder.Configuration.GetValue<string>("Program:Services:OverwriteLogsDestination");
                if (!string.IsNullOrEmpty(logDestinationFromConfig))
                {
                    defaultLogsDestination = logDestinationFromConfig;
                }
            }

            if (disableConsole)
            {
                _withConsole = false;
            }

            var loggingBuilder = builder.Logging;
            loggingBuilder.SetMinimumLevel(logLevel);
            // The host binds "Logging:LogLevel:Default" as a filter rule, which outranks the minimum
            // level; this rule, added later, lets the chosen level (e.g. --verbose) win.
            loggingBuilder.AddFilter(null, logLevel);
            // _withConsole has to be settled above, before this point.
            if (_withConsole)
            {
                loggingBuilder.AddConsole();
            }
            // The device provider receives the same level and the resolved destination, either the
            // temp-path default or the configured override.
            loggingBuilder.AddProvider(new DeviceLoggerProvider(logLevel, defaultLogsDestination));
            // A plain ILogger resolves to the ILogger<RequestHandler> category, and HostStarted
            // uses that one.
            builder.Services.AddTransient<ILogger>(services => services.GetRequiredService<ILogger<RequestHandler>>());
        }
        catch (Exception ex)
        {
            if (_withConsole)
            {
                Console.WriteLine("Logger configuration failed: " + ex.Message);
            }
        }

        // Read IP addresses for the Ethernet Driver
        // (from appsettings.json -> "EthernetPortDriver":"Config":"ConnectIpAddress")
        try
        {
            var ipAddresses = builder.Configuration.GetSection("EthernetPortDriver:Config:ConnectIpAddress")
                                                   .Get<string[]>() ?? [];
            foreach (var ipAddress in ipAddresses)
            {
                if (!string.IsNullOrEmpty(ipAddress) && !ipAddress.Equals("000.000.000.000"))
                {
                    _ipAddresses.Add(ipAddress);
                }
            }
        }
        catch (Exception ex)
        {
            if (_withConsole)
            {
                Console.WriteLine($"{LogPrefix}Cannot read EthernetPortDriver configuration: {ex}");
            }
        }

        builder.Services.AddSingleton<StartupHelperCompactSpectrometer>();
        // The factory returns the registered singleton rather than creating a second helper.
        builder.Services.AddHostedService(provider => provider.GetRequiredService<StartupHelperCompactSpectrometer>());

        builder.Services.AddSingleton<IRequestHandler, RequestHandler>();
        return builder.Build();
    }

    /// <summary>
    ///     Program start, instantiates application type with its dependencies
    /// </summary>
    /// <exception cref="InvalidOperationException" />
    public static async Task Main(string[] args)
    {
        // In case of two push ups, turn first into stop process - to avoid double .NET initialization
        if (Interlocked.Exchange(ref _started, 1) == 1)
        {
            // Returning here leaves the first host running untouched.
            return;
        }

        LogLevel logLevel = LogLevel.Information;
        if (args != null)
        {
            foreach (string param in args)
            {
                if (!string.IsNullOrEmpty(param) && param.ToLower().Contains(VerboseModeArgument))
                {
                    logLevel = RequestedVerboseLogLevel;
                }
            }
        }

        Program app = new(logLevel);
        await app.RunAsync(s_gracefulStopTokenSource.Token);

        // Blocks until HostStopped has set the exit event after the host shuts down.
        s_exit.WaitOne();
    }

    /// <summary>
    ///     Export to request a graceful stop of the .NET Host.
    /// </summary>
    [UnmanagedCallersOnly]
    public static void StopApplication()
    {
        // Cancelling only asks the host to shut down; the shutdown itself runs in the awaited
        // RunAsync in Main.
        s_gracefulStopTokenSource.Cancel();
    }
}
