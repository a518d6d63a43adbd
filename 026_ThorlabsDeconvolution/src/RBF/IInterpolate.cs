/*
 * Contract for resampling 1D samples of T at arbitrary coordinates into doubles, with an optional
 * NNLS offset.
 */
using System;

namespace Thorlabs.Deconvolution.RBF
{
  public interface IInterpolate<T>
  {
    Boolean IsUsingNNLS { get; }
    Boolean Interpolate1D(ReadOnlyMemory<T> data, ReadOnlyMemory<Double> coord,  out Double[] processed, Double nnlsOffset = 0.0);
  }
}
