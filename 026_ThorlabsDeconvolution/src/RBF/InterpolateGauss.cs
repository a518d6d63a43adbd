/*
 * Gaussian radial-basis interpolation of a 1D series whose samples sit at integer positions 0 to
 * CentersAmount-1. The constructor checks the solver, the length and sigma, turns sigma into a
 * negative Epsilon and builds the square kernel matrix once. Fit1D passes that matrix and the
 * samples to the injected solver to get one weight per center. ApplyFit1D sums the weighted
 * Gaussians at each requested coordinate, and Interpolate1D runs Fit1D and then ApplyFit1D. Fit1D
 * and the array form of ApplyFit1D reject inputs whose length differs from CentersAmount, because
 * the matrix size is fixed at construction.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using Thorlabs.CodedAperture.Helpers;
using Thorlabs.Deconvolution.Resampling;

#nullable enable

namespace Thorlabs.Deconvolution.RBF
{
    /// <summary>
    /// T is the sample type; samples are handed straight to the solver and never read by this
    /// class.
    /// </summary>
    public class InterpolateGauss<T> : IInterpolateRBF<T>
    {
        public const double DefaultSigma = 1.0d;
        /// <summary>
        /// Number of centers used by the short constructor.
        /// </summary>
        public const int DefaultCenters = 13;

        /// <summary>
        /// Gives ε = -1/(2σ²), so exp(ε·d²) equals exp(-d²/(2σ²)); σ = 1 gives ε = -0.5, σ = 2
        /// gives ε = -0.125.
        /// </summary>
        public static readonly Func<double, double> SigmaToEpsilon = (double sigma) => -1.0d / sigma / sigma / 2.0d;

        #region Public Members

        /// <summary>
        /// True when the solver's KindOfSolver name contains "nnls" in any letter case.
        /// </summary>
        public bool IsUsingNNLS { get; private set; }

        public KernelRBF Kernel => KernelRBF.Gauss;
        public int CentersAmount { get; private set; }
        public double Epsilon { get; private set; }

        #endregion Public Members

        #region Private Members

        /// <summary>
        /// Kernel matrix built once in the constructor and reused by every Fit1D call; its size is
        /// CentersAmount by CentersAmount.
        /// </summary>
        private readonly ILinearSystemSolver<T> _solver = null!;
        private readonly double[][] _coeffs = null!;
        private readonly ILogger? _logger = null;

        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Uses 13 centers and sigma 1.0.
        /// </summary>
        public InterpolateGauss(ILinearSystemSolver<T> solver, ILogger? logger) : this(solver, DefaultCenters, DefaultSigma, logger) { }

        public InterpolateGauss(ILinearSystemSolver<T> solver, int lengthInput, double sigma, ILogger? logger)
        {
            _logger = logger;

            _solver = solver ?? throw new ArgumentNullException(nameof(solver), "Linear Systems solver must be specified");
            var solverName = _solver.KindOfSolver;
            // ToLower makes the match case-insensitive; a null or empty solver name gives false.
            this.IsUsingNNLS = !string.IsNullOrEmpty(solverName) && solverName.ToLower().Contains("nnls"); // Using non-negative linear systems solver

            // Lengths below 2 are rejected before the matrix is built.
            if (lengthInput < 2) { throw new ArgumentException($"Too short length of souce datapoints: {lengthInput} - must exceed {2}", nameof(lengthInput)); }

            CentersAmount = lengthInput;
            // Zero, negative and NaN sigma all fail this test and throw.
            if (sigma > 0.0d)
                Epsilon = SigmaToEpsilon(sigma);
            else
                throw new ArgumentException("Sigma must be more than zero", nameof(sigma));

            double[][] coeffs = null!;
            // A failed matrix build becomes an exception, so no instance exists without _coeffs.
            if (BuildBasePoints(out coeffs))
                _coeffs = coeffs;
            else
                throw new InvalidOperationException("Cannot initialize RBF Interpolator InterpolateGauss - see log trace for details");
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Fills entry [i][j] with exp(ε·(i-j)²). The matrix is symmetric with 1 on the diagonal;
        /// with σ = 1, entry [0][2] is exp(-2) ≈ 0.135. It reads the current CentersAmount and
        /// Epsilon, so it must run after both are set.
        /// </summary>
        public bool BuildBasePoints(out double[][] coeffs)
        {
            int centersAmount = CentersAmount;
            double epsilon = Epsilon;

            try
            {
                coeffs = new double[centersAmount][];

                for (int i = 0; i < centersAmount; i++)
                {
                    coeffs[i] = new double[centersAmount];

                    for (int j = 0; j < centersAmount; j++)
                    {
                        double x1 = (double)i - (double)j;
                        coeffs[i][j] = Math.Exp(epsilon * x1 * x1);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot build square matrix of coefficients in {nameof(BuildBasePoints)}");

                return NoResult(centersAmount, out coeffs);
            }
        }

        /// <summary>
        /// Shared failure path that forwards to ResamplingExtensions.NoResult, so each failing
        /// branch sets the out array and return value the same way.
        /// </summary>
        internal static bool NoResult<TArr>(int length, out TArr[] processed)
        {
            return ResamplingExtensions.NoResult(length, out processed);
        }

        /// <summary>
        /// Any failure in fitting, evaluating or from an exception goes to NoResult sized by the
        /// data length, not by the coordinate count.
        /// </summary>
        public bool Interpolate1D(ReadOnlyMemory<T> data, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            int dataLength = data.Length;

            try
            {
                double[] fit = null!;
                if (!this.Fit1D(data, out fit, nnlsOffset))
                    return NoResult(dataLength, out processed!);

                if (!this.ApplyFit1D(fit, coord, out processed!, nnlsOffset))
                    return NoResult(dataLength, out processed!);

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Cannot resample Spectrum in Interpolate1D");

                return NoResult(dataLength, out processed!);
            }
        }

        public bool ApplyFit1D(ReadOnlyMemory<double> fit, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            double epsilon = this.Epsilon;
            int length = coord.Length;
            int centers = fit.Length;

            try
            {
                // The weights must match the matrix size the interpolator was built with.
                if (centers != CentersAmount)
                {
                    _logger?.LogError($"Length of input fitting coefficients {centers} does not match interpolator setting of {CentersAmount} in {nameof(ApplyFit1D)}");

                    return NoResult(length, out processed!);
                }

                var fitSpan = fit.Span;
                var coordSpan = coord.Span;

                processed = new double[length];

                for (int j = 0; j < length; j++)
                {
                    var pos = coordSpan[j];
                    // Coordinates outside [0, centers) give 0 without evaluating the kernel, so
                    // the output is cut off at both ends of the sampled range.
                    if (pos < 0.0d || pos >= centers)
                    {
                        processed[j] = 0.0d;
                    }
                    else
                    {
                        // Value = Σ fit[i]·exp(ε·(pos-i)²) - nnlsOffset. With σ = 1 and pos = 1.5,
                        // centers 1 and 2 each contribute with weight exp(-0.125) ≈ 0.882.
                        for (int i = 0; i < centers; i++)
                        {
                            double x1 = pos - i;
                            double coef = Math.Exp(epsilon * x1 * x1);
                            processed[j] += fitSpan[i] * coef;
                        }
                        processed[j] -= nnlsOffset;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot calculate interpolation in {nameof(ApplyFit1D)}");

                return NoResult(length, out processed!);
            }
        }

        /// <summary>
        /// Single-coordinate form with the same range rule and formula. It uses fit.Length as the
        /// range, does not compare it with CentersAmount and has no exception handling.
        /// </summary>
        public bool ApplyFit1D(ReadOnlyMemory<double> fit, double coord, out double processed, double nnlsOffset = 0.0d)
        {
            double epsilon = this.Epsilon;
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
                double x1 = coord - i;
                double coef = Math.Exp(epsilon * x1 * x1);
                processed += fitSpan[i] * coef;
            }
            processed -= nnlsOffset;

            return true;
        }

        public bool Fit1D(ReadOnlyMemory<T> data, out double[] fit, double nnlsOffset = 0.0d)
        {
            int length = data.Length;

            try
            {
                if (length != CentersAmount)
                {
                    _logger?.LogError($"Length of input dataset {length} does not match interpolator setting of {CentersAmount} in {nameof(Fit1D)}");

                    return NoResult(length, out fit);
                }

                // nnlsOffset goes to the solver. The fit counts only if the solver reports success
                // and returns a non-null array with one weight per sample.
                bool solved = _solver.Solve(_coeffs, data, out fit, nnlsOffset);
                return solved && fit is not null && fit.Length == length;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot calculate fitting coefficients in {nameof(Fit1D)}");

                return NoResult(length, out fit);
            }
        }

        #endregion Public Methods
    }
}
