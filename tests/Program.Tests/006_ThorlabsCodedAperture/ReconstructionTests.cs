/*
 * Builds a complete coded aperture job in a temporary folder: a synthetic camera image, a CSV
 * calibration set and a serialized Raman excitation. It runs the ReconstructionService and
 * Reconstruction steps on that job and checks where the reconstructed line lands. RunDemo owns the
 * folder and the process current directory for one job; it puts the directory back and deletes the
 * folder even when a check fails, while WriteCalibration and WriteImage only fill the folder. The
 * remaining tests drive CodedApertureImage directly on an eight-pixel line to check tilt
 * correction, background and dark subtraction, and hot pixel replacement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Thorlabs.CodedAperture;
using Thorlabs.CodedAperture.Demo;
using Thorlabs.SpectraData.Calibration;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.SpectraData.Spectrometer;
using Xunit;
using CodedApertureImage = Thorlabs.CodedAperture.Image;

namespace Program.Tests.CodedApertureTests
{
    /// <summary>
    /// The demo job: a camera image file and a CSV calibration folder, both made here, turned into
    /// a spectrum. The mask has four orders (one of them the blank central one), one sensor row
    /// each; the reference axis runs from 790 nm in 0.2 nm steps over 1024 columns.
    /// </summary>
    public class ReconstructionTests
    {
        private const int Width = 1024;
        private const int Height = 2160;
        private const int DarkRows = 8;
        /// <summary>
        /// The Gaussian line of WriteImage is centred on this column, which maps to 790 + 0.2 * 400
        /// = 870 nm.
        /// </summary>
        private const int PeakColumn = 400;

        private static double WavelengthOfColumn(int column) => 790 + 0.2 * column;

        private static void WriteCalibration(string folder, string rowFit)
        {
            string reconstruct = Directory.CreateDirectory(Path.Combine(folder, "Reconstruct")).FullName;
            string spectra = Directory.CreateDirectory(Path.Combine(folder, "Spectra")).FullName;
            string excitation = Directory.CreateDirectory(Path.Combine(folder, "Excitation")).FullName;

            File.WriteAllLines(Path.Combine(reconstruct, "ImageSize.csv"), new[] { "CalibrationScriptVersion;1", "CalibrationDate;2024-01-01" });
            // Sixteen zero values under a two-line header.
            File.WriteAllLines(Path.Combine(reconstruct, "AlignAdjust.csv"), new[] { "Shift", "px" }.Concat(Enumerable.Repeat("0", 16)));
            // The third row is all zeros, which is the blank central order, while InvertedMask
            // below is the full identity.
            File.WriteAllLines(Path.Combine(reconstruct, "BinaryMask.csv"), new[] { "Mask", "S4TEST", "Order", "1;0;0;0", "0;1;0;0", "0;0;0;0", "0;0;0;1" });
            File.WriteAllLines(Path.Combine(reconstruct, "InvertedMask.csv"), new[] { "Inverted", "Mask", "-", "1;0;0;0", "0;1;0;0", "0;0;1;0", "0;0;0;1" });
            File.WriteAllLines(Path.Combine(reconstruct, "MaskRows.csv"), new[] { "0;0", "1;1", "2;2", "3;3" });
            File.WriteAllLines(Path.Combine(reconstruct, "FitCoeff.csv"), new[] { "Fit", "Coefficients", "-" }.Concat(Enumerable.Repeat(rowFit, 4)));
            // Width lines of wavelength;1, one per column, giving a flat response. The invariant
            // culture keeps the decimal point, as in 790.2, whatever the machine's locale.
            File.WriteAllLines(Path.Combine(spectra, "NistSrm2241.csv"), new[] { "NIST", "Wavelength;Response", "-" }
                .Concat(Enumerable.Range(0, Width).Select(i => string.Format(CultureInfo.InvariantCulture, "{0};1", WavelengthOfColumn(i)))));

            // The 785 nm primary wavelength is the one AssertTheLineAtItsRamanShift uses to
            // compute the expected shift.
            var raman = new Raman
            {
                ExcitationSource = new Excitation
                {
                    PrimaryWavelength = 785, PrimaryIntensityRatio = 1, PrimaryPower = 100,
                    SecondaryWavelength = 680, SecondaryIntensityRatio = 1, SecondaryPower = 100
                }
            };
            using (var stream = File.Create(Path.Combine(excitation, "Raman.xml")))
                new XmlSerializer(typeof(Raman)).Serialize(stream, raman);
        }

        /// <summary>
        /// Dark rows read 40 counts with a little read noise; the mask rows add a flat 100 and a
        /// line at PeakColumn.
        /// </summary>
        private static void WriteImage(string path)
        {
            // 1024 * 2160 = 2,211,840 pixels, written row by row.
            var pixels = new ushort[Width * Height];
            for (int row = 0; row < Height; row++)
                for (int column = 0; column < Width; column++)
                {
                    // The noise term runs from 0 to 4, so the dark rows read 40 to 44.
                    double value = 40 + (row * 7 + column * 3) % 5;
                    // Only rows 8 to 11, the four rows after the dark ones, carry the signal. At
                    // column 400 the exponential is 1, so those pixels reach 1640 to 1644.
                    if (row >= DarkRows && row < DarkRows + 4)
                        value += 100 + 1500 * Math.Exp(-0.5 * Math.Pow((column - PeakColumn) / 2.0, 2));
                    // The ushort cast drops the fraction of the Gaussian tail.
                    pixels[row * Width + column] = (ushort)value;
                }
            // BinaryWriter stores each pixel as two little-endian bytes without a header,
            // 4,423,680 bytes in all.
            using (var writer = new BinaryWriter(File.Create(path)))
                foreach (var pixel in pixels) writer.Write(pixel);
        }

        /// <summary>
        /// Runs the demo job on the image for each given laser (0 primary, 1 secondary) with the
        /// given row fit (shift;c0;c1) and hands the measurement to the check.
        /// </summary>
        private static void RunDemo(string rowFit, int[] lasers, Action<Measurement> check)
        {
            // The "N" format gives 32 hex digits without hyphens, so each run works in its own
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "ca-" + Guid.NewGuid().ToString("N"));
            string previous = Environment.CurrentDirectory;
            try
            {
                WriteCalibration(Path.Combine(folder, "calibration"), rowFit);
                Directory.CreateDirectory(Path.Combine(folder, "Reconstruction"));
                // The image goes under Reconstruction, using the file name
                // ReconstructionService.s_imageBin.
                WriteImage(Path.Combine(folder, "Reconstruction", ReconstructionService.s_imageBin));
                // Switched only after every file exists.
                Environment.CurrentDirectory = folder;

                // Runs in this order: initialize, load the calibration from the CSV folder, then
                // for each laser process the image and reconstruct it into the same measurement.
                ReconstructionService.InitializeEnvironment();
                var calibration = ReconstructionService.UploadCalibrationCSV(Path.Combine(folder, "calibration"));
                var measurement = new Measurement(calibration, folder, false, Guid.NewGuid(), Guid.NewGuid())
                {
                    Spectra = new List<Spectrum>(),
                    Images = new List<CodedApertureImage>(),
                    AcquisitionTime = new double[2]
                };

                foreach (int laser in lasers)
                {
                    CodedApertureImage image = ReconstructionService.GetImageProcessed(calibration, laser);
                    // Every laser must report success before the check sees the measurement.
                    Assert.True(new Reconstruction(calibration, null).GetSpectrumFromMaskArea(measurement, image, laser));
                }
                check(measurement);
            }
            finally
            {
                // Restoring the directory first keeps the process from sitting inside the folder
                // it deletes.
                Environment.CurrentDirectory = previous;
                Directory.Delete(folder, true);
            }
        }

        private static void AssertTheLineAtItsRamanShift(Measurement measurement)
        {
            var spectrum = measurement.Spectra.Single();
            // Array.IndexOf returns the first column holding the maximum.
            int strongest = Array.IndexOf(spectrum.IntensityClean, spectrum.IntensityClean.Max());
            // 1e7 / 785 - 1e7 / 870 ≈ 12738.9 - 11494.3 ≈ 1244.6 cm⁻¹, and the assertion below
            // allows ±10.
            double expectedShift = 1e7 / 785 - 1e7 / WavelengthOfColumn(PeakColumn);
            Assert.InRange(spectrum.Wavenumbers[strongest], expectedShift - 10, expectedShift + 10);
            // The line must exceed ten times the magnitude of the first clean point, so it stands
            // clearly above the baseline.
            Assert.True(spectrum.IntensityClean[strongest] > 10 * Math.Abs(spectrum.IntensityClean.First()));
        }

        [Fact]
        public void DemoReconstructsTheLineOfTheImageAtItsRamanShift()
        {
            // With c0 at 0.5 instead of 0, source positions fall half a pixel off the whole pixels
            // that the next test uses.
            RunDemo("0;0.5;1", new[] { 0 }, AssertTheLineAtItsRamanShift);
        }

        [Fact]
        public void DemoReconstructsTheLineWhenTheRowFitMapsColumnsOntoWholePixels()
        {
            // Source position = column, so every corrected column takes one source pixel whole.
            RunDemo("0;0;1", new[] { 0 }, AssertTheLineAtItsRamanShift);
        }

        [Fact]
        public void StitchedFingerprintOfBothLasersHoldsTheBaselineCorrectedIntensities()
        {
            // Both lasers write into one measurement, so the fingerprint and the stitched range
            // can be compared.
            RunDemo("0;0.5;1", new[] { 0, 1 }, measurement =>
            {
                var fingerprint = measurement.Mixture[TypeSpectralRange.FINGERPRINT];
                var stitched = measurement.Mixture[TypeSpectralRange.UNDEFINED];

                // The stitched arrays are longer, and their leading part must equal the
                // fingerprint values exactly.
                Assert.Equal(fingerprint.Fingerprint, stitched.Fingerprint.Take(fingerprint.Fingerprint.Length));
                Assert.Equal(fingerprint.WithBaseline, stitched.WithBaseline.Take(fingerprint.WithBaseline.Length));
            });
        }

        /// <summary>
        /// Eight rising values, so any shift or subtraction shows up as an exact difference.
        /// </summary>
        private static readonly ushort[] Line = { 100, 101, 102, 103, 104, 105, 106, 107 };

        [Fact]
        public void TiltCorrectionIsAppliedOnceToAWideRangeImageAndToItsClone()
        {
            // A 16-bit camera with a 65535 range whose pixels all stay below 32768.
            var alignment = new Thorlabs.SpectraData.Calibration.CodedAperture { ImageWidth = Line.Length, ImageHeight = 1, OffsetHorizontal = 1 };
            var image = new CodedApertureImage(Line, 1, (ushort)Line.Length, 65535, null, DateTime.Now, DateTime.Now);

            image.ProcessWithSaturationCheck_1D(alignment);
            // OffsetHorizontal 1 moves each pixel one place left and leaves 0 in the last place.
            Assert.Equal(new uint[] { 101, 102, 103, 104, 105, 106, 107, 0 }, image.LineArea);

            var clone = (CodedApertureImage)image.Clone();
            clone.ProcessWithSaturationCheck_1D(alignment);
            // The clone must match the image, not come out shifted a second time to 102 … 107, 0,
            // 0.
            Assert.Equal(image.LineArea, clone.LineArea);
        }

        [Fact]
        public void BackgroundOfA32BitImageAndAGivenDarkLevelAreSubtractedFromTheLine()
        {
            // Pixels read 500 to 507 and the background reads 400 everywhere, so the subtraction
            // leaves exactly 100 to 107.
            var image = new CodedApertureImage(Line.Select(x => (uint)x + 400), 1, (ushort)Line.Length, 4095, null, DateTime.Now, DateTime.Now);
            var background = new CodedApertureImage(Line.Select(x => 400u), 1, (ushort)Line.Length, 4095, null, DateTime.Now, DateTime.Now);
            Assert.True(image.SubtractImage(background));
            image.ProcessWithSaturationCheck_1D(null);
            Assert.Equal(Line.Select(x => (double)x), image.LineAreaClean);

            var dark = new CodedApertureImage(Line, 1, (ushort)Line.Length, 4095, null, DateTime.Now, DateTime.Now);
            // The dark level of 40 turns 100 … 107 into 60 … 67.
            dark.ProcessWithSaturationCheck_1D(null, 0, 40);
            Assert.Equal(Line.Select(x => x - 40.0), dark.LineAreaClean);
        }

        [Fact]
        public void SingleHotPixelOfTheMapIsReplacedByTheMeanOfItsNeighbours()
        {
            ushort[] pixels = Line.ToArray();
            // Pixel 3 normally reads 103.
            pixels[3] = 900;
            var image = new CodedApertureImage(pixels, 1, (ushort)pixels.Length, 4095, null, DateTime.Now, DateTime.Now);

            // The map entry (0, 3) means row 0, column 3, and the return value of 1 counts the
            // pixels replaced.
            Assert.Equal(1, image.EliminateHotPixels_1D(new List<(uint rows, uint columns)> { (0, 3) }, out Exception exception));
            Assert.Null(exception);
            image.ProcessWithSaturationCheck_1D(null);
            // The mean of the neighbours 102 and 104 is 103, so the line comes back exactly as it
            // was.
            Assert.Equal(Line.Select(x => (uint)x), image.LineArea);
        }
    }
}
