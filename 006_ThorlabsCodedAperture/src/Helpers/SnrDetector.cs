using System;
using System.Linq;
using Thorlabs.SpectraData.Analysis;

namespace Thorlabs.CodedAperture.Helpers
{
  /// <summary>
  /// Signal-to-noise assessment of a spectrum. The signal is the spectrum smoothed by a centred
  /// moving average; the noise is the standard deviation of the spectrum around that smoothed
  /// signal. The ratio is the peak height of the smoothed signal above its median, divided by the
  /// noise. A spectrum without noise, or shorter than the window, gives 0 (not assessed).
  /// </summary>
  public static class SnrDetector
  {
    /// <summary>Moving-average window used when none is given.</summary>
    public const int DefaultWindowSize = 9;

    public static double CalculateSNR(double[] intensities)
    {
      return GetAssessmentSNR(intensities, 0, 0, DefaultWindowSize).CurrentSNR;
    }

    /// <param name="intensities">Spectrum intensities</param>
    /// <param name="majority">Illumination majority level stored with the result</param>
    /// <param name="median">Illumination median level stored with the result</param>
    /// <param name="windowSize">Width of the moving-average window, in points</param>
    public static SNR GetAssessmentSNR(double[] intensities, uint majority, uint median, int windowSize)
    {
      var result = new SNR(majority, median) { WindowSize = windowSize };
      if (intensities == null || windowSize < 1 || intensities.Length < windowSize)
        return result;

      int half = windowSize / 2;
      var smoothed = new double[intensities.Length];
      for (int i = 0; i < intensities.Length; i++) {
        int first = Math.Max(0, i - half);
        int last = Math.Min(intensities.Length - 1, i + half);
        double sum = 0;
        for (int j = first; j <= last; j++) sum += intensities[j];
        smoothed[i] = sum / (last - first + 1);
      }

      double noise = Math.Sqrt(intensities.Zip(smoothed, (x, s) => (x - s) * (x - s)).Average());
      double signal = smoothed.Max() - StatsUtilities.Median(smoothed);
      result.Signal = signal;
      result.Noise = noise;
      result.CurrentSNR = noise > 0 ? signal / noise : 0;
      return result;
    }
  }
}
