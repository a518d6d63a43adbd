using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Thorlabs.Deconvolution.Resampling.Ringing
{
    /// <summary>
    /// Implementation of <see cref="IRingingDetector{T}"/> to detect ringclearly detectable rising and falling slopes in data array.
    /// </summary>
    public class PeakWingsDetectorDouble : IRingingDetector<double>
    {
        /// <summary>
        /// Value of <see cref="DynamicRange"/> by default
        /// </summary>
        public const double DefaultDynamicRange = ushort.MaxValue;

        /// <summary>
        /// Value of <see cref="Threshold"/> by default
        /// </summary>
        public const double DefaultThreshold = 0.04;

        /// <summary>
        /// Value of <see cref="AffectLength"/> by default
        /// </summary>
        public const double DefaultAffectLength = 0.1;

        /// <summary>
        /// Value of <see cref="MaxIntervalStitching"/> by default
        /// </summary>
        public const int DefaultMaxIntervalStitching = 1;

        private readonly ILogger _logger;
        private readonly double _thresholdStrongUp;
        private readonly double _thresholdStrongDown;
        private readonly double _affectRatio;

        /// <summary>
        /// Dynamic range of image data (4095, 255, etc).
        /// </summary>
        public double DynamicRange { get; private set; }

        /// <summary>
        /// Threshold for detection ringing in slopes in data. Value is fraction from <see cref="DynamicRange"/>.
        /// </summary>
        public double Threshold { get; private set; }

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
        /// Default constructor for the class <see cref="PeakWingsDetectorDouble"/>.
        /// </summary>
        /// <param name="logger">provided logger.</param>
        public PeakWingsDetectorDouble(ILogger logger = null)
            : this(DefaultDynamicRange, DefaultThreshold, DefaultAffectLength, DefaultMaxIntervalStitching, logger)
        { }

        /// <summary>
        /// Constructor for the class <see cref="PeakWingsDetectorDouble"/>.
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
        public PeakWingsDetectorDouble(double dynamicRange, double threshold, double affect, int maxIntervalStitching, ILogger logger = null)
        {
            _logger = logger;

            // Only the threshold is range-checked; dynamic range, affect length and stitching
            // interval are stored as given.
            if (threshold <= 0 || threshold >= 1)
            {
                throw new ArgumentOutOfRangeException(nameof(threshold), threshold, "Threshold must be in range (0, 1).");
            }

            DynamicRange = dynamicRange;
            Threshold = threshold;
            AffectLength = affect;
            MaxIntervalStitching = maxIntervalStitching;

            // A slope counts as strong when one derivative step exceeds this absolute level; with
            // the defaults it is 65535 * 0.04 = 2621.4.
            _thresholdStrongUp = DynamicRange * Threshold;
            _thresholdStrongDown = _thresholdStrongUp * -1;
            // Converts a derivative magnitude into a reach in samples through affectCoef = len /
            // _affectRatio. With defaults _affectRatio = 65535 * 0.5 / 0.1 = 327675, so for len
            // 1000 a gap of 6553.5 reaches 6553.5 * 1000 / 327675 = 20 samples.
            _affectRatio = DynamicRange * 0.5 / AffectLength;
        }

        /// <inheritdoc/>
        public bool DetectRinging(ReadOnlyMemory<double> orig, ReadOnlyMemory<double> fftInterpolated, bool isSaturated, out bool[] detected, out int[] mark)
        {
            int origLen = orig.Length;
            int interpLen = fftInterpolated.Length;
            int[] markOrig = new int[origLen];
            detected = new bool[interpLen];
            mark = new int[interpLen];

            // When origLen is zero this modulo throws DivideByZeroException, because the output
            // arrays are allocated before any length check.
            if (interpLen % origLen != 0)
            {
                _logger?.LogError($"Output data length of {interpLen} is not proportional to length of original dataset");
                return false;
            }

            int oversampling = interpLen / origLen;

            if (oversampling < 1)
            {
                _logger?.LogError($"Output data length of {interpLen} is shorter, than length of original dataset");
                return false;
            }

            // A zero range means every sample is equal, so there is no slope or peak to look for;
            // saturation marks already written are kept and the call still succeeds.
            if (CalcRangeWithSaturationCheck(orig, isSaturated, markOrig, detected, mark) == 0)
            {
                return true;
            }

            ReadOnlyMemory<double> firstDerivative = RingingDetectorDouble.CalcDerivative(orig); // one point derivative, parabolic fit is magic by constant size for all values

            if (firstDerivative.Length != origLen)
            {
                return false;
            }

            if (!EvaluateOscillations(orig.Span, firstDerivative.Span, fftInterpolated.Span, markOrig, detected, mark))
            {
                return false;
            }

            // Stitching runs last so that it can fill short unmarked gaps between areas marked by
            // the saturation, slope and wing passes.
            StitchOnShortIntervals(markOrig, oversampling, detected, mark, MaxIntervalStitching);

            return true;
        }

        /// <summary>
        /// Walks each pair of original samples and compares them with the oversampled value in the
        /// middle of that pair. A middle value outside the pair's own range that keeps going away
        /// from it marks a wing; two such wings of opposite sign in a row start an oscillation that
        /// is marked until the first non-wing sample.
        /// </summary>
        private bool EvaluateOscillations(ReadOnlySpan<double> data, ReadOnlySpan<double> firstDerivative, ReadOnlySpan<double> fftInterpolated, Memory<int> markOrig, Memory<bool> detected, Memory<int> mark)
        {
            int len = data.Length;
            int oversampling = fftInterpolated.Length / len;
            // The middle of each oversampled block lies between data[i] and data[i + 1]; with
            // oversampling 4, i = 3 reads index 3 * 4 + 2 = 14.
            int offset = oversampling / 2;
            double affectCoef = len / _affectRatio;

            // The last sample has no right neighbour, so the pair loop stops one short of len.
            int iterations = len - 1;

            Span<int> markOrigSpan = markOrig.Span;
            Span<bool> detectedSpan = detected.Span;
            Span<int> markSpan = mark.Span;

            double wingsLevel = 0;
            int wingsBegin = -1;
            int wingsEnd = -1;

            for (int i = 0; i < iterations; i++)
            {
                double valLoc = data[i];
                double valLoc1 = data[i + 1];
                double derLoc = firstDerivative[i];
                double val = fftInterpolated[i * oversampling + offset];

                StrongSlopeDetection(derLoc, i, firstDerivative, markOrigSpan, detectedSpan, markSpan, oversampling, iterations, affectCoef);

                bool nearPeak = false;
                double wingSlope = 0;

                // A middle value lying between its two neighbours is plain interpolation, not
                // ringing.
                if ((val >= valLoc && val <= valLoc1) || (val <= valLoc && val >= valLoc1))
                {
                    nearPeak = false;
                }
                else
                {
                    if (valLoc >= valLoc1)
                    {
                        if (val > valLoc)
                        {
                            // The overshoot past the higher neighbour minus the step between
                            // neighbours; positive only when the overshoot is larger than the
                            // step. For example 10, 6 with a middle value of 15 gives (15 - 10) -
                            // (10 - 6) = 1.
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
                    if (wingsBegin < 0)
                    {
                        // A sign change between consecutive wings is the oscillation signature;
                        // the run is taken to start one pair earlier, at the first wing.
                        if ((wingsLevel > 0 && wingSlope < 0) || (wingsLevel < 0 && wingSlope > 0))
                        {
                            wingsBegin = i - 1;
                        }
                        else if ((wingsLevel > 0 && wingSlope > 0) || (wingsLevel < 0 && wingSlope < 0))
                        {
                            // Two wings of the same sign in a row do not oscillate, so any open
                            // run is dropped.
                            wingsBegin = -1;
                            wingsEnd = -1;
                        }
                    }

                    wingsLevel = wingSlope;
                }
                else
                {
                    if (wingsBegin >= 0)
                    {
                        // The run closes on the first pair without a wing; that pair is included
                        // in the marked range.
                        wingsEnd = i + 1;
                    }

                    wingsLevel = 0;
                }

                if (wingsBegin >= 0 && wingsEnd >= 0)
                {
                    if (wingsEnd > wingsBegin)
                    {
                        // Clamped so that ApplyDetectedArea never reaches the last original index,
                        // whose block is never marked here.
                        if (wingsEnd > iterations)
                        {
                            wingsEnd = iterations;
                        }

                        for (int j = wingsBegin; j < wingsEnd; j++)
                        {
                            // The first index of the run gets the outer-wing code and the rest the
                            // body code, because j < wingsEnd always holds inside this loop.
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
        public bool PotentialRinging(ReadOnlyMemory<double> orig, int oversampling, bool isSaturated, out bool[] detected, out int[] mark)
        {
            int origLen = orig.Length;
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

            ReadOnlyMemory<double> firstDerivative = RingingDetectorDouble.CalcDerivative(orig); // one point derivative, parabolic fit is magic by constant size for all values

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

        private bool PotentialOscillations(ReadOnlySpan<double> data, ReadOnlySpan<double> firstDerivative, Memory<int> markOrig, Memory<bool> detected, Memory<int> mark)
        {
            int len = data.Length;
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

        /// <summary>
        /// Marks the neighbourhood of one strong derivative step. Rising steps look backwards from
        /// pos, falling steps look forwards, and the reach grows with the step size through
        /// affectCoef. Only points whose derivative magnitude is at most |affectLvl| are marked;
        /// the step itself and other large slopes are skipped.
        /// </summary>
        private void StrongSlopeDetection(double gap, int pos, ReadOnlySpan<double> firstDerivative, Span<int> markOrigSpan, Span<bool> detectedSpan, Span<int> markSpan, int oversampling, int iterations, double affectCoef)
        {
            int begin = -1;
            int end = -1;
            double affectLvl = 0;
            int markValue = 0;

            if (gap > _thresholdStrongUp)
            {
                int affect = (int)(gap * affectCoef);
                // A rising step is tested against twice the threshold fraction of its size, a
                // falling step against once. For example a rise of 5000 with threshold 0.04 lets
                // through derivatives up to 400, and a fall of -5000 only up to 200.
                affectLvl = (gap * Threshold * 2); // multiplied by two, because logically it should adjust two data points, but on oversmpled data only one is present
                end = pos;
                // The range ends before pos, so the rising step's own sample is never marked by
                // its own call.
                begin = end - affect;

                if (begin < 0)
                {
                    begin = 0;
                }

                // Raw code written for rising-slope areas; falling slopes use 180.
                markValue = 170;
            }

            // Both branches cannot apply at once, since the two thresholds are opposite in sign
            // and the threshold is strictly positive.
            if (gap < _thresholdStrongDown)
            {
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

            if (begin >= 0 && end >= 0)
            {
                for (int j = begin; j < end; j++)
                {
                    double val = firstDerivative[j];

                    // Derivatives beyond the level on the same side are strong slopes of their own
                    // and are left to their own detection.
                    if ((affectLvl < 0 && val < affectLvl) || (affectLvl > 0 && val > affectLvl))
                    {
                        continue;
                    }

                    // Derivatives beyond the mirrored level on the other side are skipped too, so
                    // only the band from -|affectLvl| to +|affectLvl| is marked.
                    if ((affectLvl < 0 && val > -affectLvl) || (affectLvl > 0 && val < -affectLvl))
                    {
                        continue;
                    }

                    ApplyDetectedArea(markValue, j, oversampling, markOrigSpan, detectedSpan, markSpan);
                }
            }
        }

        /// <summary>
        /// Fills runs of unmarked original samples that are at most limitInterval long and lie
        /// between marked ones, giving them the code of the marked sample that closes the run. A
        /// run at the start is filled once a mark follows it; a run at the end is never filled.
        /// </summary>
        private static void StitchOnShortIntervals(Memory<int> markOrig, int oversampling, Memory<bool> detected, Memory<int> mark, int limitInterval = 1)
        {
            // A zero or negative interval turns stitching off.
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
                            // The whole gap takes the code of the right-hand neighbour, not the
                            // left.
                            ApplyDetectedArea(markOrigSpan[i], j, oversampling, markOrigSpan, detectedSpan, markSpan);
                        }
                    }

                    gap = 0;
                }
            }
        }

        /// <summary>
        /// Common method for <see cref="PeakWingsDetectorDouble"/> and <see cref="RingingPeakDetectorDouble"/>
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="isSaturated">is saturated</param>
        /// <param name="markOrig">range before</param>
        /// <param name="detected">range after</param>
        /// <param name="mark">mark</param>
        /// <returns></returns>
        public static double CalcRangeWithSaturationCheck(ReadOnlyMemory<double> data, bool isSaturated, Memory<int> markOrig, Memory<bool> detected, Memory<int> mark)
        {
            int origLen = data.Length;
            int interpLen = detected.Length;
            ReadOnlySpan<double> dataSpan = data.Span;

            var saturationPeakPositions = new List<int>();
            // valHigh tracks the minimum and valLow the maximum despite their names; the start
            // values make the first sample replace both.
            double valHigh = double.MaxValue;
            double valLow = double.MinValue;

            for (int j = 0; j < origLen; j++)
            {
                if (dataSpan[j] < valHigh)
                {
                    valHigh = dataSpan[j];
                }

                if (dataSpan[j] > valLow)
                {
                    valLow = dataSpan[j];
                    if (isSaturated)
                    {
                        // A new maximum discards the positions of the lower one, so the list ends
                        // up holding every index of the global maximum.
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
                    int begin = saturationPeakPosition - 1;

                    if (begin < 0)
                    {
                        begin = 0;
                    }

                    int end = saturationPeakPosition + 1;

                    // With end clamped to origLen - 1 and the loop running to end exclusive, only
                    // the peak and its left neighbour are marked, and a peak on the last sample is
                    // left unmarked.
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

        /// <summary>
        /// Writes the code on the original index and sets the detection flag on every oversampled
        /// point of its block. A point's code is written only when it is still zero, so the first
        /// pass to reach a point keeps its code.
        /// </summary>
        private static void ApplyDetectedArea(int marking, int index, int oversampling, Span<int> markOrigSpan, Span<bool> detectedSpan, Span<int> markSpan)
        {
            markOrigSpan[index] = marking;
            // Block for original index 3 at oversampling 4 covers interpolated points 12 to 15.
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
