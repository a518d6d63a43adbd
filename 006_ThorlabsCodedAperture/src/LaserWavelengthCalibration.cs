using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData.Calibration;
using Thorlabs.CodedAperture.Calibration;
using Thorlabs.CodedAperture.Runner;
using Thorlabs.CodedAperture.Helpers;

namespace Thorlabs.CodedAperture
{
    /// <summary>
    /// The stages run in this order: find candidate peaks, check that the sample is polystyrene,
    /// optionally refine positions by interpolation, then estimate the laser wavelength and
    /// intensity ratio or build reference reports.
    /// </summary>
    public class LaserWavelengthCalibration
    {

        #region Parameters

        /// <summary>
        /// The table is keyed by the standard Raman shift in cm-1. These keys are matched by exact
        /// double equality elsewhere, so any key used for a lookup must be taken from this table
        /// unchanged.
        /// </summary>
        public static readonly Dictionary<double, double[]> StandardPolystyrene = new Dictionary<double, double[]>()
        {
            // wavenumber, informativity, accuracy, stdintensity
            {620.9,  new double[] { 16,  2.3, 0.1,   1 }},
            {1001.4, new double[] { 100, 2.1, 0.004, 0 }},
            {1031.8, new double[] { 27,  2.1, 0.1,   1 }},
            {1155.3, new double[] { 13,  2.1, 0.07,  0 }},
            {1583.1, new double[] { 12,  1.9, 0.09,  0 }},
            {1602.3, new double[] { 28,  1.9, 0.1,   1 }},
            {2852.4, new double[] { 9,   2.2, 0.2,   0 }},
            {2904.5, new double[] { 13,  2.1, 0.1,   1 }},
            {3054.3, new double[] { 32,  2.1, 0.004, 0 }}
        };

        /// <summary>
        /// The spectral resolution in full sensor width : 0.65nm ( from our experiments 0.69)
        /// </summary>
        public const double SpectralResolution_nm = 0.65;

        /// <summary>
        /// The optical resolution of the spectrometer ~5 pixels at 20µm.
        /// </summary>
        public const int OpticalResolutionHalf_pixel = 5;

        public double InitialPrimary_nm { get; private set; }

        public double InitialSecondary_nm { get; private set; }

        public Logger Log { get; private set; }

        #endregion
        #region Peaks selection for laser calibration

        public LaserWavelengthCalibration() : this(null) { }

        public LaserWavelengthCalibration(Logger logger) : this(785, 680, logger) { }

        public LaserWavelengthCalibration(double primary, double secondary, Logger logger)
        {
            // Both initial wavelengths must lie strictly within 30 nm of their nominal values (785
            // and 680). Anything further away is treated as needing adjustment rather than
            // calibration. The exception is raised before Log is assigned, so it receives the
            // logger argument directly.
            if (Math.Abs(primary - 785) < EstimationLimit)
            {
                InitialPrimary_nm = primary;
            }
            else
            {
                throw new CodedApertureException(logger, CodeCodedApertureException.ECL_Unexpected,
                    string.Format("Primary Excitation Wavelength of {0} nm is out of range for 785 nm +/- {1:0} nm.\n Need to run Adjustment.", primary.ToString("G6"), EstimationLimit));
            }
            if (Math.Abs(secondary - 680) < EstimationLimit)
            {
                InitialSecondary_nm = secondary;
            }
            else
            {
                throw new CodedApertureException(logger, CodeCodedApertureException.ECL_Unexpected,
                    string.Format("Secondary Excitation Wavelength of {0} nm is out of range for 680 nm +/- {1:0} nm.\n Need to run Adjustment.", secondary.ToString("G6"), EstimationLimit));
            }
            Log = logger;
        }

        protected const int InfoVolumeStandard = 4; // number of elements, expected in the instance from StandardPolystyrene
        protected const int InfoVolumePeak = 2;     // number of elements in dataput from peak identification
        protected const int InfoVolumePeakInterpolated = InfoVolumePeak + 1; // number of elements in dataput from peak clarification

        private const double FPPosX = 1001.4, HFPosX = 3054.3;            // approximate peak-normalized intensity position
        private const double FPMaX = 100.0, HFMaX = 32.0;           // peak-normalized intensity values

        private const double SigmaThresholdLaser = 1.5;             // 1.5 sigma threshold to filter the Laser evaluation points
        private const double SigmaThresholdIntensity = 1.0;         // 1.0 sigma threshold to filter the Intensity ratio evaluation points

        private const double EstimationLimit = 30;                  // the threshold [nm] to indicate the initial excitation wavelength is already in place - no need for calibration
        public const double ThinOut_pixel = 5;                      // the wavelength spread among neighbour pixels to be thinned

        public const double Accuracy = 0.15; // 1 sigma systematic error, accumulated from laser intensity state variation, spectrometer accuracy and sampling distribution uncertainties.

        /// <summary>
        /// Get the Laser calibration using the major Standard Raman solution - Polystyrene
        /// </summary>
        /// <param name="wavelengths">wavelengths array</param>
        /// <param name="wavenumbers">wavenumbers array</param>
        /// <param name="intensities">intensities array</param>
        /// <param name="excitationSourceNumber">The excitation source number which corresponds to the initial excitation wavelength</param>
        /// <param name="report">the Solutions list</param>
        /// <param name="useInterpolation">if TRUE - interpolate the peaks and calculate with more accuracy; FALSE - evalute by the given points, not interpolating any data  -- FOR TEST PURPOSES ONLY</param>
        /// <returns></returns>
        public int GetLaserWavelengthCalibration_Polystyrene(double[] wavelengths, double[] wavenumbers, double[] intensities, int excitationSourceNumber, ref List<StandardRaman> report, bool useInterpolation)
        {
            #region CheckParameters
            if ((wavelengths == null) || (wavelengths.Length == 0))
            {
                throw new CodedApertureException( Log, CodeCodedApertureException.ECL_Unexpected, "Wavelengths array is empty" );
            }
            if ((intensities == null) || (intensities.Length == 0))
            {
                throw new CodedApertureException( Log, CodeCodedApertureException.ECL_Unexpected, "Intensities array is empty" );
            }
            // Check arrays length
            if (wavelengths.Length != intensities.Length)
            {
                throw new CodedApertureException(Log, CodeCodedApertureException.ECL_Unexpected, "Wavelengths array do not match Intensities array");
            }
            #endregion

            // Any positive source number selects the secondary wavelength. Zero or a negative
            // number selects the primary one.
            double laser = (excitationSourceNumber > 0) ? InitialSecondary_nm : InitialPrimary_nm; // evaluate Input Laser Wavelength , extract from CodedApertureCalibration
            Dictionary<double, double[]> peaks = new Dictionary<double, double[]>();
            Dictionary<double, double[]> candidates = IdentifyPeaks(wavelengths, wavenumbers, intensities, laser); // identify the peaks -> find the possible peaks points

            #region ClarifyPeaks
            if (useInterpolation)
            {
                // interpolate the points to find precise Raman peaks positions -> find the possible peaks positions
                Dictionary<double, double[]> clarified = ClarifyPeaks(candidates, wavelengths, intensities, out bool isClarify);
                if (isClarify)
                {
                    // some candidates were interpolated - merge clarified positions with measured data
                    foreach (KeyValuePair<double, double[]> p in candidates)
                    {
                        // check whether the peak was clarified
                        if (clarified.TryGetValue(p.Key, out double[] cl))  // check the clarified point
                        {
                            // The refined wavelength is merged with the original measured
                            // intensity and the clarified flag, producing the 3-element form that
                            // the log writer checks.
                            peaks.Add(p.Key, new double[] { cl[0], p.Value[1], cl[2] });
                        }
                        else
                        {
                            // Peaks that were not clarified get flag 0, so every entry has
                            // InfoVolumePeakInterpolated elements.
                            peaks.Add(p.Key, new double[] { p.Value[0], p.Value[1], 0 });
                        }
                    }
                }
                else
                {
                    // no candidate was interpolated - use identified points
                    peaks = candidates;
                }
            }
            else
            {
                // no need to interpolate - use identified points
                peaks = candidates;
            }
            #endregion

            // Validate the identified and clarified peaks and prepare report
            List<StandardRaman> solutions = PrepareReport(peaks, laser, excitationSourceNumber);

            // update the uncommon solutions
            if (solutions.Count > 0)
            {
                // add to found
                report = report.Concat(solutions).ToList();
            }

            // The returned count covers only this call's solutions, not the accumulated report.
            return solutions.Count;  // used for a finalization (must have an equal number of peaks in fingerprint and high frequency regions)
        }

        /// <summary>
        /// Get the Laser calibration using the major Standard Raman solution - Polystyrene
        /// </summary>
        /// <param name="wavelengths">wavelengths array</param>
        /// <param name="intensities">intensities array</param>
        /// <param name="excitationSourceNumber">The excitation source number which corresponds to the initial excitation wavelength</param>
        /// <param name="useInterpolation">if TRUE - interpolate the peaks and calculate with more accuracy; FALSE - evalute by the given points, not interpolating any data  -- FOR TEST PURPOSES ONLY</param>
        /// <returns></returns>
        public Tuple<double, double> GetLaserWavelengthAdjustment_Polystyrene(double[] wavelengths, double[] intensities, int excitationSourceNumber, bool useInterpolation)
        {
            #region CheckParameters
            if ((wavelengths == null) || (wavelengths.Length == 0))
            {
                throw new CodedApertureException( Log, CodeCodedApertureException.ECL_Unexpected, "Wavelengths array is empty" );
            }
            if ((intensities == null) || (intensities.Length == 0))
            {
                throw new CodedApertureException( Log, CodeCodedApertureException.ECL_Unexpected, "Intensities array is empty" );
            }
            // Check arrays length
            if (wavelengths.Length != intensities.Length)
            {
                throw new CodedApertureException(Log, CodeCodedApertureException.ECL_Unexpected, "Wavelengths array do not match Intensities array");
            }
            #endregion
            
            bool isSecondary = excitationSourceNumber > 0;
            double laser = isSecondary ? InitialSecondary_nm : InitialPrimary_nm;
            // evaluate the wavenumbers with the laser input parameter ~ Laser wavelength is final
            double[] wavenumbers = Thorlabs.CodedAperture.Calibration.UnitConverter.ConvertWavelenthsToWavenumbersChecked(wavelengths, laser, -1).ToArray();
            
            Dictionary<double, double[]> candidates = IdentifyPeaks(wavelengths, wavenumbers, intensities, laser); // identify the peaks - find the possible peaks position
            // The spectrum is rejected unless the major target peak (1001.4 cm-1 for the primary
            // source, 3054.3 cm-1 for the secondary) was found with at least 80% of the spectrum
            // maximum. This guards against calibrating on a sample that is not polystyrene.
            if (ValidateSampleByMajorPeak(candidates, isSecondary, intensities.Max(), out double validMaxTarget, out bool wasDetected, out double validMaxDetected))
            {
                WriteExcitationWavelengthEvent_Validation(validMaxTarget, validMaxDetected, isSecondary);
            }
            else
            {
                throw new CodedApertureException(Log, CodeCodedApertureException.ECWCL_IncorrectSampleShift,
                    string.Format("Target Peak of {0} cm-1 was {1}. Check that measured sample is a Polystyrene.", validMaxTarget.ToString("G5"),
                    wasDetected ? string.Format("successfully detected at {0} nm, but it does not have maximum intensity within spectral range", validMaxDetected.ToString("G5")) : "not detected"));
            }
            
            #region Laser Detection and correction

            // evaluate with plain points
            Tuple<double, double> result = EvaluateExcitationWavelength(candidates, false);
            if (!useInterpolation)
            {
                // just return the laser wavelength and intensity ratio
                return result;
            }

            // clarify peak points with interpolation
            Dictionary<double, double[]> clarified = ClarifyPeaks(candidates, wavelengths, intensities, out bool isClarify);
            // This is evaluated even when nothing was refined. In that case the unrefined result
            // is discarded in favour of the plain-point result.
            Tuple<double, double> resultClarified = EvaluateExcitationWavelength(clarified, true);

            // The laser wavelength comes from the interpolated positions only when at least one
            // peak was refined. The intensity ratio always comes from the plain points, because
            // interpolation keeps the measured intensities unchanged.
            return isClarify ? new Tuple<double, double>(resultClarified.Item1, result.Item2) : result;

            #endregion
        }



        private bool ValidateSampleByMajorPeak(Dictionary<double, double[]> candidaPeaks, bool isSecondary, double checkIntensity, out double validMaxTarget, out bool wasDetected, out double validMaxDetected)
        {
            validMaxDetected = 0;
            double cvPeakValue = double.MinValue;
            // The high-frequency 3054.3 peak is used for the secondary source. The thresholds
            // assume that this peak dominates its spectral range.
            validMaxTarget = isSecondary ? HFPosX : FPPosX;
            double[] cam = null;
            wasDetected = candidaPeaks != null ? candidaPeaks.TryGetValue(validMaxTarget, out cam) : false;
            if (wasDetected && (cam != null) && (cam.Length > 1))
            {
                validMaxDetected = cam[0];
                cvPeakValue = cam[1];
            }
            // When the target peak is absent, cvPeakValue stays at double.MinValue, so this
            // comparison fails for any finite maximum intensity.
            return (cvPeakValue >= (0.8 * checkIntensity));
        }

        private List<StandardRaman> PrepareReport(Dictionary<double, double[]> validatedPeaks, double laser, int excitationSourceNumber)
        {
            // create output
            List<StandardRaman> report = new List<StandardRaman>();

            if (validatedPeaks.Count > 0)
            {
                if (validatedPeaks.Values.All(x => (x != null) && (x.Length >= InfoVolumePeak)))
                {
                    // go through every value in dictionary
                    double cvMax = validatedPeaks.Values.Select(x => x[1]).Max(); // find the maximum intensity      

                    foreach (KeyValuePair<double, double[]> pp in validatedPeaks)
                    {
                        if (StandardPolystyrene.TryGetValue(pp.Key, out double[] polystyreneStandard) && (polystyreneStandard.Length == InfoVolumeStandard))
                        {
                            // The standard intensity is normalised to the 1001.4 peak (100). For
                            // the secondary source it is rescaled to the 3054.3 peak (32), so that
                            // peak becomes 1.0. For example, 2904.5 becomes 13/100·100/32 ≈ 0.406.
                            double normaUnço = polystyreneStandard[0] / FPMaX * ((excitationSourceNumber > 0) ? FPMaX / HFMaX : 1.0); // HF peaks have lower intensity
                            // The measured intensity is normalised to the strongest identified
                            // peak, so the report compares relative shapes and is independent of
                            // absolute counts.
                            double normaIntensity = pp.Value[1] / cvMax; // evaluated normalized intensity
                            double[] point = new double[] { pp.Value[0] };
                            report.Add(new StandardRaman(pp.Key, Thorlabs.CodedAperture.Calibration.UnitConverter.ConvertWavelenthsToWavenumbersChecked(point, laser, -1).FirstOrDefault(), polystyreneStandard[1], false, normaUnço, normaIntensity, polystyreneStandard[2], polystyreneStandard[3]) { Name = "Polystyrene" });
                        }
                    }
                }
            }
            if (report.Count > 0)
            {
                // sort by Wavenumber
                report.Sort((StandardRaman first, StandardRaman second) => first.Wavenumber.CompareTo(second.Wavenumber));
            }
            return report;
        }


        /// <summary>
        /// Identify the peaks according to the spectral resolution of the spectrometer
        /// </summary>
        /// <param name="wavelengths">wavelengths array</param>
        /// <param name="wavenumbers">wavenumbers array</param>
        /// <param name="intensities">intensities array</param>
        /// <param name="laser">Excitation Source wavelength</param>
        /// <returns>the peaks intensity by the given wavelength points</returns>
        protected Dictionary<double, double[]> IdentifyPeaks(double[] wavelengths, double[] wavenumbers, double[] intensities, double laser)
        {
            // create output
            Dictionary<double, double[]> peaks = new Dictionary<double, double[]>();

            #region CheckParameters
            // Check with input master-parameters
            if ((wavelengths == null) || (wavenumbers == null) || (intensities == null) || (wavelengths.Length != wavenumbers.Length) || (wavelengths.Length != intensities.Length))
            {
                return peaks;
            }
            #endregion

            // Track only peaks, which is in the scope of measured
            Dictionary<double, double[]> info = StandardPolystyrene.Where(x => (x.Key > wavenumbers.Min()) && (x.Key < wavenumbers.Max())).ToDictionary(x => x.Key, x => x.Value);
            // than find a wavelength by own wavenumber
            IEnumerable<double> wavelengthInfo = Thorlabs.CodedAperture.Calibration.UnitConverter.ConvertWavenumbersToWavelenthsChecked(info.Select(x => x.Key), laser, -1);

            // Optimize the search area to find the points with highest probability
            double rawInterval = Thorlabs.CodedAperture.Helpers.Interpolation.GetMinimumDistance(info.Keys);
            // cut down the Wavenumber interval (at 785nm only)
            if (laser > 700)
            {
                // This caps the tolerance at 19 cm-1 for the longer-wavelength source.
                rawInterval = Math.Min(rawInterval, 19);
            }

            // The spectrum minimum serves as the fill level for suppressed regions. Once the
            // remaining maximum drops to this level, the search stops.
            var averIntensity = intensities.Min(); // the search area cut level

            // The wavelength half-window used to suppress a matched peak is the smallest
            // wavelength gap between standard peaks, minus half the spectral resolution (0.325
            // nm). This keeps neighbouring standard peaks out of the suppressed area.
            var waveInterval = Thorlabs.CodedAperture.Helpers.Interpolation.GetMinimumDistance(wavelengthInfo) - SpectralResolution_nm / 2; // use minimum interval and Decrease Wavelength error in measurements


            // prepare the data for the processing
            // convert the intensity array to list
            // clone to apply the Counts into Avaraging
            List<double> intens = (intensities.Clone() as double[]).ToList();

            // clone to add to output
            Dictionary<double, double[]> infos = (info.ToArray().Clone() as KeyValuePair<double, double[]>[]).ToDictionary(x => x.Key, x => x.Value);

            // при работе с экземпляром списка, чтобы не было последовательного уменьшения фиксируемого максимума!!!

            Tuple<int, int> bound = null;
            double maxInt;
            int maxSi;
            do
            {
                // find the max value
                maxInt = intens.Max();
                maxSi = intens.IndexOf(maxInt);

                // find the peak according to the info
                List<KeyValuePair<double, double[]>> match = infos.Where(x => (Math.Abs(wavenumbers[maxSi] - x.Key) < rawInterval)).ToList();

                // check the match
                if (match.Count > 0)
                {
                    KeyValuePair<double, double[]> one;
                    if (match.Count > 1)
                    {
                        // select the peak with the higher intensity
                        one = (match[0].Value[0] > match[1].Value[0]) ? match[0] : match[1];
                    }
                    else
                    {
                        // just a single peak discovered
                        one = match[0];
                    }
                    // add to peaks
                    peaks.Add(one.Key, new double[] { wavelengths[maxSi], maxInt });
                    // remove identified peak from search pool
                    infos.Remove(one.Key);

                    // find the points interval in Wavelength keeping the little change in Wavenumber
                    bound = Thorlabs.CodedAperture.Helpers.Interpolation.GetInterpolationInterval_FromIndex(wavelengths, maxSi, waveInterval, out _);
                }
                else
                {
                    // just use measured points without any interpolation - find the points interval in Wavelength in scope of spectral resolution
                    bound = Thorlabs.CodedAperture.Helpers.Interpolation.GetInterpolationInterval_FromPixel(wavelengths, maxSi, OpticalResolutionHalf_pixel, out _);
                }

                // remove the area from further search
                if (bound != null)
                {
                    // All indices returned in the bound must be valid for intens, or this loop
                    // throws.
                    for (int i = bound.Item1; i <= bound.Item2; i++)
                    {
                        intens[i] = averIntensity;
                    }
                }
                else
                {
                    // something goes wrong with axis points sequency! save the buffer and get away
                    WriteExcitationWavelengthEvent_PeaksIdentify(peaks, false);
                    return peaks;
                }
            } while ((peaks.Count < info.Count) && (maxInt > averIntensity)); // Search Loop
            WriteExcitationWavelengthEvent_PeaksIdentify(peaks, false);
            return peaks;
        }

        /// <summary>
        /// Clarify the peaks by interpolating data points
        /// </summary>
        /// <param name="candidates">Dictionary&lt;Wavenumber, [Wavelength, Intensity]&gt;</param>
        /// <param name="wavelengths">array of wavelengths</param>
        /// <param name="intensities">array of intensities</param>
        /// <param name="isClarify">OUT: flag indicating the success of interpolation</param>
        /// <returns>Dictionary&lt;Wavenumber, [Wavelength, Intensity, Clarified_Flag]&gt;</returns>
        protected Dictionary<double, double[]> ClarifyPeaks(Dictionary<double, double[]> candidates, double[] wavelengths, double[] intensities, out bool isClarify)
        {
            isClarify = false;
            // check the input
            if ((candidates == null) || (candidates.Count == 0) || (!candidates.All(x => x.Value != null)) || (!candidates.All(x => x.Value.Length == 2)) || (wavelengths == null) || (intensities == null) || (wavelengths.Length != intensities.Length))
            {
                return candidates;
            }

            // create output
            Dictionary<double, double[]> buff = new Dictionary<double, double[]>();

            #region Interpolation
            // go through every candidate peak
            foreach (KeyValuePair<double, double[]> pp in candidates)
            {
                // The fit window spans the spectral resolution around the picked wavelength. The
                // window is skipped unless the returned axis covers exactly the bound's index
                // range.
                Tuple<int, int> bound = Thorlabs.CodedAperture.Helpers.Interpolation.GetInterpolationInterval_FromValue(wavelengths, pp.Value[0], SpectralResolution_nm, out IEnumerable<double> axis);
                if ((bound != null) && (axis != null) && (axis.Count() == (bound.Item2 - bound.Item1 + 1)))
                {
                    double[] tempInten = new double[(bound.Item2 - bound.Item1 + 1)];
                    Array.Copy(intensities, bound.Item1, tempInten, 0, tempInten.Length);

                    // interpolate & find the maximum of polynomial
                    KeyValuePair<double, double> newMax = Thorlabs.CodedAperture.Helpers.Interpolation.DetermineMaximum_PolinomialInterpolation(axis, tempInten, out bool check, new KeyValuePair<double, double>(pp.Value[0], pp.Value[1]), 3);

                    // Only the position is refined. The intensity stays the measured maximum so
                    // that intensity ratios stay comparable between modes.
                    buff.Add(pp.Key, new double[] { newMax.Key, pp.Value[1], check ? 1 : 0 });
                    // isClarify becomes true if any single peak was refined.
                    isClarify = isClarify || check;
                }
                else
                {
                    buff.Add(pp.Key, new double[] { pp.Value[0], pp.Value[1], 0 });
                }
            }
            #endregion

            // log
            WriteExcitationWavelengthEvent_PeaksIdentify(buff, true);

            return buff;
        }
        #endregion

        #region Laser calibration based on peaks

        /// <summary>
        /// Coculate the wavelength and amount ratio for the Polystyrene - Standard Raman solution
        /// </summary>
        /// <param name="validatedPeaks"></param>
        /// <param name="isClarify"></param>
        /// <returns>Tuple of two double parameters</returns>
        protected Tuple<double, double> EvaluateExcitationWavelength(Dictionary<double, double[]> validatedPeaks, bool isClarify)
        {
            if ((validatedPeaks != null)&&(validatedPeaks.Count > 0))
            {
                if (validatedPeaks.Values.All(x => (x != null) && (x.Length >= InfoVolumePeak)))
                {
                    #region Laser
                    // buffer for [Key is Output Laser Wavelength] = Value [Key is Standard Wavenumber]
                    IDictionary<double, double> buffer = validatedPeaks.ToDictionary(x => 1e7 / ((1e7 / x.Value[0]) + x.Key), x => x.Key);
                    // filter the outliers by the laser sigma threshold
                    IEnumerable<double> wns = Thorlabs.CodedAperture.Helpers.StatsUtilities.FilterDeviation(buffer.Keys, out double meanLaser, SigmaThresholdLaser, out double sigmaLaser);
                    #endregion

                    #region Ratio
                    List<double> factors = new List<double>();
                    foreach (double fil in wns)
                    {

                        // The filtered laser values are mapped back to their standard wavenumbers
                        // through the buffer. Only peaks that passed the laser sigma filter, have
                        // a full standard entry and have a positive measured intensity contribute
                        // an intensity ratio.
                        if (buffer.TryGetValue(fil, out double standard) && StandardPolystyrene.TryGetValue(standard, out double[] polystyreneStandard) && validatedPeaks.TryGetValue(standard, out double[] validatedPeak) && (polystyreneStandard != null) && (polystyreneStandard.Length == InfoVolumeStandard) && (polystyreneStandard[0] > 0) && (validatedPeak != null) && (validatedPeak.Length >= InfoVolumePeak) && (validatedPeak[1] > 0))
                        {
                            // The ratio is measured counts per unit of standard relative
                            // intensity. For example, 50000 counts on the 1001.4 peak, whose
                            // standard value is 100, gives a ratio of 500.
                            factors.Add(validatedPeak[1] / polystyreneStandard[0]);
                        }
                    }

                    // filter the outliers by the intensity sigma threshold
                    IEnumerable<double> ratoes = Thorlabs.CodedAperture.Helpers.StatsUtilities.FilterDeviation(factors, out double meanRatio, SigmaThresholdIntensity, out double sigmaRatio);
                    #endregion

                    var result = new Tuple<double, double>(meanLaser, meanRatio);

                    WriteExcitationWavelengthEvent_Definition(result, sigmaLaser, sigmaRatio, isClarify, wns.Count(),ratoes.Count());

                    return result;
                }
            }
            // A null result means there was no usable peak data. Callers that read Item1 or Item2
            // directly must handle this case.
            return null;
        }
        #endregion

        private bool WriteExcitationWavelengthEvent_PeaksIdentify(Dictionary<double, double[]> validatedPeaks, bool isClarify)
        {
            // check the input
            if ((Log == null) || (!Log.IsInitialized) || (validatedPeaks == null) || (validatedPeaks.Count == 0) || (!validatedPeaks.All(x => x.Value != null)) || (!validatedPeaks.All(x => x.Value.Length >= InfoVolumePeak)))
            {
                return false;
            }

            try
            {
                string brief = string.Format("Excitation Wavelength assessment using {0}: peaks identified - {1}", "Polystyrene", isClarify ? "after peak interpolation" : "by peaks in measured points");
                StringBuilder detailed = new StringBuilder();

                // Iteration follows the standard table, so every reference peak appears in the
                // log, including ones that were not found.
                foreach (KeyValuePair<double, double[]> p in StandardPolystyrene)
                {
                    if (validatedPeaks.TryGetValue(p.Key, out double[] vp))
                    {
                        // A peak is marked as clarified only for interpolated data with a positive
                        // flag in the third element.
                        bool clarified = isClarify && (vp.Length == InfoVolumePeakInterpolated) && (vp[2] > 0);
                        detailed.AppendLine(string.Format("  {0:0.#} cm-1: picked at wavelength {1} nm, having intensity {2} a.u. {3}", p.Key, vp[0].ToString("G17"), vp[1].ToString("G17"), clarified ? "- clarified from linear interpolation" : ""));
                    }
                    else
                    {
                        detailed.AppendLine(string.Format("  {0:0.#} cm-1: Not Applicable", p.Key));
                    }
                }
                Log.WriteInfoLog(brief, detailed.ToString());
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteInfoLog("Error occurred when logging excitation wavelength assessment event", ex.ToString());
                return false;
            }
        }
        private bool WriteExcitationWavelengthEvent_Definition(Tuple<double, double> laserWithRatio, double sigmaLaser, double sigmaRatio, bool isClarify, int passedLaser, int passedRatio)
        {
            // check the input
            if ((Log == null) || (!Log.IsInitialized) || (laserWithRatio == null))
            {
                return false;
            }

            try
            {
                string brief = string.Format("Excitation wavelength evaluated - {0}", isClarify ? "after peak interpolation" : "by peaks in measured points");
                StringBuilder detailed = new StringBuilder();
                detailed.AppendLine(string.Format("  Excitation wavelength assessment: {0}", laserWithRatio.Item1.ToString("G17")));
                detailed.AppendLine(string.Format("    Standard deviation of Laser evaluation values: {0}", sigmaLaser.ToString("G17")));
                detailed.AppendLine(string.Format("    Amount of Laser evaluation values passed threshold of {0:N2} sigma: {1}", SigmaThresholdLaser, passedLaser));
                detailed.AppendLine(string.Format("  Average Ratio of measured intensity to Standard normalized intensity: {0}", laserWithRatio.Item2.ToString("G17")));
                detailed.AppendLine(string.Format("    Standard deviation of Ratio evaluation values: {0}", sigmaRatio.ToString("G17")));
                detailed.AppendLine(string.Format("    Amount of Ratio evaluation values passed threshold of {0:N2} sigma: {1}", SigmaThresholdIntensity, passedRatio));
                Log.WriteInfoLog(brief, detailed.ToString());

                return true;
            }
            catch (Exception ex)
            {
                Log.WriteInfoLog("Error occurred when logging excitation wavelength assessment event", ex.ToString());
                return false;
            }
        }

        private bool WriteExcitationWavelengthEvent_Validation(double validMaxTarget, double validMaxDetected, bool isSecondary)
        {
            // check the input
            if ((Log == null) || (!Log.IsInitialized))
            {
                return false;
            }

            try
            {
                string brief = string.Format("Validate maximum intensity for major target peak{0}", isSecondary ? " in High-Frequency range" : " in Fingerprint range");
                string detailed = string.Format("Target Peak of {0} cm-1 was successfully detected at {1} nm and it has maximum intensity within spectral range.", validMaxTarget.ToString("G5"), validMaxDetected.ToString("G5"));
                Log.WriteInfoLog(brief, detailed);
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteInfoLog("Error occurred when logging excitation wavelength assessment event", ex.ToString());
                return false;
            }
        }
    }
}
