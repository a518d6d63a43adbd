using System;

namespace Thorlabs.Deconvolution.RBF
{
  /// <summary>
  /// Kernel shape of the radial basis functions.
  /// </summary>
  public enum KernelRBF
  {
    Zero,
    Linear,
    Polynomial,
    Gauss,
    GaussWindow,
    Parabola
  }

  /// <summary>
  /// Interpolation based on the solution of the linear system obtained from coefficients of the RBF approximation of generating intervals.
  /// This interpolation can work with the entire signal (exact smooth interpolation) or with a local intervals (in this case inejctivity for irregularly
  /// spaced coordinates does not gurantee).
  /// Fitting of 1D samples with interpolated interval(s) gives accurate values for the signals, which can be approximated with the generating intervals (smoothly interpolated).
  /// Ringing edges are repulsed by the interpolation, therefore sharp details of the signal can be lost during such resampling method.
  /// If the interpolation interval has been preliminary extended in order to catch the increased distortions of both radial sides, the repulsing can be extended at local maximums.
  /// </summary>
  public interface IInterpolateRBF<T> : IInterpolate<T>
  {
    KernelRBF Kernel { get; }
    /// <summary>
    /// Number of RBF centres, used by the slicing classes as the slice length.
    /// </summary>
    Int32 CentersAmount { get; }
    /// <summary>
    /// Returns a non-negative parameter of the RBF, which is defined as the ratio of RBF radius of giration
    /// and interpolation step between the adjecent generators (centers).
    /// Small value of <see cref="Epsilon"/> (of the order of Float precision) may cause surface waves
    /// between generators (and negative residuals at generator positions, i.e. the curve does not pass through the points).
    /// </summary>
    Double Epsilon { get; }
    /// <summary>
    /// Solving linear system with respect to the input vector of data calculate the fitting coefficients.
    /// In case of regular grid the number of data must coinside with the numbers of RBF centers,
    /// in case of irregular output the solver can be different from the grid case.
    /// </summary>
    /// <param name="data">Input projections values (Isotropic projections (A-scans) with multiple apertures) at regular interval.</param>
    /// <param name="fit">RBFs amplitudes.</param>
    Boolean Fit1D(ReadOnlyMemory<T> data, out Double[] fit, Double nnlsOffset = 0.0);
    /// <summary>
    /// Evaluation of RBF linear combination point by point with the coefficients obtained in the <see cref="Fit1D"/> call.
    /// In case of the same coordinates the result (approximation) must coincide to the original sampling data.
    /// In case of irregularly spaced coordinates the injectivity is not guranteed and output signal depends on the number of RBF intervals (<see cref="Epsilon"/>).
    /// </summary>
    Boolean ApplyFit1D(ReadOnlyMemory<Double> fit, ReadOnlyMemory<Double> coord, out Double[] processed, Double nnlsOffset = 0.0);
    /// <summary>
    /// Single-point evaluation used by the sliding-window classes; the fit is relative to its own
    /// slice, so coord must be given in slice coordinates.
    /// </summary>
    Boolean ApplyFit1D(ReadOnlyMemory<Double> fit, Double coord, out Double processed, Double nnlsOffset = 0.0);
  }
}
