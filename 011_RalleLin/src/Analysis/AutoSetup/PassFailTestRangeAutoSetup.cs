/*
 * Range auto-setup for pass/fail tests: it accepts any non-null, non-empty spectrum and replaces
 * the Spectrum-view window search with a stricter variant. Compared with the base search it uses a
 * 10% cut-off instead of 5% and tests raw values instead of a 100-point average. It also always
 * converts the window to wavenumbers before enforcing the minimum width.
 */
using System;
using System.Linq;
using RalleLin.Data;

namespace RalleLin.Analysis.AutoSetup
{
    sealed class PassFailTestRangeAutoSetup : AnalysisRangeAutoSetup
    {
        protected override bool IsValidSpectrum(ISpectrum analyzedSpectrum)
        {
            if (analyzedSpectrum == null || analyzedSpectrum.Length == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Example: a peak of 50 gives a cut-off of 5. Each side stops at the first raw value of 5
        /// or less, or at the allowed edge. The window then widens by one index per side until its
        /// wavenumber width reaches 32 × Resolution or both edges are reached.
        /// </summary>
        protected override ValueRange GetIndexesInSpectrum(ISpectrum analyzedSpectrum, ValueRange allowedIndexRange)
        {
            int indexOfPeak = new SpectrumInspector(analyzedSpectrum).IndexOfHighestValue(allowedIndexRange);
            double peakValue = analyzedSpectrum.Value[indexOfPeak];
            double minimumWidth = analyzedSpectrum.Resolution * 32.0;

            int minIndex = (int)allowedIndexRange.Min;
            int maxIndex = (int)allowedIndexRange.Max;

            // These two store the found indexes:
            int lowIndex = Math.Max(indexOfPeak - 1, minIndex);
            int highIndex = Math.Min(indexOfPeak + 1, maxIndex);

            // Expand left and right until either the condition is met or we're at the edge of the scope.
            double cutOffFraction = 1.0 / 10;
            while (lowIndex > minIndex && analyzedSpectrum.Value[lowIndex] > cutOffFraction * peakValue)
            {
                lowIndex--;
            }
            while (highIndex < maxIndex && analyzedSpectrum.Value[highIndex] > cutOffFraction * peakValue)
            {
                highIndex++;
            }

            XAxisRange range = new XAxisRange(analyzedSpectrum.GetXAtIndex(lowIndex),
                 analyzedSpectrum.GetXAtIndex(highIndex), analyzedSpectrum.xAxisUnit);
            range = new Wavenumbers().ConvertValueTo(range, analyzedSpectrum.ExcitationWavelengthRaman);
            // The widening stops once both indexes sit on the allowed edges, even if the width is
            // still below the minimum.
            while (range.Width < minimumWidth && !(lowIndex == minIndex && highIndex == maxIndex))
            {
                lowIndex = Math.Max(lowIndex - 1, minIndex);
                highIndex = Math.Min(highIndex + 1, maxIndex);
                range = new Wavenumbers().ConvertValueTo(new XAxisRange(analyzedSpectrum.GetXAtIndex(lowIndex), analyzedSpectrum.GetXAtIndex(highIndex),
                    analyzedSpectrum.xAxisUnit), analyzedSpectrum.ExcitationWavelengthRaman);
            }
            return new ValueRange(lowIndex, highIndex);
        }
    }
}
