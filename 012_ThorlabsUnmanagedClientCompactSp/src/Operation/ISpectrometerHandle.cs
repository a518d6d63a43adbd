using Thorlabs.ManagedDevice.CompactSpectrographDriver;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph.Operation;

///<summary> 
/// Platform to interface identifier and device communication object
///</summary>
public interface ISpectrometerHandle
{
    /// <summary>
    /// Key used by the host and by TryGetDeviceById to select this device.
    /// </summary>
    int Handle { get; }

    string Id { get; }
    int SpectrumLength { get; }

    ICompactSpectrographDriver Device { get; }
}
