/*
 * Driver exception type whose constructors all chain to the traced base with the
 * compact-spectrograph error code; omitted logger becomes null and omitted device ID becomes
 * empty.
 */
namespace Thorlabs.ManagedDevice.CompactSpectrographDriver;

using System;
using Microsoft.Extensions.Logging;
using Trace;

public class CompactSpectrographDriverException : TracedDeviceException
{
    public CompactSpectrographDriverException(string message)
        : this(null, message)
    {
    }

    public CompactSpectrographDriverException(ILogger logger, string message)
        : this(logger, string.Empty, message)
    {
    }

    public CompactSpectrographDriverException(ILogger logger, string deviceId, string message)
        : base(logger, CodeDeviceException.CodeCompactSpectrographDriverException, deviceId, message) { }

    /// <summary>
    /// Wraps an inner exception and leaves the device ID empty.
    /// </summary>
    public CompactSpectrographDriverException(ILogger logger, string message, Exception inner) 
        : this(logger, string.Empty, message, inner) { }

    public CompactSpectrographDriverException(ILogger logger, string deviceId, string message, Exception inner) 
        : base(logger, CodeDeviceException.CodeCompactSpectrographDriverException, deviceId, message, inner) { }
}
