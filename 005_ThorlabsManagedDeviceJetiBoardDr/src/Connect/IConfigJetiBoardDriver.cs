/*
 * Adds an Ethernet flag and a hardware port name to the shared device connection config.
 */
using Thorlabs.ManagedDevice.Connect;

namespace Thorlabs.ManagedDevice.JetiBoardDriver.Connect {
    public interface IConfigJetiBoardDriver : IDeviceConnectionConfig
    {
        bool ViaEthernet
        {
            get;
        }
        string HardwarePortName
        {
            get;
        }
    }
}
