using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace Thorlabs.CodedAperture.Helpers.Solver
{
  /// <summary>
  /// Non-negative least squares in double precision (Lawson-Hanson active set), with the
  /// unconstrained sub-problems solved by MathNet.Numerics. As in <see cref="NnlsSolver"/>, the
  /// rows of the training set are the references and one coefficient is returned per row:
  /// min |A'x - b| with x &gt;= 0, where A holds the training rows.
  /// </summary>
  public class MathNetNnlsSolver : ILeastSquaresSolver
  {
    void ILeastSquaresSolver.Solve(double[][] trainingSpectra, double[] preppedMeasurementSpectrum, out double[] components)
    {
      Matrix<double> m = Matrix<double>.Build.DenseOfColumnArrays(trainingSpectra);
      Vector<double> b = Vector<double>.Build.DenseOfArray(preppedMeasurementSpectrum);
      int n = m.ColumnCount;

      Vector<double> x = Vector<double>.Build.Dense(n);
      var passive = new List<int>();
      double tolerance = 10 * MathNet.Numerics.Precision.MachineEpsilon * m.L1Norm() * Math.Max(m.RowCount, n);
      int maxIterations = 3 * n + 10;

      Vector<double> w = m.TransposeThisAndMultiply(b - m * x);
      for (int iteration = 0; iteration < maxIterations; iteration++) {
        // The most promising inactive coefficient joins the passive set.
        int next = -1;
        double best = tolerance;
        for (int j = 0; j < n; j++) {
          if (!passive.Contains(j) && w[j] > best) {
            best = w[j];
            next = j;
          }
        }
        if (next < 0) break;
        passive.Add(next);

        while (true) {
          Vector<double> s = SolvePassive(m, b, passive, n);
          if (passive.All(j => s[j] > 0)) {
            x = s;
            break;
          }
          // Step back towards x until the first passive coefficient reaches zero, then drop it.
          double alpha = passive.Where(j => s[j] <= 0 && x[j] > s[j]).Select(j => x[j] / (x[j] - s[j])).DefaultIfEmpty(0).Min();
          x = x + alpha * (s - x);
          passive.RemoveAll(j => x[j] <= tolerance);
          foreach (int j in Enumerable.Range(0, n).Where(j => !passive.Contains(j))) x[j] = 0;
          if (passive.Count == 0) break;
        }
        w = m.TransposeThisAndMultiply(b - m * x);
      }

      components = x.ToArray();
    }

    private static Vector<double> SolvePassive(Matrix<double> m, Vector<double> b, List<int> passive, int n)
    {
      Matrix<double> mp = Matrix<double>.Build.DenseOfColumnVectors(passive.Select(j => m.Column(j)));
      Vector<double> sp = mp.Svd(true).Solve(b);
      Vector<double> s = Vector<double>.Build.Dense(n);
      for (int k = 0; k < passive.Count; k++) s[passive[k]] = sp[k];
      return s;
    }
  }
}
