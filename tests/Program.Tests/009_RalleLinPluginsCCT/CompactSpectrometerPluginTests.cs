using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Program.Tests.Stack;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Plugins;
using RalleLin.Settings;
using Thorlabs.ManagedClient.CompactSpectrograph.Config;
using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;
using Xunit;

namespace Program.Tests.PluginsCCTTests
{
    /// <summary>
    /// The compact spectrometer plug-in as the program loads it: from Plugins/Plugin_*.dll beside
    /// the tests through the program's PluginLoader, registered with and initialised by its
    /// DeviceManager.
    /// </summary>
    public sealed class LoadedPluginFixture : IDisposable
    {
        public const string VirtualSpectrometerSerial = "CCT10-VIRTUAL";
        public const string EthernetDiscoveryModel = "Ethernet Discovery Helper";

        public readonly PluginLoaderResult<System.Collections.Generic.LinkedList<ISpectrumDevicePlugin>> Loaded;
        public readonly ISpectrumDevicePlugin Plugin;
        public readonly DeviceManager Manager = new DeviceManager(true);

        public LoadedPluginFixture()
        {
            // The discovery message goes to this machine only.
            Environment.SetEnvironmentVariable(Thorlabs.ManagedDevice.EthernetPortDriver.Connect.DmEthernetPort.DiscoveryAddressVariable, "127.0.0.1");
            Loaded = PluginLoader.Instance.LoadPlugins<ISpectrumDevicePlugin>();
            Plugin = Loaded?.Data.SingleOrDefault(plugin => plugin.Name == "CCT");
            if (Plugin != null)
            {
                Manager.RegisterSpectrumDevicePlugins(new[] { Plugin });
                Manager.InitializeDevices();
            }
        }

        public ISpectrumDevice PotentialVirtualDevice(Func<ISpectrumDevice, bool> match)
        {
            return Manager.GetAllAvailableVirtualSpectrumDevices().Single(match);
        }

        /// <summary>
        /// Adds the virtual spectrometer to the devices, as the user does, and makes it active.
        /// </summary>
        public ISpectrumDevice ActivateVirtualSpectrometer()
        {
            var spectrometer = PotentialVirtualDevice(device => device.GetSerial() == VirtualSpectrometerSerial);
            Assert.True(Manager.AddVirtualDevice(spectrometer, new PluginsSettings()));
            Manager.SetActiveInstrument(spectrometer);
            return spectrometer;
        }

        /// <summary>
        /// Starts a single acquisition on the active device and reads the retrieved spectrum into a
        /// trace, as the main window does.
        /// </summary>
        public TraceData_Spectrum AcquireIntoTrace()
        {
            var acquisition = Manager.GetActive<ISpectrumAcquisitionDevice>();
            var retrieved = new TaskCompletionSource<bool>();
            EventHandler<NewMeasurementEventArgs> onRetrieved = (sender, args) => retrieved.TrySetResult(true);
            acquisition.OnRetrievedSpectrum += onRetrieved;
            try
            {
                Assert.Equal(0, acquisition.StartSingleAcquisition());
                Assert.True(retrieved.Task.Wait(TimeSpan.FromSeconds(30)), "no spectrum retrieved");
                // The client core hands the spectrum on before it frees the device for the next start.
                Assert.True(SpinWait.SpinUntil(() => !acquisition.IsRunningAcquisition(), TimeSpan.FromSeconds(10)));
            }
            finally
            {
                acquisition.OnRetrievedSpectrum -= onRetrieved;
            }
            var trace = new TraceData_Spectrum();
            Manager.GetActive<ISingleChannelSpectrumDevice>().GetSpectrum(trace);
            return trace;
        }

        public void Dispose()
        {
            // The plug-in stops its device search and devices on Dispose, which the program
            // reaches through its exit events.
            Plugin?.GetType().GetMethod("Dispose", Type.EmptyTypes).Invoke(Plugin, null);
        }
    }

    [Collection(StackCollection.Name)]
    public class CompactSpectrometerPluginTests : IClassFixture<LoadedPluginFixture>
    {
        private readonly LoadedPluginFixture _fixture;

        public CompactSpectrometerPluginTests(LoadedPluginFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void PluginLoaderFindsThePluginAndDeviceManagerInitialisesIt()
        {
            Assert.NotNull(_fixture.Loaded);
            Assert.Empty(_fixture.Loaded.FilesWithLoadErrors);
            Assert.NotNull(_fixture.Plugin);
            Assert.Contains(_fixture.Plugin, _fixture.Manager.GetAllLoadedSpectrumPluginInterfaces());
            Assert.NotNull(_fixture.Plugin.Icon);

            // The search found the virtual spectrometer and offers it beside the Ethernet
            // discovery entry.
            var potential = _fixture.Manager.GetAllAvailableVirtualSpectrumDevices();
            Assert.Single(potential, device => device.GetSerial() == LoadedPluginFixture.VirtualSpectrometerSerial);
            Assert.Single(potential, device => device.GetDeviceModel() == LoadedPluginFixture.EthernetDiscoveryModel);
            Assert.Same(_fixture.Plugin, _fixture.Manager.GetSpectrumPluginForIdentifier("MUN_COMPACT_SPECTROMETERS"));
        }

        [Fact]
        public void VirtualSpectrometerAcquiresASpectrumThroughTheDeviceManagerIntoATrace()
        {
            var device = (ISingleChannelSpectrumDevice)_fixture.ActivateVirtualSpectrometer();

            var trace = _fixture.AcquireIntoTrace();

            Assert.True(trace.GetLength() > 100);
            Assert.Equal(Unit.nmVac, (int)trace.GetXAxisUnit());
            double first = trace.GetXAtIndex(0), last = trace.GetXAtIndex(trace.GetLength() - 1);
            Assert.True(first < last);
            Assert.InRange(first, device.MinimumWavelength() - 1, device.MaximumWavelength());
            Assert.InRange(last, device.MinimumWavelength(), device.MaximumWavelength() + 1);
        }

        [Fact]
        public void TraceHoldsTheCountsTheVirtualSpectrometerGave()
        {
            var device = _fixture.ActivateVirtualSpectrometer();

            var stored = _fixture.AcquireIntoTrace().GetSpectrum();

            var core = (SpectrometerCore)device.GetType().GetProperty("CoreDevice").GetValue(device);
            Assert.Equal(Unit.counts, stored.yAxisUnit.ToInt());
            Assert.Equal(core.LastSpectrumXY.Intensity.Select(count => (float)count), stored.Value);
        }

        [Fact]
        public void EthernetDiscoveryIsAddedAsDeviceAndThePluginConfigurationIsStillSaved()
        {
            var discovery = _fixture.PotentialVirtualDevice(device => device.GetDeviceModel() == LoadedPluginFixture.EthernetDiscoveryModel);

            Assert.True(_fixture.Manager.AddVirtualDevice(discovery, new PluginsSettings()));

            Assert.Contains(discovery, _fixture.Manager.ListAll<ISpectrumDevice>());
            // The main window hooks every listed device as an acquisition device and opens its
            // setup panel as a single channel device.
            Assert.IsAssignableFrom<ISpectrumAcquisitionDevice>(discovery);
            Assert.IsAssignableFrom<ISingleChannelSpectrumDevice>(discovery);
            Assert.True(_fixture.Manager.GetConfigurationOfPlugins().ContainsConfigurationFor(_fixture.Plugin.GetType().FullName));
        }

        [Fact]
        public void EthernetSearchListOfASavedPluginConfigurationIsSearchedWhenTheConfigurationIsSetAgain()
        {
            var ethernet = new ConnectSettings();
            ethernet.TargetAddressIp.Add(new TypeMaskIp("127.0.0.2"));
            ethernet.TargetAddressIp.Add(new TypeMaskIp("127.0.0.3"));
            var saved = new PluginsSettings();
            saved.AddConfiguration(_fixture.Plugin.GetType().FullName, GenerateConfiguration.GetConfiguration(new CommonSettings { EthernetSettings = ethernet }));

            // As the program hands the saved settings to its plug-ins when it starts.
            _fixture.Manager.UpdatePluginConfigurations(saved);

            var discovery = _fixture.PotentialVirtualDevice(device => device.GetDeviceModel() == LoadedPluginFixture.EthernetDiscoveryModel);
            var searchList = (EthernetConnectivity)discovery.GetType().GetProperty("CoreDevice").GetValue(discovery);
            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, searchList.GetListAddresses());
            // Saved again, the configuration still holds both.
            GenerateConfiguration.SetConfiguration(_fixture.Manager.GetConfigurationOfPlugins().GetConfiguration(_fixture.Plugin.GetType().FullName), out CommonSettings again);
            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, again.EthernetSettings.TargetAddressIp.Select(address => address.Address));
        }

        [Fact]
        public void ExposureEnteredInTheSetupBarOfTheVirtualSpectrometerIsUsedForTheNextSpectrum()
        {
            var spectrometer = _fixture.ActivateVirtualSpectrometer();

            // The small setup panel, as the main window embeds it. (The full panel hosts charts,
            // which Mono's DataVisualization does not implement.)
            FTSGUITests.StaThread.Run(() =>
            {
                IDeviceSetupPanel panel = spectrometer.GetSmallDeviceSetupPanel();
                panel.RegisterUserSettings(new SoftwareSettings());
                var control = Assert.IsAssignableFrom<Control>(panel);
                using (var form = new Form { Width = 900, Height = 80 })
                {
                    control.Dock = DockStyle.Fill;
                    form.Controls.Add(control);
                    form.Show();
                    Application.DoEvents();

                    var strip = (ToolStrip)control.Controls.Find("toolStripCompactSpectrometerBar", true).Single();
                    ((NumericUpDownControlHost)strip.Items["tsNumericUpDoHostExposure"]).Value = 15;
                    Application.DoEvents();
                }
            });

            var spectrum = Assert.IsAssignableFrom<IGratingSpectrum>(_fixture.AcquireIntoTrace().GetSpectrum());
            Assert.Equal(0.015, spectrum.IntegrationTimeInSeconds, 6);
        }
    }

    /// <summary>
    /// The plug-in with a spectrometer board on this machine (the test's board peer), whose
    /// dispersion polynomial lets the client core resample spectra through the native FFT.
    /// </summary>
    [Collection(StackCollection.Name)]
    public class CompactSpectrometerPluginBoardTests
    {
        private const string BoardId = "CCT10-0042";

        /// <summary>
        /// Axis 400 + 0.25 * pixel over 2048 pixels, a line at pixel 1024 (656 nm).
        /// </summary>
        private static void MakeBoard(JetiBoardPeer peer)
        {
            peer.MakeSpectrometerBoard();
            peer.Measure = args => Enumerable.Range(0, 2048).Select(i => (ushort)(100 + 5000 * Math.Exp(-Math.Pow((i - 1024) / 8.0, 2)))).ToArray();
        }

        [Fact]
        public void SpectrumOfTheBoardResampledThroughTheNativeFftReachesTheTrace()
        {
            using (var peer = new JetiBoardPeer())
            {
                MakeBoard(peer);
                using (var plugin = new LoadedPluginFixture())
                {
                    // Devices are searched again until the board is connected, as the device
                    // dialog of the program does.
                    var deadline = DateTime.Now.AddSeconds(30);
                    while (plugin.Manager.GetDevice<ISpectrumDevice>(BoardId) == null && DateTime.Now < deadline)
                    {
                        plugin.Manager.InitializeDeviceList(new PluginsSettings());
                    }
                    var board = plugin.Manager.GetDevice<ISpectrumDevice>(BoardId);
                    Assert.NotNull(board);
                    plugin.Manager.SetActiveInstrument(board);
                    var raw = plugin.AcquireIntoTrace();

                    // The representation that the settings panel offers, set on the client core
                    // that the plug-in device hands to its panels.
                    var core = (SpectrometerCore)board.GetType().GetProperty("CoreDevice").GetValue(board);
                    Assert.True(core.SetPostProcessing(TypeSpectrumRepresentation.ResampleFft));
                    var resampled = plugin.AcquireIntoTrace();

                    Assert.Equal(2048u, raw.GetLength());
                    Assert.True(resampled.GetLength() >= 16 * raw.GetLength());
                    Assert.InRange(resampled.GetXAtIndex(0), 399.9, 400.1);
                    Assert.InRange(resampled.GetXAtIndex(resampled.GetLength() - 1), 911, 912.1);
                    var peak = Enumerable.Range(0, (int)resampled.GetLength()).OrderByDescending(i => resampled.GetValueAtIndex(i)).First();
                    Assert.InRange(resampled.GetXAtIndex(peak), 655.5, 656.5);
                    // The oversampled line keeps its height.
                    double height = Enumerable.Range(0, 2048).Max(i => raw.GetValueAtIndex(i));
                    Assert.InRange(resampled.GetValueAtIndex(peak), 0.99 * height, 1.01 * height);
                }
            }
        }
    }
}
