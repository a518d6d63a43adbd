/*
 * Exception type for the Ethernet port driver: every constructor ends in the traced base exception
 * with the DeviceNotFound code, passing the optional logger through.
 */
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.ManagedDevice.EthernetPortDriver
{
    class EthernetPortDriverException : TracedDeviceException
    {
        /// <summary>
        /// The message-only overload passes no logger, and overloads without a device ID pass an
        /// empty string.
        /// </summary>
        public EthernetPortDriverException(string message)
            :this(null, message) {}

        public EthernetPortDriverException(ILogger? logger, string message)
            : this(logger, string.Empty, message) { }

        public EthernetPortDriverException(ILogger? logger, string deviceId, string message)
            : base(logger, CodeDeviceException.DeviceNotFound, deviceId, message) { }

        public EthernetPortDriverException(ILogger? logger, string message, System.Exception inner)
            : this(logger, string.Empty, message, inner) { }

        public EthernetPortDriverException(ILogger? logger, string deviceId, string message, System.Exception inner)
            : base(logger, CodeDeviceException.DeviceNotFound, deviceId, message, inner) { }
    }
}
