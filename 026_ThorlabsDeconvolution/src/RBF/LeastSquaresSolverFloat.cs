/*
 * Adapts the base least-squares solver to float and double data behind ILinearSystemSolver. Each
 * memory or float overload copies the samples into a new double array, adding nnlsOffset to every
 * value, then hands that array to the base SolveProxy. Any exception is logged through the base
 * logger and turned into the base NoResult outcome for the data length. The double array overload
 * skips the copy and ignores the offset unless the solver kind is MathNet_Nnls with a positive
 * offset.
 */
using System;
using Microsoft.Extensions.Logging;
using Thorlabs.CodedAperture.Helpers.Solver;

namespace Thorlabs.Deconvolution.RBF
{
  public class LeastSquaresSolverFloat : LeastSquaresSolver, ILinearSystemSolver<float>
  {
    public LeastSquaresSolverFloat(LeastSquaresSolvers kindOfSolver, ILogger logger) : base(kindOfSolver, logger) { }

    public bool Solve(double[][] trainingSet, ReadOnlyMemory<float> data, out double[] fit,
                      double nnlsOffset = 0.0)
    {
      int l = data.Length;
      try
      {
        var dataSpan = data.Span;
        var res = new double[l];
        // Example: data {1, 2} with nnlsOffset 0.5 gives {1.5, 2.5}; a zero offset gives a plain
        // widening copy.
        for (int i = 0; i < l; i++)
          res[i] = dataSpan[i] + nnlsOffset;
        return SolveProxy(trainingSet, res, out fit);
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot calculate fitting coefficients in solver from " + nameof(LeastSquaresSolverFloat));
        return NoResult(l, out fit);
      }
    }

    public bool Solve(double[][] trainingSet, float[] data, out double[] fit, double nnlsOffset = 0.0)
    {
      int l = data.Length;
      try
      {
        var res = new double[l];
        for (int i = 0; i < l; i++)
          res[i] = data[i] + nnlsOffset;
        return SolveProxy(trainingSet, res, out fit);
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot calculate fitting coefficients in solver from " + nameof(LeastSquaresSolverFloat));
        return NoResult(l, out fit);
      }
    }
  }

  public class LeastSquaresSolverDouble : LeastSquaresSolver, ILinearSystemSolver<double>
  {
    public LeastSquaresSolverDouble(LeastSquaresSolvers kindOfSolver, ILogger logger) : base(kindOfSolver, logger) { }


    public bool Solve(double[][] trainingSet, ReadOnlyMemory<double> data, out double[] fit,
                      double nnlsOffset = 0.0)
    {
      int l = data.Length;
      try
      {
        var dataSpan = data.Span;
        var res = new double[l];
        for (int i = 0; i < l; i++)
          res[i] = dataSpan[i] + nnlsOffset;
        return SolveProxy(trainingSet, res, out fit);
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot calculate fitting coefficients in solver from " + nameof(LeastSquaresSolverDouble));
        return NoResult(l, out fit);
      }
    }

    public bool Solve(double[][] trainingSet, double[] data, out double[] fit, double nnlsOffset = 0.0)
    {
      // Routing through the memory overload is what applies the offset. MathNet_Nnls with offset
      // 0.5 shifts every sample by 0.5, while any other kind, or an offset of 0 or less, passes
      // the data to SolveProxy untouched.
      if (_kindOfSolver != LeastSquaresSolvers.MathNet_Nnls || nnlsOffset <= 0.0)
        return SolveProxy(trainingSet, data, out fit);
      else
        return Solve(trainingSet, data.AsMemory(), out fit, nnlsOffset);
    }
  }
  
}
