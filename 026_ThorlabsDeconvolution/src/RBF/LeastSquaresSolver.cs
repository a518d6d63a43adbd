/*
 * Abstract base that wraps a least-squares solver made by LeastSquaresSolverFactory for the chosen
 * kind. Derived classes call SolveProxy with a training matrix and a data vector. SolveProxy
 * checks that the row count matches the data length, hands both to the solver, and accepts only a
 * fit with one value per data point. Exceptions are logged and sent to the NoResult path.
 */
using Microsoft.Extensions.Logging;
using System;
using Thorlabs.CodedAperture.Helpers.Solver;
using Thorlabs.Deconvolution.Resampling;

#nullable enable

namespace Thorlabs.Deconvolution.RBF
{
    public abstract class LeastSquaresSolver
    {
        protected readonly ILogger? _logger = null;

        private readonly ILeastSquaresSolver _solver = null!;
        protected readonly LeastSquaresSolvers _kindOfSolver;

        /// <summary>
        /// Name of the chosen enum value as text.
        /// </summary>
        public string KindOfSolver => _kindOfSolver.ToString();

        public LeastSquaresSolver(LeastSquaresSolvers kindOfSolver, ILogger? logger)
        {
            _solver = LeastSquaresSolverFactory.GetSolver(kindOfSolver);
            _logger = logger;
            _kindOfSolver = kindOfSolver;
        }

        protected bool SolveProxy(double[][] trainingSet, double[] data, out double[] fit)
        {
            // The number of rows in the training matrix must equal the number of data points.
            int trainingSetLength = trainingSet.Length;
            int dataLength = data.Length;

            try
            {
                if (dataLength != trainingSetLength)
                {
                    _logger?.LogError($"Length of input dataset {dataLength} does not match interpolator setting of {trainingSetLength} in solver from {nameof(LeastSquaresSolver)}");

                    return NoResult(dataLength, out fit);
                }

                _solver.Solve(trainingSet, data, out fit);
 
                // Success is judged only by the shape of the fit: it must be non-null with one
                // value per data point.
                return fit is not null && fit.Length == dataLength;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Cannot calculate fitting coefficients in solver from {nameof(LeastSquaresSolver)}");

                return NoResult(dataLength, out fit);
            }
        }

        protected static bool NoResult<TArr>(int length, out TArr[] processed)
        {
            return ResamplingExtensions.NoResult(length, out processed);
        }
    }
}
