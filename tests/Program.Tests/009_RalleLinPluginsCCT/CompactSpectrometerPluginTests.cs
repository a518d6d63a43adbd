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
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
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
        public void ExposureEnteredInTheSetupBarOfTheVirtualSpectrometerIsUsedForTheNextSpectrum()
        {
            var spectrometer = _fixture.ActivateVirtualSpectrometer();

            // The small setup panel, as the main window embeds it. (The full panel hosts charts,
            // which Mono's DataVisualization does not implement.)
            RunOnStaThread(() =>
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

        private static void RunOnStaThread(Action body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw new AggregateException(error);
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
            foreach (var value in new[] {
                "*CONTR:CONNTYPE=2", "*PARA:SERN=4711", "*VERS=1.4.0", "*PARA:WRAN=2048", "*CONTR:TIMESTAMP=1000",
                "*PARA:SPNUM=cct10", "*PARA:DEVNUM=0042", "*PARA:ETH:DHCP=1", "*PARA:ETH:MACADDR=98-27-82-D0-90-00",
                "*PARA:ETH:IPADDR=127.0.0.1 1", "*PARA:ETH:GWADDR=127.0.0.1 1", "*PARA:ETH:SNMASK=255.0.0.0 1",
                "*PARA:TINT=10", "*PARA:AVER=1", "*PARA:GAIN=1", "*PARA:OFFS=0", "*PARA:TRSL=0", "*PARA:TROUTDEL=0",
                "*PARA:ADCR=16", "*MEAS:TEMPE=25.5", "*PARA:FIT0=400", "*PARA:FIT1=0.25", "*PARA:FIT2=0", "*PARA:FIT3=0", "*PARA:FIT4=0" })
            {
                var pair = value.Split('=');
                peer.Values[pair[0]] = pair[1];
            }
            var amplitude = InstrumentCorrection.ConvertArrayToBinaryFiles(Enumerable.Repeat(2.0, 2048).ToArray(), null);
            for (int file = 0; file < amplitude.Length; file++)
                peer.Files[string.Format("ampcorrdata.{0:D2}", file)] = amplitude[file];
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
                }
            }
        }
    }
}
