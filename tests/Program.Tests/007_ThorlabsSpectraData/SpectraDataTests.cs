/*
 * Each test runs one job of the spectra data library on a small hand-built object and checks the
 * exact output, whether that is CSV text, shifted metadata rows, wavelength-keyed maps, chart
 * ranges and tables, the laser driver's working points or a failed launch. No test depends on
 * another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Analysis;
using Thorlabs.SpectraData.Calibration;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.SpectraData.Process;
using Thorlabs.SpectraData.Spectrometer;
using Xunit;

namespace Program.Tests.SpectraDataTests
{
    /// <summary>
    /// Jobs of the spectra data library: CSV exports, the chart's spectra, the laser scan record
    /// and the launch of an external program.
    /// </summary>
    public class SpectraDataTests
    {
        [Fact]
        public void ReferenceCsvExportKeepsTheFingerprintSpectrumWithoutALamp()
        {
            var reference = new Reference
            {
                Wavelengths = new[] { 800.0, 801.0, 802.0 },
                WavenumbersFngrPrntR = new[] { 620.0, 635.0, 650.0 },
                RefRamanFngrPrntR = new[] { 10.0, 20.0, 30.0 }
            };
            // A GUID in the name keeps concurrent runs apart, and the finally block deletes the
            // file even when an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), "ref-" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                Assert.True(ToolValidation.SerializeTextual_CSV(reference, file, out string message), message);

                var lines = File.ReadAllLines(file);
                // No lamp spectrum is set, yet the SpectralLamp column stays in the header and the
                // checked rows write 0 for it. Values print without a decimal part, so 800.0
                // becomes 800.
                Assert.Equal("Wavelengths,SpectralLamp,Wavenumbers_FingerprintRegion,Standard_FingerprintRegion", lines[0]);
                Assert.Equal(new[] { "800", "0", "620", "10" }, lines[1].Split(','));
                Assert.Equal(new[] { "802", "0", "650", "30" }, lines[3].Split(','));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MeasurementCsvWithoutHeaderHoldsOnlyDataRows()
        {
            var measurement = new RamanSpectra
            {
                MixtureFngrPrntR = new Mixture
                {
                    Wavenumbers = new[] { 600, 601 },
                    Fingerprint = new[] { 5.0, 6.0 },
                    WithBaseline = new[] { 7.0, 8.0 }
                }
            };
            uint columns = 0;

            // Passing false yields only data rows: each wavenumber, then its fingerprint and
            // with-baseline values. The columns counter is passed by reference but not checked.
            var lines = measurement.GetTextualRepresentation_CSV(false, ref columns).ToString()
                .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(new[] { "600,5,7", "601,6,8" }, lines);
        }

        [Fact]
        public void MeasurementCsvAlignsCompoundRowsOnAnAxisThatStepsByTwo()
        {
            var measurement = new RamanSpectra
            {
                MixtureFngrPrntR = new Mixture
                {
                    Wavenumbers = new[] { 400, 402, 404, 406, 408 },
                    Fingerprint = new[] { 1.0, 2.0, 3.0, 4.0, 5.0 },
                    WithBaseline = new[] { 11.0, 12.0, 13.0, 14.0, 15.0 },
                    CompoundWavenumbers = new[] { 404, 406, 408, 410 },
                    Compound = new[] { 30.0, 40.0, 50.0, 60.0 },
                    Components = new List<Substance> { new Substance { Name = "A" } },
                    CompoundComponents = new List<double[]> { new[] { 3.0, 4.0, 5.0, 6.0 } }
                }
            };
            uint columns = 0;

            var lines = measurement.GetTextualRepresentation_CSV(false, ref columns).ToString()
                .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            // Rows exist only for wavenumbers on both axes: 400 and 402 have no compound value,
            // and 410 has no fingerprint value. Row 404 takes index 2 of the main arrays (3, 13)
            // and index 0 of the compound arrays (30, and 3 for component A).
            Assert.Equal(new[] { "404,3,13,30,3", "406,4,14,40,4", "408,5,15,50,5" }, lines);
        }

        [Fact]
        public void HorizontalOffsetOfMetadataExtrapolatesEveryRow()
        {
            var aperture = new CodedAperture { ImageWidth = 4, OffsetHorizontal = 1 };
            var metadata = Enumerable.Range(0, 4).Select(_ => new[] { 0.0, 1.0, 2.0, 3.0 }).ToArray();

            // With offset 1, each row shifts by one sample and the first value is extrapolated
            // along the row's slope, so 0, 1, 2, 3 becomes -1, 0, 1, 2.
            var corrected = aperture.ApplyOffsetHorizontal(metadata);

            Assert.All(corrected, row => Assert.Equal(new[] { -1.0, 0.0, 1.0, 2.0 }, row));
        }

        [Fact]
        public void EachInstrumentSpectrumOfAScanPairsItsOwnIntensities()
        {
            var spectrum = new Spectrum
            {
                WavelengthsOrig = new[] { 800.0, 801.0 },
                IntensitySmoothed = new[] { 5.0, 6.0 },
                IntensityCorrected = new[] { 7.0, 8.0 }
            };

            // All three maps are keyed by WavelengthsOrig. The amplitude-corrected map multiplies
            // the corrected intensity by the factor at the same index: 8 × 2 = 16.
            Assert.Equal(6.0, spectrum.GetXYdata_Original_Spectrograph()[801.0]);
            Assert.Equal(8.0, spectrum.GetXYdata_Original_Corrected()[801.0]);
            Assert.Equal(16.0, spectrum.GetXYdata_Original_AmplitudeCorrected(new[] { 2.0, 2.0 })[801.0]);
        }

        [Fact]
        public void DynamicRangeOfARegionWhoseMeasuredSeriesHasNoPointsYetComesFromTheFittedSeries()
        {
            var chart = new SpectraOnChart();
            chart.SpectraData.Add(new SpectrumSeries(SpectrumSeriesCategory.MeasuredFngrPrntR)
                { Wavenumbers = new double[0], Intensities = new double[0] }, (int)SpectrumSeriesCategory.MeasuredFngrPrntR);
            chart.SpectraData.Add(new SpectrumSeries(SpectrumSeriesCategory.FittedFngrPrntR)
                { Wavenumbers = new[] { 600.0, 601.0 }, Intensities = new[] { 2.0, 5.0 } }, (int)SpectrumSeriesCategory.FittedFngrPrntR);

            // The measured series of region 1 is empty, so the range comes from the fitted series.
            // Its maximum, 5, is the upper bound, but the lower bound is 0 rather than its minimum
            // of 2.
            Assert.Equal(Tuple.Create(0.0, 5.0), chart.GetDynamicRange(1));
        }

        [Fact]
        public void CurvesAddedInOneBatchAreInTheTransposedTable()
        {
            var chart = new SpectraOnChart();
            chart.SpectraData.Add(new SpectrumSeries(SpectrumSeriesCategory.Measured)
                { Wavenumbers = new[] { 600.0, 601.0 }, Intensities = new[] { 2.0, 5.0 } }, (int)SpectrumSeriesCategory.Measured);

            // The curve is added inside a BeginUpdate/EndUpdate batch. After EndUpdate the
            // transposed table must exist, indexed by wavenumber and then by series category.
            chart.Curves.BeginUpdate();
            chart.Curves.Add(0, (int)SpectrumSeriesCategory.Measured);
            chart.Curves.EndUpdate();

            Assert.NotNull(chart.Transpose);
            Assert.Equal(5.0, chart.Transpose[601.0][(int)SpectrumSeriesCategory.Measured]);
        }

        [Fact]
        public void ScanPointAfterLoadingAStoredScanReplacesItsOwnPoint()
        {
            var driver = new TECDriver();
            driver.AddWorkingPointFromScan(false, 800, 1.0, out _, out _);
            driver.AddWorkingPointFromScan(false, 900, 1.5, out _, out _);

            // Assigning both arrays acts as a loaded scan. The next point at a current already
            // present (1100) must overwrite its power, 3.0 becoming 3.5, rather than add a fourth
            // entry.
            driver.CurrentControl = new[] { 1000, 1100, 1200 };
            driver.PowerOutput = new[] { 2.0, 3.0, 4.0 };
            driver.AddWorkingPointFromScan(false, 1100, 3.5, out _, out _);

            Assert.Equal(new[] { 1000, 1100, 1200 }, driver.CurrentControl);
            Assert.Equal(new[] { 2.0, 3.5, 4.0 }, driver.PowerOutput);
        }

        [Fact]
        public async Task LaunchOfAMissingProgramFailsTheWaitInsteadOfHanging()
        {
            string missing = Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N"));
            using (var launcher = new ProcessLaunchAndRead(new LaunchParam(missing)))
            {
                var run = launcher.Process_StartAndWait_Async();

                // WhenAny returns whichever task ends first, so Assert.Same fails if the launch is
                // still running after 10 seconds. The awaited run must then throw
                // SpectrometerException and leave the launcher not busy.
                Assert.Same(run, await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(10))));
                await Assert.ThrowsAsync<SpectrometerException>(() => run);
                Assert.False(launcher.IsBusy);
            }
        }
    }
}
