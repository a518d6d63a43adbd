/*
 * Computes measurement results from a spectrum's native point arrays: power in a range, peak and
 * valley lists, OSNR, rejection ratios, and colour, plus wavelength and coherence length from
 * interferograms. Each analysis first reads x and y through Data. The power-based ones turn dBm
 * into mW with Linear before summing or comparing, and go back to dB only at the end. PeakTrack
 * and ValleyTrack share FindExtrema, which handles valleys by negating the values so one maximum
 * search serves both. Invalid input gives a result built from FTSFlag.ParameterError, and the
 * multiple-spectrum methods run the single-spectrum analysis per trace and pick or average the
 * successes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteTia
{
    /// <summary>
    /// Analyses of a spectrum computed from its points (x in the spectrum's unit).
    /// </summary>
    public partial class LibraryAnalysis
    {
        /// <summary>
        /// Reads the x and y values out of the spectrum's native contents; each analysis starts
        /// here and indexes both arrays by the same point index.
        /// </summary>
        private static unsafe void Data(SpectrumStruct spec, out double[] x, out double[] y)
        {
            x = Module1.GetX(spec.Contents());
            y = Module1.GetY(spec.Contents());
        }

        private static bool IsLogarithmic(SpectrumStruct spec)
        {
            return Module1.Y_UNIT_DBM == spec.YAxisUnit || Module1.Y_UNIT_DBM_NORM == spec.YAxisUnit;
        }

        /// <summary>
        /// The values in linear units: dBm as mW.
        /// </summary>
        private static double[] Linear(SpectrumStruct spec, double[] y)
        {
            // Example: -10 dBm becomes 10^(-1) = 0.1 mW and 0 dBm becomes 1 mW. For any other unit
            // the values are taken as already linear and the same array is returned.
            return IsLogarithmic(spec) ? y.Select(v => Math.Pow(10.0, v / 10.0)).ToArray() : y;
        }

        /// <summary>
        /// A spectral position in the x unit from converted to the x unit to.
        /// </summary>
        private static unsafe double Convert(SpectrumStruct spec, double value, int from, int to)
        {
            // Goes through wavenumber as the common unit, so any pair of x units the native
            // converters handle can be joined; the spectrum's contents are passed to both steps.
            return Module1.FromWaveNumber(Module1.ToWaveNumber(value, from, spec.Contents()), to, spec.Contents());
        }

        /// <summary>
        /// Power between xMin and xMax: the sum of the values, which hold the power of each bin.
        /// </summary>
        public virtual PowerAnalysisResult OpticalPower(SpectrumStruct spec, float xMin, float xMax)
        {
            // A null or empty spectrum gives a ParameterError result rather than an exception, as
            // in the other public analyses here.
            if (null == spec || 0 == spec.Length)
            {
                return new PowerAnalysisResult((int)FTSFlag.ParameterError);
            }
            double[] x, y;
            Data(spec, out x, out y);
            double[] linear = Linear(spec, y);
            // The bounds are compared in single precision, like xMin and xMax, and both are
            // inclusive; a range holding no points sums to 0.
            double power = Enumerable.Range(0, x.Length).Where(i => (float)x[i] >= xMin && (float)x[i] <= xMax).Sum(i => linear[i]);
            // Summing happens in mW and only the total goes back to dBm: two bins at 0 dBm give 2
            // mW, about 3.01 dBm. An empty range on a dBm spectrum gives log10(0), negative
            // infinity.
            return new PowerAnalysisResult(0) { powerValue = IsLogarithmic(spec) ? 10.0 * Math.Log10(power) : power, powerUnit = spec.YAxisUnit, isResolutionLimited = false };
        }

        /// <summary>
        /// Peaks: local maxima between startIndex and stopIndex that rise more than minPeakHeight
        /// dB above the lower of their two neighbouring minima and lie above threshold; the highest
        /// maxPeakNum of them, with centroid and full width at half maximum.
        /// </summary>
        public virtual PeakTrackAnalysisResult PeakTrack(SpectrumStruct spec, double threshold, double minPeakHeight, int startIndex, int stopIndex, int maxPeakNum)
        {
            List<PeakAnalysisResult> peaks = FindExtrema(spec, threshold, minPeakHeight, startIndex, stopIndex, maxPeakNum, 1.0);
            if (null == peaks)
            {
                return new PeakTrackAnalysisResult((int)FTSFlag.ParameterError);
            }
            return new PeakTrackAnalysisResult(0) { Number = peaks.Count, data = peaks.ToArray(), Resolution = spec.resolution };
        }

        public virtual ValleyTrackAnalysisResult ValleyTrack(SpectrumStruct spec, double threshold, double minPeakHeight, int startIndex, int stopIndex, int maxValleyNum)
        {
            // Valleys are searched as peaks of the negated values, so the threshold is negated
            // too: a point counts only when its original level is at or below threshold.
            // FindExtrema negates the levels back, so the levels here are in the spectrum's units.
            List<PeakAnalysisResult> valleys = FindExtrema(spec, -threshold, minPeakHeight, startIndex, stopIndex, maxValleyNum, -1.0);
            if (null == valleys)
            {
                return new ValleyTrackAnalysisResult((int)FTSFlag.ParameterError);
            }
            // depth is baseline minus minimum in the spectrum's units; depth_dB is their ratio,
            // e.g. baseline 1.0 over minimum 0.01 gives 20 dB. The one baseline and the
            // half-maximum crossings fill both the left and right baseline fields.
            ValleyAnalysisResult[] data = valleys.Select(v => new ValleyAnalysisResult
            {
                minimumLocation = v.peakPosition,
                minimumLevel = v.peakLevel,
                centroidLocation = v.centroidPosition,
                centroidLevel = v.centroidLevel,
                baselineLevel = v.baselineLevel,
                depth = v.baselineLevel - v.peakLevel,
                depth_dB = 10.0 * Math.Log10(Math.Abs(v.baselineLevel / v.peakLevel)),
                halfWidth = v.FWHM,
                Width = v.Width,
                LeftPt = v.LeftPt,
                RightPt = v.RightPt,
                LeftPt_3dB = v.LeftPt_3dB,
                RightPt_3dB = v.RightPt_3dB,
                leftBaselinePoint = v.LeftPt,
                rightBaselinePoint = v.RightPt,
                leftBaselineLevel = v.baselineLevel,
                rightBaselineLevel = v.baselineLevel,
            }).ToArray();
            return new ValleyTrackAnalysisResult(0) { Number = data.Length, data = data };
        }

        /// <summary>
        /// Finds local maxima of sign times the values, so sign -1 turns valleys into maxima.
        /// Returns null on invalid indices or count, otherwise a list that may be empty.
        /// </summary>
        private static List<PeakAnalysisResult> FindExtrema(SpectrumStruct spec, double threshold, double minHeight, int startIndex, int stopIndex, int maxNumber, double sign)
        {
            // stopIndex may equal Length but not exceed it, and startIndex must lie strictly below
            // it.
            if (null == spec || startIndex < 0 || stopIndex > spec.Length || startIndex >= stopIndex || maxNumber < 0)
            {
                return null;
            }
            // A stop index of Length (the end of the data, as the calibration's peak search gives
            // it) is the last point.
            stopIndex = Math.Min(stopIndex, (int)spec.Length - 1);
            double[] x, y;
            Data(spec, out x, out y);
            double[] linear = Linear(spec, y);
            // Only the searched values are negated; linear keeps the original levels, which is why
            // the dB height test below multiplies by sign again.
            y = y.Select(v => sign * v).ToArray();
            List<PeakAnalysisResult> found = new List<PeakAnalysisResult>();
            // Starting after startIndex and stopping before stopIndex keeps i - 1 and i + 1 in
            // range, so the endpoints never become extrema themselves.
            for (int i = startIndex + 1; i < stopIndex; i++)
            {
                // The >= on the left and > on the right make a flat top count once, at its
                // rightmost point: for 1, 3, 3, 2 only index 2 qualifies.
                if (!(y[i] >= y[i - 1] && y[i] > y[i + 1]) || y[i] < threshold)
                {
                    continue;
                }
                int left = i, right = i;
                // Walks downhill on each side, across plateaus, until the values rise again or the
                // range ends; left and right are then the neighbouring minima.
                while (left > startIndex && y[left - 1] <= y[left])
                {
                    left--;
                }
                while (right < stopIndex && y[right + 1] <= y[right])
                {
                    right++;
                }
                // The baseline is the higher of the two minima; half maximum and centroid are
                // measured against it.
                double baseline = Math.Max(y[left], y[right]);
                // The height test uses the lower minimum in linear units: a 1 mW peak over minima
                // of 0.1 and 0.01 mW is compared with 0.01, giving 20 dB. For valleys, sign -1
                // turns the negative log of a smaller over a larger level into a positive depth.
                if (sign * 10.0 * Math.Log10(linear[i] / linear[y[left] < y[right] ? left : right]) < minHeight)
                {
                    continue;
                }
                // Halfway between baseline and extremum in the spectrum's units; on a dBm spectrum
                // that is half the distance in dB, not half the power.
                double half = baseline + 0.5 * (y[i] - baseline);
                // 10^-0.30103 is about 0.5, so this level lies at the same fraction as half to
                // within rounding.
                double halfPower = baseline + (y[i] - baseline) * Math.Pow(10, -0.30103);
                double weight = 0, centroid = 0;
                // Only points above half count, weighted by how far they exceed it, so the
                // centroid leans toward the stronger side of an asymmetric peak; with no such
                // points it falls back to the extremum.
                for (int k = left; k <= right; k++)
                {
                    double w = Math.Max(0, y[k] - half);
                    weight += w;
                    centroid += w * x[k];
                }
                // Each crossing is searched from the extremum out to its minimum; if the values
                // never fall to half there, the minimum's x is used.
                double leftHalf = Crossing(x, y, i, left, half), rightHalf = Crossing(x, y, i, right, half);
                found.Add(new PeakAnalysisResult
                {
                    peakPosition = x[i],
                    peakLevel = sign * y[i],
                    centroidPosition = weight > 0 ? centroid / weight : x[i],
                    centroidLevel = sign * y[i],
                    baselineLevel = sign * baseline,
                    LeftPt = leftHalf,
                    RightPt = rightHalf,
                    FWHM = Math.Abs(rightHalf - leftHalf),
                    Width = Math.Abs(x[right] - x[left]),
                    LeftPt_3dB = Crossing(x, y, i, left, halfPower),
                    RightPt_3dB = Crossing(x, y, i, right, halfPower),
                });
            }
            // Keeps the maxNumber strongest by signed level (highest peaks, deepest valleys), then
            // sorts them by ascending position; maxNumber 0 gives an empty list.
            return found.OrderByDescending(p => sign * p.peakLevel).Take(maxNumber).OrderBy(p => p.peakPosition).ToList();
        }

        /// <summary>
        /// x where y falls to level going from index from towards index to (interpolated).
        /// </summary>
        private static double Crossing(double[] x, double[] y, int from, int to, double level)
        {
            // Direction of the walk; when from equals to, x[to] is returned straight away.
            int step = to > from ? 1 : -1;
            for (int k = from; k != to; k += step)
            {
                // Stops at the first point at or below level and interpolates linearly from the
                // previous one: values 10 and 2 with level 6 give f = 0.5, halfway between their x
                // positions.
                if (y[k + step] <= level)
                {
                    double f = (y[k] - level) / (y[k] - y[k + step]);
                    return x[k] + f * (x[k + step] - x[k]);
                }
            }
            // The level is not reached before to, so the crossing is taken at the end point.
            return x[to];
        }

        /// <summary>
        /// OSNR of the peak next to each position: its power over the noise interpolated from
        /// the minima on both sides, scaled from the bin width to the reference bandwidth Br (in
        /// nm). Power, noise and noise levels in dBm.
        /// </summary>
        public virtual OSNRAnalysisResult OSNR(SpectrumStruct spec, IEnumerable<double> positions, double Br)
        {
            // Br must be positive and not NaN, and at least three points are required.
            if (null == spec || null == positions || spec.Length < 3 || !(Br > 0))
            {
                return new OSNRAnalysisResult((int)FTSFlag.ParameterError);
            }
            double[] x, y;
            Data(spec, out x, out y);
            y = Linear(spec, y);
            // Average point spacing over the whole spectrum in x units, used as the width of one
            // bin.
            double bin = Math.Abs(x[x.Length - 1] - x[0]) / (x.Length - 1);
            List<OSNRPeakAnalysisResult> results = new List<OSNRPeakAnalysisResult>();
            foreach (double position in positions)
            {
                // Takes the nearest index, then climbs uphill to the local maximum, so a position
                // on a flank still finds its peak.
                int i = (int)Math.Round(spec.GetIndexAtX(position));
                while (i > 0 && y[i - 1] > y[i]) i--;
                while (i < y.Length - 1 && y[i + 1] > y[i]) i++;
                // From the peak, walks downhill on each side to the neighbouring minima, which
                // give the noise under the peak.
                int left = i, right = i;
                while (left > 0 && y[left - 1] <= y[left]) left--;
                while (right < y.Length - 1 && y[right + 1] <= y[right]) right++;
                double nm = Convert(spec, x[i], spec.XAxisUnit, Module1.X_UNIT_NM_VAC);
                // Br in nm is turned into a width in the spectrum's x unit around this peak,
                // following the local nm-to-x scale.
                double band = Math.Abs(Convert(spec, nm + Br / 2, Module1.X_UNIT_NM_VAC, spec.XAxisUnit) - Convert(spec, nm - Br / 2, Module1.X_UNIT_NM_VAC, spec.XAxisUnit));
                // Noise per bin is the mean of the two minima, scaled to the reference bandwidth:
                // with 0.02 nm bins and Br of 0.1 nm it is multiplied by 5.
                double noise = 0.5 * (y[left] + y[right]) * band / bin;
                // Peak power less the mean noise; a peak no higher than that mean makes Log10 give
                // NaN or negative infinity below.
                double power = (y[i] - 0.5 * (y[left] + y[right]));
                results.Add(new OSNRPeakAnalysisResult
                {
                    Power = 10.0 * Math.Log10(power),
                    Noise = 10.0 * Math.Log10(noise),
                    OSNR = 10.0 * Math.Log10(power / noise),
                    NoisePositionLeft = x[left],
                    NoisePositionRight = x[right],
                    NoiseLevelLeft = 10.0 * Math.Log10(y[left]),
                    NoiseLevelRight = 10.0 * Math.Log10(y[right]),
                });
            }
            return new OSNRAnalysisResult(0) { data = results.ToArray() };
        }

        /// <summary>
        /// Optical rejection ratio in dB: the level of the largest value against the largest value
        /// between each of the distances and startdistance (in THz) from the peak. The lines and
        /// the point are drawn in nm and linear units.
        /// </summary>
        public virtual ORRAnalysisResult ORR(SpectrumStruct spec, float startdistance, float[] distances)
        {
            if (null == spec || 0 == spec.Length || null == distances)
            {
                return new ORRAnalysisResult((int)FTSFlag.ParameterError);
            }
            double[] x, y;
            Data(spec, out x, out y);
            y = Linear(spec, y);
            // Each point's x in THz, so the distances apply as frequency offsets from the peak.
            double[] f = x.Select(v => Convert(spec, v, spec.XAxisUnit, Module1.X_UNIT_THZ)).ToArray();
            Func<double, double> nm = THz => Convert(spec, THz, Module1.X_UNIT_THZ, Module1.X_UNIT_NM_VAC);
            // The first occurrence of the largest linear value is the peak.
            int peak = Array.IndexOf(y, y.Max());
            List<float> levels = new List<float>();
            List<orr_line> lines = new List<orr_line>();
            foreach (float distance in distances)
            {
                double inner = Math.Min(startdistance, distance), outer = Math.Max(startdistance, distance);
                // Largest linear value at a frequency distance from the peak between inner and
                // outer, on either side; the order of startdistance and distance does not matter.
                // An empty band gives NaN, and so does its ratio.
                double level = Enumerable.Range(0, y.Length).Where(i => Math.Abs(f[i] - f[peak]) >= inner && Math.Abs(f[i] - f[peak]) <= outer).Select(i => y[i]).DefaultIfEmpty(double.NaN).Max();
                // A 1 mW peak against 0.001 mW in the band gives 30 dB.
                levels.Add((float)(10.0 * Math.Log10(y[peak] / level)));
                // The plot line covers only the band above the peak frequency, converted to nm, at
                // the level found.
                lines.Add(new orr_line { start = nm(f[peak] + inner), stop = nm(f[peak] + outer), intensity = level });
            }
            ORRAnalysisResult result = new ORRAnalysisResult(0);
            result.Levels = levels.ToArray();
            result.Plotlines = lines.ToArray();
            result.Plotpoints = new[] { new orr_point { x = nm(f[peak]), y = y[peak] } };
            return result;
        }

        /// <summary>
        /// Wavelength of a monochromatic interferogram from startIdx up to stopIdx (exclusive):
        /// the number of fringes (zero crossings / 2) over the path difference gives the
        /// wavenumber.
        /// </summary>
        public virtual WavelengthMeterAnalysisResult WavelengthMeter(SpectrumStruct spec, uint startIdx, uint stopIdx)
        {
            // The sampling distance must be positive, since it turns index spans into path
            // difference.
            if (null == spec || startIdx >= stopIdx || stopIdx > spec.Length || !(spec.samplingDistance_cm_vac > 0))
            {
                return new WavelengthMeterAnalysisResult((int)FTSFlag.ParameterError);
            }
            double[] x, y;
            Data(spec, out x, out y);
            // The mean over the chosen range is the level the fringes cross.
            double mean = y.Skip((int)startIdx).Take((int)(stopIdx - startIdx)).Average();
            List<double> crossings = new List<double>();
            for (uint i = startIdx; i + 1 < stopIdx; i++)
            {
                // A sign change of the offset from the mean marks a crossing; a point exactly at
                // the mean gives a product of zero and is not counted.
                if ((y[i] - mean) * (y[i + 1] - mean) < 0)
                {
                    // Fractional index of the crossing, interpolated linearly between the two
                    // samples.
                    crossings.Add(i + (mean - y[i]) / (y[i + 1] - y[i]));
                }
            }
            // Fewer than three crossings span less than one full fringe.
            if (crossings.Count < 3)
            {
                return new WavelengthMeterAnalysisResult((int)FTSFlag.NoData);
            }
            // Two crossings per fringe: 21 crossings span 10 fringes between the first and last.
            double cycles = (crossings.Count - 1) / 2.0;
            // 10 fringes over 1000 samples of 1e-5 cm give a path of 0.01 cm, a wavenumber of 1000
            // cm-1 and an error of 50 cm-1, half a fringe over the path.
            double path = (crossings[crossings.Count - 1] - crossings[0]) * spec.samplingDistance_cm_vac;
            return new WavelengthMeterAnalysisResult(0)
            {
                wavenumber = cycles / path,
                waveNumberError = 0.5 / path,
                numberOfCyclesInInterferogram = (int)cycles,
            };
        }

        public virtual WavelengthMeterAnalysisResult WavelengthMeterOnMultipleSpectrums(List<SpectrumStruct> specs, uint startIdx, uint stopIdx)
        {
            if (null == specs || 0 == specs.Count)
            {
                return new WavelengthMeterAnalysisResult((int)FTSFlag.ParameterError);
            }
            // The first result is taken whatever its outcome; a later one replaces it only when it
            // succeeds and the current choice failed or has a larger error. If all fail, the first
            // failure is returned, and ties keep the earlier trace.
            WavelengthMeterAnalysisResult best = null;
            for (int i = 0; i < specs.Count; i++)
            {
                WavelengthMeterAnalysisResult result = WavelengthMeter(specs[i], startIdx, stopIdx);
                result.indexOfTrace = (uint)i;
                if (null == best || (result.Success && (best.Failure || result.waveNumberError < best.waveNumberError)))
                {
                    best = result;
                }
            }
            return best;
        }

        /// <summary>
        /// Coherence length: the full width at half maximum of the interferogram's envelope from
        /// startIdx up to stopIdx (exclusive), in cm of path difference.
        /// </summary>
        public virtual CoherenceLengthAnalysisResult CoherenceLength(SpectrumStruct spec, uint startIdx, uint stopIdx)
        {
            if (null == spec || startIdx >= stopIdx || stopIdx > spec.Length)
            {
                return new CoherenceLengthAnalysisResult((int)FTSFlag.ParameterError);
            }
            // The envelope goes into a spectrum of the same length, disposed when the method
            // returns, including on the failure return.
            using (SpectrumStruct envelope = new SpectrumStruct(spec.Length))
            {
                OperationResult rc = new LibraryMath().CalculateEnvelope(spec, envelope);
                if (rc.Failure)
                {
                    return new CoherenceLengthAnalysisResult(rc.ReturnCode);
                }
                double[] x, y;
                Data(envelope, out x, out y);
                // First point with the largest envelope value in the range; later equal values do
                // not move it.
                int peak = (int)startIdx;
                for (int i = (int)startIdx; i < stopIdx; i++)
                {
                    if (y[i] > y[peak]) peak = i;
                }
                double half = y[peak] / 2;
                // Half-maximum crossings are searched only within the range; if the envelope stays
                // above half, a range end sets the width.
                double width = Math.Abs(Crossing(x, y, peak, (int)stopIdx - 1, half) - Crossing(x, y, peak, (int)startIdx, half));
                // One sample in cm of path difference when the sampling distance is known,
                // otherwise the x step.
                double step = spec.samplingDistance_cm_vac > 0 ? spec.samplingDistance_cm_vac : Math.Abs(x[1] - x[0]);
                // Turns a width in x units into cm by the ratio of sampling distance to x step;
                // without a sampling distance the width stays in x units.
                double scale = spec.samplingDistance_cm_vac > 0 && x.Length > 1 ? step / Math.Abs(x[1] - x[0]) : 1.0;
                return new CoherenceLengthAnalysisResult(0) { coherenceLength = width * scale, coherenceLengthError = step };
            }
        }

        public virtual CoherenceLengthAnalysisResult CoherenceLengthOnMultipleSpectrums(List<SpectrumStruct> specs, uint startIdx, uint stopIdx)
        {
            if (null == specs || 0 == specs.Count)
            {
                return new CoherenceLengthAnalysisResult((int)FTSFlag.ParameterError);
            }
            // Failed spectra are dropped; only successes enter mean and spread.
            List<CoherenceLengthAnalysisResult> results = specs.Select(s => CoherenceLength(s, startIdx, stopIdx)).Where(r => r.Success).ToList();
            if (0 == results.Count)
            {
                return new CoherenceLengthAnalysisResult((int)FTSFlag.NoData);
            }
            double mean = results.Average(r => r.coherenceLength);
            // Sample standard deviation with n - 1: results 1.0 and 1.2 give mean 1.1 and spread
            // about 0.141. A single result keeps its own error of one sample step.
            double spread = results.Count > 1 ? Math.Sqrt(results.Sum(r => (r.coherenceLength - mean) * (r.coherenceLength - mean)) / (results.Count - 1)) : results[0].coherenceLengthError;
            return new CoherenceLengthAnalysisResult(0) { coherenceLength = mean, coherenceLengthError = spread };
        }

        /// <summary>
        /// Colour of an emission spectrum (in nm): CIE 1931 chromaticity from Gaussian fits of the
        /// colour matching functions, dominant wavelength and purity against white (1/3, 1/3) and
        /// the correlated colour temperature after McCamy. Values below threshold count as 0.
        /// </summary>
        public virtual unsafe ColorAnalysisResult GetColor(SpectrumStruct spec, double threshold)
        {
            if (null == spec || 0 == spec.Length)
            {
                return new ColorAnalysisResult((int)FTSFlag.ParameterError);
            }
            double[] x, y;
            Data(spec, out x, out y);
            double X = 0, Y = 0, Z = 0;
            for (int i = 0; i < x.Length; i++)
            {
                // Each x is taken through wavenumber to unit 4 for the matching functions; points
                // the converter cannot map give NaN and are skipped.
                double nm = Module1.FromWaveNumber(Module1.ToWaveNumber(x[i], spec.XAxisUnit, spec.Contents()), 4, null);
                if (double.IsNaN(nm) || y[i] < threshold)
                {
                    continue;
                }
                double[] xyz = MatchingFunctions(nm);
                // No bin width is applied; a common factor cancels in the chromaticity ratios.
                X += y[i] * xyz[0];
                Y += y[i] * xyz[1];
                Z += y[i] * xyz[2];
            }
            // With no point at or above threshold, or a sum that is not positive, NoData is
            // returned.
            double sum = X + Y + Z;
            if (!(sum > 0))
            {
                return new ColorAnalysisResult((int)FTSFlag.NoData);
            }
            ColorAnalysisResult result = new ColorAnalysisResult(0) { x = X / sum, y = Y / sum, z = Z / sum };
            // McCamy's cubic: white (1/3, 1/3) gives n about -0.00904 and about 5459 K.
            double n = (result.x - 0.3320) / (0.1858 - result.y);
            result.correlatedColorTemperature = 449 * n * n * n + 3525 * n * n + 6823.3 * n + 5520.33;
            double bestDistance = double.MaxValue;
            // Scans the spectral locus from 380 to 700 nm in 0.5 nm steps for the line from white
            // that passes closest to the sample.
            for (double nm = 380; nm <= 700; nm += 0.5)
            {
                double[] m = MatchingFunctions(nm);
                double s = m.Sum();
                // m and p are the locus point and the sample as vectors from white; cross over the
                // length of m is the sample's distance from that line.
                double mx = m[0] / s - 1.0 / 3, my = m[1] / s - 1.0 / 3, px = result.x - 1.0 / 3, py = result.y - 1.0 / 3;
                double cross = Math.Abs(mx * py - my * px), dot = mx * px + my * py;
                // A positive dot keeps only locus points on the sample's side of white, so a
                // sample exactly at white leaves dominant wavelength and purity unset. Purity is
                // the sample's distance from white over the locus point's.
                if (dot > 0 && cross / Math.Sqrt(mx * mx + my * my) < bestDistance)
                {
                    bestDistance = cross / Math.Sqrt(mx * mx + my * my);
                    result.mainWavelength = nm;
                    result.colorPurity = Math.Sqrt(px * px + py * py) / Math.Sqrt(mx * mx + my * my);
                }
            }
            return result;
        }

        /// <summary>
        /// CIE 1931 2-degree colour matching functions, multi-lobe Gaussian approximation (Wyman,
        /// Sloan and Shirley 2013).
        /// </summary>
        internal static double[] MatchingFunctions(double nm)
        {
            // Asymmetric Gaussian: s1 is the width below mu and s2 above it, with value 1 at v
            // equal to mu.
            Func<double, double, double, double, double> g = (v, mu, s1, s2) => Math.Exp(-0.5 * Math.Pow((v - mu) / (v < mu ? s1 : s2), 2));
            double x = 1.056 * g(nm, 599.8, 37.9, 31.0) + 0.362 * g(nm, 442.0, 16.0, 26.7) - 0.065 * g(nm, 501.1, 20.4, 26.2);
            double y = 0.821 * g(nm, 568.8, 46.9, 40.5) + 0.286 * g(nm, 530.9, 16.3, 31.1);
            double z = 1.217 * g(nm, 437.0, 11.8, 36.0) + 0.681 * g(nm, 459.0, 26.0, 13.8);
            return new[] { x, y, z };
        }
    }
}
