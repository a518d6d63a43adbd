/*
 * Piecewise linear interpolation over samples at integer positions. Fit1D turns n samples into n-1
 * SlopeIntercept segments, each holding the left sample and the step to the next one, using the
 * GetSlopeIntercept hook that the double and float subclasses provide. ApplyFit1D picks a segment
 * by truncating the coordinate and evaluates it, and Interpolate1D runs both steps. No solver or
 * precomputed matrix is used, and the number of samples is not fixed.
 */
using Microsoft.Extensions.Logging;
using System;
using Thorlabs.Deconvolution.Resampling;

#nullable enable

namespace Thorlabs.Deconvolution.RBF
{
    /// <summary>
    /// One segment: Y1 is its left value and Intercept is the rise over one unit step, so Apply(0)
    /// gives y1 and Apply(1) gives y2.
    /// </summary>
    public struct SlopeIntercept
    {
        public double Y1;
        public double Intercept;
        public double Apply(double shift) => this.Y1 + shift * this.Intercept;
        /// <summary>
        /// The difference is computed in float and then widened to double.
        /// </summary>
        public SlopeIntercept(float y1, float y2)
        {
            Y1 = y1;
            Intercept = y2 - y1;
        }
        public SlopeIntercept(double y1, double y2)
        {
            Y1 = y1;
            Intercept = y2 - y1;
        }
    }

    /// <summary>
    /// T supports no arithmetic here, so building segments from samples is left to the
    /// GetSlopeIntercept override.
    /// </summary>
    public abstract class InterpolateLinear<T> : IInterpolate<T>
    {
        #region Public Members

        public bool IsUsingNNLS => false;
        public KernelRBF Kernel => KernelRBF.Linear;
        /// <summary>
        /// Only appears in the short-input error message of Fit1D.
        /// </summary>
        public int CentersAmount => 2;
        public double Epsilon => 1.0d;

        #endregion Public Members

        #region Private Members

        private readonly ILogger? _logger = null;

        #endregion Private Members

        #region Constructors

        public InterpolateLinear(ILogger? logger)
        {
            _logger = logger;
        }

        #endregion Constructors

        #region Public Methods

        public bool Interpolate1D(ReadOnlyMemory<T> data, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            int dataLength = data.Length;

            try
            {
                SlopeIntercept[] fit = null!;
                if (!this.Fit1D(data, out fit, nnlsOffset))
                    return ResamplingExtensions.NoResult(dataLength, out processed!);

                if (!ApplyFit1D(fit, coord, out processed!, nnlsOffset))
                    return ResamplingExtensions.NoResult(dataLength, out processed!);

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot resample Spectrum in {nameof(Interpolate1D)}");

                return ResamplingExtensions.NoResult(dataLength, out processed!);
            }
        }

        /// <summary>
        /// Example with data [2, 5, 9]: fit is (2, 3) and (5, 4), centers = 2 and maxIndex = 1. pos
        /// 0.5 gives 2 + 0.5·3 = 3.5, pos 1.5 gives 5 + 0.5·4 = 7, pos 2.5 gives 11, and pos 3 or
        /// more gives 0.
        /// </summary>
        public bool ApplyFit1D(ReadOnlyMemory<SlopeIntercept> fit, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            int length = coord.Length;
            int centers = fit.Length;
            int maxIndex = centers - 1;

            try
            {
                var fitSpan = fit.Span;
                var coordSpan = coord.Span;

                processed = new double[length];

                for (int j = 0; j < length; j++)
                {
                    var pos = coordSpan[j];
                    // Positions at or past the last segment's start use that last segment.
                    if (pos < 0.0d || pos >= maxIndex)
                    {
                        // Past the last segment, the final segment is extended up to but not
                        // including centers + 1, which is the data length; beyond that, and below
                        // 0, the result is 0.
                        if (pos < 0.0d || pos >= centers + 1)
                        {
                            processed[j] = 0.0d;
                        }
                        else
                        {
                            processed[j] = fitSpan[maxIndex].Apply(pos - maxIndex);
                        }
                    }
                    else
                    {
                        // Truncation picks the segment, and pos lies in [0, maxIndex) here, so i
                        // is a valid index.
                        int i = (int)pos;
                        processed[j] = fitSpan[i].Apply(pos - i);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot calculate interpolation in {nameof(ApplyFit1D)}");

                return ResamplingExtensions.NoResult(length, out processed!);
            }
        }

        /// <summary>
        /// Same range and extrapolation rules as the array form, without exception handling.
        /// </summary>
        public bool ApplyFit1D(ReadOnlyMemory<SlopeIntercept> fit, double coord, out double processed, double nnlsOffset = 0.0d)
        {
            int centers = fit.Length;
            int maxIndex = centers - 1;

            processed = 0.0d;

            var fitSpan = fit.Span;

            if (coord < 0.0d || coord >= maxIndex)
            {
                if (coord < 0.0d || coord >= centers + 1)
                {
                    processed = 0.0d;
                    return true;
                }
                processed = fitSpan[maxIndex].Apply(coord - maxIndex);
                return true;
            }

            int i = (int)coord;
            processed = fitSpan[i].Apply(coord - i);

            return true;
        }

        public bool Fit1D(ReadOnlyMemory<T> data, out SlopeIntercept[] fit, double nnlsOffset = 0.0d)
        {
            try
            {
                int dataLength = data.Length;
                // n samples make n-1 segments; fewer than two samples leave nothing to fit.
                int length = dataLength - 1;

                if (length <= 0)
                {
                    _logger?.LogError($"Length of input dataset {dataLength} less than minimum of {CentersAmount} in {nameof(Fit1D)}");

                    // The failure paths here are sized 1, not by the data length.
                    return ResamplingExtensions.NoResult(1, out fit!);
                }

                var dataSpan = data.Span;
                fit = new SlopeIntercept[length];
                for (int i = 0; i < length; i++)
                {
                    fit[i] = GetSlopeIntercept(dataSpan[i], dataSpan[i + 1]);
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot calculate fitting coefficients in {nameof(Fit1D)}");

                return ResamplingExtensions.NoResult(1, out fit!);
            }
        }

        /// <summary>
        /// The base returns a zeroed segment; the double and float subclasses override it to build
        /// the segment from the two samples.
        /// </summary>
        public virtual SlopeIntercept GetSlopeIntercept(T y1, T y2) => new SlopeIntercept();

        #endregion Public Methods
    }

    public class InterpolateLinearDouble : InterpolateLinear<double>
    {
        public InterpolateLinearDouble(ILogger? logger) : base(logger) { }

        public override SlopeIntercept GetSlopeIntercept(double y1, double y2) => new SlopeIntercept(y1, y2);
    }
    public class InterpolateLinearFloat : InterpolateLinear<float>
    {
        public InterpolateLinearFloat(ILogger? logger) : base(logger) { }

        public override SlopeIntercept GetSlopeIntercept(float y1, float y2) => new SlopeIntercept(y1, y2);
    }
}
