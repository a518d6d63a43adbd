/*
 * Turns the cleaned mask area of an image into a spectrum and stores it in a Measurement. The
 * steps run in a fixed order, each taking the previous step's array shape: rows are shifted for
 * smile, summed per order and mixed by the calibration operator, padded to full detector width,
 * and resampled for distortion. The orders are then summed, smoothed, baseline-corrected,
 * resampled onto the chosen wavenumber axis and scaled by amplitude factors. Every table and size
 * comes from the ICalibration given at construction, with Order setting the number of per-order
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Thorlabs.SharedUtils.TraceLog;

using Thorlabs.CodedAperture.Calibration;
using Thorlabs.CodedAperture.Runner;
using Thorlabs.CodedAperture.Helpers;

using Thorlabs.SpectraData.Spectrometer;
using Thorlabs.SpectraData.Calibration;

namespace Thorlabs.CodedAperture
{
    public class Reconstruction
    {
        /// <summary>
        /// Stamped into every Spectrum this class builds.
        /// </summary>
        public const string VersionAlgorithm = "v40"; 


        /// <summary>
        /// Assigned only by the constructor; each method reads its tables at call time.
        /// </summary>
        public Thorlabs.CodedAperture.Calibration.ICalibration Calibration { get; private set; }

        /// <summary>
        /// Handed to every CodedApertureException thrown here; may be null.
        /// </summary>
        public Thorlabs.SharedUtils.TraceLog.ILogger Log { get; private set; } = null;


        /// <summary>
        /// Number of traces; sizes the Hadamard, padded and distortion-corrected arrays.
        /// </summary>
        private int Order => Calibration.Order;


        #region Constructors

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="calibration"></param>
        public Reconstruction(Thorlabs.CodedAperture.Calibration.ICalibration calibration)
            : this(calibration, null)
        {
            
        }

        /// <summary>
        /// Full constructor.
        /// </summary>
        public Reconstruction(Thorlabs.CodedAperture.Calibration.ICalibration calibration, Thorlabs.SharedUtils.TraceLog.ILogger logger)
        {
            Calibration = calibration;
            Log = logger;
        }

        #endregion /// Constructors


        #region Methods

        /// <summary>
        /// Reconstructs the spectrum from the mask area of an image and stores it in the measurement.
        /// </summary>
        /// <param name="measurement">The measurement to reconstruct the spectrum from its image</param>
        /// <param name="image">The image to get spectrum from</param>
        /// <param name="excitationSourceNumber">The excitation source number. 0 for Primary. 1 for Secondary.</param>
        /// <param name="operatorName">The name of the operator, who performs the measurment.</param>
        /// <returns><c>true</c> if the spectrum was reconstructed.</returns>
        /// <exception cref="Runner.CodedApertureException">Wrong image provided, or the reconstruction failed.</exception>
        public bool GetSpectrumFromMaskArea(Measurement measurement, Image image, int excitationSourceNumber, string operatorName = null)
        {
            /// check input image
            if (measurement == null || image == null || image.MaskAreaClean == null ||
                image.MaskAreaClean.GetLength(0) != Calibration.MaskRows.Count)
            {
                // Thrown before the try block, so it reaches the caller unwrapped. The image must
                // have exactly one row per calibration mask row.
                throw new Thorlabs.CodedAperture.Runner.CodedApertureException(Log,
                                                    Runner.CodeCodedApertureException.ReconstructionFailed, "Wrong Image provided for spectrum Reconstruction in GetSpectrumFromMaskArea");
            }
            // Every exception inside, including the CodedApertureExceptions thrown below, is
            // rewrapped at the catch as ReconstructionFailed with the original as inner exception.
            try
            {
                /// smile correction
                double[][] smileCorrected = SmileCorrection(image.MaskAreaClean);

                /// HadamardTransform
                double[][] hadamardTransformed = HadamardTransform(smileCorrected);

                /// DistortionCorrection
                double[][] extendedMatrix = new double[Order][];
                // Pads each trace to Width, starting at image.LaserCutArea. Example: Width 1000,
                // offset 40, trace 900 fills cells 40..939, and the rest stay zero. If offset plus
                // trace length exceeds Width, Array.Copy throws.
                for (int i = 0; i < Order; i++)
                {
                    extendedMatrix[i] = new double[Calibration.Width];
                    Array.Copy(hadamardTransformed[i], 0, extendedMatrix[i], image.LaserCutArea, hadamardTransformed[i].Length);
                }

                // Output rows are Width long, so the Zip below keeps all Width sums.
                double[][] interpolated = DistortionCorrection(extendedMatrix);

                /// Summarize for combining
                IEnumerable<double> summedTraces = new double[Calibration.Width];
                for (int i = 0; i < Order; i++)
                {
                    // Zip is lazy, so these sums are recomputed at each ToArray call, here for
                    // smoothing and again for IntensityRaw.
                    summedTraces = summedTraces.Zip(interpolated[i], (x, y) => x + y);
                }

                //////////////////////////////////////////////////////////////////////
                /// Convolution elimination - replacement for Deconvolution - if needed
                //////////////////////////////////////////////////////////////////////
                double[] smoothed = Interpolation.Convolution(summedTraces.ToArray(), Calibration.ConfigSmoothingKernel);

                // Only the presence of the measurement's factor is checked here; the scaling below
                // reads Calibration.AmplitudeCorrectionFactor.
                if (measurement.GetAmplitudeCorrectionFactor(-1) == null)
                {
                    throw new Thorlabs.CodedAperture.Runner.CodedApertureException(Log,
                                                    Runner.CodeCodedApertureException.ReconstructionFailed, "Amplitude Correction factor is undefined AmplitudeCorrectionFactor");
                }

                /// baseline correction
                Tuple<IEnumerable<double>, IEnumerable<double>> baselineCorrected = Calibration.RunBaselineCorrection(smoothed);

                // Item1 is the corrected signal and Item2 the estimated background. Both must
                // match the smoothed length, because each is interpolated against the same
                // ResponseNIST axis.
                if (baselineCorrected == null || baselineCorrected.Item1 == null || baselineCorrected.Item2 == null ||
                    baselineCorrected.Item1.Count() != smoothed.Length ||
                    baselineCorrected.Item1.Count() != baselineCorrected.Item2.Count())
                {
                    throw new Thorlabs.CodedAperture.Runner.CodedApertureException(Log,
                                                    Runner.CodeCodedApertureException.ReconstructionFailed, "Cannot make baseline correction for spectrum of length " + smoothed.Length);
                }

                ////////////////////////////////////////////////////
                /// Interpolate to chosen wavenumbers (linear)
                ////////////////////////////////////////////////////
                List<double> wavenumbersReconstruction = excitationSourceNumber == 0 
                    ? Calibration.PrimaryWavenumbersRange : Calibration.SecondaryWavenumbersRange;


                // ResponseNIST[0] holds wavelengths and ResponseNIST[1 + source] the pixel
                // wavenumber axis for that source. The corrected signal is resampled from that
                // axis onto the chosen range.
                IEnumerable<double> intensityInterpolated = 
                    Interpolation.LinearInterpolation1D(Calibration.ResponseNIST[1 + excitationSourceNumber], baselineCorrected.Item1.ToList(), wavenumbersReconstruction);
                // The background is resampled the same way, so it stays aligned with the signal
                // point for point.
                IEnumerable<double> intensityBackgroundEstimated = 
                    Interpolation.LinearInterpolation1D(Calibration.ResponseNIST[1 + excitationSourceNumber], baselineCorrected.Item2.ToList(), wavenumbersReconstruction);

                // Multiplies element by element. Zip stops at the shorter sequence, so the factor
                // array must be at least as long as the wavenumber range to keep full length.
                IEnumerable<double> amplitdueCorrected = intensityInterpolated.Zip(Calibration.AmplitudeCorrectionFactor[1 + excitationSourceNumber], (s, c) => s * c);
                IEnumerable<double> backgroundEstimatedAmpCorrected = intensityBackgroundEstimated.Zip(Calibration.AmplitudeCorrectionFactor[1 + excitationSourceNumber], (s, c) => s * c);
                // The clean spectrum feeds the SNR estimate. IntensityProcessed adds the scaled
                // background back onto it.
                double[] primarySpectrumYData = amplitdueCorrected.ToArray();

                /// Summarize
                Spectrum spectrum = new Spectrum
                {
                    VersionAlgorithm = VersionAlgorithm,

                    GUID = image.GUID,
                    DateTimeReconstructed = DateTime.Now,
                    ExcitationSourceID = 1 + excitationSourceNumber,
                    ExcitationWavelength = excitationSourceNumber == 1 ? Calibration.ExcitationSource.SecondaryWavelength : Calibration.ExcitationSource.PrimaryWavelength,
                    ExcitationRelativePower = excitationSourceNumber == 1 ? Calibration.LasersRatio : 1.0,
                    Exposure = image.Exposure,
                    Gain = image.Gain,
                    BlackLevel = image.BlackLevel,
                    DarkLevelOffset = image.DarkLevelOffset,
                    HotPixelsEliminated = image.HotPixelsEliminated,
                    BackgroundImageSubtracted = image.BackgroundImageSubtracted,
                    /// Calculate SNR evaluation
                    AssessmentSNR = SnrDetector.GetAssessmentSNR(primarySpectrumYData, 0, 0, 9),
                    IsFluorescent = false,
                    IsOverlight = false,
                    IsMissedTarget = false,
                    TypeSpectralRange = (excitationSourceNumber == 0) ? (int)Thorlabs.SpectraData.Exchange.TypeSpectralRange.Primary : (int)Thorlabs.SpectraData.Exchange.TypeSpectralRange.Secondary,

                    WavelengthsOrig = Calibration.ResponseNIST[0].Clone() as double[],
                    WavenumbersOrig = Calibration.ResponseNIST[1 + excitationSourceNumber].Clone() as double[],

                    Wavenumbers = wavenumbersReconstruction.ToArray(),
                    Wavelengths = Calibration.ConvertWavenumbersToWavelenths(wavenumbersReconstruction, excitationSourceNumber).ToArray().Clone() as double[],

                    IntensityRaw = summedTraces.ToArray(),
                    IntensitySmoothed = smoothed,
                    IntensityCorrected = baselineCorrected.Item1.ToArray(),
                    IntensityProcessed = amplitdueCorrected.Zip(backgroundEstimatedAmpCorrected, (x, y) => x + y).ToArray(),
                    IntensityBaseline = backgroundEstimatedAmpCorrected.ToArray(),
                    IntensityClean = primarySpectrumYData
                };	

                /// Save reconstruction result into current measurement result block
                measurement.Spectra.Add(spectrum);
                // After storing, acquisition time is accumulated under the source index, then
                // per-range and stitched stacking are refreshed.
                measurement.Images.Add(image);

                // Write acquisition time to measurement
                measurement.AcquisitionTime[excitationSourceNumber] += image.AcquisitionTime;

                // Update stacking strategy
                if (excitationSourceNumber == 0)
                    measurement.UpdateStackingWithSNR(SpectraData.Exchange.TypeSpectralRange.Primary);
                else
                    measurement.UpdateStackingWithSNR(SpectraData.Exchange.TypeSpectralRange.Secondary);

                // If image is multi-acquitision, combine latest with stitched average
                measurement.UpdateStackingWithSNR_Stitched();
            }
            catch (Exception e)
            {
                // Callers always see ReconstructionFailed here, whatever failed inside.
                throw new Thorlabs.CodedAperture.Runner.CodedApertureException(Log,
                                                    Runner.CodeCodedApertureException.ReconstructionFailed, "Reconstruction failed with exception in GetSpectrumFromMaskArea", e);
            }
            // Success is the only return path; failure is reported by exception, never by false.
            return true;
        }



        #region Private Methods
        /// <summary>
        /// Inverse interpolation, Merging, Distortion correction.
        /// </summary>
        /// <param name="sMatrix"></param>
        /// <returns></returns>
        private double[][] DistortionCorrection(double[][] sMatrix)
        {
            // Only positions listed in SrcIdxInt[i][2] are written for each order; all other cells
            // stay zero.
            double[][] interpResult = new double[Order][];

            for (int i = 0; i < Order; i++)
            {
                interpResult[i] = new double[Calibration.Width];
                int count = Calibration.SrcIdxInt[i][2].Length;
                for (int idx = 0; idx < count; idx++)
                {
                    int pos1 = Calibration.SrcIdxInt[i][2][idx];
                    // Each listed output cell is a two-point weighted sum. Source indices and
                    // weights are looked up by the output position pos1, not by idx. Example:
                    // sources 10 and 11 with values 4 and 8 and weights 0.25 and 0.75 give 1 + 6 =
                    // 7.
                    interpResult[i][pos1] = sMatrix[i][Calibration.SrcIdxInt[i][0][pos1]] * Calibration.SrcIdxWgt[i][0][pos1] + 
                                            sMatrix[i][Calibration.SrcIdxInt[i][1][pos1]] * Calibration.SrcIdxWgt[i][1][pos1];
                }
            }
            return interpResult;
        }

        /// <summary>
        /// Performs Hadamard- and placements the data into full matrix.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private double[][] HadamardTransform(double[][] image)
        {
            // Trace length comes from row 0 of the smile-corrected image, and every order uses
            // that length.
            double[][] rearrangedData = new double[Order][];
            double[][] hadamardMatrix = new double[Order][];
            int traceLength = image[0].Length;
            for (int i = 0; i < Order; i++)
            {
                rearrangedData[i] = new double[traceLength];
                hadamardMatrix[i] = new double[traceLength];
            }
            foreach (var row in Calibration.MaskRows)
            {
                // Adds image row Item3 into the accumulator for order Item1, so several mask rows
                // of one order are summed. Zip truncates to the shorter row.
                hadamardMatrix[row.Item1] = 
                    ((double[])hadamardMatrix[row.Item1].Clone()).Zip(image[row.Item3], (x, y) => x + y).ToArray();
            }
            // Applies the Order×Order operator to each pixel column. Example: Order 2, operator
            // [[1,1],[1,-1]] and column (3,5) give (8,-2).
            for (int i = 0; i < traceLength; i++)
            {
                for (int j = 0; j < Order; j++)
                {
                    for (int k = 0; k < Order; k++)
                    {
                        rearrangedData[j][i] += Calibration.Operator[j][k] * hadamardMatrix[k][i];
                    }
                }
            }
            return rearrangedData;
        }
        /// <summary>
        /// Corrects smile distortion.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private double[][] SmileCorrection(double[][] image)
        {
            // On a jagged array this is the row count. Rows not named by any mask row stay null in
            // the result.
            int maskAreaHeight = image.GetLength(0);
            double[][] smileCorrected = new double[maskAreaHeight][];
            foreach (var row in Calibration.MaskRows)
            {
                // Mask rows pointing past the image height are skipped.
                if (row.Item3 < maskAreaHeight)
                {
                    int len = image[row.Item3].Length;
                    smileCorrected[row.Item3] = new double[len];
                    // Shift is looked up by Item2. A positive value moves data right and
                    // zero-fills the left edge; a negative value moves it left and zero-fills the
                    // right. Example: length 6, shift 2 copies source 0..3 into 2..5. The shift
                    // must not exceed the row length.
                    int adjustment = Calibration.MaskXAlignAdjust[row.Item2];
                    if (adjustment == 0)
                    {
                        Array.Copy(image[row.Item3], smileCorrected[row.Item3], len);
                    }
                    if (adjustment > 0)
                    {
                        Array.Copy(image[row.Item3], 0, smileCorrected[row.Item3], adjustment, len - adjustment);
                    }
                    if (adjustment < 0)
                    {
                        adjustment = Math.Abs(adjustment);
                        Array.Copy(image[row.Item3], adjustment, smileCorrected[row.Item3], 0, len - adjustment);
                    }
                }
            }
            // Rows are only shifted; their lengths match the input.
            return smileCorrected;
        }
        #endregion /// Private Methods

        #endregion /// Methods
    }
}
