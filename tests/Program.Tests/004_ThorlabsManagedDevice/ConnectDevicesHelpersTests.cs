using System.Linq;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.Helpers;
using Thorlabs.ManagedDevice.SerialPortDriver;
using Xunit;

namespace Program.Tests.ManagedDeviceTests
{
    /// <summary>
    /// The device trees that the startup helpers build from their managers, to close the devices
    /// on dispose and to report what was found.
    /// </summary>
    public class ConnectDevicesHelpersTests
    {
        [Fact]
        public void DeviceThatCannotBeFoundHidesOnlyItselfFromTheDeviceTrees()
        {
            using (var port = new SerialPortDriverMock("COM7"))
            {
                // COM3 is listed first but its device is gone.
                var managers = new IConnectDevices[] { new ListedDevicesManager("Ports", new[] { "COM3", "COM7" }, port) };

                var connected = ConnectDevicesHelpers.BuildConnectedDevicesHierarchy(managers).ToList();
                var all = managers.BuildAllConnectedDevicesHierarchy().ToList();

                Assert.Same(port, Assert.Single(connected).Device);
                Assert.Same(port, Assert.Single(all).Device);
            }
        }
    }
}
