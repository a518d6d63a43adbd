using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Program.Tests.ManagedClientTests;
using Program.Tests.Stack;
using Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.ManagedDevice.EthernetPortDriver.Connect;
using Xunit;

namespace Program.Tests.WinFormsControlsTests
{
    /// <summary>
    /// The tool-strip bar that the plug-in shows, on a form under Xvfb, bound to the client core of
    /// the spectrometer board found on this machine. (The settings panels host charts, which
    /// Mono's DataVisualization does not implement.)
    /// </summary>
    [Collection(StackCollection.Name)]
    public class CompactSpectrometerBarControlTests
    {
        static CompactSpectrometerBarControlTests()
        {
            // The discovery message goes to this machine only.
            System.Environment.SetEnvironmentVariable(DmEthernetPort.DiscoveryAddressVariable, "127.0.0.1");
        }

        /// <summary>
        /// Shows the bar bound to the core on a form, as the plug-in does, and hands its tool strip
        /// to the user's action.
        /// </summary>
        private static void OnBar(Thorlabs.ManagedClient.CompactSpectrograph.Device.SpectrometerCore core, System.Action<ToolStrip> user)
        {
            FTSGUITests.StaThread.Run(() =>
            {
                using (var form = new Form { Width = 900, Height = 80 })
                {
                    var bar = new CompactSpectrometerBarControl { Dock = DockStyle.Fill };
                    form.Controls.Add(bar);
                    form.Show();
                    bar.RegisterCoreDevice(core);
                    Application.DoEvents();
                    user((ToolStrip)bar.Controls.Find("toolStripCompactSpectrometerBar", true).Single());
                    Application.DoEvents();
                }
            });
        }

        [Fact]
        public async Task ExposureEnteredInTheBarReachesTheSpectrometer()
        {
            using (var peer = new JetiBoardPeer())
            using (var helper = new StartupHelperCompactSpectrometer())
            using (var core = await SpectrometerCoreTests.CreateCoreAsync(peer, helper))
            {
                OnBar(core, strip =>
                {
                    var exposure = (NumericUpDownControlHost)strip.Items["tsNumericUpDoHostExposure"];
                    exposure.Value = 15;
                });

                Assert.Equal(15f, core.Exposure);
                Assert.Equal(15f, SpectrometerCoreTests.AcquireSingle(core).SensorExposureMs);
            }
        }

        [Fact]
        public async Task ExposureAboveTheBarsOldMaximumTakesTheDevicesHigherLimit()
        {
            using (var peer = new JetiBoardPeer())
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                // The board keeps a client exposure limit of 100 s, above the bar's initial 65 s.
                peer.Files["limits.double"] = InMemoryStorage.GetBinaryFileFromData(null, new[] { 100000.0 }, "limits");
                using (var core = await SpectrometerCoreTests.CreateCoreAsync(peer, helper))
                {
                    Assert.True(core.SetManualExposure(70000f));
                    decimal maximum = 0, shown = 0;
                    OnBar(core, strip =>
                    {
                        var exposure = (NumericUpDownControlHost)strip.Items["tsNumericUpDoHostExposure"];
                        maximum = exposure.Maximum;
                        shown = exposure.Value;
                    });

                    Assert.Equal(100000m, maximum);
                    Assert.Equal(70000m, shown);
                }
            }
        }

        [Fact]
        public async Task SliderMovedAfterAnExposureTypedInTheBoxReachesTheSpectrometer()
        {
            using (var peer = new JetiBoardPeer())
            using (var helper = new StartupHelperCompactSpectrometer())
            using (var core = await SpectrometerCoreTests.CreateCoreAsync(peer, helper))
            {
                float typed = 0;
                OnBar(core, strip =>
                {
                    var exposure = (NumericUpDownControlHost)strip.Items["tsNumericUpDoHostExposure"];
                    var slider = (TrackBarLogarithmicControlHost)strip.Items["trackBarLogHostExposure"];
                    // 15 ms moves the slider to 12 counts (log10 15 = 1.18); 16 ms leaves it there.
                    exposure.Value = 15;
                    exposure.Value = 16;
                    typed = core.Exposure;
                    slider.Value = 20;
                });

                Assert.Equal(16f, typed);
                Assert.Equal(100f, core.Exposure);
            }
        }
    }
}
