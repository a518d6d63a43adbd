using System;

namespace RalleLin.Devices
{
    /// <summary>
    /// Interface that should be implemented by any device that allows for single-value data
    /// acquisition.
    /// </summary>
    public interface ISingleValueAcquisitionDevice : IAcquisitionDevice
    {
        /// <summary>
        /// Event that should be fired every time the single value data acquisition obtains new value.
        /// </summary>
        event EventHandler<SingleValueDeviceReadingEventArgs> OnRetrievedValue;
    }
}
