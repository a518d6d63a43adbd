/*
 * Float version of the oversampling engine: it supplies the element-level conversions the base
 * class relies on. These turn real float samples into complex values for FFT work and back,
 * recover signed magnitudes from complex results, narrow double results to float and find a
 * minimum. Each public conversion catches any exception, logs it and returns false through
 * NoResult with an array sized to the input length.
 */
using System;
using Microsoft.Extensions.Logging;
using Thorlabs.Deconvolution.RBF;
using Thorlabs.Deconvolution.Resampling.Ringing;
using Thorlabs.FTSLib.Statics;
using Thorlabs.OSA.Interop;

namespace Thorlabs.Deconvolution.Resampling;

public class OversamplingFloat : OversamplingBase<float>, ILinearResample<float>
{
    /// <summary>
    /// Both constructors build a PeakWingsDetectorFloat with the same logger and pass it to the
    /// base. They differ only in whether an RBF interpolator or a slice plus kernel is supplied.
    /// </summary>
    public OversamplingFloat(IExportFFT ftsLibWrapper, IInterpolateRBF<float> interpRBF, ILogger logger)
        : base(ftsLibWrapper, interpRBF, new PeakWingsDetectorFloat(logger), logger)
    {
    }

    public OversamplingFloat(IExportFFT ftsLibWrapper, IInterpolate<float> slice, KernelRBF kernel, ILogger? logger = null)
        : base(ftsLibWrapper, slice, new PeakWingsDetectorFloat(logger), kernel, logger)
    {
    }

    public override bool RealToComplex( ReadOnlyMemory<float> src, bool fftPrepare, out complex_f[] result)
    {
        int lenData = src.Length;
        try
        {
            // With fftPrepare each sample is scaled by 1/length, so 4 samples of value 2 each
            // become 0.5 + 0i. Otherwise values are copied unchanged with a zero imaginary part.
            float divider = fftPrepare ? 1.0f / lenData : 1.0f;
            result = new complex_f[lenData];
            var span = src.Span;
            for (var i = 0; i < lenData; i++) result[i] = new complex_f((span[i] * divider), 0);
            return true;
        }
        catch (Exception ex)
        {
            _log?.LogError(ex, "Cannot convert data to array of complex values in RealToComplex of float");
            return NoResult(lenData, out result);
        }
    }

    public override bool RealFromComplex(ReadOnlyMemory<complex_f> src, out float[] result)
    {
        int lenData = src.Length;
        try
        {
            result = new float[lenData];
            var span = src.Span;
            // Only the real part is kept; any imaginary component is dropped.
            for (var i = 0; i < lenData; i++) result[i] = span[i].re;
            return true;
        }
        catch (Exception ex)
        {
            _log?.LogError(ex, "Cannot convert array of complex values to original data format in RealFromComplex of float");
            return NoResult(lenData, out result);
        }
    }

    public override bool ComplexToAbs(ReadOnlyMemory<complex_f> src, out float[] result)
    {
        int lenData = src.Length;
        try
        {
            result = new float[lenData];
            var readData = _ftsLibWrapper.ComplexAbs(src);
            var phase = _ftsLibWrapper.ComplexPhase(src);
            double posPhR = Math.PI / 2;
            double negPhR = -Math.PI / 2;
            for (var i = 0; i < lenData; i++)
            {
                // The magnitude is negated where the reported phase lies outside [-π/2, π/2]. A
                // point with magnitude 3 and phase π gives -3, while phase 0 gives 3.
                if (phase[i] > posPhR || phase[i] < negPhR) result[i] = readData[i] * -1.0f;
                else result[i] = readData[i];
            }

            return true;
        }
        catch (Exception ex)
        {
            _log?.LogError(ex, "Cannot convert array of complex values to original data format in ComplexToAbs of float");
            return NoResult(lenData, out result);
        }
    }

    protected override bool DoubleToTarget(double[] processed, out float[] result)
    {
        int lenData = processed.Length;
        result = new float[lenData];

        // Narrowing cast: values are rounded to float precision, and doubles beyond the float
        // range become infinities.
        for (var i = 0; i < lenData; i++) result[i] = (float)processed[i];
        return true;
    }

    protected override double SearchMinValue(ReadOnlyMemory<float> data)
    {
        var span = data.Span;
        var lenData = span.Length;
        // Seeds the minimum with the first element, so the span must hold at least one value; an
        // empty span throws.
        float minValue = span[0];
        for (var i = 0; i < lenData; i++) if (span[i] < minValue) minValue = span[i];
        return minValue;
    }
}
