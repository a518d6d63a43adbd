using System.Collections.Generic;

namespace RalleLin.Plugins
{
    /// <summary>
    /// Lists connected devices and, separately, devices that can be created virtually without
    /// hardware. AddVirtualDevice reports failure with false, so check its result.
    /// GetCustomTraceInfoFields gives id and label pairs per spectrum, beyond the
    /// TraceInfoFieldIdentifier set.
    /// </summary>
    public interface ISpectrumDevicePlugin : IDevicePlugin
    {
        IReadOnlyList<ISpectrumDevice> GetAllConnectedDevices();

        /// <summary>
        /// Return a list of devices which are not connected but which could be created as virtual devices, even though
        /// no device is connected.
        /// </summary>
        /// <returns>List of devices which are not connected but which could be added to the virtual devices.</returns>
        IReadOnlyList<ISpectrumDevice> GetAllPotentialVirtualDevices();

        /// <summary>
        /// Add a new virtual device to the virtual devices.
        /// </summary>
        /// <param name="specDevice">Device to add</param>
        /// <returns>True if the device was successfully added, false otherwise.</returns>
        bool AddVirtualDevice(ISpectrumDevice specDevice);

        /// <summary>
        /// Returns the list of strings which are to be displayed for this device.
        /// 
        /// The first string should be a string-id which will be used for identifying which of the trace info fields returned by the core 
        /// is to be displayed where.
        /// 
        /// The second string should be the name of field.
        /// </summary>
        IReadOnlyList<TraceInfoFieldIdentifier> GetTraceInfoFieldConfiguration(string seriesIdentifier);

        /// <summary>
        /// Returns the list of strings which are of custom trace info fields
        /// 
        /// The first string should be a string-id which will be used for identifying which of the trace info fields returned by the core 
        /// is to be displayed where.
        /// 
        /// The second string should be the name of field.
        /// </summary>
        IReadOnlyList<KeyValuePair<string, string>> GetCustomTraceInfoFields(ISpectrum spectrum);
    }
}
