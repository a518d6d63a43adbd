/*
 * Bridges Microsoft.Extensions.Logging calls onto the shared trace file logger. The constructor
 * picks the backing logger: the process-wide DmCommon.LoggerDME, a caller-supplied one, or a new
 * file Logger built from a folder, a name and its own minimum level. Log drops messages below the
 * minimum level and initializes the backing logger on first use. It folds the exception message
 * into the formatted text, then maps the six framework levels onto the info, warning and error
 * writers, adding the full exception text only in narrow cases. Scopes are not supported.
 */
namespace Thorlabs.ManagedDevice.Trace
{
    using System;
    using Thorlabs.SharedUtils.TraceLog;
    using Logging = Microsoft.Extensions.Logging;
    using CommonLogger = Thorlabs.SharedUtils.TraceLog.ILogger;

    public sealed class DeviceLogger : Microsoft.Extensions.Logging.ILogger
    {
        private readonly CommonLogger _logger;
        /// <summary>
        /// Minimum enabled level; the first two constructors fix it at Information.
        /// </summary>
        private readonly Logging.LogLevel _minLevel;

        public CommonLogger LoggerIntoFile => _logger;

        public DeviceLogger()
        {
            this._logger = DmCommon.LoggerDME;
            this._minLevel = Logging.LogLevel.Information;
        }

        public DeviceLogger(CommonLogger logger)
        {
            this._logger = logger;
            this._minLevel = Logging.LogLevel.Information;
        }

        public DeviceLogger(string folder, string name, Logging.LogLevel minLevel)
        {
            var logger = new Logger(folder, name, toInitialize: true, withGuid: false);
            this._logger = logger;
            this._minLevel = minLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not tracked; callers get null rather than a disposable.
            return null;
        }

        public bool IsEnabled(Logging.LogLevel logLevel)
        {
            // Relies on enum order Trace < Debug < Information < Warning < Error < Critical <
            // None, so with the default Information, Trace and Debug are dropped and None passes.
            return logLevel >= this._minLevel;
        }

        public void Log<TState>(Logging.LogLevel logLevel, Logging.EventId eventId, TState state, Exception exception,
            Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel) || _logger == null) { return; }
            // Initialization is retried on every call while the backing logger reports not
            // initialized; if it fails, the message is silently dropped.
            if (!_logger.IsInitialized && !_logger.Initialize()) {
                return;
            }
            var hlMessage = formatter(state, exception);
            var tail = exception?.Message;
            if (tail != null)
            {

                // The exception message is appended only when the formatted text doesn't already
                // contain it, e.g. "Open failed: timeout" plus exception message "timeout" stays
                // unchanged.
                if (!string.IsNullOrEmpty(tail) && !hlMessage.Contains(tail))
                {
                    hlMessage = TracedDeviceException.CombineHeaderWithMessage(hlMessage, tail);
                }
            }

            var llMessage = exception?.ToString();
            // The full exception text is passed only when an exception exists and either the
            // minimum level is below Information or the event itself is Trace or Debug. With the
            // default Information minimum, Trace and Debug are already filtered out, so this
            // branch is never taken; with minimum Debug, an Error carrying an exception takes it.
            if ((this._minLevel < Logging.LogLevel.Information || (logLevel < Logging.LogLevel.Information && exception != null)) && exception != null)
            {
                // Trace, Debug, Information and None all go to the info log, and Critical shares
                // the error log with Error.
                switch (logLevel)
                {
                    case Logging.LogLevel.Trace:
                        _logger.WriteInfoLog(hlMessage, llMessage);
                        break;
                    case Logging.LogLevel.Debug:
                        _logger.WriteInfoLog(hlMessage, llMessage);
                        break;
                    case Logging.LogLevel.Information:
                        _logger.WriteInfoLog(hlMessage, llMessage);
                        break;
                    case Logging.LogLevel.Warning:
                        _logger.WriteWarningLog(hlMessage, llMessage);
                        break;
                    case Logging.LogLevel.Error:
                        _logger.WriteErrorLog(hlMessage, llMessage);
                        break;
                    case Logging.LogLevel.Critical:
                        _logger.WriteErrorLog(hlMessage, llMessage);
                        break;

                    case Logging.LogLevel.None:
                        _logger.WriteInfoLog(hlMessage, llMessage);
                        break;
                }
                return;
            }

            // Without exception details only the combined message is written, using the same level
            // mapping as above.
            switch (logLevel)
            {
                case Logging.LogLevel.Trace:
                    _logger.WriteInfoLog(hlMessage);
                    break;
                case Logging.LogLevel.Debug:
                    _logger.WriteInfoLog(hlMessage);
                    break;
                case Logging.LogLevel.Information:
                    _logger.WriteInfoLog(hlMessage);
                    break;
                case Logging.LogLevel.Warning:
                    _logger.WriteWarningLog(hlMessage);
                    break;
                case Logging.LogLevel.Error:
                    _logger.WriteErrorLog(hlMessage);
                    break;
                case Logging.LogLevel.Critical:
                    _logger.WriteErrorLog(hlMessage);
                    break;

                case Logging.LogLevel.None:
                    _logger.WriteInfoLog(hlMessage);
                    break;
            }
        }
    }
}
