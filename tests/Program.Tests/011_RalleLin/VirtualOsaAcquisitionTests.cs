/*
 * Runs single and continuous acquisitions on virtual spectrometers and checks that their spectra
 * reach trace 0. VirtualOsaBench creates the virtual device through a DeviceManager, lets the
 * caller configure its source by index, binds trace 0 for writing to the device's default spectrum
 * channel and subscribes to OnRetrievedSpectrum. Each event copies a channel or stitched spectrum
 * into a buffer and registers it in the trace collection, counting spectra and trace updates.
 * Tests poll those counters with WaitFor, then check the displayed peak or that registration stops
 * after cancelling. Dispose cancels any running acquisition before closing the device.
 */
using System;
using System.Linq;
using System.Threading;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using SelteTia;
using Xunit;

namespace Program.Tests.RalleLinTests
{
    /// <summary>
    /// A virtual OSA made as the virtual device dialog makes it, with trace 0 of a spectrum trace
    /// collection bound to its default channel as the main window binds it, and every retrieved
    /// spectrum registered in that collection as the data collection does.
    /// </summary>
    internal sealed class VirtualOsaBench : IDisposable
    {
        public readonly DeviceManager Manager = new DeviceManager(true);
        public readonly TraceCollection Traces = new TraceCollection(4);
        public readonly SoftwareSettings Settings = new SoftwareSettings();
        public readonly IAcquisitionDevice Device;
        /// <summary>
        /// Counters read by the polling test thread while the handler adds to them; both only grow.
        /// </summary>
        public int SpectraRegistered;
        public int TraceUpdates;
        /// <summary>
        /// Holds the last exception thrown in the handler, for the tests to assert null.
        /// </summary>
        public Exception Failure;

        public VirtualOsaBench(string modelName, Action<DeviceManager, uint> configureSource)
        {
            // First throws if no listed model's ToString matches the name, so a misspelt model
            // fails here.
            DeviceModel model = OSAModelInformation.ListAllOSAModels(false).First(m => modelName.Equals(m.ToString()));
            // The returned index is what configureSource uses to set the virtual source.
            uint index = Manager.CreateVirtualOSA(model.GetInstrumentType(), model.GetInstrumentSeries());
            configureSource(Manager, index);
            Device = Manager.GetActive<IAcquisitionDevice>();
            var spectrumDevice = (IMultipleChannelSpectrumDevice)Device;
            ushort channel = spectrumDevice.GetDefaultWriteChannel(DisplayView.Spectrum);
            Traces.GetTrace(0).SetToWrite(spectrumDevice.GetSerial(), channel, spectrumDevice.GetChannelIdentifier(channel), string.Empty);
            ((ISpectrumAcquiringDevice)Device).OnRetrievedSpectrum += OnRetrievedSpectrum;
        }

        private void OnRetrievedSpectrum(object sender, NewMeasurementEventArgs e)
        {
            try
            {
                var device = (IMultipleChannelSpectrumDevice)e.Device;
                var buffer = new TraceData_Spectrum();
                // A channel index equal to the maximum channel count selects the stitched
                // spectrum; any other index reads that OSA channel directly.
                if (new SystemSettings().MaxNumberOfChannels() == e.ChannelIndex)
                {
                    device.GetStitchedSpectrum(buffer);
                }
                else
                {
                    device.OSAChannels[e.ChannelIndex].GetSpectrum(buffer);
                }
                // RegisterNewData's return value is added with Interlocked, so concurrent handler
                // calls and test reads see a consistent count.
                Interlocked.Add(ref TraceUpdates, Traces.RegisterNewData(buffer.GetSpectrum(), Settings.DisplayedUnits(DisplayView.Spectrum)));
                Interlocked.Increment(ref SpectraRegistered);
            }
            catch (Exception ex)
            {
                // Storing the exception surfaces it in the test's Assert.Null instead of losing it
                // inside the device's event call.
                Failure = ex;
            }
        }

        /// <summary>
        /// One narrow laser line of amplitude 1 at 780 nm.
        /// </summary>
        public static VirtualSpectrometerConfiguration Laser780()
        {
            var laser = new VirtualSpectrometerConfiguration(4);
            laser.centerWavelength_nm[0] = 780.0;
            // Gives a width of 780 × 780 × 1e-10 = 6.084e-5 nm, a very narrow line.
            laser.fwhm_nm[0] = 780.0 * 780.0 * 1e-10;
            laser.peakAmplitude[0] = 1;
            laser.peakNum = 1;
            return laser;
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // Polls every 20 ms for up to 20 seconds; the final call lets a condition that turns
            // true right at the deadline still pass.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
            return condition();
        }

        public void Dispose()
        {
            // The acquisition is cancelled first, so no spectrum arrives while the device is
            // closed.
            if (Device.IsRunningAcquisition())
            {
                Device.CancelAcquisition();
            }
            // Closing the device frees its index among the eight the library holds.
            ((IDisposable)Device).Dispose();
        }
    }

    /// <summary>
    /// Sharing the xUnit collection keeps these tests from running in parallel with the other tests
    /// that use the device library.
    /// </summary>
    [Collection("RalleLin")]
    public class VirtualOsaAcquisitionTests
    {
        /// <summary>
        /// Trace 0 shows the spectrum in the displayed x unit of the settings (vacuum wavelength by
        /// default), with its maximum at the source line.
        /// </summary>
        private static void AssertLineInDisplayedTrace(VirtualOsaBench bench, double wavelength_nm)
        {
            Assert.True(VirtualOsaBench.WaitFor(() => bench.TraceUpdates > 0), "no spectrum was written into the trace");
            ISpectrum displayed = bench.Traces.GetTrace(0).data.GetDisplayedSpectrum();
            Assert.Equal(Unit.nmVac, bench.Settings.xAxisUnit.ToInt());
            Assert.Equal(Unit.nmVac, displayed.xAxisUnit.ToInt());
            // The x value at the index of the largest intensity must lie within 0.1 nm of the
            // source line.
            double peak = displayed.GetXAtIndex(displayed.Value.IndexOf(displayed.Value.Max()));
            Assert.InRange(peak, wavelength_nm - 0.1, wavelength_nm + 0.1);
        }

        [Fact]
        public void SingleAcquisitionOfAVirtualRedstoneLaserLandsInTheWriteTrace()
        {
            using (var bench = new VirtualOsaBench("Redstone305", (manager, index) => manager.ConfigureVirtualOSA300(index, "Laser (1532.8323 nm)")))
            {
                // The start call returns an int status, compared with the SUCCESS flag cast to
                // int.
                Assert.Equal((int)FTSFlag.SUCCESS, bench.Device.StartSingleAcquisition());

                Assert.True(VirtualOsaBench.WaitFor(() => !bench.Device.IsRunningAcquisition()), "the single acquisition did not end");
                Assert.Null(bench.Failure);
                AssertLineInDisplayedTrace(bench, 1532.8323);
            }
        }

        [Fact]
        public void SingleAcquisitionOfAVirtualOsa20xLaserLandsInTheWriteTrace()
        {
            var laser = VirtualOsaBench.Laser780();
            using (var bench = new VirtualOsaBench("OSA202C", (manager, index) => manager.ConfigureVirtualOSA(index, laser)))
            {
                Assert.Equal((int)FTSFlag.SUCCESS, bench.Device.StartSingleAcquisition());

                Assert.True(VirtualOsaBench.WaitFor(() => !bench.Device.IsRunningAcquisition()), "the single acquisition did not end");
                Assert.Null(bench.Failure);
                AssertLineInDisplayedTrace(bench, 780.0);
            }
        }

        [Fact]
        public void RepeatedAcquisitionKeepsWritingTheTraceUntilItIsStopped()
        {
            using (var bench = new VirtualOsaBench("Redstone305", (manager, index) => manager.ConfigureVirtualOSA300(index, "Blackbody (1500K)")))
            {
                Assert.Equal((int)FTSFlag.SUCCESS, bench.Device.StartContinuousAcquisition());
                Assert.True(bench.Device.IsRunningContinuousAcquisition());

                // At least three trace updates show that the continuous run kept writing after the
                // first spectrum.
                Assert.True(VirtualOsaBench.WaitFor(() => bench.TraceUpdates >= 3), "the trace was written fewer than three times");
                bench.Device.CancelAcquisition();

                Assert.False(bench.Device.IsRunningAcquisition());
                Assert.Null(bench.Failure);
                // The first pause lets a handler already in progress finish; the second checks
                // that nothing more was registered once the count is read.
                Thread.Sleep(300);
                int afterStop = bench.SpectraRegistered;
                Thread.Sleep(300);
                Assert.Equal(afterStop, bench.SpectraRegistered);
            }
        }
    }
}
