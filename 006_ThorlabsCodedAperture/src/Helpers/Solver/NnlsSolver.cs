/*
 * Adapts the float-based NNLS routine to the double-based solver interface. The training spectra,
 * one row per component, and the measurement are converted to float, nnls runs, and its
 * coefficients are converted back.
 */
namespace Thorlabs.CodedAperture.Helpers.Solver
{
  public class NnlsSolver : ILeastSquaresSolver
  {
    NNLS _LeastSquaresSolver = new NNLS();
    void ILeastSquaresSolver.Solve(double[][] trainingSpectra, double[] preppedMeasurementSpectrum, out double[] components)
    {
      // Convert to float data type
      float[,] a = MathArrayUtil.From2D(
        MathArrayUtil.FromJaggedArray(trainingSpectra),
        (X) => (float)X
      );
      float[] b = System.Array.ConvertAll(preppedMeasurementSpectrum, (X) => (float)X);


      // nnls rewrites a and b in place and returns x with one entry per row of a, that is per
      // training spectrum.
      _LeastSquaresSolver.nnls(a, b, out float[] resultComponents);

      components = System.Array.ConvertAll(resultComponents, (X) => (double)X);
    }
  }
}
