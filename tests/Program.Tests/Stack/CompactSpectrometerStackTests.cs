/*
 * Tests the compact spectrometer stack from discovery down to the driver, both with the virtual
 * spectrometer and with a JetiBoardPeer on this machine. All facts in the class share one peer as
 * a class fixture; the constructor resets it before each fact. DiscoverAsync repeats discovery
 * cycles until the wanted driver is open. Facts against the board set up the peer's Values, Files
 * and Measure delegate, then check what reached it through Received, Values and Files. The
 * StackCollection definition at the end makes every class in the collection run one fact at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.ManagedDevice.EthernetPortDriver.Connect;
using Thorlabs.ManagedDevice.JetiBoardDriver;
using Thorlabs.ManagedDevice.JetiBoardDriver.Connect;
using Thorlabs.ManagedDevice.SerialPortDriver.Connect;
using Xunit;

namespace Program.Tests.Stack
{
    /// <summary>
    /// Jobs of the compact spectrometer stack as StartupHelperCompactSpectrometer joins it: serial,
    /// Ethernet, board and spectrometer managers run their discovery cycles, and the spectrometer
    /// found is driven through ICompactSpectrographDriver.
    /// </summary>
    [Collection(StackCollection.Name)]
    public class CompactSpectrometerStackTests : IClassFixture<JetiBoardPeer>
    {
        /// <summary>
        /// The id of the spectrometer that discovery adds when WithVirtual is set.
        /// </summary>
        private const string VirtualId = "CCT10-VIRTUAL";
        /// <summary>
        /// Built from the board's SPNUM "cct10" and DEVNUM "0042", as the Ethernet fact sets them.
        /// </summary>
        private const string BoardSpectrometerId = "CCT10-0042";

        /// <summary>
        /// The board on this machine that the discovery of every test meets.
        /// </summary>
        private readonly JetiBoardPeer _peer;

        /// <summary>
        /// Sets the loopback discovery address before any discovery object is created.
        /// </summary>
        static CompactSpectrometerStackTests()
        {
            // The discovery message goes to this machine only.
            Environment.SetEnvironmentVariable(DmEthernetPort.DiscoveryAddressVariable, "127.0.0.1");
        }

        public CompactSpectrometerStackTests(JetiBoardPeer peer)
        {
            _peer = peer;
            // xUnit gives every fact a new instance of this class but the same fixture, so the
            // peer is reset to undo earlier facts.
            _peer.Reset();
        }

        /// <summary>
        /// Runs discovery until the spectrometer is known and its driver is open.
        /// </summary>
        private static async Task<ICompactSpectrographDriver> DiscoverAsync(StartupHelperCompactSpectrometer helper, string deviceId)
        {
            using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                ICompactSpectrographDriver driver;
                // The check comes before the first cycle, so a driver that is already open returns
                // at once; otherwise a cycle runs and the loop stops after 30 s with
                // OperationCanceledException.
                while ((driver = helper.GetCompactSpectrographById(deviceId)) == null || !driver.IsOpen)
                {
                    await helper.GetKnownDevicesAsync(cancel.Token);
                    cancel.Token.ThrowIfCancellationRequested();
                }
                return driver;
            }
        }

        private static async Task<ICompactSpectrographDriver> DiscoverVirtualAsync(StartupHelperCompactSpectrometer helper)
        {
            // Must be set before the first discovery cycle so that the virtual spectrometer is
            // included.
            helper.WithVirtual = true;
            return await DiscoverAsync(helper, VirtualId);
        }

        [Fact]
        public async Task DiscoveryWithVirtualFindsTheVirtualSpectrometer()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                var driver = await DiscoverVirtualAsync(helper);
                Assert.Equal(VirtualId, driver.DeviceId);
                Assert.Contains(VirtualId, helper.DetectedSpectrometers);
            }
        }

        [Fact]
        public void BoardManagerWithVirtualAndMockKnowsBothBoardsAfterAScan()
        {
            using (var serial = new DmSerialPort(null))
            using (var ethernet = new DmEthernetPort(null))
            using (var boards = new DmJetiBoard(serial, ethernet, null) { WithVirtual = true, WithMock = true })
            {
                // A single scan cycle, called directly, is enough for the board manager to know
                // both boards.
                boards.TickTimerScanResources();

                // Sorting makes the check independent of the order of KnownDevices.
                Assert.Equal(new[] { "MOCK_JetiBoard", "VIRTUAL_JetiBoard" }, boards.KnownDevices.OrderBy(id => id));
                Assert.IsType<JetiBoardVirtual>(boards.GetJetiBoardDriverById("VIRTUAL_JetiBoard"));
                Assert.IsType<JetiBoardDriverMock>(boards.GetJetiBoardDriverById("MOCK_JetiBoard"));
            }
        }

        [Fact]
        public async Task VirtualSpectrometerAcquiresWithTheExposureAndAveragingSet()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                var driver = await DiscoverVirtualAsync(helper);

                // Exposure and hardware averaging are set on the driver and must appear as 4 ms
                // and 3 in the acquired spectrum.
                Assert.True(await driver.SetManualExposureAsync(4f, CancellationToken.None));
                Assert.True(await driver.SetHwAverageAsync(3, CancellationToken.None));
                var spectrum = await driver.AcquireSingleSpectrumAsync(CancellationToken.None);

                Assert.NotNull(spectrum);
                Assert.Equal(4f, spectrum.SensorExposureMs);
                Assert.Equal(3, spectrum.HardwareAverage);
                Assert.Equal(spectrum.Wavelength.Length, spectrum.Intensity.Length);
                // The light falls across the sensor, so the blue end reads more than the red end.
                Assert.True(spectrum.Intensity.Take(100).Average() > spectrum.Intensity.Skip(spectrum.Intensity.Length - 100).Average());
            }
        }

        [Fact]
        public async Task VirtualSpectrometerSubtractsItsDarkSpectrum()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                var driver = await DiscoverVirtualAsync(helper);
                Assert.True(await driver.SetManualExposureAsync(2f, CancellationToken.None));
                // Closing the shutter first means the dark spectrum records only the sensor's own
                // signal.
                Assert.True(await driver.SetShutterAsync(false, CancellationToken.None));

                Assert.True(await driver.UpdateDarkSpectrumAsync(false, CancellationToken.None));
                var dark = driver.GetDarkSpectrum();
                var closed = await driver.AcquireSingleSpectrumAsync(CancellationToken.None);

                Assert.True(dark.Intensity.Average() > 5);
                // With the dark spectrum subtracted, a closed-shutter acquisition must average
                // within ±3 counts, while the dark itself averages above 5.
                Assert.InRange(closed.Intensity.Average(), -3, 3);
            }
        }

        [Fact]
        public async Task VirtualSpectrometerReadsItsWavelengthAndAmplitudeCorrection()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                var driver = await DiscoverVirtualAsync(helper);
                var correction = driver.GetActiveDispersionAndAmplitudeCorrection();

                // The virtual axis runs from about 200 nm up to 990–1000 nm.
                Assert.InRange(correction.Wavelength.First(), 199.9, 200.1);
                Assert.InRange(correction.Wavelength.Last(), 990, 1000);

                driver.UseAmplitudeCorrection = true;
                var corrected = await driver.AcquireSingleSpectrumAsync(CancellationToken.None);
                // Once amplitude correction is enabled, the spectrum carries the
                // AmplitudeCorrected flag.
                Assert.True(corrected.AmplitudeCorrected);
            }
        }

        [Fact]
        public async Task EthernetTransportDiscoversAndTalksToABoardOnThisMachine()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                // Answers the peer gives to the handshake queries; the spectrometer id comes from
                // SPNUM and DEVNUM.
                _peer.Values["*CONTR:CONNTYPE"] = "2";
                _peer.Values["*PARA:SERN"] = "4711";
                _peer.Values["*VERS"] = "1.4.0";
                _peer.Values["*PARA:WRAN"] = "2048";
                _peer.Values["*CONTR:TIMESTAMP"] = "1000";
                _peer.Values["*PARA:SPNUM"] = "cct10";
                _peer.Values["*PARA:DEVNUM"] = "0042";

                using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                {
                    // Repeats discovery until the board's spectrometer id is detected, for up to
                    // 30 s.
                    while (!helper.DetectedSpectrometers.Contains(BoardSpectrometerId))
                    {
                        await helper.GetKnownDevicesAsync(cancel.Token);
                        cancel.Token.ThrowIfCancellationRequested();
                    }
                }

                // The peer must have received the discovery message and the serial-number query.
                Assert.Contains("UDP JETI", _peer.Received);
                Assert.Contains("*PARA:SERN?", _peer.Received);
            }
        }

        /// <summary>
        /// Makes the peer a spectrometer board with factory wavelength and amplitude corrections,
        /// lets discovery find it through the Ethernet transport and waits until the driver that
        /// StartupHelperCompactSpectrometer built for it is open.
        /// </summary>
        private async Task<ICompactSpectrographDriver> ConnectBoardAsync(StartupHelperCompactSpectrometer helper)
        {
            // Loads the board's identity and factory corrections into the peer before discovery
            // meets it.
            _peer.MakeSpectrometerBoard();

            return await DiscoverAsync(helper, BoardSpectrometerId);
        }

        [Fact]
        public async Task BoardSpectrometerAcquiresWithTheExposureGainAndAveragingSet()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                var driver = await ConnectBoardAsync(helper);
                // Counts rise by one per pixel, from 100 to 2147.
                _peer.Measure = args => Enumerable.Range(0, 2048).Select(i => (ushort)(100 + i)).ToArray();

                Assert.True(await driver.SetManualExposureAsync(20f, CancellationToken.None));
                Assert.True(await driver.SetManualGainAsync(2f, CancellationToken.None));
                Assert.True(await driver.SetHwAverageAsync(4, CancellationToken.None));
                var spectrum = await driver.AcquireSingleSpectrumAsync(CancellationToken.None);

                // Exposure and averaging travel in the measure command, while gain is written as a
                // separate parameter and shows up in the peer's Values.
                Assert.Contains("*MEAS:LIGHT 20 4 0", _peer.Received);
                Assert.Equal("2", _peer.Values["*PARA:GAIN"]);
                Assert.Equal(20f, spectrum.SensorExposureMs);
                Assert.Equal(4, spectrum.HardwareAverage);
                // Pixel 0 of the factory axis is at 400 nm.
                Assert.Equal(400.0, spectrum.Wavelength[0]);
            }
        }

        [Fact]
        public async Task BoardSpectrometerReconnectsAfterTheBoardClosesTheConnection()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                var driver = await ConnectBoardAsync(helper);
                // The number of accepted connections so far, so that a reconnect can be detected.
                int accepted = _peer.Accepted;

                _peer.CloseConnections();
                // Polls for up to 50 × 100 ms = 5 s until the driver has opened a new connection.
                for (int wait = 0; (wait < 50) && (_peer.Accepted == accepted); wait++)
                {
                    await Task.Delay(100);
                }

                Assert.True(_peer.Accepted > accepted);
                // The gain command must reach the peer over the new connection.
                Assert.True(await driver.SetManualGainAsync(2f, CancellationToken.None));
                Assert.Equal("2", _peer.Values["*PARA:GAIN"]);
            }
        }

        [Fact]
        public async Task BoardSpectrometerAcquiresASpectrumStampedBeforeItsHandshakeTime()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                _peer.MakeSpectrometerBoard();
                // The board timer read at the handshake is past the stamp (1000) of its measurements.
                _peer.Values["*CONTR:TIMESTAMP"] = "5000";
                var driver = await DiscoverAsync(helper, BoardSpectrometerId);
                _peer.Measure = args => Enumerable.Repeat((ushort)100, 2048).ToArray();

                var spectrum = await driver.AcquireSingleSpectrumAsync(CancellationToken.None);

                // Every pixel keeps its 100 counts, so the earlier stamp does not cause the
                // measurement to be dropped.
                Assert.All(spectrum.Intensity, counts => Assert.Equal(100.0, counts));
            }
        }

        [Fact]
        public async Task BoardSpectrometerSubtractsDarkAndBackgroundSpectra()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                var driver = await ConnectBoardAsync(helper);
                ushort scene = 0;
                // The sensor reads 100 counts in the dark, and the scene on top while the shutter is open.
                _peer.Measure = args => Enumerable.Repeat((ushort)(_peer.Values["*CONTR:MOTOR"] == "1" ? 100 + scene : 100), 2048).ToArray();

                Assert.True(await driver.SetShutterAsync(false, CancellationToken.None));
                // With the shutter closed the dark spectrum reads 100 counts per pixel.
                Assert.True(await driver.UpdateDarkSpectrumAsync(false, CancellationToken.None));
                Assert.True(await driver.SetShutterAsync(true, CancellationToken.None));
                scene = 50;
                // Shutter open, scene 50: raw 150 minus dark 100 leaves a background of 50.
                Assert.True(await driver.UpdateBackgroundSpectrumAsync(false, CancellationToken.None));
                scene = 80;
                var spectrum = await driver.AcquireSingleSpectrumAsync(CancellationToken.None);

                Assert.All(driver.GetDarkSpectrum().Intensity, counts => Assert.Equal(100.0, counts));
                Assert.All(driver.GetBackgroundSpectrum().Intensity, counts => Assert.Equal(50.0, counts));
                // Scene 80: raw 180 minus dark 100 minus background 50 leaves 30 counts per pixel.
                Assert.All(spectrum.Intensity, counts => Assert.Equal(30.0, counts));
            }
        }

        [Fact]
        public async Task BoardSpectrometerReadsAndWritesWavelengthAndAmplitudeCorrection()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                var driver = await ConnectBoardAsync(helper);

                // The factory axis is 400 + 0.25 × pixel and the factory amplitude correction is
                // 2.0 everywhere.
                var factory = driver.GetDispersionAndAmplitudeCorrection(ParamSpace.Factory, ParamSpace.Factory);
                Assert.Equal(400.0, factory.DispersionCorrection[0]);
                Assert.Equal(400.25, factory.DispersionCorrection[1]);
                Assert.All(factory.AmplitudeCorrection, value => Assert.Equal(2.0, value));

                var pixels = Enumerable.Range(0, 2048).Select(p => (double)p).ToArray();
                var local = new InstrumentCorrection(2048, DateTime.UtcNow)
                {
                    DispersionCorrectionCoefficients = new[] { 500.0, 0.2, 0, 0, 0 },
                    DispersionCorrection = pixels.Select(p => 500.0 + 0.2 * p).ToArray(),
                    AmplitudeCorrection = pixels.Select(p => 1.0 + p / 2048).ToArray()
                };
                // One base peak on the new axis: pixel 10 at 500 + 0.2 × 10 = 502 nm.
                local.DispersionBasePeaks.Add(new KeyValuePair<double, double>(10, 502));
                Assert.True(driver.SetLocalDispersionCorrection(local));
                Assert.True(driver.SetLocalAmplitudeCorrection(local));
                // Writing into the Custom space must create the user files that are checked next
                // and make the corrections readable back from Custom.
                Assert.True(await driver.WriteLocalDispersionCorrectionAsync(ParamSpace.Custom, CancellationToken.None));
                Assert.True(await driver.WriteLocalAmplitudeCorrectionAsync(ParamSpace.Custom, CancellationToken.None));

                Assert.Contains("dispersioncoef.user", _peer.Files.Keys);
                Assert.Contains("ampcorruser.08", _peer.Files.Keys);
                var custom = driver.GetDispersionAndAmplitudeCorrection(ParamSpace.Custom, ParamSpace.Custom);
                // The dispersion values may differ slightly after their round trip, so a tolerance
                // is used; the amplitude values must match exactly.
                Assert.Equal(local.DispersionCorrection, custom.DispersionCorrection, new ToleranceComparer());
                Assert.Equal(local.AmplitudeCorrection, custom.AmplitudeCorrection);
            }
        }

        [Fact]
        public async Task BoardSpectrometerRefusesAnAmplitudeCorrectionHoldingNaN()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            {
                var driver = await ConnectBoardAsync(helper);

                var amplitude = Enumerable.Repeat(1.5, 2048).ToArray();
                // A single NaN at pixel 100 is enough for the whole correction to be refused.
                amplitude[100] = double.NaN;
                var local = new InstrumentCorrection(2048, DateTime.UtcNow) { AmplitudeCorrection = amplitude };

                Assert.False(driver.SetLocalAmplitudeCorrection(local));
            }
        }
    }

    /// <summary>
    /// Treats two doubles as equal when they differ by less than 1e-9. GetHashCode returns 0 for
    /// every value, so values within the tolerance never hash apart; this class only serves
    /// element-wise Assert.Equal.
    /// </summary>
    internal sealed class ToleranceComparer : IEqualityComparer<double>
    {
        public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-9;
        public int GetHashCode(double value) => 0;
    }

    /// <summary>
    /// With parallelization disabled, all classes that name this collection run their facts one
    /// after another.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class StackCollection
    {
        /// <summary>
        /// StartupHelperCompactSpectrometer exists once per process, so its tests run one by one.
        /// </summary>
        public const string Name = "StartupHelperCompactSpectrometer";
    }
}
