/*
 * Finds where an oversampled, FFT-interpolated curve rings around the steep rises and falls of its
 * original samples. DetectRinging checks that the interpolated length is a whole multiple of the
 * original and takes the original's min-to-max range. It then lets DetectSlopes label original
 * samples as peaks, valleys and slope states in a shared markOrig array, takes a second difference
 * of the interpolated data and runs DetectRinging_MarkPeaks. That pass walks monotone runs of the
 * original, locates each turning point and overshoot span in interpolated indexes, clears detected
 * next to labelled peaks or valleys and writes numeric codes into mark. Run thresholds are a
 * fraction of the global range, or of a seven-point local range when withLocalRange is set.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Thorlabs.Deconvolution.RBF;

namespace Thorlabs.Deconvolution.Resampling.Ringing;

public class RingingDetectorDouble : IRingingDetector<double>
{
    /// <summary>
    /// Fraction of the min-to-max range that a monotone run of original samples must exceed to
    /// count as a step; with a range of 10, the default needs a change above 1.1.
    /// </summary>
    public const double DefaultThreshold = 0.11;
    private const int LocalRangeWindow = 7; // number of points in local window for local threshold
    private const int LocalRangeWindowIndexOffset = LocalRangeWindow / 2; // index offset of first window point from current point
    /// <summary>
    /// A local threshold replaces the global one only when two conditions hold: the interpolated
    /// range in the window is under 1.25 times the original range there, and the original local
    /// range is below the global range.
    /// </summary>
    private const double DefaultThresholdLocalInvalid = 1.25d;
    public double Threshold { get; private set; } = DefaultThreshold;
    private readonly ILogger? _logger;

    public RingingDetectorDouble(ILogger? logger = null) : this(DefaultThreshold, logger)
    {
    }

    public RingingDetectorDouble(double threshold, ILogger? logger = null)
    {
        _logger = logger;
        if (threshold <= 0 || threshold >= 1) throw new ArgumentOutOfRangeException(nameof(threshold), threshold, "Threshold must be in range (0, 1).");
        Threshold = threshold;
    }

    public bool DetectRinging(ReadOnlyMemory<double> orig, ReadOnlyMemory<double> fftInterpolated, bool isSaturated,
        out bool[] detected, out int[] mark)
    {
        int lengthOrig = orig.Length;
        int lengthFft = fftInterpolated.Length;
        // Every interpolated sample starts as detected and every mark as 0; the early returns
        // leave these defaults in place.
        detected = Enumerable.Range(0, lengthFft).Select(x => true).ToArray();
        mark = new int[lengthFft];

        // An empty orig makes this modulo throw DivideByZeroException.
        if (lengthFft % lengthOrig != 0) { _logger?.LogError($"Output data length of {lengthFft} is not proportional to length of original dataset"); return false; }
        int oversampling = lengthFft / lengthOrig;
        // After the divisibility test, a quotient below 1 can only come from an empty
        // fftInterpolated.
        if (oversampling < 1) { _logger?.LogError($"Output data length of {lengthFft} is shorter, than length of original dataset"); return false; }

        double globalRange = CalcRange(orig, lengthOrig);

        // Constant original data has no steps, so every sample stays detected and unmarked and the
        // call succeeds.
        if (globalRange == 0.0) return true;

        var markOrig = new RingingDetectorMark[lengthOrig];
        // Runs two labelling passes so that labels left by falling runs can be promoted when
        // rising runs are revisited.
        if (!DetectSlopes(orig, fftInterpolated, oversampling, globalRange, ref markOrig, 2, withLocalRange: true)) return false;

        var d2ydx2 = CalcDerivative(fftInterpolated, 2);
        if (d2ydx2.Length < lengthFft) return false;

        if (!DetectRinging_MarkPeaks(orig, fftInterpolated, globalRange, markOrig, d2ydx2, ref detected, ref mark, withLocalRange: true)) return false;

        return true;
    }

    public bool DetectRinging_MarkPeaks(ReadOnlyMemory<double> orig, ReadOnlyMemory<double> fftInterpolated, double globalRange, RingingDetectorMark[] markOrig,
        ReadOnlyMemory<double> secondDerivative, ref bool[] detected, ref int[] mark, bool withLocalRange=false)
    {
        int lengthOrig = orig.Length;
        int lengthFft = fftInterpolated.Length;
        int oversampling = lengthFft / lengthOrig;
        var orgSpan = orig.Span;
        var interpSpan = fftInterpolated.Span;
        var secDerivSpan = secondDerivative.Span;
        // Window sizes in original and interpolated indexes. With withLocalRange the original
        // needs at least 7 samples and the interpolated data at least 7 × oversampling, otherwise
        // Slice throws.
        var globalWindow = lengthOrig - LocalRangeWindow + LocalRangeWindowIndexOffset;
        int windowSteps = LocalRangeWindow * oversampling;
        int windowOffset = LocalRangeWindowIndexOffset * oversampling;
        var globaFftWindow = fftInterpolated.Length - windowSteps + LocalRangeWindowIndexOffset * oversampling;
        // Rightmost interpolated index already claimed by a rising-run span and by a falling-run
        // span. Later turning-point scans start past these, and a jump back is allowed only when
        // the matching bound grows.
        int prevRingingEnd = 0;
        int prevValleyEnd = 0;

        // i is advanced inside the body in one of three ways. It moves to the end of a run that
        // passed the threshold, to an earlier step when ringing ends well before the run does, or
        // by one otherwise.
        for (int i = 0; i < lengthOrig - 1;)
        {
            int idxStart = i;
            double threshold = globalRange * Threshold;
            if (withLocalRange)
            {
                int windowStart = RBF.SlicingRBF<double>.GetWindowStartIndex(i, globalWindow, LocalRangeWindowIndexOffset);
                double localOrigRange = CalcRange(orig.Slice(windowStart, LocalRangeWindow), LocalRangeWindow);
                int fftWindowStart = SlicingRBF<double>.GetWindowStartIndex(i * oversampling, globaFftWindow, windowOffset);
                double localFftRange = CalcRange(fftInterpolated.Slice(fftWindowStart, windowSteps), windowSteps);
                // Example: global range 10, local original range 2 and local interpolated range
                // 2.2 give a ratio of 1.1, below 1.25, so the threshold drops from 1.1 to 0.22. A
                // flat local window gives an infinite or NaN ratio, which fails the test and keeps
                // the global threshold.
                if (localFftRange / localOrigRange < DefaultThresholdLocalInvalid
                    && localOrigRange < globalRange) threshold = localOrigRange * Threshold;
            }

            double currentSlope = orgSpan[i + 1] - orgSpan[i];
            // Step size as a truncated percentage of the global range: slope 0.47 with range 10
            // gives 4. It becomes the mark for samples outside any ringing span.
            var rangeRatio = (int)((currentSlope / globalRange) * 100);

            if (currentSlope > 0)
            {
                for (; idxStart < lengthOrig - 1 && orgSpan[idxStart + 1] > orgSpan[idxStart]; idxStart++) { }
                double endToStartRangeOrig = orgSpan[idxStart] - orgSpan[i];
                rangeRatio = (int)((endToStartRangeOrig / globalRange) * 100);

                if (endToStartRangeOrig > threshold)
                {
                    // The default peak position is the middle of the run's first step in
                    // interpolated indexes: i = 3 with oversampling 4 gives 14.
                    int peakOrigMidInFftSpan = (int)((i + 0.5) * oversampling);

                    // find index of max in f(x)
                    int rangeStart = i * oversampling > prevRingingEnd ? i * oversampling : prevRingingEnd + 1;
                    int rangeEnd = idxStart * oversampling;
                    // The scan starts after prevRingingEnd so that samples covered by an earlier
                    // span are skipped; at i = 0 it starts at 1 because prevRingingEnd begins at
                    // 0. It stops at the first sign change of the second difference from positive
                    // to non-positive.
                    for (var j = rangeStart; j < rangeEnd && j < lengthFft - 1; ++j)
                    {
                        if (secDerivSpan[j] > 0 && secDerivSpan[j + 1] <= 0)
                        {
                            // CalcDerivative uses forward differences, so d2[j] = y[j] − 2y[j+1] +
                            // y[j+2]. j + 2 is the last sample of that stencil, clamped to the
                            // final index.
                            peakOrigMidInFftSpan = Math.Min(lengthFft - 1, j + 2);
                            break;
                        }
                    }

                    int ringingRight = peakOrigMidInFftSpan;
                    // Walks right while interpolated values do not fall; ringingRight ends on the
                    // first local maximum, or on the last index if the values never fall.
                    for (int j = peakOrigMidInFftSpan; j < lengthFft - 1; ++j)
                    {
                        if (interpSpan[j + 1] < interpSpan[j])
                        {
                            ringingRight = j;
                            break;
                        }
                        ringingRight = j + 1;
                    }
                    int ringingLeft = peakOrigMidInFftSpan;
                    // Walks back while earlier values are not larger; ringingLeft stops at the
                    // first local minimum to the left, or at 0.
                    for (int j = peakOrigMidInFftSpan; j > 0; --j)
                    {
                        if (interpSpan[j - 1] > interpSpan[j])
                        {
                            ringingLeft = j;
                            break;
                        }
                        ringingLeft = j - 1;
                    }
                    // Only spans bordering labelled extremes lose detection: the part right of the
                    // peak when the run ends on PeakFft, and the part left of it when the run
                    // starts on ValleyFft.
                    if (markOrig[idxStart] == RingingDetectorMark.PeakFft)
                    {
                        for (var iRng = peakOrigMidInFftSpan; iRng <= ringingRight; iRng++) detected[iRng] = false;
                    }
                    if (markOrig[i] == RingingDetectorMark.ValleyFft)
                    {
                        for (var iRng = ringingLeft; iRng <= peakOrigMidInFftSpan; iRng++) detected[iRng] = false;
                    }

                    // Span codes have a magnitude of at least 130. The left part and the peak are
                    // negative when the run starts on ValleyFft, and the right part is positive
                    // only when the run ends on PeakFft. Samples that already hold a nonzero code
                    // keep it, and if ringingRight equals the peak index, the later test wins.
                    for (var iRng = ringingLeft; iRng <= ringingRight; iRng++)
                    {
                        if (mark[iRng] != 0) continue;
                        if (iRng == ringingLeft) mark[iRng] = markOrig[i] == RingingDetectorMark.ValleyFft ? -200 : 130;
                        if (iRng > ringingLeft && iRng < peakOrigMidInFftSpan) mark[iRng] = markOrig[i] == RingingDetectorMark.ValleyFft ? -170 : 130;
                        if (iRng == peakOrigMidInFftSpan) mark[iRng] = markOrig[i] == RingingDetectorMark.ValleyFft ? -150 : 150;
                        if (iRng > peakOrigMidInFftSpan && iRng < ringingRight) mark[iRng] = markOrig[idxStart] == RingingDetectorMark.PeakFft ? 170 : -130;
                        if (iRng == ringingRight) mark[iRng] = markOrig[idxStart] == RingingDetectorMark.PeakFft ? 200 : -130;
                    }
                    // Jumps back to the original step holding ringingRight when it ends more than
                    // one step before the run does: ringingRight 14, oversampling 4 and idxStart 8
                    // give i = 3. The jump also needs ringingRight beyond prevRingingEnd, and that
                    // bound then grows, so repeated jumps cannot stall the loop.
                    if (idxStart - ringingRight / oversampling > 1 && ringingRight > prevRingingEnd)
                    {
                        i = ringingRight / oversampling;
                        prevRingingEnd = ringingRight;
                    }
                    else i = idxStart;
                    continue;
                }
            }
            else if (currentSlope < 0)
            {
                // Falling runs mirror the rising case, with the valley and prevValleyEnd taking
                // the place of the peak and prevRingingEnd.
                for (; idxStart < lengthOrig - 1 && orgSpan[idxStart + 1] < orgSpan[idxStart]; idxStart++) { }

                double endToStartRangeOrig = orgSpan[idxStart] - orgSpan[i];
                rangeRatio = (int)((endToStartRangeOrig / globalRange) * 100);

                if (Math.Abs(endToStartRangeOrig) > threshold)
                {
                    // The default valley is the middle of the run's last step: idxStart = 5 with
                    // oversampling 4 gives 18. The scan then looks for the second difference
                    // turning from negative to non-negative.
                    int valleyMidInFftSpan = (int)((idxStart - 0.5) * oversampling);
                    int rangeStart = i * oversampling > prevValleyEnd ? i * oversampling : prevValleyEnd + 1;
                    int rangeEnd = idxStart * oversampling;
                    for (int j = rangeStart; j < rangeEnd && j < lengthFft - 1; ++j)
                    {
                        if (secDerivSpan[j] < 0 && secDerivSpan[j + 1] >= 0)
                        {
                            valleyMidInFftSpan = Math.Min(lengthFft - 1, j + 2);
                            break;
                        }
                    }
                    int ringingLeft = valleyMidInFftSpan;
                    // ringingLeft stops at the first local maximum left of the valley, and
                    // ringingRight stops where values start to rise; each is clamped to the array
                    // ends.
                    for (int j = valleyMidInFftSpan; j > 0; --j)
                    {
                        if (interpSpan[j - 1] < interpSpan[j])
                        {
                            ringingLeft = j;
                            break;
                        }
                        ringingLeft = j - 1;
                    }
                    int ringingRight = valleyMidInFftSpan;
                    for (int j = valleyMidInFftSpan; j < lengthFft - 1; ++j)
                    {
                        if (interpSpan[j + 1] > interpSpan[j])
                        {
                            ringingRight = j;
                            break;
                        }
                        ringingRight = j + 1;
                    }
                    // Detection is cleared right of the valley when the run ends on ValleyFft, and
                    // left of it when the run starts on PeakFft.
                    if (markOrig[idxStart] == RingingDetectorMark.ValleyFft)
                    {
                        for (var iRng = valleyMidInFftSpan; iRng <= ringingRight; iRng++) detected[iRng] = false;
                    }
                    if (markOrig[i] == RingingDetectorMark.PeakFft)
                    {
                        for (var iRng = ringingLeft; iRng <= valleyMidInFftSpan; iRng++) detected[iRng] = false;
                    }

                    // The left codes and the valley are positive when the run starts on PeakFft
                    // and negative otherwise. The right interior is always 120, and the right end
                    // is -200 only when the run ends on ValleyFft.
                    for (var iRng = ringingLeft; iRng <= ringingRight; iRng++)
                    {
                        if (mark[iRng] != 0) continue;
                        if (iRng == ringingLeft) mark[iRng] = markOrig[i] == RingingDetectorMark.PeakFft ? 200 : -120;
                        if (iRng > ringingLeft && iRng < valleyMidInFftSpan) mark[iRng] = markOrig[i] == RingingDetectorMark.PeakFft ? 180 : -120;
                        if (iRng == valleyMidInFftSpan) mark[iRng] = markOrig[i] == RingingDetectorMark.PeakFft ? 160 : -160;
                        if (iRng > valleyMidInFftSpan && iRng < ringingRight) mark[iRng] = 120;
                        if (iRng == ringingRight) mark[iRng] = markOrig[idxStart] == RingingDetectorMark.ValleyFft ? -200 : 120;
                    }
                    if (idxStart - ringingRight / oversampling > 1 && ringingRight > prevValleyEnd)
                    {
                        i = ringingRight / oversampling;
                        prevValleyEnd = ringingRight;
                    }
                    else i = idxStart;
                    continue;
                }
            }

            // Flat steps and sub-threshold runs write rangeRatio into unclaimed samples of step i.
            // For a sub-threshold run, that value is the whole run's change, and i then moves on
            // by only one step.
            for (int j = i * oversampling; j < (i+1) * oversampling && j < lengthFft; ++j)
            {
                if (mark[j] == 0) mark[j] = rangeRatio; 
            }

            ++i;
        }

        return true;
    }

    /// <summary>
    /// Labels original samples in markOrig from the monotone runs that exceed the threshold,
    /// reusing labels left by earlier runs and passes. Example, first pass with samples rising from
    /// 0 to 3 and then falling to 6: index 3 becomes SlopeRisingToPeak and then PeakFft when the
    /// falling run starts there. Indexes 4 and 5 become SlopeFallingAfterPeak, and index 6 becomes
    /// SlopeFallingToValley.
    /// </summary>
    public bool DetectSlopes(ReadOnlyMemory<double> orig, ReadOnlyMemory<double> fft, int oversampling, double globalRange,
        ref RingingDetectorMark[] markOrig, int remain,
        bool withLocalRange = false)
    {
        // Each call labels the runs once and recurses with remain − 1. Falling runs are handled
        // only while remain exceeds 1, so with remain = 2 the second pass revisits only rising
        // runs.
        if (remain < 1) return true;
        int lengthOrig = orig.Length;
        var globalWindow = lengthOrig - LocalRangeWindow + LocalRangeWindowIndexOffset;
        int windowSteps = LocalRangeWindow * oversampling;
        int windowOffset = LocalRangeWindowIndexOffset * oversampling;
        var globaFftWindow = fft.Length - windowSteps + LocalRangeWindowIndexOffset * oversampling;

        var orgSpan = orig.Span;

        for (int i = 0; i < lengthOrig - 1;)
        {
            int idxStart = i;
            double threshold = globalRange * Threshold;
            if (withLocalRange)
            {
                int windowStart = RBF.SlicingRBF<double>.GetWindowStartIndex(i, globalWindow, LocalRangeWindowIndexOffset);
                double localOrigRange = CalcRange(orig.Slice(windowStart, LocalRangeWindow), LocalRangeWindow);
                int fftWindowStart = SlicingRBF<double>.GetWindowStartIndex(i * oversampling, globaFftWindow, windowOffset);
                double localFftRange = CalcRange(fft.Slice(fftWindowStart, windowSteps), windowSteps);
                if (localFftRange / localOrigRange < DefaultThresholdLocalInvalid
                    && localOrigRange < globalRange) threshold = localOrigRange*Threshold;
            }

            double slope = orgSpan[i + 1] - orgSpan[i];

            if (slope > 0)
            {
                for (; idxStart < lengthOrig - 1 && orgSpan[idxStart + 1] > orgSpan[idxStart]; idxStart++) { }
                double endToStartRangeOrig = orgSpan[idxStart] - orgSpan[i];

                if (endToStartRangeOrig > threshold)
                {
                    RingingDetectorMark markState = RingingDetectorMark.Default;
                    // A rising run that starts where a falling run ended turns that point into
                    // ValleyFft. A run end still marked SlopeRisingToPeak becomes
                    // SlopeRisingToFlat.
                    if (markOrig[i] == RingingDetectorMark.SlopeFallingToValley) markOrig[i] = RingingDetectorMark.ValleyFft;
                    if (markOrig[idxStart] == RingingDetectorMark.SlopeRisingToPeak) markOrig[idxStart] = RingingDetectorMark.SlopeRisingToFlat;
                    if (markOrig[i] is RingingDetectorMark.Default or RingingDetectorMark.ValleyFft)
                    {
                        if (markOrig[idxStart] is RingingDetectorMark.Default) markOrig[idxStart] = RingingDetectorMark.SlopeRisingToPeak;
                        // The start label and the interior share a state cast from the same
                        // numbers as the mark codes: -170 after a valley and 130 otherwise. Starts
                        // with any other label leave the interior untouched.
                        markState = (RingingDetectorMark)(markOrig[i] == RingingDetectorMark.ValleyFft ? -170 : 130);
                        if (markOrig[i] == RingingDetectorMark.Default) markOrig[i] = markState;
                    }

                    for (int j = i + 1; j < idxStart; ++j)
                    {
                        if (markState != RingingDetectorMark.Default) markOrig[j] = markState;
                    }

                    i = idxStart;
                    continue;
                }
            }
            else if (slope < 0 && remain > 1)
            {
                for (; idxStart < lengthOrig - 1 && orgSpan[idxStart + 1] < orgSpan[idxStart]; idxStart++) { }

                double endToStartRangeOrig = orgSpan[idxStart] - orgSpan[i];

                if (Math.Abs(endToStartRangeOrig) > threshold)
                {
                    RingingDetectorMark markState = RingingDetectorMark.Default;

                    // An unlabelled end of a falling run becomes SlopeFallingToValley, which the
                    // next rising pass promotes to ValleyFft.
                    if (markOrig[idxStart] == RingingDetectorMark.Default) markOrig[idxStart] = RingingDetectorMark.SlopeFallingToValley;
                    else if (markOrig[idxStart] == RingingDetectorMark.SlopeRisingAfterFlat) markOrig[idxStart] = RingingDetectorMark.ValleyFft; // set valley here

                    // An unlabelled start becomes SlopeFallingAfterFlat and a SlopeRisingToPeak
                    // start becomes PeakFft. The interior takes the matching falling state, and
                    // any other start leaves it unchanged.
                    if (markOrig[i] == RingingDetectorMark.Default)
                    {
                        markState = RingingDetectorMark.SlopeFallingAfterFlat;
                        markOrig[i] = markState;
                    }
                    else if (markOrig[i] == RingingDetectorMark.SlopeRisingToPeak)
                    {
                        markOrig[i] = RingingDetectorMark.PeakFft; // set peak here
                        markState = RingingDetectorMark.SlopeFallingAfterPeak;
                    }

                    for (int j = i + 1; j < idxStart; ++j)
                    {
                        if (markState != RingingDetectorMark.Default) markOrig[j] = markState;
                    }

                    // Jumping to the run end makes that sample the start of the next run, so
                    // adjacent runs share its label.
                    i = idxStart;
                    continue;
                }
            }

            ++i;
        }

        // recursive, decrement remain
        return DetectSlopes(orig, fft, oversampling, globalRange, ref markOrig, remain - 1, withLocalRange);
    }

    /// <summary>
    /// Min-to-max spread of the first lengthOrig values; it needs at least one element and returns
    /// 0 for constant data.
    /// </summary>
    public static double CalcRange(ReadOnlyMemory<double> data, int lengthOrig)
    {
        var dataSpan = data.Span;
        double min = dataSpan[0];
        double max = dataSpan[0];
        for (var i = 1; i < lengthOrig; i++)
        {
            if (dataSpan[i] < min) min = dataSpan[i];
            if (dataSpan[i] > max) max = dataSpan[i];
        }
        return max - min;
    }

    /// <summary>
    /// Forward differences with the last value repeated, so the length is kept while order is
    /// applied by recursion: [1, 4, 9] gives [3, 5, 5] and then [2, 0, 0]. An order below 1 returns
    /// the input unchanged, a single value gives [0], and empty input gives an empty array.
    /// </summary>
    public static ReadOnlyMemory<double> CalcDerivative(ReadOnlyMemory<double> data, int order = 1)
    {
        if (order < 1) return data;
        int len = data.Length - 1;
        if (len == -1) return Array.Empty<double>();
        if (len == 0) return new double[1];
        var span = data.Span;
        var result = new double[len + 1];
        for (var i = 0; i < len; ++i) result[i] = span[i + 1] - span[i];
        result[len] = result[len - 1];
        return CalcDerivative(result, order - 1);
    }
}
