/*
 * Contract for solvers that compute fit components of data, given as memory or an array, against a
 * training set.
 */
using System;

namespace Thorlabs.Deconvolution.RBF
{
  public interface ILinearSystemSolver<T>
  {
    String KindOfSolver { get; }

    Boolean Solve(double[][] trainingSet, ReadOnlyMemory<T> unknown, out double[] components, double nnlsOffset = 0);
    Boolean Solve(double[][] trainingSet, T[] unknown, out double[] components, double nnlsOffset = 0);
  }
}
