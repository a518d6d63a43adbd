/*
 * Contract for resampling a 1D spectrum of T through smooth, RBF or oversampling paths, plus
 * helpers that derive output coordinates and output length from the original length.
 */
using System;

namespace Thorlabs.Deconvolution.Resampling
{
  public interface ILinearResample<T>
  {
    Boolean SmoothProcessSpectrum1D(ReadOnlyMemory<T> data, ReadOnlyMemory<Double> coord, out T[] processed, bool isSaturated = false);
    Boolean RbfProcessSpectrum1D(ReadOnlyMemory<T> data, ReadOnlyMemory<Double> coord, out T[] processed, bool withSmoothing = false);
    Boolean StrictProcessSpectrum1D(ReadOnlyMemory<T> data, Int32 oversampling, out T[] processed);

    Boolean RecalculateCoordinates(Int32 lengthOrig, Int32 lengthOutput, out Double[] coord);
    Boolean RecalculateOutputLength(Int32 lengthOrig, Int32 oversampling, out Int32 lengthOutput);
  }
}
