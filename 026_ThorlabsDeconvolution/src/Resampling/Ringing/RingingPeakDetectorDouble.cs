/*
 * Marks ringing in a double signal directly at oversampled resolution, giving a flag and a
 * detection code for each interpolated point, and needs only the original samples and their
 * FFT-interpolated version. DetectRinging checks that the interpolated length is a whole multiple
 * of the original. It then lets CalcRangeWithSaturationCheck mark around the maximum when the data
 * is saturated and stop on flat data, and then runs EvaluateOscillations. That method compares
 * each interpolated midpoint with its two original neighbours and marks spans where the overshoot
 * changes side between neighbouring pairs. It skips points that are already flagged, so saturation
 * codes are never replaced by wing codes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Thorlabs.Deconvolution.Resampling.Ringing
{
    /// <summary>
    /// Implementation of <see cref="IRingingDetector{T}"/> to detect ringing on edges with clearly detectable
    /// rising and falling slopes in data array.
    /// </summary>
    public class RingingPeakDetectorDouble : IRingingDetector<double>
    {
        /// <summary>
        /// Constant value of <see cref="Threshold"/> by default
        /// </summary>
        public const double DefaultThreshold = 0.11;
        private readonly ILogger _logger;

        /// <summary>
        /// Default constructor for the class <see cref="RingingPeakDetectorDouble"/>.
        /// </summary>
        /// <param name="logger">Provided logger.</param>
        public RingingPeakDetectorDouble(ILogger logger = null)
            : this(DefaultThreshold, logger)
        { }

        /// <summary>
        /// Threshold for detection ringing in slopes in data. Value is fraction from dynamic range.
        /// </summary>
        public double Threshold { get; private set; } = DefaultThreshold;

        /// <summary>
        /// Constructor for the class <see cref="RingingPeakDetectorDouble"/>.
        /// </summary>
        /// <param name="threshold">Threshold for detection ringing in slopes in data. Value is
        /// (0.0;1.0) fraction from dynamic range.</param>
        /// <param name="logger">Provided logger.</param>
        public RingingPeakDetectorDouble(double threshold, ILogger logger = null)
        {
            _logger = logger;

            if (threshold <= 0 || threshold >= 1)
            {
                throw new ArgumentOutOfRangeException(nameof(threshold), threshold, "Threshold must be in range (0, 1).");
            }

            Threshold = threshold;
        }

        /// <inheritdoc/>
        public bool DetectRinging(ReadOnlyMemory<double> orig, ReadOnlyMemory<double> fftInterpolated, bool isSaturated, out bool[] detected, out int[] mark)
        {
            int origLen = orig.Length;
            int interpLen = fftInterpolated.Length;
            // The outputs are allocated before validation, so the out parameters always hold
            // zero-filled arrays of the interpolated length, even when false is returned.
            detected = new bool[interpLen];
            mark = new int[interpLen];

            // For example, 500 samples interpolated to 2000 gives oversamp 4, while 2000 to 2001
            // is rejected; after this check, oversamp below 1 only happens for empty interpolated
            // data.
            if (interpLen % origLen != 0)
            {
                _logger?.LogError($"Output data length of {interpLen} is not proportional to length of original dataset");
                return false;
            }

            int oversamp = interpLen / origLen;

            if (oversamp < 1)
            {
                _logger?.LogError($"Output data length of {interpLen} is shorter, than length of original dataset");
                return false;
            }

            // Saturation has to be marked first, because the wing pass leaves flagged points
            // alone. A range of 0 (all samples equal) returns true with at most saturation marks.
            if (CalcRangeWithSaturationCheck(orig, isSaturated, detected, mark) == 0)
            {
                return true;
            }

            if (!EvaluateOscillations(orig, fftInterpolated, detected, mark))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Main method detects ringing.
        /// </summary>
        /// <param name="data">Original dataset.</param>
        /// <param name="fftInterpolated">Signal oversampled by FFT padding.</param>
        /// <param name="detected">Output array of booleans, if data are detected as ringing.</param>
        /// <param name="mark">Codes of detected ringing. For more info look for
        /// <see cref="SiFitDetectionCodes"/>.</param>
        /// <returns>If the dectection was successfull.</returns>
        public bool EvaluateOscillations(ReadOnlyMemory<double> data, ReadOnlyMemory<double> fftInterpolated, Memory<bool> detected, Memory<int> mark)
        {
            int len = data.Length;
            int interpLen = fftInterpolated.Length;
            int oversamp = interpLen / len;
            // With oversamp 4 the offset is 2, so pair 3 is compared with interpolated index 14.
            int offset = oversamp / 2;
            int iterations = len - 1;

            ReadOnlySpan<double> dataSpan = data.Span;
            ReadOnlySpan<double> fftSpan = fftInterpolated.Span;
            Span<bool> detectedSpan = detected.Span;
            Span<int> markSpan = mark.Span;

            // wingsLevel is the previous pair's signed overshoot while overshoots continue, and is
            // 0 otherwise; -1 in wingsBegin or wingsEnd means no wing is open.
            double wingsLevel = 0;
            int wingsBegin = -1;
            int wingsEnd = -1;

            for (int i = 0; i < iterations; i++)
            {
                double valLoc = dataSpan[i];
                double valLoc1 = dataSpan[i + 1];
                double val = fftSpan[i * oversamp + offset];

                bool nearPeak = false;
                double wingSlope = 0;

                // wingSlope is the overshoot past the nearer original minus the step between the
                // two originals, positive above and negative below. For the rising pair 8, 10, a
                // midpoint of 13 gives (13 - 10) - (10 - 8) = 1, a peak above, while 11 gives -1
                // and is ignored.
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
                    // sign; repeated overshoots on one side open nothing.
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
                    // The first ordinary pair closes the wing one position past itself.
                    if (wingsBegin >= 0)
                    {
                        wingsEnd = i + 1;
                    }

                    wingsLevel = 0;
                }

                if (wingsBegin >= 0 && wingsEnd >= 0)
                {
                    if (wingsEnd > wingsBegin)
                    {
                        // The wing span in interpolated points is inclusive at both ends:
                        // wingsBegin 4 and wingsEnd 7 with oversamp 4 cover 16 to 28. Points
                        // strictly between affectLine 20 and affectLine1 24, so 21 to 23, get
                        // CurrentWingsBody, and the rest get CurrentWingsOuterWings.
                        int begin = wingsBegin * oversamp;
                        int affectLine = (wingsBegin + 1) * oversamp;
                        int end = wingsEnd * oversamp;
                        int affectLine1 = (wingsEnd - 1) * oversamp;

                        if (begin < 0)
                        {
                            begin = 0;
                        }

                        // end is clamped to the last valid index because the loop below includes
                        // it.
                        if (end >= interpLen)
                        {
                            end = interpLen - 1;
                        }

                        for (int j = begin; j <= end; j++)
                        {
                            // Points already flagged keep their code, so saturation and earlier
                            // wings take precedence, including a boundary point shared with the
                            // wing before.
                            if (detectedSpan[j])
                            {
                                continue;
                            }

                            detectedSpan[j] = true;
                            markSpan[j] = j > affectLine && j < affectLine1 ? SiFitDetectionCodes.CurrentWingsBody : SiFitDetectionCodes.CurrentWingsOuterWings;
                        }
                    }

                    wingsBegin = -1;
                    wingsEnd = -1;
                }
            }

            return true;
        }

        /// <summary>
        /// Common method for <see cref="PeakWingsDetectorDouble"/> and <see cref="RingingPeakDetectorDouble"/>
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="isSaturated">is saturated</param>
        /// <param name="detected">detected</param>
        /// <param name="mark">mark</param>
        /// <returns></returns>
        public static double CalcRangeWithSaturationCheck(ReadOnlyMemory<double> data, bool isSaturated, Memory<bool> detected, Memory<int> mark)
        {
            int origLen = data.Length;
            int interpLen = detected.Length;
            ReadOnlySpan<double> dataSpan = data.Span;

            var saturatedRange = new List<int>();
            // valHigh holds the running minimum and valLow the running maximum, so the returned
            // max - min is 0 only when all samples are equal.
            double valHigh = double.MaxValue;
            double valLow = double.MinValue;

            for (int j = 0; j < origLen; j++)
            {
                if (dataSpan[j] < valHigh)
                {
                    valHigh = dataSpan[j];
                }

                // When the data is saturated, the list is cleared whenever a larger value appears,
                // so only indices of the final maximum remain: 3, 7, 5, 7 leaves 1 and 3.
                if (dataSpan[j] > valLow)
                {
                    valLow = dataSpan[j];
                    if (isSaturated)
                    {
                        saturatedRange.Clear();
                    }
                }

                if (isSaturated && dataSpan[j] == valLow)
                {
                    saturatedRange.Add(j);
                }
            }

            double totalRange = valLow - valHigh;

            if (isSaturated)
            {
                int oversamp = interpLen / origLen;
                Span<bool> detectedSpan = detected.Span;
                Span<int> markSpan = mark.Span;

                foreach (int sat in saturatedRange)
                {
                    // Each maximum flags interpolated points from (sat - 1) * oversamp to (sat +
                    // 1) * oversamp inclusive, clamped to the array: sat 5 with oversamp 4 covers
                    // 16 to 24. Unlike the wing pass, these writes replace any existing code.
                    int begin = (sat - 1) * oversamp;
                    int end = (sat + 1) * oversamp;

                    if (begin < 0)
                    {
                        begin = 0;
                    }

                    if (end >= interpLen)
                    {
                        end = interpLen - 1;
                    }

                    for (int j = begin; j <= end; j++)
                    {
                        detectedSpan[j] = true;
                        markSpan[j] = SiFitDetectionCodes.Saturation;
                    }
                }
            }

            return totalRange;
        }
    }
}
