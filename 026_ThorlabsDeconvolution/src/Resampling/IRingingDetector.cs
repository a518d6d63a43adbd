/*
 * Ringing detection contract: it compares an original signal with its FFT-interpolated version,
 * takes a saturation flag into account, and yields a flag array and an integer mark array, with a
 * Threshold of type T.
 */
using System;

namespace Thorlabs.Deconvolution.Resampling
{
  /// <summary>
  /// Mirrored marks differ only in sign, for example PeakFft 200 against ValleyFft -200;
  /// Saturation, Ringing and Transition have no negative twin.
  /// </summary>
  public enum RingingDetectorMark
  {
    Default = 0,
    SecondDerivativeZeroPeakRising = 150, //d^2(I(x))/dx^2 \leq 0
    SecondDerivativeZeroPeakFalling = 160,
    SecondDerivativeZeroValleyRising = -150,
    SecondDerivativeZeroValleyFalling = -160,
    PeakFft = 200,
    ValleyFft = -200,
    SlopeRisingAfterFlat = 130, //d(FFT(x))/dx = 0, d(FFT(x))/dx around 0
    SlopeRisingToPeak = 170,
    SlopeRisingToFlat = -130,
    SlopeRisingAfterValley = -170,
    SlopeFallingAfterFlat = -120,
    SlopeFallingToValley = -180,
    SlopeFallingToFlat = 120,
    SlopeFallingAfterPeak = 180,
    Saturation = 300,
    Ringing = 400,
    Transition = 410
  }

  public interface IRingingDetector<T>
  {
    T Threshold { get; }
    Boolean DetectRinging(ReadOnlyMemory<T> orig, ReadOnlyMemory<T> fftInterpolated, bool isSaturated,
                          out Boolean[] detected, out int[] mark);
  }
}
