/*
 * Tests a virtual Redstone305 instrument built by VirtualOsaBench, whose sources are set through
 * ConfigureVirtualOSA300. Each test casts the bench device to channel interfaces. One test reads a
 * signal offset back through the setup panel inside MainGuiThread.Run, and the other reads the
 * first channel's power calibration directly.
 */
using Program.Tests.FTSGUITests;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Devices.OSA30X.Configuration;
using Xunit;

namespace Program.Tests.RalleLinTests
{
    [Collection("RalleLin")]
    public class OSA300ChannelTests
    {
        /// <summary>
        /// The device dialog's setup panel of a virtual Redstone opens and shows the signal offset
        /// that its reference channel holds.
        /// </summary>
        [Fact]
        public void SetupPanelOfAVirtualRedstoneOpensWithTheChannelOffsets()
        {
            using (var bench = new VirtualOsaBench("Redstone305", (manager, index) => manager.ConfigureVirtualOSA300(index, "Laser (1532.8323 nm)")))
            {
                MainGuiThread.Run(() =>
                {
                    var device = (IMultipleChannelSpectrumDevice)bench.Device;
                    ((IMultipleChannelSignalOffsetDevice)device).SignalOffsetChannels[0].SignalOffset.CurrentSignalOffset = 1234;
                    var panel = (OSADeviceSetupPanel)device.GetDeviceSetupPanel();
                    // Controls.Find with true searches nested child controls by name.
                    Assert.Contains(panel.GetAcquisitionSettingsPanel().Controls.Find("lbl_curOffsetRef", true), label => label.Text == "1234");
                    // The panel is disposed inside the same MainGuiThread.Run lambda that created
                    // it.
                    panel.Dispose();
                });
            }
        }

        [Fact]
        public void PowerCalibrationOfAChannelWithoutCalibrationPointsIsEmpty()
        {
            using (var bench = new VirtualOsaBench("Redstone305", (manager, index) => manager.ConfigureVirtualOSA300(index, "Laser (1532.8323 nm)")))
            {
                var channel = (IPowerCalibratedChannel)((IMultipleChannelSpectrumDevice)bench.Device).OSAChannels[0];

                // The virtual instrument holds no power calibration points.
                CalibrationData calibration = channel.GetPowerCalibration();
                // An instrument without calibration points gives an empty calibration whose range
                // is 0 to 0, not an error.
                Assert.Empty(calibration.Points());
                Assert.Equal(0.0, calibration.Start);
                Assert.Equal(0.0, calibration.End);
            }
        }
    }
}
