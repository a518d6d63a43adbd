/*
 * Holds the shared state behind the native entry points: status codes, the one-time host-ready
 * gate with the request handler it publishes, and logging. Either the host calls InitializeService
 * with its own handler, or native code calls InitializeHeadless, which builds a logger and a
 * handler and passes them through InitializeService. The first handler accepted completes
 * s_hostReady, which releases every entry point waiting on it. Log output goes to the logger when
 * one is set and to the console otherwise, and the logging methods swallow their own failures.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice.Trace;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Datasets;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Operation;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph.Endpoint;

public static partial class UnmanagedCallersService
{
    #region Const

    public const int SuccessCode = 0;
    public const int DeviceDiscoveryErrorCode = -4;
    public const int InvalidBufferErrorCode = -5;
    public const int InvalidDeviceHandleErrorCode = -100;
    public const int InvalidSpectrometerOperationErrorCode = -103;
    public const int IdMaxChars = 255;
    /// <summary>
    /// The unchecked cast yields a negative int, so IncompleteResult also fails the callers' "&lt;
    /// 0" success checks.
    /// </summary>
    public const int IncompleteResult = unchecked((int)0x80004005);
    public const byte CharTrue = 1;
    public const byte CharFalse = 0;

    #endregion

    #region Host ready gate

    /// <summary>
    /// RunContinuationsAsynchronously stops waiting entry points from running inline on the thread
    /// that calls SetResult inside InitializeService.
    /// </summary>
    static readonly TaskCompletionSource s_hostReady =
        new(TaskCreationOptions.RunContinuationsAsynchronously);

    static IRequestHandler? s_handler;
    static int s_handlerAccepted = 0;
    static bool s_handlerInitialized = false;
    ///<summary>
    /// Awaits for Host to Initialize message handler, or HeadLesls mode to bypass host request for initialization
    /// =Suspend Task until the host is ready, or headless mode initialized automatically
    ///</summary>
    public static Task CheckServiceIsReadyTask() => s_hostReady.Task;

    ///<summary>
    /// Main request handler thats handles API calls logic
    /// = called from Host Request and ensures one-time call,
    /// sends singale upon succesfull execution to resume Task wait
    ///</summary>
    public static bool InitializeService(IRequestHandler handler)
    {
        try
        {
            // Interlocked.Exchange lets only the first non-null handler change s_handlerAccepted
            // from 0 to 1, even under concurrent calls. Later calls return false and the first
            // handler stays in place. A null handler does not use up that single slot.
            if (handler is null || Interlocked.Exchange(ref s_handlerAccepted, 1) == 1)
                return false;

            s_handler = handler;
            // The handler and flag are set before SetResult, so waiters that resume will see
            // s_handler set. Calls made later check the flag and skip awaiting the gate.
            s_handlerInitialized = true;
            s_hostReady.SetResult();
            return true;
        }
        catch (Exception ex)
        {
            WriteError(ex, $"{ClientPrefix}Cannot initialize Request Handler");
            return false;
        }

    }

    [UnmanagedCallersOnly]
    public static int InitializeHeadless(int logLevel)
    {
        try
        {
            // s_logger is assigned directly rather than through SetLogger. WriteError therefore
            // uses this logger, while WriteLog, which checks s_loggerInitialized, keeps writing to
            // the console.
            var logger = new DeviceLogger(Path.Combine(Path.GetTempPath(), "Thorlabs", "CCT_SDK", "HeadlessService"), $"{DateTime.Now:yyyyMMdd-HHmmss}", (LogLevel)logLevel);
            s_logger = logger;

            var factory = new Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow.StartupHelperCompactSpectrometer(logger) { WithVirtual = false };
            IRequestHandler handler = new Thorlabs.UnmanagedClient.CompactSpectrograph.Operation.RequestHandler(factory, logger: logger);

            // The result is not checked. If a handler was already accepted, this new one is
            // discarded and SuccessCode is still returned.
            InitializeService(handler);
            WriteLog($"{ClientPrefix}Headless Request Handler was self-initialized.");
            return SuccessCode;
        }
        catch (Exception ex)
        {
            WriteError(ex, $"{ClientPrefix}Cannot self-initialize Headless Request Handler.");
            return ex.HResult;
        }
    }
    #endregion
  
    #region API

    ///<summary>
    /// background message, web library does not support
    /// it mask prefix to identify os-api intercall
    ///</summary>
    public const string ClientPrefix = $"[API Call]: \t";

    #endregion

    static ILogger? s_logger;
    static int s_loggerAccepted = 0;
    static bool s_loggerInitialized = false;

    /// <summary>
    /// The round-trip "O" format begins with the date and 'T'. Starting at index 11, the next 16
    /// characters are HH:mm:ss.fffffff.
    /// </summary>
    public static string TimeOnlyStamp => $"{DateTime.Now:O}".Substring(11, 16);

    public static bool SetLogger(ILogger logger)
    {
        try
        {
            // The same once-only exchange as for the handler: the first non-null logger wins and
            // later ones are refused.
            if (logger is null || 0 < Interlocked.Exchange(ref s_loggerAccepted, 1))
                return false;

            s_logger = logger;
            s_loggerInitialized = true;

            return true;
        }
        catch (Exception ex)
        {
            WriteError(ex, $"{ClientPrefix}Cannot initialize Logger");
            return false;
        }

    }

    public static void WriteLog(string message)
    {
        try
        {
            message = $"{TimeOnlyStamp} {message}";
            if (s_loggerInitialized)
                s_logger?.LogInformation(message);
            else
                Console.WriteLine(message);
        }
        catch
        {
        }
    }

    public static void WriteError(Exception ex, string message)
    {
        try
        {
            message = $"{TimeOnlyStamp} {message}";
            if (s_logger != null)
                s_logger?.LogError(ex, message);
            else
                Console.WriteLine($"{message}\n{ex}");
        }
        catch
        {
        }
    }

}
