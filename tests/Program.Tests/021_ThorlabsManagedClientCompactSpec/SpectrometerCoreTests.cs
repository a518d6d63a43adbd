/*
 * Drives SpectrometerCore against a JetiBoardPeer reached over loopback Ethernet. CreateCoreAsync
 * prepares the peer, repeats discovery until the driver is open, then wraps and activates the
 * core; AcquireSingle starts one acquisition and waits for the OnSpectrumAcquired event. The facts
 * cover the exposure, CSV and XML round trips, recovery after a failed background acquisition,
 * cloning of settings, and wavelength calibration points. The shared collection runs these facts
 * one at a time together with the other stack tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Program.Tests.Stack;
using Thorlabs.ManagedClient.CompactSpectrograph.Config;
using Thorlabs.ManagedClient.CompactSpectrograph.Data;
using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.ManagedDevice.EthernetPortDriver.Connect;
using Xunit;

namespace Program.Tests.ManagedClientTests
{
    /// <summary>
    /// The client core created as the plug-in creates it, on the spectrometer board that the
    /// Ethernet transport finds on this machine (the test's own board peer).
    /// </summary>
    [Collection(StackCollection.Name)]
    public class SpectrometerCoreTests
    {
        /// <summary>
        /// The id under which discovery lists the board that MakeSpectrometerBoard sets up.
        /// </summary>
        private const string BoardId = "CCT10-0042";

        /// <summary>
        /// Runs before the first fact of the class, so the Ethernet transport sees the loopback
        /// discovery address when it is created.
        /// </summary>
        static SpectrometerCoreTests()
        {
            // The discovery message goes to this machine only.
            Environment.SetEnvironmentVariable(DmEthernetPort.DiscoveryAddressVariable, "127.0.0.1");
        }

        /// <summary>
        /// Makes the peer a spectrometer board (axis 400 + 0.25 * pixel, 2048 pixels), lets
        /// discovery find it and wraps the driver in the client core as the plug-in does.
        /// </summary>
        internal static async Task<SpectrometerCore> CreateCoreAsync(JetiBoardPeer peer, StartupHelperCompactSpectrometer helper)
        {
            peer.MakeSpectrometerBoard();
            // Every measurement returns 2048 counts that cycle 100..149.
            peer.Measure = args => Enumerable.Range(0, 2048).Select(i => (ushort)(100 + i % 50)).ToArray();

            ICompactSpectrographDriver driver = null;
            using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                // Each pass runs one discovery cycle; the loop exits once the board's driver
                // exists and is open, or throws OperationCanceledException after 30 s.
                while (driver == null || !driver.IsOpen)
                {
                    await helper.GetKnownDevicesAsync(cancel.Token);
                    driver = helper.GetCompactSpectrographById(BoardId);
                    cancel.Token.ThrowIfCancellationRequested();
                }
            }
            var core = new SpectrometerCore(driver, null, helper, false, null);
            core.Activate();
            return core;
        }

        internal static ISpectrumXY AcquireSingle(SpectrometerCore core)
        {
            var acquired = new TaskCompletionSource<ISpectrumXY>();
            // The handler is attached before the start so a fast spectrum is not missed;
            // TrySetResult ignores any later spectra, and so do the handlers left over from
            // earlier calls.
            core.OnSpectrumAcquired += (sender, spectrum) => acquired.TrySetResult(spectrum);
            // A return value of 0 means the acquisition was started.
            Assert.Equal(0, core.StartSingleAcquisition());
            Assert.True(acquired.Task.Wait(TimeSpan.FromSeconds(30)), "no spectrum acquired");
            return acquired.Task.Result;
        }

        [Fact]
        public async Task SingleAcquisitionUsesTheExposureSetThroughTheCore()
        {
            using (var peer = new JetiBoardPeer())
            using (var helper = new StartupHelperCompactSpectrometer())
            using (var core = await CreateCoreAsync(peer, helper))
            {
                Assert.True(core.SetManualExposure(6f));

                var spectrum = AcquireSingle(core);

                // The exposure set on the core is stamped into the acquired spectrum.
                Assert.Equal(6f, spectrum.SensorExposureMs);
                Assert.Equal(spectrum.Wavelength.Length, spectrum.Intensity.Length);
                // The core keeps a reference to the very object it delivered through the event.
                Assert.Same(spectrum, core.LastSpectrumXY);
            }
        }

        [Fact]
        public async Task AcquiredSpectrumSurvivesCsvAndXmlExportAndImport()
        {
            using (var peer = new JetiBoardPeer())
            using (var helper = new StartupHelperCompactSpectrometer())
            using (var core = await CreateCoreAsync(peer, helper))
            {
                var spectrum = AcquireSingle(core);
                string folder = Path.Combine(Path.GetTempPath(), "sct-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                try
                {
                    string csv = Path.Combine(folder, "spectrum.csv");
                    string xml = Path.Combine(folder, "spectrum.xml");
                    Assert.True(TextualIO.SerializeCsv(csv, spectrum, out string message), message);
                    // The XML serializer takes the concrete SpectrumXY type.
                    Assert.True(TextualIO.SerializeXml(xml, (SpectrumXY)spectrum, out message), message);

                    // Reading back must give exactly the same intensities, so no precision may be
                    // lost in the text form.
                    Assert.Equal(spectrum.Intensity, TextualIO.DeserializeCsv(csv, out message));
                    Assert.Equal(spectrum.Intensity, TextualIO.DeserializeXml(xml, out message));
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public async Task FailedBackgroundAcquisitionLeavesTheDeviceFreeForTheNextAcquisition()
        {
            using (var peer = new JetiBoardPeer())
            using (var helper = new StartupHelperCompactSpectrometer())
            using (var core = await CreateCoreAsync(peer, helper))
            {
                var measure = peer.Measure;
                // An empty measurement makes the background acquisition fail; the original
                // delegate is kept so it can be restored.
                peer.Measure = args => new ushort[0];
                var finished = new TaskCompletionSource<OperationResultNotify>();
                core.FinishedAcquireBackgroundSpectrum += (sender, report) => finished.TrySetResult(report);

                Assert.True(core.AcquireBackgroundSpectrum_Start(false));
                Assert.True(finished.Task.Wait(TimeSpan.FromSeconds(30)), "background acquisition never finished");
                // A nonzero result code reports the failure.
                Assert.NotEqual(0, finished.Task.Result.ResultCode);

                peer.Measure = measure;
                // After a failed background acquisition the next single acquisition must still run
                // and return all 2048 points.
                Assert.Equal(2048, AcquireSingle(core).Intensity.Length);
            }
        }

        [Fact]
        public void CsvWithVerySmallIntensitiesReadsBack()
        {
            // 1.5e-7 must survive the CSV text format without being rounded to zero.
            var spectrum = new SpectrumXY { Wavelength = new[] { 500.0, 500.25 }, Intensity = new[] { 1.5e-7, 0.25 } };
            string csv = Path.Combine(Path.GetTempPath(), "sct-" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                Assert.True(TextualIO.SerializeCsv(csv, spectrum, out string message), message);
                Assert.Equal(spectrum.Intensity, TextualIO.DeserializeCsv(csv, out message));
            }
            finally
            {
                File.Delete(csv);
            }
        }

        [Fact]
        public void DeviceRegisteredOnAClonedSettingsLeavesTheOriginalUnchanged()
        {
            var settings = new CommonSettings();
            // RegisterDevice returns the position of the new id in the list.
            Assert.Equal(0, settings.RegisterDevice("CCT10-0001"));
            var clone = (CommonSettings)settings.Clone();

            // The clone's list already holds the first device, so the new one gets index 1.
            Assert.Equal(1, clone.RegisterDevice("CCT10-0002"));

            // The original still lists one device, so the clone holds its own copy of the list.
            Assert.Equal(new[] { "CCT10-0001" }, settings.Spectrometers);
            Assert.Equal(new[] { "CCT10-0001", "CCT10-0002" }, clone.Spectrometers);
        }

        [Fact]
        public async Task WavelengthCalibrationPointsSetThroughTheCoreGiveTheNewWavelengthAxis()
        {
            using (var peer = new JetiBoardPeer())
            using (var helper = new StartupHelperCompactSpectrometer())
            using (var core = await CreateCoreAsync(peer, helper))
            {
                // Factory axis is 400 + 0.25 * pixel; the points lie on 500 + 0.2 * pixel.
                var points = new[] { 100, 500, 900, 1300, 1700, 1900 }.Select(p => new PixelWavelengthData(p, 500 + 0.2 * p)).ToList();

                // On refusal, the message in issue becomes the assertion text.
                Assert.True(core.SetWavelengthCalibrationPoints(points, out string issue), issue);
                var wavelength = AcquireSingle(core).Wavelength;

                // The new axis applies from pixel 0: 500 nm there and 500 + 0.2 × 1024 = 704.8 nm
                // at pixel 1024.
                Assert.Equal(500.0, wavelength[0], 3);
                Assert.Equal(500.0 + 0.2 * 1024, wavelength[1024], 3);
                // The core hands back the same calibration pixels, in the same order.
                Assert.Equal(points.Select(p => p.Pixel), core.GetWavelengthCalibrationPoints().Select(p => p.Pixel));
            }
        }
    }
}
