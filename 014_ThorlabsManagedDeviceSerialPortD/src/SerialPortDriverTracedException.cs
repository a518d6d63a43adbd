/*
 * Serial port driver exception that passes everything to the traced device base with the
 * SerialPortDriver code. Shorter constructors chain down to the two full ones, supplying a null
 * logger and an empty device id when these are not given.
 */
using System;
using Thorlabs.ManagedDevice.Trace;

using Microsoft.Extensions.Logging;

namespace Thorlabs.ManagedDevice.SerialPortDriver
{
    internal class SerialPortDriverTracedException : TracedDeviceException
    {
        public SerialPortDriverTracedException(string message) : this(null, message)
        {
        }

        public SerialPortDriverTracedException(ILogger logger, string message) : this(logger, string.Empty, message)
        {
        }

        public SerialPortDriverTracedException(ILogger logger, string deviceId, string message) : base(logger, CodeDeviceException.SerialPortDriver, deviceId, message)
        {
        }

        /// <summary>
        /// Carries an inner exception; the device id passed on is empty.
        /// </summary>
        public SerialPortDriverTracedException(ILogger logger, string message, Exception inner) : this(logger, string.Empty, message, inner)
        {
        }

        public SerialPortDriverTracedException(ILogger logger, string deviceId, string message, Exception inner) : base(logger, CodeDeviceException.SerialPortDriver, deviceId, message, inner)
        {
        }
    }
}
