using System;
using System.IO;
using System.Linq;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.LongTermTracking;
using RalleLin.LongTermTracking.IO;
using Xunit;

namespace Program.Tests.RalleLinTests
{
    /// <summary>
    /// Traces made for the analyses: evenly spaced points with values given per point, and the
    /// input data the main window hands every analysis.
    /// </summary>
    internal static class AnalysisTraces
    {
        public static FTSpectrum Spectrum(Unit xUnit, Unit yUnit, SpectrumType type, double xMin, double xMax, uint length, Func<int, double> value)
        {
            var spectrum = new FTSpectrum(length, false, false);
            spectrum.Length = length;
            spectrum.Type = type;
            spectrum.xAxisUnit = xUnit;
            spectrum.yAxisUnit = yUnit;
            spectrum.XMin = xMin;
            spectrum.XMax = xMax;
            for (int i = 0; i < length; i++)
            {
                spectrum.Value[i] = (float)value(i);
            }
            spectrum.UpdateYLimits();
            return spectrum;
        }

        /// <summary>
        /// Gaussian of height 1 around the point centre, fwhm points wide at half height.
        /// </summary>
        public static double Line(int i, double centre, double fwhm)
        {
            return Math.Exp(-4.0 * Math.Log(2.0) * (i - centre) * (i - centre) / (fwhm * fwhm));
        }

        /// <summary>
        /// A controller of the mode as the main window makes it, on the spectrum (or interferogram)
        /// in its first trace.
        /// </summary>
        public static IAnalysisController Controller(IAnalysisMode mode, ISpectrum spectrum)
        {
            var spectra = new TraceCollection(4);
            var interferograms = new TraceCollection(4);
            (spectrum.Type == SpectrumType.Interferogram ? interferograms : spectra).SetData(0, TraceDataWithArray.Wrap(spectrum));
            IAnalysisController controller = mode.NewController();
            controller.SetInputData(new AnalysisInputDataSet
            {
                settings = new SoftwareSettings(),
                SpectrumTraces = spectra,
                InterferogramTraces = interferograms,
                RawInterferogramTraces = new TraceCollection(4),
                OscilloscopeSamplingTraces = new TraceCollection(4),
                RawSpectrumTraces = new TraceCollection(4),
            });
            return controller;
        }

        public static void SetRange(IAnalysisController controller, double xMin, double xMax, Unit unit)
        {
            controller.Options.Parameters[FTSAnalysisOptions.XMin] = new PhysicalValue(xMin, unit);
            controller.Options.Parameters[FTSAnalysisOptions.XMax] = new PhysicalValue(xMax, unit);
        }
    }

    [Collection("RalleLin")]
    public class AnalysisJobsTests
    {
        private static readonly DisplayRange Shown = new DisplayRange(1500, 1600, new NanometersVacuum(), 0, 4, new MilliWatt());

        /// <summary>
        /// 0.1 nm steps from 1500 to 1600 nm: lines of 3 mW at 1545 nm and 1 mW at 1555 nm, both
        /// 1 nm wide, on a floor of 0.1 mW.
        /// </summary>
        private static FTSpectrum TwoLines()
        {
            return AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1500, 1600, 1001,
                i => 0.1 + 3 * AnalysisTraces.Line(i, 450, 10) + AnalysisTraces.Line(i, 550, 10));
        }

        [Fact]
        public void PeakTrackAutoSetupFindsBothLinesThatRiseMoreThan3dB()
        {
            FTSpectrum spectrum = TwoLines();
            IAnalysisController controller = AnalysisTraces.Controller(new PeakTrackAnalysis(), spectrum);
            controller.InitializeSettings(Shown);
            var peaks = (PeakTrackData)controller.Update();

            // The y limits are those of the shown points, and the threshold lies 15 % up.
            Assert.Equal(0.1, spectrum.YMin, 4);
            Assert.Equal(3.1, spectrum.YMax, 4);
            Assert.Equal(0.1 + 0.15 * 3.0, peaks.threshold, 4);
            Assert.Equal(3.01, peaks.minPeakHeight_dB, 6);
            Assert.Equal(2, peaks.Number);
            Assert.Equal(1545.0, peaks.peakPosition[0], 3);
            Assert.Equal(1555.0, peaks.peakPosition[1], 3);
            Assert.Equal(1545.0, peaks.centroidPosition[0], 3);
            Assert.Equal(3.1, peaks.peakLevel[0], 4);
            Assert.Equal(1.0, peaks.FWHM[0], 2);
            Assert.Equal(1.0, peaks.FWHM[1], 2);

            // In dBm, the 1 mW line rises 10 dB above the floor: found at 10 dB, not at 10.5 dB.
            FTSpectrum inDbm = TwoLines();
            new PowerdBm().ConvertSpectrumTo(inDbm);
            foreach (var (minPeakHeight, found) in new[] { (10.0, 2), (10.5, 1) })
            {
                controller = AnalysisTraces.Controller(new PeakTrackAnalysis(), inDbm);
                AnalysisTraces.SetRange(controller, 1500, 1600, new NanometersVacuum());
                controller.Options.Parameters[FTSAnalysisOptions.Threshold] = new PhysicalValue(0.5, new MilliWatt());
                controller.Options.Parameters[FTSAnalysisOptions.MinStrength] = new PhysicalValue(minPeakHeight, new NoUnit());
                Assert.Equal(found, ((PeakTrackData)controller.Update()).Number);
            }
        }

        [Fact]
        public void PeakTrackOfADbmTraceKeepsItsBaselineWhenShownInMilliwatts()
        {
            // In dBm the floor of 0.1 mW next to the lines is -10 dBm; shown in mW it is 0.1 mW.
            FTSpectrum inDbm = TwoLines();
            new PowerdBm().ConvertSpectrumTo(inDbm);
            IAnalysisController controller = AnalysisTraces.Controller(new PeakTrackAnalysis(), inDbm);
            AnalysisTraces.SetRange(controller, 1500, 1600, new NanometersVacuum());
            controller.Options.Parameters[FTSAnalysisOptions.Threshold] = new PhysicalValue(0.5, new MilliWatt());
            var peaks = (PeakTrackData)controller.Update();
            Assert.Equal(2, peaks.Number);
            Assert.Equal(-10.0, peaks.baselineLevel[0], 2);

            peaks.SetYAxisUnit(new MilliWatt());

            Assert.Equal(0.1, peaks.baselineLevel[0], 4);
            Assert.Equal(3.1, peaks.peakLevel[0], 3);
        }

        /// <summary>
        /// A peak track that finds no peak, streamed live by a long-term test, still writes one
        /// cell under each column name of its header, so the columns after it keep their names.
        /// </summary>
        [Fact]
        public void LongTermStreamOfAPeakTrackThatFindsNoPeakKeepsACellUnderEachName()
        {
            IAnalysisController controller = AnalysisTraces.Controller(new PeakTrackAnalysis(), TwoLines());
            AnalysisTraces.SetRange(controller, 1500, 1600, new NanometersVacuum());
            // Above both lines, so no peak is found.
            controller.Options.Parameters[FTSAnalysisOptions.Threshold] = new PhysicalValue(5, new MilliWatt());
            var monitor = new AnalysisResultMonitor(controller.Mode().NewResult(), controller, false);
            monitor.Setup(monitor.GetPossibleParameters().Where(p => p.Description == "Peak Position" || p.Description == "Peak Level").ToArray(), "Trace A");
            var longTermTest = new LongTermTest();
            longTermTest.EnableStreamToDisk(new LongTermFileStreamOptions { ColumnSeparator = ";", NewLine = "\n", Directory = string.Empty });

            Assert.Equal(0, ((PeakTrackData)controller.Update()).Number);
            monitor.Update(controller);
            var written = new StringWriter();
            longTermTest.UpdateOutputStream(written, monitor);

            // The monitor's name, the column names, then the row of the analysis.
            string[] lines = written.ToString().Split('\n');
            Assert.Equal(4, lines[1].Split(';').Length);
            Assert.Equal(4, lines[2].Split(';').Length);
        }

        [Fact]
        public void FilteredOfflineTimeSeriesKeepsEachValueWithItsTime()
        {
            DateTime start = new DateTime(2024, 1, 15);
            var series = new OfflineTimeSeries(new[] { start, start.AddSeconds(1), start.AddSeconds(2) }, new[] { 1.0, double.PositiveInfinity, 3.0 });

            // The filter drops the infinite value taken at 1 s.
            series.ApplyFilter(new TimeSeriesFilter());
            Assert.Equal(2u, series.Length);
            Assert.Equal(3.0, series.Value(1));
            Assert.Equal(2.0, series.TimeOffset(1));
            Assert.Equal(start.AddSeconds(2), series.TimeStamp(1));
        }

        [Fact]
        public void ValleyTrackAutoSetupFindsADipWithItsDepth()
        {
            // A dip from 1 mW down to 0.1 mW at 1550 nm, 1 nm wide.
            FTSpectrum spectrum = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1500, 1600, 1001,
                i => 1 - 0.9 * AnalysisTraces.Line(i, 500, 10));
            IAnalysisController controller = AnalysisTraces.Controller(new ValleyTrackAnalysis(), spectrum);
            controller.InitializeSettings(Shown);
            var valleys = (ValleyTrackData)controller.Update();

            Assert.Equal(1, valleys.Number);
            Assert.Equal(1550.0, valleys.minimumLocation[0], 3);
            Assert.Equal(0.1, valleys.minimumLevel[0], 4);
            Assert.Equal(1.0, valleys.baselineLevel[0], 4);
            Assert.Equal(0.9, valleys.depth[0], 4);
            Assert.Equal(10.0, valleys.depth_dB[0], 3);
        }

        [Fact]
        public void PowerIsTheSumOfTheBinsInRange()
        {
            // A line of 0.4458 mW over bins of 0.1 nm.
            double sum = Enumerable.Range(0, 1001).Sum(i => AnalysisTraces.Line(i, 500, 10));
            FTSpectrum spectrum = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1500, 1600, 1001,
                i => 0.4458 * AnalysisTraces.Line(i, 500, 10) / sum);
            IAnalysisController controller = AnalysisTraces.Controller(new PowerAnalysis(), spectrum);
            AnalysisTraces.SetRange(controller, 1540, 1560, new NanometersVacuum());
            var power = (PowerData)controller.Update();

            Assert.True(string.IsNullOrEmpty(power.ErrorMessage), power.ErrorMessage);
            Assert.Equal(0.4458, power.Power.value, 5);
            Assert.Equal(Unit.mW, power.Power.unit.ToInt());
        }

        [Fact]
        public void PowerKeepsABinOnTheUpperEdgeOfTheRange()
        {
            // 0.1 nm bins: 0.2 mW at 1545.0 nm and 0.3 mW at 1545.1 nm, nothing elsewhere.
            FTSpectrum spectrum = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1544, 1546, 21,
                i => 10 == i ? 0.2 : 11 == i ? 0.3 : 0);
            IAnalysisController controller = AnalysisTraces.Controller(new PowerAnalysis(), spectrum);
            AnalysisTraces.SetRange(controller, 1545.0, 1545.1, new NanometersVacuum());
            var power = (PowerData)controller.Update();

            Assert.True(string.IsNullOrEmpty(power.ErrorMessage), power.ErrorMessage);
            Assert.Equal(0.5, power.Power.value, 5);
        }

        [Fact]
        public void OsnrIs20dBOnNanometreAndWavenumberTraces()
        {
            // 0.01 nm bins: a line of 0.1 mW at 1550 nm on 1e-4 mW of noise per bin, which is
            // 1e-3 mW (-30 dBm) in 0.1 nm.
            FTSpectrum inNm = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1549, 1551, 201,
                i => 1e-4 + 0.1 * AnalysisTraces.Line(i, 100, 3));
            // The auto setup of the peaks widens the range to 32 resolution widths.
            inNm.Resolution = 0.05;
            FTSpectrum inWavenumbers = inNm.Clone() as FTSpectrum;
            new Wavenumbers().ConvertSpectrumTo(inWavenumbers);
            foreach (FTSpectrum spectrum in new[] { inNm, inWavenumbers })
            {
                var osnr = (OSNRData)AnalysisTraces.Controller(new OSNRAnalysis(), spectrum).Update();

                Assert.True(string.IsNullOrEmpty(osnr.ErrorMessage), osnr.ErrorMessage);
                Assert.Equal(1, osnr.Number);
                Assert.Equal(20.0, osnr.OSNR_dB[0], 2);
                Assert.Equal(-10.0, osnr.Power_dBm[0], 2);
                Assert.Equal(-30.0, osnr.Noise_dBm[0], 2);
                Assert.Equal(-40.0, osnr.NA_Level[0], 2);
            }
        }

        [Fact]
        public void OrrOfALineWithASideLine30dBDown()
        {
            // 0.01 nm steps: 1 mW at 1550 nm, 1e-3 mW 50 GHz away at 1550.4 nm, 1e-7 mW floor.
            FTSpectrum spectrum = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1530, 1570, 4001,
                i => 1e-7 + AnalysisTraces.Line(i, 2000, 4) + 1e-3 * AnalysisTraces.Line(i, 2040, 4));
            var orr = (ORRData)AnalysisTraces.Controller(new ORRAnalysis(), spectrum).Update();

            // From 25 GHz out the side line is the largest value, from 100 GHz out the floor.
            Assert.Equal(4, orr.Levels.Count);
            Assert.Equal(30.0, orr.Levels[0], 2);
            Assert.Equal(70.0, orr.Levels[1], 2);
            Assert.Equal(1550.0, orr.Plotpoints[0].x, 3);
        }

        [Fact]
        public void WavelengthMeterAndCoherenceLengthOfAnInterferogram()
        {
            // 1550 nm under a Gaussian envelope 0.02 cm wide at half height, sampled every 1e-5 cm.
            const uint length = 8192;
            const double step = 1e-5, envelope = 0.02;
            FTSpectrum interferogram = AnalysisTraces.Spectrum(new Centimeter(), new NoUnit(), SpectrumType.Interferogram, -step * length / 2, step * (length / 2 - 1), length,
                i => Math.Cos(2 * Math.PI * 1e7 / 1550 * step * (i - length / 2)) * AnalysisTraces.Line(i, length / 2, envelope / step));
            interferogram.SamplingDistance_cm_vac = step;

            var wavelength = (WavelengthMeterData)AnalysisTraces.Controller(new WavelengthMeterAnalysis(), interferogram).Update();
            Assert.True(string.IsNullOrEmpty(wavelength.ErrorMessage), wavelength.ErrorMessage);
            Assert.Equal(1550.0, new NanometersVacuum().ConvertValueTo(wavelength.wavelengthMeterValue).value, 1);

            var coherence = (CoherenceLengthData)AnalysisTraces.Controller(new CoherenceLengthAnalysis(), interferogram).Update();
            Assert.True(string.IsNullOrEmpty(coherence.ErrorMessage), coherence.ErrorMessage);
            Assert.Equal(envelope, coherence.coherenceLength.value, 4);
        }

        [Fact]
        public void PassFailTestSkipsAMaskedFirstPointAndItsControllerClonesWithTheLimits()
        {
            // A ramp 1, 3, 5, ... over 101 points from 1000 to 1100 nm whose first point is masked.
            FTSpectrum ramp = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1000, 1100, 101,
                i => 0 == i ? double.NaN : 2 * i + 1);
            IAnalysisController controller = AnalysisTraces.Controller(new PassFailTestAnalysis(), ramp);
            AnalysisTraces.SetRange(controller, 1000, 1100, new NanometersVacuum());
            controller.Options.Parameters[FTSAnalysisOptions.YMin] = new PhysicalValue(0, new NoUnit());
            controller.Options.Parameters[FTSAnalysisOptions.YMax] = new PhysicalValue(10, new NoUnit());

            // The smallest valid value, 3, lies between the limits 0 and 10 of the first test.
            var result = (PassFailTestData)controller.Update();
            Assert.True(string.IsNullOrEmpty(result.ErrorMessage), result.ErrorMessage);
            Assert.True(result.MinMinYTestPassed);
            Assert.True(result.MaxMinYTestPassed);

            // The quick long-term setup works on a clone of the controller.
            IAnalysisController clone = controller.Clone();
            Assert.Equal(0.0, clone.Options.Parameters[FTSAnalysisOptions.YMin].value);
            Assert.Equal(10.0, clone.Options.Parameters[FTSAnalysisOptions.YMax].value);
        }

        [Fact]
        public void ColorAnalysisTakesASpectrumFrom380To780nm()
        {
            FTSpectrum white = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 380, 780, 401, i => 1.0);
            IAnalysisController controller = AnalysisTraces.Controller(new ColorAnalysis(), white);

            Assert.True(((TraceData_Spectrum)TraceDataWithArray.Wrap(white)).IsVisibleSpectrum());
            var color = (ColorData)controller.Update();
            Assert.True(string.IsNullOrEmpty(color.ErrorMessage), color.ErrorMessage);
        }

        [Fact]
        public void DetectorSignalAnalysisLetsTheSelectionGoToAnInstrumentWithoutInterferograms()
        {
            var manager = new DeviceManager(true);
            IAnalysisController controller = new DetectorSignalAnalysis().NewController();
            controller.SetInputData(new AnalysisInputDataSet { settings = new SoftwareSettings(), DeviceManager = manager });

            // No instrument is connected, so the rebuilt list selects none.
            manager.InitializeDevices();
            Assert.Null(manager.GetActive<ISpectrumDevice>());
        }

        /// <summary>
        /// Detector signal analysis that only records the channel refreshes the device events ask
        /// for, without running the analysis itself.
        /// </summary>
        private sealed class ChannelRefreshRecorder : DetectorSignalAnalysisController
        {
            public volatile bool Refreshed;

            public ChannelRefreshRecorder() : base(new DetectorSignalAnalysis())
            {
            }

            public override IAnalysisResult UpdateWithChannel(int channelIndex)
            {
                Refreshed = true;
                return null;
            }
        }

        [Fact]
        public void DetectorSignalAnalysisKeepsRefreshingOnOscilloscopeSamplingsAfterTheSelectionChanges()
        {
            using (var bench = new VirtualOsaBench("Redstone305", (manager, index) => manager.ConfigureVirtualOSA300(index, "Laser (1532.8323 nm)")))
            {
                var controller = new ChannelRefreshRecorder();
                controller.SetInputData(new AnalysisInputDataSet { settings = bench.Settings, DeviceManager = bench.Manager });

                bench.Manager.SetActiveInstrument((ISpectrumDevice)bench.Device);
                Assert.Equal((int)SelteTia.FTSFlag.SUCCESS, ((IOscilloscopeSamplingAcquisitionDevice)bench.Device).StartSingleOscilloscopeSamplingAcquisition());

                Assert.True(VirtualOsaBench.WaitFor(() => controller.Refreshed), "the oscilloscope sampling did not refresh the analysis");
            }
        }

        [Fact]
        public void StatisticsCountEveryPointOfTheRange()
        {
            // A ramp 1, 3, 5, ... over 101 points from 1000 to 1100 nm.
            FTSpectrum ramp = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1000, 1100, 101, i => 2 * i + 1);
            IAnalysisController controller = AnalysisTraces.Controller(new StatisticsAnalysis(), ramp);

            AnalysisTraces.SetRange(controller, 1000, 1100, new NanometersVacuum());
            Assert.Equal(101u, ((StatisticsData)controller.Update()).numberOfValues);

            AnalysisTraces.SetRange(controller, 1010, 1020, new NanometersVacuum());
            var result = (StatisticsData)controller.Update();
            Assert.Equal(11u, result.numberOfValues);
            Assert.Equal(31.0, result.mean, 6);
            Assert.Equal(41.0, result.maxValue, 6);
        }
    }
}
