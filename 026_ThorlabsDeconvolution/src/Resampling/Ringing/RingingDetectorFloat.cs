/*
 * Flags ringing in float oversampled data with a single left-to-right pass, without sample labels
 * or local thresholds. DetectRinging takes the second difference of the interpolated data and the
 * original's min-to-max range. DetectRinging_MarkPeaks then handles each rising or falling run
 * above the threshold, clearing detected right of the peak for rises and left of the valley for
 * falls. It writes positive codes from 120 to 200 into mark, and percentage step sizes elsewhere.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Thorlabs.Deconvolution.RBF;

namespace Thorlabs.Deconvolution.Resampling.Ringing;

public class RingingDetectorFloat : IRingingDetector<float>
{
    public const float DefaultThreshold = 0.11f;
    private readonly ILogger? _logger;

    public float Threshold { get; private set; }

    public RingingDetectorFloat(ILogger? logger = null): this(DefaultThreshold, logger)
    {
    }

    public RingingDetectorFloat(float threshold, ILogger? logger = null)
    {
        _logger = logger;
        if (threshold <= 0f || threshold >= 1f) throw new ArgumentOutOfRangeException(nameof(threshold), threshold, "Threshold must be in range (0, 1).");
        Threshold = threshold;
    }
    
    public bool DetectRinging(ReadOnlyMemory<float> orig, ReadOnlyMemory<float> fftInterpolated, bool isSaturated, 
        out bool[] detected, out int[] mark)
    {
        var lengthOrig = orig.Length;
        var lengthFft = fftInterpolated.Length;
        // Truncating division with no divisibility check, unlike the double detector. An empty
        // orig throws DivideByZeroException here, and an fftInterpolated shorter than orig returns
        // false.
        var oversampling = lengthFft / lengthOrig;
        detected = Enumerable.Range(0, lengthFft).Select(x => true).ToArray();
        mark = new int[lengthFft];
        if (oversampling < 1) return false;

        // second derivative, passed on to MarkPeaks function
        var secondDerivative = CalcDerivative(fftInterpolated, 2);
        if (secondDerivative.Length < lengthFft) return false;
        
        var span = orig.Span;
        var minValue = span[0];
        var maxValue = span[0];
        for (int i = 1; i < lengthOrig; i++)
        {
            if (span[i] < minValue) minValue = span[i];
            if (span[i] > maxValue) maxValue = span[i];
        }

        var globalRange = maxValue - minValue;
        // Constant original data returns true with every sample still detected and unmarked.
        if (globalRange == 0f) return true;

        return DetectRinging_MarkPeaks(orig, fftInterpolated, globalRange, secondDerivative, ref detected, ref mark);
    }

    public bool DetectRinging_MarkPeaks(ReadOnlyMemory<float> orig, ReadOnlyMemory<float> fftInterpolated,
      float globalRange, ReadOnlyMemory<float> secondDerivative, ref bool[] detected, ref int[] mark)
    {
        int lengthOrig = orig.Length;
        int lengthFft = fftInterpolated.Length;
        int oversampling = lengthFft / lengthOrig;

        var orgSpan = orig.Span;
        var interpSpan = fftInterpolated.Span;
        var secDerivSpan = secondDerivative.Span;
        // One threshold covers the whole pass, so range 10 with the default gives 1.1; there is no
        // local-window variant.
        double fftThreshold = globalRange * Threshold;
        for (int i = 0; i < lengthOrig - 1;)
        {
            int idxStart = i;
            double currentSlope = orgSpan[i + 1] - orgSpan[i];
            int rangeRatio = (int)((currentSlope / globalRange) * 100);
            if (currentSlope > 0)
            {
                for (; idxStart < lengthOrig - 1 && orgSpan[idxStart + 1] > orgSpan[idxStart]; idxStart++) { }
                // Only the total change of the strictly increasing run is compared, so several
                // small steps can add up to a step.
                if (orgSpan[idxStart] - orgSpan[i] > fftThreshold)
                {
                    // The peak starts mid first step, so i = 3 with oversampling 4 gives 14. It
                    // moves to j + 2 at the first positive-to-non-positive sign change of the
                    // second difference within the run. Each scan starts at the run's first
                    // interpolated sample, with no memory of earlier spans.
                    var peakOrigMidInFftSpan = (int)((i + 0.5) * oversampling);
                    for (int j = i * oversampling; j < idxStart * oversampling && j < lengthFft - 1; ++j)
                    {
                        if (secDerivSpan[j] > 0 && secDerivSpan[j + 1] <= 0)
                        {
                            peakOrigMidInFftSpan = Math.Min(lengthFft - 1, j + 2);
                            break;
                        }
                    }

                    int ringingRight = peakOrigMidInFftSpan;
                    // ringingRight stops at the first local maximum to the right, or at the last
                    // index.
                    for (int j = peakOrigMidInFftSpan; j < lengthFft - 1; ++j)
                    {
                        if (interpSpan[j + 1] < interpSpan[j])
                        {
                            ringingRight = j;
                            break;
                        }
                        ringingRight = j + 1;
                    }

                    // Every rising run above the threshold clears detection from the peak through
                    // ringingRight, without the PeakFft condition that the double detector
                    // applies.
                    for (var iRng = peakOrigMidInFftSpan; iRng <= ringingRight; iRng++) detected[iRng] = false;

                    // Codes are 130 before the peak, 150 at it, 170 after it and 200 at
                    // ringingRight, which wins when it coincides with the peak. The span starts at
                    // the run's first interpolated sample, and samples that are already coded keep
                    // their value.
                    for (var iRng = i * oversampling; iRng <= ringingRight; iRng++)
                    {
                        if (mark[iRng] == 0)
                        {
                            if (iRng >= i * oversampling && iRng < peakOrigMidInFftSpan) mark[iRng] = 130;
                            if (iRng > peakOrigMidInFftSpan && iRng < ringingRight) mark[iRng] = 170;
                            if (iRng == peakOrigMidInFftSpan) mark[iRng] = 150;
                            if (iRng == ringingRight) mark[iRng] = 200;
                        }
                    }

                    i = idxStart;
                    continue;
                }
            } else if (currentSlope < 0)
            {

                for (; idxStart < lengthOrig - 1 && orgSpan[idxStart + 1] < orgSpan[idxStart]; idxStart++) { }

                if (Math.Abs(orgSpan[idxStart] - orgSpan[i]) > fftThreshold)
                {
                    // The valley starts mid last step, so idxStart = 5 with oversampling 4 gives
                    // 18. It moves to j + 2 at the first negative-to-non-negative sign change of
                    // the second difference.
                    var valleyMidInFftSpan = (int)((idxStart - 0.5) * oversampling);
                    for (int j = i * oversampling; j < idxStart * oversampling && j < lengthFft - 1; ++j)
                    {
                        if (secDerivSpan[j] < 0 && secDerivSpan[j + 1] >= 0)
                        {
                            valleyMidInFftSpan = Math.Min(lengthFft - 1, j + 2);
                            break;
                        }
                    }

                    int ringingLeft = valleyMidInFftSpan;
                    // ringingLeft stops at the first local maximum to the left of the valley, or
                    // at 0.
                    for (int j = valleyMidInFftSpan; j > 0; --j)
                    {
                        if (interpSpan[j - 1] < interpSpan[j])
                        {
                            ringingLeft = j;
                            break;
                        }
                        ringingLeft = j - 1;
                    }

                    // Every falling run above the threshold clears detection from ringingLeft
                    // through the valley.
                    for (var iRng = ringingLeft; iRng <= valleyMidInFftSpan; iRng++) detected[iRng] = false;

                    // Codes are 200 at ringingLeft (winning if it is also the valley), 180 before
                    // the valley, 160 at it and 120 after it up to the run's end; already coded
                    // samples are kept.
                    for (var iRng = ringingLeft; iRng <= idxStart * oversampling; iRng++)
                    {
                        if (mark[iRng] == 0)
                        {
                            if (iRng > ringingLeft && iRng < valleyMidInFftSpan) mark[iRng] = 180;
                            if (iRng > valleyMidInFftSpan && iRng < idxStart * oversampling) mark[iRng] = 120;
                            if (iRng == valleyMidInFftSpan) mark[iRng] = 160;
                            if (iRng == ringingLeft) mark[iRng] = 200;
                        }
                    }

                    i = idxStart;
                    continue;
                }
            }

            for (int j = i * oversampling; j < (i+1) * oversampling && j < lengthFft; ++j)
            {
                // Fallback percentages overwrite only entries below 100 in magnitude, so ringing
                // codes stay while earlier percentages can be replaced.
                if (Math.Abs(mark[j]) < 100) mark[j] = rangeRatio;
            }
            ++i;
        }

        return true;
    }

    public bool DetectRinging_MarkValleys(ReadOnlyMemory<double> orig, ReadOnlyMemory<double> fftInterpolated,
      double globalRange, ReadOnlyMemory<double> secondDerivative, ref bool[] detected, ref int[] mark)
    {
        return true;
    }

    /// <summary>
    /// Min-to-max spread of the first lengthOrig values; it needs at least one element.
    /// </summary>
    public static float CalcRange(ReadOnlyMemory<float> data, int lengthOrig)
    {
        var dataSpan = data.Span;
        float min = dataSpan[0];
        float max = dataSpan[0];
        for (var i = 1; i < lengthOrig; ++i)
        {
            if (dataSpan[i] < min) min = dataSpan[i];
            if (dataSpan[i] > max) max = dataSpan[i];
        }
        return max - min;
    }

    /// <summary>
    /// Same forward-difference scheme as the double detector: the length is kept by repeating the
    /// last difference, so [1, 4, 9] becomes [3, 5, 5] for order 1.
    /// </summary>
    public static ReadOnlyMemory<float> CalcDerivative(ReadOnlyMemory<float> data, int order = 1)
    {
        if (order < 1) return data;
        int len = data.Length - 1;
        if (len == -1) return Array.Empty<float>();
        if (len == 0) return new float[1];
        var span = data.Span;
        var result = new float[len + 1];
        for (var i = 0; i < len; ++i) result[i] = span[i + 1] - span[i];
        result[len] = result[len - 1];
        return CalcDerivative(result, order - 1);
    }

}
