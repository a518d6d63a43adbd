using System;

using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Describes the public accessible functions of a CCS spectrometer.
    /// </summary>
    public interface CCS : ISingleChannelSpectrumDevice
    {
        /// <summary>
        /// The selectable trigger modes of the device.
        /// </summary>
        DiscreteSelectableDeviceMode TriggerMode { get; }
        ContinuousSelectableDeviceMode IntegrationTime_ms { get; }

        /// <summary>
        /// Raised for pixel events reported by the device.
        /// </summary>
        event EventHandler OnCCSPixel;
    }
}
