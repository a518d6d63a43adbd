/*
 * Range auto-setup for power analysis: only non-empty spectra whose y unit is a power unit
 * qualify. Its Spectrum-view search works like the base search with a 5% cut-off, but it tests raw
 * values instead of a 100-point average. It also always converts the window to wavenumbers before
 * widening it to the minimum width.
 */
using System;
using System.Linq;
using RalleLin.Data;

namespace RalleLin.Analysis.AutoSetup
{
    sealed class PowerAnalysisAutoSetup : AnalysisRangeAutoSetup
    {
        protected override bool IsValidSpectrum(ISpectrum analyzedSpectrum)
        {
            // A spectrum with a non-power y unit makes Run return false and leaves Options
            // unchanged.
            if (analyzedSpectrum == null || analyzedSpectrum.Length == 0 || !UnitProperties.IsPowerUnit(analyzedSpectrum.yAxisUnit))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Example: a peak of 4 gives a cut-off of 0.2, and each side stops at the first raw value
        /// of 0.2 or less. The window then widens by one index per side, clamped to the allowed
        /// range, until the width is at least 32 × Resolution or both edges are reached.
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
            double cutOffFraction = 0.5 / 10;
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

            // For very small spectral features, the width might still be too small.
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
