using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Thorlabs.SpectraData.Calibration;

namespace Thorlabs.CodedAperture.Calibration
{
    /// <summary>
    /// Finds neon lamp reference lines in a measured spectrum for wavelength calibration. Each
    /// reference line is matched to a measured maximum, optionally refined by a polynomial fit, and
    /// its full width at half maximum is estimated.
    /// </summary>
    public static class SpectralLampNeon
    {
        /// <summary>
        /// This maps each reference wavelength in nm to its relative reference intensity. The keys
        /// are the identity of a line throughout this class: results are stored by key, and
        /// StandardNeon[key] is read back later.
        /// </summary>
        public static readonly Dictionary<double, double> StandardNeon = new Dictionary<double, double>
        {
            { 830.03258, 300.0 }, 
            { 837.76080, 800.0 }, 
            { 849.53598, 700.0 }, 
            { 859.12584, 400.0 }, 
            { 863.46470, 350.0 }, 
            { 865.43831, 600.0 }, 
            { 885.38668, 300.0 }, 
            { 886.57552, 150.0 } };

        /// <summary>
        /// Passed unchanged into every StandardLamp as its spectral resolution.
        /// </summary>
        public const double SpectralResolution_nm = 0.65;
        /// <summary>
        /// When the current maximum matches no reference line, this many pixels on each side of it
        /// are blanked out before searching again.
        /// </summary>
        public const int OpticalResolutionHalf_pixel = 5;
        public const double ThinOut_pixel = 5;
        /// <summary>
        /// Passed unchanged into every StandardLamp as its accuracy.
        /// </summary>
        public const double Accuracy_nm = 0.15;

        /// <summary>
        /// Information volume specifier for peak intensity.
        /// Values or 0 and lower mean, that this property should be ignored.
        /// ceil(<see cref="SpectralResolution_nm"/>)
        /// </summary>
        private const int InfoVolumePeak = 2;

        /// <summary>
        /// Information volume specifier for peak intensity in the case of peak interpolation assessment.
        /// Values or 0 and lower mean, that this property should be ignored.
        /// ceil(<see cref="SpectralResolution_nm"/>) + 1
        /// </summary>
        private const int InfoVolumePeakInterpolated = 3;

        /// <summary>
        /// Minimum distance between two peaks (if near 830 nm), as multiple of distance between sampling points.
        /// something more than double of <see cref="OpticalResolutionHalf_pixel"/> + 1
        /// </summary>
        private const double FPMX = 100.0;

        /// <summary>
        /// Minimum distance between two peaks for the other wavelengthes than 830.03258 nm.
        /// something more than double of <see cref="SpectralResolution_nm"/>/2
        /// </summary>
        private const double HFMX = 32.0;

        /// <summary>
        /// Not used by the code shown here.
        /// </summary>
        private const double SigmaThresholdPosition = 3.0;
        private const double SigmaThresholdIntensity = 1.0;



        /// <summary>
        /// Runs identification, width estimation and, optionally, refinement of the peak positions.
        /// The result is sorted by reference wavelength. Each entry is marked as interpolated only
        /// when a refined position was accepted.
        /// </summary>
        public static List<StandardLamp> GetStandardLampCalibration_Neon(double[] wavelengths, double[] intensities, bool useInterpolation,
            Thorlabs.SharedUtils.TraceLog.Logger logger = null)
        {
            List<StandardLamp> result = new List<StandardLamp>();
            // Not used later in this method.
            bool isLogOk = logger?.IsInitialized == true;

            Dictionary<double, double[]> validatedPeaks = new Dictionary<double, double[]>();

            Dictionary<double, double[]> identifiedPeaks = IdentifyPeaks(wavelengths, intensities, logger);
            Dictionary<double, double> fwhmAssessment;
            // Widths are always estimated from the unrefined peak positions. This call throws a
            // CodedApertureException when no peaks are identified or the input is empty, so an
            // empty spectrum never reaches the later steps.
            EvaluateFWHM(wavelengths, intensities, identifiedPeaks, out fwhmAssessment, logger);
            if (useInterpolation)
            {
                bool isClarify;
                Dictionary<double, double[]> clarifiedPeaks = ClarifyPeaks(identifiedPeaks, wavelengths, intensities, out isClarify, logger);
                if (isClarify)
                {
                    foreach (var item in identifiedPeaks)
                    {
                        double[] clarified;
                        if (clarifiedPeaks.TryGetValue(item.Key, out clarified))
                        {
                            // The refined position replaces the measured one, while the measured
                            // peak intensity is kept. The third value is the fit flag, 1 or 0.
                            validatedPeaks.Add(item.Key, new double[] { clarified[0], item.Value[1], clarified[2] });
                        }
                        else
                        {
                            // ClarifyPeaks normally returns every key. This branch keeps a peak
                            // with its measured values if one is missing.
                            validatedPeaks.Add(item.Key, new double[] { item.Value[0], item.Value[1], 0 });
                        }
                    }
                }
                else
                {
                    // With no accepted fit, the entries have only two values, so Length > 2 below
                    // marks them as not interpolated.
                    validatedPeaks = identifiedPeaks;
                }
            }
            else
            {
                validatedPeaks = identifiedPeaks;
            }

            foreach (var item in validatedPeaks)
            {
                double fwhm;
                // A peak without a width estimate gets 0, because TryGetValue sets the out value
                // to its default.
                fwhmAssessment.TryGetValue(item.Key, out fwhm);
                result.Add(new StandardLamp(
                    item.Key, item.Value[0], Accuracy_nm, item.Value.Length > 2 && item.Value[2] > 0, fwhm,
                    SpectralResolution_nm, item.Value[1], StandardNeon[item.Key]) { Name = "Neon" });
            }

            if (result.Count > 0)
            {
                // The list is sorted by reference wavelength, because the dictionary does not
                // guarantee any order.
                result.Sort((StandardLamp first, StandardLamp second) => { return first.Wavelength.CompareTo(second.Wavelength); });
            }


            return result;
        }


        /// <summary>
        /// Performes detection of specific reference peaks by the specificed set of measured points.
        /// The search is performed in order of descent and semiiterative evaluation is used to capture 
        /// all needed reference peaks.
        /// </summary>
        /// <param name="wavelengths">The X-series of measured points</param>
        /// <param name="intensities">The Y-series of measured points</param>
        /// <param name="logger">Standard logger instance</param>
        /// <returns>Peaks identified</returns>
        public static Dictionary<double, double[]> IdentifyPeaks(double[] wavelengths, double[] intensities, 
            Thorlabs.SharedUtils.TraceLog.Logger logger = null)
        {
            // Searches greedily from the largest remaining intensity downward. Each maximum is
            // either assigned to the nearest unused reference line, or, if none is close, it is
            // blanked out as noise. The result maps each reference wavelength to its measured
            // wavelength and intensity.
            Dictionary<double, double[]> result = new Dictionary<double, double[]>();
            if (wavelengths == null || intensities == null || wavelengths.Length != intensities.Length )
            {/// Input given is null or not consistent.
                // Invalid input gives an empty result instead of an exception.
                return result;
            }
            /// List of reference peaks which fit into the reconstruction result
            Dictionary<double, double> fitPeaks = StandardNeon.Where(x => x.Key > wavelengths.Min() && x.Key < wavelengths.Max()).ToDictionary(x => x.Key, x => x.Value);

            /// Step from valid peak into the related part of the background noise-processing to make estimation. Tolerance - to eliminate the situation, completely.
            double tolerance = Helpers.Interpolation.GetMinimumDistance(fitPeaks.Keys);

            /// Lower limit - the estimator to truncate searching, because of the Level of the noise
            double minimalIntensityThreshold = intensities.Min();

            /// Lower limit for searching for other peaks except the 830nm-one
            double remainingMinimalSteps = Helpers.Interpolation.GetMinimumDistance(wavelengths) - 0.325;

            // The search works on a copy, so the caller's intensities are never modified. Blanked
            // points are set to the global minimum, so they cannot become a maximum again.
            List<double> primaryIntensitiesReduced = (intensities.Clone() as double[]).ToList();
            
            /// Clone of all candidates firstly, to not modify them in context (value candidates can be taken by original values)
            Dictionary<double, double> candidates = (fitPeaks.ToArray().Clone() as KeyValuePair<double, double> []).ToDictionary(x => x.Key, x => x.Value);

            double maxIn;
            int maxSi;
            Tuple<int, int> interpolationInterval;
            // The search stops once every reference line in range is found, or once only minimum
            // values remain. An empty fitPeaks set still runs one pass.
            do 
            {
                /// Maximum of the current set of intensities
                maxIn = primaryIntensitiesReduced.Max();
                /// Index of the maximum in the array of the current set of intensities
                maxSi = primaryIntensitiesReduced.IndexOf(maxIn);

                //check if this primaryPeak is a reference peak (within an epsilon-environment)
                List<KeyValuePair<double, double>> matchingPeaks = (from item in candidates where Math.Abs(wavelengths[maxSi] - item.Key) < tolerance select item).ToList();

                KeyValuePair<double, double> peakMatched;
                if(matchingPeaks.Count > 0)
                {/// There is match in the valid peaks list
                    /// matching the highest peak, candidate with highest reference intensity
                    if (matchingPeaks.Count > 1)
                    {/// Must be resolved
                        // Only the first two matches are compared, and the one with the higher
                        // reference intensity wins. On a tie the second is taken.
                        peakMatched = matchingPeaks[0].Value > matchingPeaks[1].Value ? matchingPeaks[0] : matchingPeaks[1];
                    }
                    else
                    {
                        peakMatched = matchingPeaks[0];
                    }

                    // Add throws on a duplicate key. That cannot happen here, because a matched
                    // candidate is removed right away.
                    result.Add(peakMatched.Key, new double[] { wavelengths[maxSi], maxIn });
                    /// Removing the candidate from the further process
                    candidates.Remove(peakMatched.Key);

                    /// Getting the border for relevant noize-range
                    interpolationInterval = Helpers.Interpolation.GetInterpolationInterval_FromIndex(wavelengths, maxSi, remainingMinimalSteps, out var _);
                } 
                else
                {
                    /// No mathc in the valid peaks list => To take all available points to process
                    interpolationInterval = Helpers.Interpolation.GetInterpolationInterval_FromPixel(wavelengths, maxSi, OpticalResolutionHalf_pixel, out var _);
                }

                if (interpolationInterval != null)
                {
                    // Both bounds are inclusive indices into the reduced copy.
                    for (int i = interpolationInterval.Item1; i <= interpolationInterval.Item2; i++)
                    {
                        primaryIntensitiesReduced[i] = minimalIntensityThreshold;
                    }
                }
                else
                {/// Abort case - without positive result
                    // When no interval can be found, the search ends early and returns the peaks
                    // found so far.
                    WriteSpectralLampEvent_PeaksIdentify(logger, result, false);
                    return result;
                }
            } while (result.Count < fitPeaks.Count && maxIn > minimalIntensityThreshold);
            WriteSpectralLampEvent_PeaksIdentify(logger, result);
            return result;
        }

        /// <summary>
        /// Evaluate possible linear interpolation method to detect more precisely intensity maximums in the set of candidates
        /// </summary>
        /// <param name="candidates">Result of previously performed analysis - <see cref="IdentifyPeaks(double[], double[], Logger)"/></param>
        /// <param name="wavelengths">The X-series of measured points</param>
        /// <param name="intensities">The Y-series of measured points</param>
        /// <param name="isClarify">Returns true if any candidate is clarified</param>
        /// <param name="logger">Standard logger instance</param>
        /// <returns>
        /// Clarified set of peaks
        /// </returns>
        public static Dictionary<double, double[]> ClarifyPeaks(Dictionary<double, double[]> candidates,
            double[] wavelengths, double[] intensities,
            out bool isClarify,
            Thorlabs.SharedUtils.TraceLog.Logger logger = null)
        {
            // Refines each peak position with a degree 3 polynomial fit over the points within
            // 0.325 of the measured wavelength. isClarify becomes true if at least one fit finds a
            // maximum.
            isClarify = false;
            // Every candidate must hold exactly two values, a position and an intensity. Otherwise
            // the input is returned unchanged, with isClarify false.
            if (candidates == null || candidates.Count == 0 || 
                !candidates.All(x=>( x.Value != null )) ||
                !candidates.All(x => (x.Value.Length == 2)) ||
                wavelengths == null || intensities == null || wavelengths.Length != intensities.Length)
            {
                return candidates;
            }
            Dictionary<double, double[]> fits = new Dictionary<double, double[]>();
            foreach (var item in candidates)
            {
                Tuple<int, int> interval = Helpers.Interpolation.GetInterpolationInterval_FromValue(wavelengths, item.Value[0], 0.325, out var wgIntervals);
                if (interval != null && wgIntervals != null && wgIntervals.Count() == interval.Item2 - interval.Item1 + 1)
                {
                    double[] poi = new double[interval.Item2 - interval.Item1 + 1];
                    // Copies only the intensities of the interval, aligned one to one with the
                    // coordinates in wgIntervals, which the check above ensures.
                    Array.Copy(intensities, interval.Item1, poi, 0, poi.Length);
                    bool hasMaximum;
                    KeyValuePair<double, double> fit = Helpers.Interpolation.DetermineMaximum_PolinomialInterpolation(wgIntervals, poi, out hasMaximum,
                        new KeyValuePair<double, double>(item.Value[0], item.Value[1]),
                        3);
                    // The fit position is stored even when no maximum was found. The third value,
                    // 0, tells the caller to ignore it.
                    fits.Add(item.Key, new double[] { fit.Key, item.Value[1], hasMaximum ? 1 : 0 });
                    isClarify |= hasMaximum;
                }
                else
                {
                    fits.Add(item.Key, new double[] { item.Value[0], item.Value[1], 0 });
                }
            }

            WriteSpectralLampEvent_PeaksIdentify(logger, fits, isClarify: true);
            return fits;
        }

        /// <summary>
        /// 2017-10-19
        /// Calculates FWHM for specified range in order to identify the resolution of a sensor
        /// </summary>
        /// <param name="coords"></param>
        /// <param name="empiric"></param>
        /// <param name="validatedPeaks"></param>
        /// <param name="assessment"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        /// <exception cref="Runner.CodedApertureException">If the given interval is empty or inconsistent, or the given peaks are invalid.</exception>
        public static double EvaluateFWHM(IEnumerable<double> coords, IEnumerable<double> empiric,
            Dictionary<double, double[]> validatedPeaks,
            out Dictionary<double, double> assessment,
            Thorlabs.SharedUtils.TraceLog.Logger logger)
        {
            // Measures each peak width at the threshold that DetermineAreaFWHM_FromValue returns,
            // using linear interpolation on both flanks. Returns the mean width over the peaks
            // that could be measured, or 0 if none could. Coordinates are assumed to be ascending,
            // because First and Last are used as the range bounds.
            if (coords == null || coords.Count() == 0 || empiric == null || empiric.Count() == 0)
            {
                throw new Thorlabs.CodedAperture.Runner.CodedApertureException(logger,
                    Runner.CodeCodedApertureException.CannotGetPeaksRange, "Cannot extract interval for FWHM assessment, because the given interval is empty");
            }
            if ( coords.Count() != empiric.Count())
            {
                throw new Thorlabs.CodedAperture.Runner.CodedApertureException(logger,
                    Runner.CodeCodedApertureException.CannotGetPeaksRange, "Cannot extract interval for FWHM assessment, because the given interval is not consistent");
            }
            // x[0] is read before the null and length checks, so a null peak array throws
            // NullReferenceException, not this exception.
            if (validatedPeaks == null || validatedPeaks.Count == 0 ||
                validatedPeaks.Keys.Any(x=> x < coords.First() || x > coords.Last()) ||
                validatedPeaks.Values.Any(x => x[0] < coords.First() || x[0] > coords.Last()) ||
                validatedPeaks.Values.Any(x => x == null) || validatedPeaks.Values.Any(x => x.Length < 2))
            {
                throw new Thorlabs.CodedAperture.Runner.CodedApertureException(logger,
                    Runner.CodeCodedApertureException.CannotGetPeaksRange, "Collection of peaks given for FWHM assessment is invalid");
            }

            assessment = new Dictionary<double, double>();
            double[] empiricArray = empiric.ToArray();
            foreach (var item in validatedPeaks)
            {
                Tuple<int, int> peakIndexInterval; IEnumerable<double> wgIntervals; double wIntensityThreshold;
                peakIndexInterval = Helpers.Interpolation.DetermineAreaFWHM_FromValue(coords, empiricArray, item.Value[0], out wgIntervals, out wIntensityThreshold);
                // More than three points are needed, so that the two-point segments on the left
                // and the right flank are distinct. A peak with zero intensity is skipped.
                if (peakIndexInterval != null && wgIntervals != null && peakIndexInterval.Item1 >= 0 && peakIndexInterval.Item2 < empiricArray.Length &&
                    wgIntervals.Count() > 3 && item.Value[1] != 0)
                {
                    // interpolate again between (i-1),i and (j),(j+1) to get FWHM
                    var wgarray = wgIntervals.ToArray();
                    int lengthWgArray = wgarray.Length;
                    // The left crossing uses the first two points of the area, and the right
                    // crossing uses the last two.
                    double posLeft = Helpers.Interpolation.LinearInterpolation1D_SearchCoordinate(new double[] { wgarray[0], wgarray[1] },
                        new double[] { empiricArray[peakIndexInterval.Item1], empiricArray[peakIndexInterval.Item1 + 1] },
                        wIntensityThreshold);
                    double posRght = Helpers.Interpolation.LinearInterpolation1D_SearchCoordinate(new double[] { wgarray[lengthWgArray - 2], wgarray[lengthWgArray - 1] },
                        new double[] { empiricArray[peakIndexInterval.Item2 - 1], empiricArray[peakIndexInterval.Item2] },
                        wIntensityThreshold);
                    double fwhmValue = Math.Abs(posRght - posLeft);
                    assessment.Add(item.Key, fwhmValue);
                    // A logging failure must not lose the width already recorded for this peak.
                    try
                    {
                        WriteSpectraLampEvent_FWHM(logger, item, fwhmValue, posLeft, posRght);
                        continue;
                    } catch (Exception exc)
                    {
                        if (logger?.IsInitialized == true)
                        {
                            logger.WriteWarningLog("Cannot trace FWHM values:" + Environment.NewLine + exc.ToString());
                        }

                        /// Continue nevertheless!
                        continue;
                    }
                }
                // When a peak cannot be measured, its index bounds are logged in place of
                // positions, with a width of 0.
                if (peakIndexInterval != null)
                {
                    WriteSpectraLampEvent_FWHM(logger, item, 0.0, peakIndexInterval.Item1, peakIndexInterval.Item2);
                }
            }
            if (assessment.Count == 0)
            {
                return 0;
            }
            double result = ( new List<double>(assessment.Values) ).Average();
            // Key 0 tells the log helper to write the overall summary. The counts of measured and
            // given peaks are passed in the position slots.
            WriteSpectraLampEvent_FWHM(logger, new KeyValuePair<double,double []>(0, null), result, assessment.Values.Count(), validatedPeaks.Count);
            return result;
        }



        /// <summary>
        /// 2017-12-13 Helper
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="validatedPeaks"></param>
        /// <returns></returns>
        private static bool WriteSpectralLampEvent_PeaksIdentify(Thorlabs.SharedUtils.TraceLog.Logger logger,
            Dictionary<double, double[]> validatedPeaks, bool isClarify = false)
        {
            /// if logger is null, then nothing to do
            if (logger?.IsInitialized != true || validatedPeaks == null || validatedPeaks.Count == 0 ||
                !validatedPeaks.All(x => ( x.Value != null )) ||
                !validatedPeaks.All(x => (x.Value.Length >= 2))
                )
            {
                // Logging is skipped when there is no usable logger or data. The return value only
                // reports whether anything was written.
                return false;
            }
            try
            {
                string summary = string.Format("Spectral Lamp assessment using {0}: peaks identified - {1}", 
                    "Neon",
                    isClarify ? "after peak interpolation" : "by peaks in measured points");
                StringBuilder details = new StringBuilder();
                // Every reference line is listed, including those that were not found, so the log
                // always shows the full set.
                foreach (var item in StandardNeon)
                {
                    double[] point;
                    if (validatedPeaks.TryGetValue(item.Key, out point))
                    {
                        bool isCandidate = isClarify && point.Length == 3 && point[2] > 0;
                        details.AppendLine(string.Format("  {0:#.####} nm: picked at wavelength {1} nm, having intensity {2} a.u. {3}",
                            item.Key,
                            point[0].ToString("G17"),
                            point[1].ToString("G17"),
                            isCandidate ? "- clarified from linear interpolation" : ""));
                    }
                    else
                    {
                        details.AppendLine(string.Format("  {0:#.####} nm: Not Applicable", item.Key));
                    }
                }
                logger.WriteInfoLog(summary, details.ToString());
                return true;
            }
            catch (Exception e)
            {
                logger.WriteInfoLog("Error occurred when logging spectral lamp assessment event", e.ToString());
                return false;
            }
        }

        /// <summary>
        /// 2017-12-14    Helper to write logging entries.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="validatedPeak"></param>
        /// <param name="evaluation"></param>
        /// <param name="posLeft"></param>
        /// <param name="posRght"></param>
        /// <returns></returns>
        private static bool WriteSpectraLampEvent_FWHM(Thorlabs.SharedUtils.TraceLog.Logger logger,
            KeyValuePair<double, double[]> validatedPeak, double evaluation, double posLeft, double posRght)
        {
            /// if logger is null, then nothing to do
            if (logger?.IsInitialized != true)
            {
                return false;
            }
            try{
                // Key 0.0 selects the summary format. In that case posLeft and posRght carry peak
                // counts, not positions.
                if (validatedPeak.Key.Equals(0.0))
                {
                    logger.WriteInfoLog(string.Format("FWHM evaluation event - Overall FWHM assessment: {0}", evaluation.ToString("G17")),
                                        string.Format("  resulting averaging of {0:D} peaks from {1:D} given peaks", ( int ) posLeft, ( int ) posRght));
                    return true;
                }
                // An evaluation of 0 means the peak was skipped. In that case posLeft and posRght
                // carry index bounds.
                if (evaluation == 0)
                {
                    logger.WriteInfoLog(string.Format("FWHM evaluation event - skipping peak at {0:#.####} nm: detected at {1} nm of {2}", 
                            validatedPeak.Key, validatedPeak.Value[0].ToString("G17"), validatedPeak.Value[1].ToString("G17")),
                        string.Format("  border points defined as having indeces {0:D} and {1:D}",
                            (int)posLeft, (int)posRght));
                    return true;
                }

                logger.WriteInfoLog(string.Format("FWHM evaluation event - evaluated peak at {0:#.####} nm: FWHM of {1} nm",
                    validatedPeak.Key, evaluation.ToString("G17")),
                    string.Format("  from peak detected at {0} nm of {1} - intensity levels: \n  - {2} nm at left border\n  - {3} nm at right border",
                        validatedPeak.Value[0].ToString("G17"), validatedPeak.Value[1].ToString("G17"),
                        posLeft.ToString("G17"), posRght.ToString("G17")));
                return true;
            }
            catch (Exception e)
            {
                logger.WriteInfoLog("Error occurred when logging spectral lamp assessment event", e.ToString());
                return false;
            }
        }
    }
}
