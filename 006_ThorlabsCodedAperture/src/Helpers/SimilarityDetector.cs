using System;
using System.Linq;

namespace Thorlabs.CodedAperture.Helpers
{
  /// <summary>
  /// Index of Similarity between a measured spectrum and the compound spectrum of a mixture
  /// analysis, taken over the points FirstIndex..LastIndex (inclusive) of one spectral range.
  /// </summary>
  public class SimilarityDetector
  {
    public int FirstIndex { get; }
    public int LastIndex { get; }

    public SimilarityDetector(int firstIndex, int lastIndex)
    {
      if (firstIndex < 0 || lastIndex < firstIndex) {
        throw new ArgumentOutOfRangeException(nameof(lastIndex), "Invalid index range of Similarity Detector");
      }
      FirstIndex = firstIndex;
      LastIndex = lastIndex;
    }

    /// <summary>
    /// Returns the correlation coefficient of <see cref="StatsUtilities.CorrelationCoefficient"/>
    /// over the detector range. The compound is built from library spectra normalized by
    /// <see cref="StatsUtilities.NormalizeWeighted"/>; a source that is not yet normalized gets
    /// the same normalization first.
    /// </summary>
    public double GetSimilarity(double[] source, double[] compound, bool inputIsNormalized)
    {
      int count = LastIndex - FirstIndex + 1;
      double[] measured = source.Skip(FirstIndex).Take(count).ToArray();
      if (!inputIsNormalized) {
        measured = StatsUtilities.NormalizeWeighted(measured).ToArray();
      }
      return StatsUtilities.CorrelationCoefficient(measured, compound.Skip(FirstIndex).Take(count).ToArray());
    }
  }
}
