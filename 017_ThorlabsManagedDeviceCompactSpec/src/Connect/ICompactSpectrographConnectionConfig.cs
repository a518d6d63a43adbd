/*
 * Adds a hardware address to the generic device connection configuration.
 */
using Thorlabs.ManagedDevice.Connect;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Connect;

public interface ICompactSpectrographConnectionConfig : IDeviceConnectionConfig
{
    string HardwareAddress { get; }
}
