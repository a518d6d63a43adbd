/*
 * Adds the operating mode to the generic device connection configuration contract.
 */
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

namespace Thorlabs.ManagedDevice.EthernetPortDriver.Connect;

public interface IConfigEthernetPortDriver : IDeviceConnectionConfig{
    SupportedMode Mode { get; }

}
