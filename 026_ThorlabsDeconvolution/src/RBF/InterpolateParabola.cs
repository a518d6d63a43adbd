/*
 * Quadratic interpolation through exactly three samples at positions 0, 1 and 2. Fit1D checks the
 * count and calls AnalyticalLagrange_SecondOrder, which gives the coefficients [a0, a1, a2] of a0
 * + a1·x + a2·x² in closed form. ApplyFit1D evaluates that polynomial on [0, 3) and returns 0
 * elsewhere. The generic base only allocates the coefficient array; the double and float
 * subclasses fill it.
 */
using Microsoft.Extensions.Logging;
using System;
using Thorlabs.Deconvolution.Resampling;

#nullable enable

namespace Thorlabs.Deconvolution.RBF
{
    /// <summary>
    /// CentersAmount 3 sets both the sample count Fit1D needs and the coefficient count ApplyFit1D
    /// needs.
    /// </summary>
    public abstract class InterpolateParabola<T> : IInterpolateRBF<T>
    {
        public bool IsUsingNNLS => false;
        public KernelRBF Kernel => KernelRBF.Parabola;
        public int CentersAmount => 3;
        public double Epsilon => 1.0d;

        private readonly ILogger? _logger = null;

        public InterpolateParabola(ILogger? logger)
        {
            _logger = logger;
        }

        public bool Interpolate1D(ReadOnlyMemory<T> data, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            int dataLength = data.Length;

            try
            {
                double[] fit = null!;
                if (!Fit1D(data, out fit, nnlsOffset))
                    return ResamplingExtensions.NoResult<double>(dataLength, out processed!);

                if (!ApplyFit1D(fit, coord, out processed!, nnlsOffset))
                    return ResamplingExtensions.NoResult<double>(dataLength, out processed!);

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot resample Spectrum in {nameof(Interpolate1D)}");

                return ResamplingExtensions.NoResult<double>(dataLength, out processed!);
            }
        }

        public bool Fit1D(ReadOnlyMemory<T> data, out double[] fit, double nnlsOffset = 0.0d)
        {
            int dataLength = data.Length;

            try
            {
                // Exactly three samples are needed; any other count fails.
                if (dataLength != CentersAmount)
                {
                    _logger?.LogError($"Length of input dataset {dataLength} does not match interpolator setting of {CentersAmount} in {nameof(Fit1D)}");

                    return ResamplingExtensions.NoResult<double>(dataLength, out fit);
                }

                var dataSpan = data.Span;
                return AnalyticalLagrange_SecondOrder(dataSpan[0], dataSpan[1], dataSpan[2], out fit);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot calculate fitting coefficients in {nameof(Fit1D)}");

                return ResamplingExtensions.NoResult<double>(dataLength, out fit);
            }
        }

        public bool ApplyFit1D(ReadOnlyMemory<double> fit, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            int length = coord.Length;
            int centers = fit.Length;

            try
            {
                if (centers != CentersAmount)
                {
                    _logger?.LogError($"Length of input fitting coefficients {centers} does not match interpolator setting of {CentersAmount} in {nameof(ApplyFit1D)}");

                    return ResamplingExtensions.NoResult<double>(length, out processed!);
                }

                var fitSpan = fit.Span;
                var coordSpan = coord.Span;

                processed = new double[length];

                for (int j = 0; j < length; j++)
                {
                    var pos = coordSpan[j];
                    // The range ends at 3, not 2, so positions between 2 and 3 are extrapolated
                    // from the parabola.
                    if (pos < 0.0d || pos >= centers)
                    {
                        processed[j] = 0.0d;
                    }
                    else
                    {
                        // Evaluates a0 + a1·pos + a2·pos² directly.
                        processed[j] = fitSpan[0] + fitSpan[1] * pos + fitSpan[2] * pos * pos;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot calculate interpolation in {nameof(ApplyFit1D)}");

                return ResamplingExtensions.NoResult<double>(length, out processed!);
            }
        }

        /// <summary>
        /// Single-coordinate form; it does not compare fit.Length with CentersAmount and has no
        /// exception handling.
        /// </summary>
        public bool ApplyFit1D(ReadOnlyMemory<double> fit, double coord, out double processed, double nnlsOffset = 0.0d)
        {
            int centers = fit.Length;

            processed = 0.0d;

            var fitSpan = fit.Span;

            if (coord < 0.0d || coord >= centers)
            {
                processed = 0.0d;
                return true;
            }

            processed = fitSpan[0] + fitSpan[1] * coord + fitSpan[2] * coord * coord;

            return true;
        }

        /// <summary>
        /// Base allocates a zeroed three-element array; the overrides call it to get the array and
        /// then fill it.
        /// </summary>
        public virtual bool AnalyticalLagrange_SecondOrder(T y0, T y1, T y2, out double[] fit)
        {
            fit = new double[3];
            return true;
        }
    }

    public class InterpolateParabolaDouble : InterpolateParabola<double>
    {
        public InterpolateParabolaDouble(ILogger? logger) : base(logger) { }
        /// <summary>
        /// Solves the parabola through (0, y0), (1, y1), (2, y2). Example: y = [1, 4, 9] gives a0 =
        /// 1, a1 = 8 - 1.5 - 4.5 = 2, a2 = 0.5 - 4 + 4.5 = 1, which is 1 + 2x + x².
        /// </summary>
        public override bool AnalyticalLagrange_SecondOrder(double y0, double y1, double y2, out double[] fit)
        {
            base.AnalyticalLagrange_SecondOrder(y0, y1, y2, out fit);

            fit[0] = y0;
            fit[1] = 2.0d * y1 - 1.5d * y0 - y2 / 2.0d;
            fit[2] = y0 / 2.0d - y1 + y2 / 2.0d;

            return true;
        }
    }
    public class InterpolateParabolaFloat : InterpolateParabola<float>
    {
        public InterpolateParabolaFloat(ILogger? logger) : base(logger) { }
        /// <summary>
        /// Same formula, but the arithmetic runs in float before each result is widened to double.
        /// </summary>
        public override bool AnalyticalLagrange_SecondOrder(float y0, float y1, float y2, out double[] fit)
        {
            base.AnalyticalLagrange_SecondOrder(y0, y1, y2, out fit);

            fit[0] = y0;
            fit[1] = 2.0f * y1 - 1.5f * y0 - y2 / 2.0f;
            fit[2] = y0 / 2.0f - y1 + y2 / 2.0f;

            return true;
        }
    }
}
