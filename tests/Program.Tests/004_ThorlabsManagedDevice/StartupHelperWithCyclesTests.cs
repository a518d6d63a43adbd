/*
 * Checks that a StartupHelperWithCycles constructor given a manager with an empty name throws
 * TracedDeviceException, and that a StartupHelperCompactSpectrometer built afterwards still
 * detects the virtual spectrometer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Program.Tests.Stack;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.ManagedDevice.Trace;
using Thorlabs.ManagedDevice.Workflow;
using Xunit;

namespace Program.Tests.ManagedDeviceTests
{
    /// <summary>
    /// The device-manager workflow that exists once per process.
    /// </summary>
    [Collection(StackCollection.Name)]
    public class StartupHelperWithCyclesTests
    {
        [Fact]
        public async Task FailedStartWithANamelessManagerLeavesTheWorkflowFreeForTheNextStart()
        {
            var nameless = new ListedDevicesManager(string.Empty, new string[0]);
            Assert.Throws<TracedDeviceException>(() => new StartupHelperWithCycles(new IConnectDevices[] { nameless }));

            using (var helper = new StartupHelperCompactSpectrometer { WithVirtual = true })
            using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                // Each pass asks for the known devices again. After 30 seconds the token is
                // cancelled, and ThrowIfCancellationRequested then ends the loop with an
                // exception, which fails the test instead of letting it spin forever.
                while (!helper.DetectedSpectrometers.Contains("CCT10-VIRTUAL"))
                {
                    await helper.GetKnownDevicesAsync(cancel.Token);
                    cancel.Token.ThrowIfCancellationRequested();
                }
            }
        }
    }
}
