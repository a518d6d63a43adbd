/*
 * Runs the PLS regression with wavelengths as samples. Transposing puts each training spectrum in
 * a column of X and the measurement in the single column of Y, and the regression coefficients are
 * then copied into one value per spectrum.
 */
using System;

namespace Thorlabs.CodedAperture.Helpers.Solver
{
  public class PlsSolver : ILeastSquaresSolver
  {
    PLSRegression _leastSquaresSolver = new PLSRegression();
    void ILeastSquaresSolver.Solve(double[][] trainingSpectra, double[] preppedMeasurementSpectrum, out double[] components)
    {
      // Starts as all zeros, and stays zero when Beta is null or its length does not match.
      components = new double[trainingSpectra.Length];

      GeneralMatrix M = new GeneralMatrix(trainingSpectra);
      GeneralMatrix Y = new GeneralMatrix(new double[][] { preppedMeasurementSpectrum });

      _leastSquaresSolver.PLSRegress(M.Transpose(), Y.Transpose());

      if (null != _leastSquaresSolver.Beta) {
        // Beta holds an intercept row followed by one slope row per spectrum, so its transposed
        // first row has the spectrum count plus one entries.
        var pBCoefficients = _leastSquaresSolver.Beta.Transpose().Array[0];

        // Sanity check - Make sure the solver is returning the right number of coefficients.
        if (pBCoefficients.Length == (components.Length + 1)) {
          components[0] = pBCoefficients[0];
          if (components.Length > 1) {
            Array.Copy(pBCoefficients, 2, components, 1, components.Length - 1);
          }
        }
      }
    }
  }
}
