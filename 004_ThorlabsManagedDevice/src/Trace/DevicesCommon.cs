/*
 * Wraps a logger for managed devices and offers two helpers that format a header and message and
 * keep any logging error from reaching the caller. The logger is either built from a log folder or
 * supplied by the caller. Writes are skipped until that logger reports it is initialized.
 * Initialize brings the logger up and records the result in a static flag that every instance
 * shares; IsInitialized reads that flag or fills it lazily on first access.
 */
using Thorlabs.SharedUtils.TraceLog;

using Thorlabs.SpectraData;


namespace Thorlabs.ManagedDevice.Trace
{
    using System;

    /// <summary>
    /// Interface management for all managed devices
    /// </summary>
    public sealed class DevicesCommon
    {
        /// <summary>
        /// Static, so one instance's Initialize result is seen by all instances; null means no
        /// attempt has been made yet.
        /// </summary>
        private static bool? _isInitialized = null;

        /// <summary>
        /// The first read runs Initialize, which can throw TracedDeviceException instead of
        /// returning false.
        /// </summary>
        public bool IsInitialized => _isInitialized ?? Initialize();

        private readonly ILogger _logger;
        public ILogger Logger => _logger;

        public void WriteDeviceLog(string header, string? message = null, string? deviceId = null)
        {
            try
            {
                if (Logger is not null && Logger.IsInitialized)
                {
                    if (string.IsNullOrEmpty(header)) header = "Device Manager Event";
                    // Example: header "Connect" with deviceId "A1" becomes "Connect", a CRLF, then
                    // "from DeviceID: A1".
                    if (!string.IsNullOrEmpty(deviceId)) header = $"{header}\r\nfrom DeviceID: {deviceId}";
                    if (message is null || string.IsNullOrEmpty(message)) message = "No Message from the DeviceManager itself.";
                    Logger.WriteInfoLog(header, message);
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception) { }
        }

        public void WriteDeviceExceptionLog(string header, Exception ex, string? deviceId = null)
        {
            try
            {
                if (Logger is not null && Logger.IsInitialized)
                {
                    if (string.IsNullOrEmpty(header)) header = "Device Manager Event";
                    if (!string.IsNullOrEmpty(deviceId)) header = $"{header}\r\nfrom DeviceID: {deviceId}";
                    // A null exception still produces a warning entry, with placeholder text as
                    // its body.
                    string? message = ex is null ? "Exception is Empty" : ex.ToString();
                    Logger.WriteWarningLog(header, message);
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception) { }
        }

        public DevicesCommon(string logData, bool enableOutputLog = true)
        {
            // Builds the logger from a folder path with the fixed "ManagedDevices" argument; it is
            // not initialized until Initialize runs.
            _logger = new Logger(logData, "ManagedDevices", enableOutputLog, false);
        }
        public DevicesCommon(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Initialize the Device Manager
        /// </summary>
        /// <returns>
        /// <c>true</c> if the initialization was successful;<br />
        /// otherwise, <c>false</c>
        /// </returns>
        /// <exception cref="TracedDeviceException">
        /// Thrown if the initialization failed
        /// </exception>
        public bool Initialize(string? version = null)
        {
            try
            {
                bool isInit = true;

                // A logger that is already initialized counts as success and is not initialized
                // again.
                if (!_logger.IsInitialized) isInit = _logger.Initialize();

                _isInitialized = isInit;
                return isInit;
            }
            catch (Exception ex)
            {
                // Any failure from the logger is wrapped with its target path. The wrapping
                // exception gets a null logger, so it does not write a log entry itself.
                string message = $"Cannot initialize Device Manager Storage in settings path:\n\n{_logger?.LogPathTarget ?? "null"}";
                throw new Trace.TracedDeviceException(null, message, ex);
            }
        }
    }
}
