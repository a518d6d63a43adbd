/*
 * Marks ringing in a float signal, giving a flag and a detection code for each oversampled point,
 * plus one code per original sample that is used only inside a call. DetectRinging and
 * PotentialRinging both check lengths first. They then let CalcRangeWithSaturationCheck mark
 * saturated maxima and return early on flat data, and take the first derivative from
 * RingingDetectorFloat. DetectRinging then runs EvaluateOscillations, which pairs a strong-slope
 * pass with a search for FFT overshoot wings, while PotentialRinging runs only the strong-slope
 * pass and needs no interpolated data. Both end by filling short unmarked gaps, and since every
 * mark goes through ApplyDetectedArea, where an oversampled point keeps its first code, the order
 * of these steps decides which code wins.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Thorlabs.Deconvolution.Resampling.Ringing
{
    /// <summary>
    /// Implementation of <see cref="IRingingDetector{T}"/> to detect ringclearly detectable rising and falling slopes in data array.
    /// </summary>
    public class PeakWingsDetectorFloat : IRingingDetector<float>
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Strong-slope limits on the derivative are plus and minus DynamicRange * Threshold; with
        /// the defaults, 65535 * 0.04 is about 2621.4.
        /// </summary>
        private readonly double _thresholdStrongUp;
        private readonly double _thresholdStrongDown;
        /// <summary>
        /// Turns a slope height into a reach in samples through affectCoef = length / _affectRatio.
        /// With the defaults (65535 * 0.5 / 0.1 = 327675) and 1000 samples, a derivative of 5000
        /// reaches (int)(5000 * 1000 / 327675) = 15 samples.
        /// </summary>
        private readonly double _affectRatio;

        /// <summary>
        /// Dynamic range of image data (4095, 255, etc).
        /// </summary>
        public double DynamicRange { get; private set; }

        /// <summary>
        /// Threshold for detection ringing in slopes in data. Value is fraction from <see cref="DynamicRange"/>.
        /// </summary>
        public float Threshold { get; private set; }

        /// <summary>
        /// How far the affect of the initial gap goes. Contains fraction of data length, range is (0.0;1.0].
        /// </summary>
        public double AffectLength { get; private set; }

        /// <summary>
        /// Maximum interval between detected slopes to stitch the range together. If the matrix is not
        /// completely convolved, than in overlapping intervals could be pockets where data are not
        /// grouped as strong slopes. But neighbourhood of these parts can be detected as potential
        /// ringing and than detected by threshold. This properly cleans minor gaps and make the detection
        /// consistent.
        /// </summary>
        public int MaxIntervalStitching { get; private set; }

        /// <summary>
        /// Default constructor for the class <see cref="PeakWingsDetectorFloat"/>.
        /// </summary>
        /// <param name="logger">provided logger.</param>
        public PeakWingsDetectorFloat(ILogger logger = null)
            : this(ushort.MaxValue, 0.04f, 0.1, 1, logger)
        { }

        /// <summary>
        /// Constructor for the class <see cref="PeakWingsDetectorFloat"/>.
        /// </summary>
        /// <param name="dynamicRange">Dynamic range of image data (4095, 255, etc).</param>
        /// <param name="threshold">Threshold for detection ringing in slopes in data. Value is
        /// (0.0;1.0) fraction from dynamic range.</param>
        /// <param name="affect">How far the affect of the initial gap goes. Contains fraction of data
        /// length, range is (0.0;1.0].</param>
        /// <param name="maxIntervalStitching">Maximum interval between detected slopes to stitch the
        /// range together. If the matrix is not completely convolved, than in overlapping intervals
        /// could be pockets where data are not grouped as strong slopes. But neighbourhood of these
        /// parts can be detected as potential ringing and than detected by threshold. This properly
        /// cleans minor gaps and make the detection consistent. Is used value must be higher than
        /// zero.</param>
        /// <param name="logger">provided logger.</param>
        public PeakWingsDetectorFloat(double dynamicRange, float threshold, double affect, int maxIntervalStitching, ILogger logger = null)
        {
            _logger = logger;

            // Only threshold is range checked. The other arguments are stored as given, and a
            // maxIntervalStitching below 1 turns stitching off.
            if (threshold <= 0 || threshold >= 1)
            {
                throw new ArgumentOutOfRangeException(nameof(threshold), threshold, "Threshold must be in range (0, 1).");
            }

            DynamicRange = dynamicRange;
            Threshold = threshold;
            AffectLength = affect;
            MaxIntervalStitching = maxIntervalStitching;

            _thresholdStrongUp = DynamicRange * Threshold;
            _thresholdStrongDown = _thresholdStrongUp * -1;
            _affectRatio = DynamicRange * 0.5 / AffectLength;
        }

        /// <inheritdoc/>
        public bool DetectRinging(ReadOnlyMemory<float> orig, ReadOnlyMemory<float> fftInterpolated, bool isSaturated, out bool[] detected, out int[] mark)
        {
            int origLen = orig.Length;
            int interpLen = fftInterpolated.Length;
            // The out arrays are allocated before any check, so callers always get zero-filled
            // arrays of the interpolated length, even when false is returned.
            int[] markOrig = new int[origLen];
            detected = new bool[interpLen];
            mark = new int[interpLen];

            // The interpolated length must be a whole multiple of the original length: 1000 to
            // 4000 gives oversampling 4, while 1000 to 2500 is rejected.
            if (interpLen % origLen != 0)
            {
                _logger?.LogError($"Output data length of {interpLen} is not proportional to length of original dataset");
                return false;
            }

            int oversampling = interpLen / origLen;

            // After the divisibility check, this catches only an empty interpolated array, where
            // the quotient is 0.
            if (oversampling < 1)
            {
                _logger?.LogError($"Output data length of {interpLen} is shorter, than length of original dataset");
                return false;
            }

            // Saturation is marked first, so its code keeps its place in mark. A range of 0 means
            // all samples are equal, and the call returns true with only saturation marks, if any.
            if (CalcRangeWithSaturationCheck(orig, isSaturated, markOrig, detected, mark) == 0)
            {
                return true;
            }

            ReadOnlyMemory<float> firstDerivative = RingingDetectorFloat.CalcDerivative(orig); // one point derivative, parabolic fit is magic by constant size for all values

            // StrongSlopeDetection indexes the derivative by original position, so it must have
            // exactly one value per sample.
            if (firstDerivative.Length != origLen)
            {
                return false;
            }

            if (!EvaluateOscillations(orig.Span, firstDerivative.Span, fftInterpolated.Span, markOrig, detected, mark))
            {
                return false;
            }

            StitchOnShortIntervals(markOrig, oversampling, detected, mark, MaxIntervalStitching);

            return true;
        }

        private bool EvaluateOscillations(ReadOnlySpan<float> data, ReadOnlySpan<float> firstDerivative, ReadOnlySpan<float> fftInterpolated, Memory<int> markOrig, Memory<bool> detected, Memory<int> mark)
        {
            int len = data.Length;
            // Picks the interpolated point midway between original samples i and i+1: with
            // oversampling 4 the offset is 2, and pair 3 reads index 14.
            int oversampling = fftInterpolated.Length / len;
            int offset = oversampling / 2;
            double affectCoef = len / _affectRatio;

            int iterations = len - 1;

            Span<int> markOrigSpan = markOrig.Span;
            Span<bool> detectedSpan = detected.Span;
            Span<int> markSpan = mark.Span;

            // wingsLevel holds the previous pair's wingSlope while overshoots continue, and is 0
            // otherwise; -1 in wingsBegin or wingsEnd means no wing is open.
            double wingsLevel = 0;
            int wingsBegin = -1;
            int wingsEnd = -1;

            for (int i = 0; i < iterations; i++)
            {
                double valLoc = data[i];
                double valLoc1 = data[i + 1];
                double derLoc = firstDerivative[i];
                double val = fftInterpolated[i * oversampling + offset];

                // Strong slopes are marked before this pair's wing test, so on shared points their
                // codes win in mark.
                StrongSlopeDetection(derLoc, i, firstDerivative, markOrigSpan, detectedSpan, markSpan, oversampling, iterations, affectCoef);

                bool nearPeak = false;
                double wingSlope = 0;

                if ((val >= valLoc && val <= valLoc1) || (val <= valLoc && val >= valLoc1))
                {
                    nearPeak = false;
                }
                else
                {
                    // wingSlope is how far the midpoint lies past the nearer original, minus the
                    // step between the two originals; it is positive above and negative below, and
                    // counts only when the overshoot is larger than the step. For the falling pair
                    // 10, 8: a midpoint of 13 gives 3 - 2 = 1 (near a peak), 11 gives -1
                    // (ignored), and 5 gives (5 - 8) - (8 - 10) = -1 (near a peak below).
                    if (valLoc >= valLoc1)
                    {
                        if (val > valLoc)
                        {
                            wingSlope = (val - valLoc) - (valLoc - valLoc1);
                            nearPeak = wingSlope > 0;
                        }

                        if (val < valLoc1)
                        {
                            wingSlope = (val - valLoc1) - (valLoc1 - valLoc);
                            nearPeak = wingSlope < 0;
                        }
                    }
                    else
                    {
                        if (val < valLoc)
                        {
                            wingSlope = (val - valLoc) - (valLoc - valLoc1);
                            nearPeak = wingSlope < 0;
                        }

                        if (val > valLoc1)
                        {
                            wingSlope = (val - valLoc1) - (valLoc1 - valLoc);
                            nearPeak = wingSlope > 0;
                        }
                    }
                }

                if (nearPeak)
                {
                    // A wing opens at the previous pair only when consecutive overshoots change
                    // sign, for example +1 at pair 4 and then -1 at pair 5 gives wingsBegin 4. Two
                    // overshoots on the same side open nothing.
                    if (wingsBegin < 0)
                    {
                        if ((wingsLevel > 0 && wingSlope < 0) || (wingsLevel < 0 && wingSlope > 0))
                        {
                            wingsBegin = i - 1;
                        }
                        else if ((wingsLevel > 0 && wingSlope > 0) || (wingsLevel < 0 && wingSlope < 0))
                        {
                            wingsBegin = -1;
                            wingsEnd = -1;
                        }
                    }

                    wingsLevel = wingSlope;
                }
                else
                {
                    // The first ordinary pair closes an open wing one position past itself.
                    if (wingsBegin >= 0)
                    {
                        wingsEnd = i + 1;
                    }

                    wingsLevel = 0;
                }

                // Trace: a wing with begin 4 that closes at pair 6 has wingsEnd 7 and marks
                // original samples 4 to 6. Because j < wingsEnd always holds inside the loop, only
                // j == wingsBegin gets CurrentWingsOuterWings and the rest get CurrentWingsBody.
                // Since wingsEnd is at most iterations, the last original sample is never part of
                // a wing.
                if (wingsBegin >= 0 && wingsEnd >= 0)
                {
                    if (wingsEnd > wingsBegin)
                    {
                        if (wingsEnd > iterations)
                        {
                            wingsEnd = iterations;
                        }

                        for (int j = wingsBegin; j < wingsEnd; j++)
                        {
                            ApplyDetectedArea((j > wingsBegin && j < wingsEnd) ? SiFitDetectionCodes.CurrentWingsBody : SiFitDetectionCodes.CurrentWingsOuterWings, j, oversampling, markOrigSpan, detectedSpan, markSpan);
                        }
                    }

                    wingsBegin = -1;
                    wingsEnd = -1;
                }
            }

            return true;
        }

        /// <inheritdoc/>
        public bool PotentialRinging(ReadOnlyMemory<float> orig, int oversampling, bool isSaturated, out bool[] detected, out int[] mark)
        {
            int origLen = orig.Length;
            // With the oversampling given directly, the divisibility check always passes, so only
            // the next check can reject.
            int interpLen = origLen * oversampling;
            int[] markOrig = new int[origLen];
            detected = new bool[interpLen];
            mark = new int[interpLen];

            if (interpLen % origLen != 0)
            {
                _logger?.LogError($"Output data length of {interpLen} is not proportional to length of original dataset");
                return false;
            }

            if (oversampling < 1)
            {
                _logger?.LogError($"Output data length of {interpLen} is shorter, than length of original dataset");
                return false;
            }

            if (CalcRangeWithSaturationCheck(orig, isSaturated, markOrig, detected, mark) == 0)
            {
                return true;
            }

            ReadOnlyMemory<float> firstDerivative = RingingDetectorFloat.CalcDerivative(orig); // one point derivative, parabolic fit is magic by constant size for all values

            if (firstDerivative.Length != origLen)
            {
                return false;
            }

            if (!PotentialOscillations(orig.Span, firstDerivative.Span, markOrig, detected, mark))
            {
                return false;
            }

            StitchOnShortIntervals(markOrig, oversampling, detected, mark, MaxIntervalStitching);

            return true;
        }

        private bool PotentialOscillations(ReadOnlySpan<float> data, ReadOnlySpan<float> firstDerivative, Memory<int> markOrig, Memory<bool> detected, Memory<int> mark)
        {
            int len = data.Length;
            // Gets the oversampling back from the output length, which PotentialRinging built as
            // origLen * oversampling.
            int oversampling = detected.Length / len;
            double affectCoef = len / _affectRatio;

            int iterations = len - 1;

            Span<int> markOrigSpan = markOrig.Span;
            Span<bool> detectedSpan = detected.Span;
            Span<int> markSpan = mark.Span;

            for (int i = 0; i < iterations; i++)
            {
                double derLoc = firstDerivative[i];

                StrongSlopeDetection(derLoc, i, firstDerivative, markOrigSpan, detectedSpan, markSpan, oversampling, iterations, affectCoef);
            }

            return true;
        }

        private void StrongSlopeDetection(double gap, int pos, ReadOnlySpan<float> firstDerivative, Span<int> markOrigSpan, Span<bool> detectedSpan, Span<int> markSpan, int oversampling, int iterations, double affectCoef)
        {
            int begin = -1;
            int end = -1;
            double affectLvl = 0;
            int markValue = 0;

            // gap is the derivative at pos. A rising slope marks up to affect samples before pos,
            // with pos itself excluded, and a falling slope marks from pos onward. Both branches
            // can't hold at once, because Threshold is greater than 0.
            if (gap > _thresholdStrongUp)
            {
                // With the defaults and 1000 samples, gap 5000 gives affect 15 and affectLvl of
                // about 5000 * 0.04 * 2 = 400. Samples pos - 15 to pos - 1 whose derivative lies
                // within plus or minus 400 then get code 170.
                int affect = (int)(gap * affectCoef);
                affectLvl = (gap * Threshold * 2); // multiplied by two, because logically it should adjust two data points, but on oversmpled data only one is present
                end = pos;
                begin = end - affect;

                if (begin < 0)
                {
                    begin = 0;
                }

                markValue = 170;
            }

            if (gap < _thresholdStrongDown)
            {
                // gap -5000 gives affect 15 and affectLvl of about -200, so pos to pos + 14
                // (capped at iterations) get code 180 where the derivative lies within plus or
                // minus 200. pos itself is skipped, because its derivative is the slope.
                int affect = (int)(gap * affectCoef * -1);
                affectLvl = (gap * Threshold);
                begin = pos;
                end = begin + affect;

                if (end > iterations)
                {
                    end = iterations;
                }

                markValue = 180;
            }

            // Both bounds stay -1 when neither limit is crossed, and an affect of 0 gives an empty
            // range.
            if (begin >= 0 && end >= 0)
            {
                for (int j = begin; j < end; j++)
                {
                    double val = firstDerivative[j];

                    // Taken together, the two skips keep only points where the absolute derivative
                    // is at most the absolute value of affectLvl, which is the flat surroundings
                    // of the slope.
                    if ((affectLvl < 0 && val < affectLvl) || (affectLvl > 0 && val > affectLvl))
                    {
                        continue;
                    }

                    if ((affectLvl < 0 && val > -affectLvl) || (affectLvl > 0 && val < -affectLvl))
                    {
                        continue;
                    }

                    ApplyDetectedArea(markValue, j, oversampling, markOrigSpan, detectedSpan, markSpan);
                }
            }
        }

        private static void StitchOnShortIntervals(Memory<int> markOrig, int oversampling, Memory<bool> detected, Memory<int> mark, int limitInterval = 1)
        {
            if (limitInterval < 1)
            {
                return;
            }

            int origLen = markOrig.Length;
            int start = 0;
            int gap = 0;

            Span<int> markOrigSpan = markOrig.Span;
            Span<bool> detectedSpan = detected.Span;
            Span<int> markSpan = mark.Span;

            // A run of unmarked original samples no longer than limitInterval takes the code of
            // the marked sample that ends it; with limit 1, the codes 170, 0, 180 become 170, 180,
            // 180. A leading run can be filled, but a run that reaches the end of the data is
            // never closed. Writes fall behind i, so they don't change the counting.
            for (int i = 0; i < origLen; i++)
            {
                if (markOrigSpan[i] == 0)
                {
                    gap++;

                    if (gap == 1)
                    {
                        start = i;
                    }
                }
                else if (gap > 0)
                {
                    if (gap <= limitInterval)
                    {
                        for (int j = start; j < i; j++)
                        {
                            ApplyDetectedArea(markOrigSpan[i], j, oversampling, markOrigSpan, detectedSpan, markSpan);
                        }
                    }

                    gap = 0;
                }
            }
        }

        /// <summary>
        /// Common method for <see cref="PeakWingsDetectorFloat"/> and <see cref="RingingPeakDetectorFloat"/>
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="isSaturated">is saturated</param>
        /// <param name="markOrig">range before</param>
        /// <param name="detected">range after</param>
        /// <param name="mark">mark</param>
        /// <returns></returns>
        public static double CalcRangeWithSaturationCheck(ReadOnlyMemory<float> data, bool isSaturated, Memory<int> markOrig, Memory<bool> detected, Memory<int> mark)
        {
            int origLen = data.Length;
            int interpLen = detected.Length;
            ReadOnlySpan<float> dataSpan = data.Span;

            var saturationPeakPositions = new List<int>();
            // valHigh tracks the running minimum and valLow the running maximum, so the result is
            // max - min.
            double valHigh = double.MaxValue;
            double valLow = double.MinValue;

            for (int j = 0; j < origLen; j++)
            {
                if (dataSpan[j] < valHigh)
                {
                    valHigh = dataSpan[j];
                }

                // When the data is saturated, the list is cleared whenever a larger value appears,
                // so it ends up with the indices of the final maximum only: 3, 7, 5, 7 leaves 1
                // and 3.
                if (dataSpan[j] > valLow)
                {
                    valLow = dataSpan[j];
                    if (isSaturated)
                    {
                        saturationPeakPositions.Clear();
                    }
                }

                if (isSaturated && dataSpan[j] == valLow)
                {
                    saturationPeakPositions.Add(j);
                }
            }

            double totalRange = valLow - valHigh;

            if (isSaturated)
            {
                int marking = SiFitDetectionCodes.Saturation;
                int oversampling = interpLen / origLen;

                Span<int> markOrigSpan = markOrig.Span;
                Span<bool> detectedSpan = detected.Span;
                Span<int> markSpan = mark.Span;

                foreach (int saturationPeakPosition in saturationPeakPositions)
                {
                    // Each maximum marks original samples pos - 1 and pos, because end is
                    // exclusive. At pos 1 with oversampling 4 this covers interpolated points 0 to
                    // 7.
                    int begin = saturationPeakPosition - 1;

                    if (begin < 0)
                    {
                        begin = 0;
                    }

                    int end = saturationPeakPosition + 1;

                    if (end >= origLen)
                    {
                        end = origLen - 1;
                    }

                    for (int j = begin; j < end; j++)
                    {
                        ApplyDetectedArea(marking, j, oversampling, markOrigSpan, detectedSpan, markSpan);
                    }
                }
            }

            return totalRange;
        }

        private static void ApplyDetectedArea(int marking, int index, int oversampling, Span<int> markOrigSpan, Span<bool> detectedSpan, Span<int> markSpan)
        {
            // markOrig always takes the newest code, while each oversampled point keeps its first
            // non-zero code and is flagged either way. Index 3 with oversampling 4 covers points
            // 12 to 15.
            markOrigSpan[index] = marking;
            int oversampIndex = index * oversampling;

            for (int k = 0; k < oversampling; k++)
            {
                detectedSpan[oversampIndex] = true;

                if (markSpan[oversampIndex] == 0)
                {
                    markSpan[oversampIndex] = marking;
                }

                oversampIndex++;
            }
        }
    }
}
