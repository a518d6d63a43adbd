namespace Thorlabs.Deconvolution.Resampling
{
  /// <summary>
  /// Codes written into the mark output of the peak and ringing detectors for the areas where the
  /// RBF result replaces the FFT result. They are the <see cref="RingingDetectorMark"/> values of
  /// the same events.
  /// </summary>
  public static class SiFitDetectionCodes
  {
    /// <summary>Saturated samples and their neighbourhood</summary>
    public const int Saturation = (int)RingingDetectorMark.Saturation;

    /// <summary>Inner part (body) of the wings around the current peak</summary>
    public const int CurrentWingsBody = (int)RingingDetectorMark.Ringing;

    /// <summary>Outer border of the wings around the current peak</summary>
    public const int CurrentWingsOuterWings = (int)RingingDetectorMark.Transition;
  }
}
