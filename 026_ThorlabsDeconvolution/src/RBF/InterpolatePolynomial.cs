/*
 * Polynomial interpolation through CentersAmount samples at positions 0 to n-1. The constructor
 * checks the solver and length, then builds the matrix once from Interpolation.Vandermonde over
 * those positions with parameter n-1. Fit1D passes that matrix and the samples to the injected
 * solver. ApplyFit1D treats the result as power coefficients and evaluates Σ fit[i]·pos^i on [0,
 * n), returning 0 outside that range. Interpolate1D runs both steps, and the default size is 5
 * samples.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using Thorlabs.CodedAperture.Helpers;
using Thorlabs.Deconvolution.Resampling;

#nullable enable

namespace Thorlabs.Deconvolution.RBF
{
    public class InterpolatePolynomial<T> : IInterpolateRBF<T>
    {
        /// <summary>
        /// Number of samples used by the short constructor.
        /// </summary>
        public const int DefaultCenters = 5;

        #region Public Members

        /// <summary>
        /// True when the solver's KindOfSolver name contains "nnls" in any letter case.
        /// </summary>
        public bool IsUsingNNLS { get; private set; }
        public KernelRBF Kernel => KernelRBF.Polynomial;
        public int CentersAmount { get; private set; }
        public double Epsilon => 1.0d;

        #endregion Public Members

        #region Private Members

        private readonly ILinearSystemSolver<T> _solver = null!;
        /// <summary>
        /// Matrix built once in the constructor and shared by every Fit1D call.
        /// </summary>
        private readonly double[][] _coeffs = null!;
        private readonly ILogger? _logger = null;

        #endregion Private Members

        #region Constructors

        public InterpolatePolynomial(ILinearSystemSolver<T> solver, ILogger? logger) : this(solver, DefaultCenters, logger) { }

        public InterpolatePolynomial(ILinearSystemSolver<T> solver, int lengthInput, ILogger? logger)
        {
            _logger = logger;

            _solver = solver ?? throw new ArgumentNullException(nameof(solver), "Linear Systems solver must be specified");
            var solverName = _solver.KindOfSolver;
            this.IsUsingNNLS = !string.IsNullOrEmpty(solverName) && solverName.ToLower().Contains("nnls"); // Using non-negative linear systems solver

            // Lengths below 2 are rejected before the matrix is built.
            if (lengthInput < 2) { throw new ArgumentException($"Too short length of souce datapoints: {lengthInput} - must exceed {2}", nameof(lengthInput)); }

            CentersAmount = lengthInput;

            double[][] coeffs = null!;
            // A failed build becomes an exception, so no instance exists without _coeffs.
            if (BuildBasePoints(out coeffs))
                _coeffs = coeffs;
            else
                throw new InvalidOperationException("Cannot initialize RBF Interpolator InterpolatePolynomial - see log trace for details");
        }

        #endregion Constructors

        #region Public Methods

        public bool BuildBasePoints(out double[][] coeffs)
        {
            int centersAmount = CentersAmount;

            try
            {
                // Positions 0, 1, …, n-1 as doubles, matching the sample indices.
                var positions = Enumerable.Range(0, centersAmount).Select(x => (double)x);
                var vandermonde = Interpolation.Vandermonde(positions, (uint)(centersAmount - 1));

                coeffs = new double[centersAmount][];

                for (uint i = 0; i < centersAmount; i++)
                {
                    // Each row is turned into its own array to form the jagged matrix the solver
                    // takes.
                    coeffs[i] = vandermonde[i].ToArray();
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot build square matrix of coefficients in {nameof(BuildBasePoints)}");

                return ResamplingExtensions.NoResult(centersAmount, out coeffs);
            }
        }

        public bool Interpolate1D(ReadOnlyMemory<T> data, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            int dataLength = data.Length;

            try
            {
                double[] fit = null!;
                if (!this.Fit1D(data, out fit, nnlsOffset))
                    return ResamplingExtensions.NoResult(dataLength, out processed!);

                if (!this.ApplyFit1D(fit, coord, out processed!, nnlsOffset))
                    return ResamplingExtensions.NoResult(dataLength, out processed!);

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Cannot resample Spectrum in Interpolate1D");

                return ResamplingExtensions.NoResult(dataLength, out processed!);
            }
        }

        public bool Fit1D(ReadOnlyMemory<T> data, out double[] fit, double nnlsOffset = 0.0d)
        {
            int dataLength = data.Length;

            try
            {
                // Data length must equal the matrix size set at construction.
                if (dataLength != CentersAmount)
                {
                    _logger?.LogError($"Length of input dataset {dataLength} does not match interpolator setting of {CentersAmount} in {nameof(Fit1D)}");

                    return ResamplingExtensions.NoResult(dataLength, out fit!);
                }

                // The fit counts only if the solver reports success and returns one coefficient
                // per sample.
                bool solved = _solver.Solve(_coeffs, data, out fit, nnlsOffset);
                return solved && fit is not null && fit.Length == dataLength;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot calculate fitting coefficients in {nameof(Fit1D)}");

                return ResamplingExtensions.NoResult(dataLength, out fit!);
            }
        }

        public bool ApplyFit1D(ReadOnlyMemory<double> fit, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            double epsilon = this.Epsilon;
            int length = coord.Length;
            int centers = fit.Length;

            try
            {
                if (centers != CentersAmount)
                {
                    _logger?.LogError($"Length of input fitting coefficients {centers} does not match interpolator setting of {CentersAmount} in {nameof(ApplyFit1D)}");

                    return ResamplingExtensions.NoResult(length, out processed!);
                }

                var fitSpan = fit.Span;
                var coordSpan = coord.Span;

                processed = new double[length];

                for (int j = 0; j < length; j++)
                {
                    var pos = coordSpan[j];
                    // Outside [0, centers) the result is 0 rather than the polynomial's
                    // extrapolated value.
                    if (pos < 0.0d || pos >= centers)
                    {
                        processed[j] = 0.0d;
                    }
                    else
                    {
                        // Math.Pow(pos, 0) is 1 even at pos 0, so fit[0] is the constant term.
                        // With 5 centers and pos 2, the value is fit0 + 2·fit1 + 4·fit2 + 8·fit3 +
                        // 16·fit4 - nnlsOffset.
                        for (int i = 0; i < centers; i++)
                        {
                            double x1 = Math.Pow(pos, i);
                            processed[j] += fitSpan[i] * x1;
                        }
                        processed[j] -= nnlsOffset;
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
        /// Single-coordinate form with the same formula. It has no CentersAmount check and no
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

            for (int i = 0; i < centers; i++)
            {
                double x1 = Math.Pow(coord, i);
                processed += fitSpan[i] * x1;
            }
            processed -= nnlsOffset;

            return true;
        }

        #endregion Public Methods
    }
}
