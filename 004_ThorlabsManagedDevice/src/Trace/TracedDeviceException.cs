/*
 * An exception for managed devices that writes its own warning to an optional ILogger as soon as
 * it is built. The chained constructors fill in an empty device id, the FailureUnknown code or an
 * inner exception. They end in one of three constructors that store the logger and call WriteLog.
 * The write runs on a background task, so building the exception does not wait for the log.
 */
namespace Thorlabs.ManagedDevice.Trace
{
    using System;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;

    public class TracedDeviceException : Thorlabs.SpectraData.Exchange.SpectrometerException
    {
        private readonly ILogger? _logger;

        public TracedDeviceException() : this(null, string.Empty)
        { }
        public TracedDeviceException(ILogger? logger, string message) : this(logger, string.Empty, message)
        { }
        public TracedDeviceException(ILogger? logger, string deviceId, string message) : this(logger, CodeDeviceException.FailureUnknown, deviceId, message)
        { }
        /// <summary>
        /// The code is passed to the base as a ushort, together with the shared description
        /// reference.
        /// </summary>
        public TracedDeviceException(ILogger? logger, CodeDeviceException code, string deviceId, string message) : base(message, (ushort)code, CodeDeviceExceptionDescription.Reference)
        {
            _logger = logger;
            WriteLog(deviceId);
        }

        public TracedDeviceException(ILogger? logger, string message, Exception inner) : this(logger, string.Empty, message, inner)
        { }
        /// <summary>
        /// This constructor passes no code to the base, unlike the constructor below that takes
        /// both a code and an inner exception.
        /// </summary>
        public TracedDeviceException(ILogger? logger, string deviceId, string message, Exception inner) : base(message, inner)
        {
            _logger = logger;
            WriteLog(deviceId);
        }

        public TracedDeviceException(ILogger? logger, CodeDeviceException code, string deviceId, string message, Exception inner) : base(message, inner, (ushort)code, CodeDeviceExceptionDescription.Reference)
        {
            _logger = logger;
            WriteLog(deviceId);
        }

        private void WriteLog(string? deviceId)
        {
            // Without a logger, nothing is formatted at all.
            if (_logger == null) return;
            try
            {
                string? header = Header(deviceId);
                string message = EnlargeMessage(header);
                if (string.IsNullOrEmpty(message)) return;
                // Fire-and-forget; the message string is complete before the task starts, and any
                // error inside the task is not returned to this constructor.
                _ = Task.Run(() =>
                {
                    _logger?.LogWarning(message);
                });
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception) { }
        }

        public static string CombineHeaderWithMessage(string? header, string message)
        {
            // Example: header "H" and message "M" give "H\r\nM". An empty message returns the
            // header, or an empty string if the header is null, and an empty header returns the
            // message.
            if (message is null || string.IsNullOrEmpty(message)) return header is null ? string.Empty : header;
            if (string.IsNullOrEmpty(header)) return message;
            return $"{header}\r\n{message}";
        }

        internal static string Header(string? deviceID)
        {
            string header = "Exception occurred in Managed Device";
            // Example: deviceID "A1" gives "Exception occurred in Managed Device, ID: A1".
            if (!string.IsNullOrEmpty(deviceID)) header = $"{header}, ID: {deviceID}";
            return header;
        }
        private string EnlargeMessage(string? header)
        {
            // Without an inner exception the base's MessageWithCode is used; with one, the full
            // ToString text is used instead.
            string message = InnerException is null ? MessageWithCode : ToString();
            return CombineHeaderWithMessage(header, message);
        }
    }
}
