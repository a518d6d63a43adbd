/*
 * Chooses an analysis x-range for a trace and writes it into the analysis options. Run checks that
 * Options and Data are set and asks the subclass whether the spectrum qualifies. The search is
 * limited to the displayed range when that range's unit converts to the spectrum's x unit. Indexes
 * are then picked by view: the Spectrum view grows a window around the highest value, and every
 * other view keeps the allowed range in the base version. The chosen indexes become x values and
 * are stored as XMin and XMax, together with the Raman excitation wavelength.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin.Data;

namespace RalleLin.Analysis.AutoSetup
{
    /// <summary>
    /// Subclasses supply IsValidSpectrum and may override Run or GetIndexesInSpectrum. Data and
    /// Options must be assigned before Run; DisplayedRange may stay null.
    /// </summary>
    abstract class AnalysisRangeAutoSetup : IAutomaticTraceAnalysisSetup
    {
        public ITraceData Data { get; set; }
        public DisplayRange? DisplayedRange { get; set; }
        public IAnalysisOptions Options { get; set; }

        /// <summary>
        /// Returns false and leaves Options untouched when the spectrum fails IsValidSpectrum,
        /// while a missing Options or Data throws instead. updateAnalysis is handed on unchanged to
        /// UpdateParameters.
        /// </summary>
        public virtual bool Run(bool updateAnalysis)
        {
            if (Options == null)
            {
                throw new InvalidOperationException("Cannot determine the analysis range if the analysis options have not been set.");
            }
            if (Data == null)
            {
                throw new InvalidOperationException("Cannot determine the analysis range if the trace data has not been set.");
            }
            ISpectrum analyzedSpectrum = Data.GetSpectrum();
            if (IsValidSpectrum(analyzedSpectrum))
            {
                ValueRange allowedIndexRange = GetAllowedIndexRange(analyzedSpectrum);
                ValueRange indexes = GetIndexes(analyzedSpectrum, allowedIndexRange);
                // Indexes are turned back into x values in the spectrum's own x unit, so XMin and
                // XMax are stored in that unit.
                XAxisRange newRange = new XAxisRange(analyzedSpectrum.GetXAtIndex(indexes.Min), analyzedSpectrum.GetXAtIndex(indexes.Max), analyzedSpectrum.xAxisUnit);

                SetRange(newRange, updateAnalysis, analyzedSpectrum.ExcitationWavelengthRaman);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Decides whether Run may proceed; returning false makes Run return false without changing
        /// any parameter.
        /// </summary>
        protected abstract bool IsValidSpectrum(ISpectrum analyzedSpectrum);

        /// <summary>
        /// The int casts truncate fractional indexes, so 12.8 becomes 12. With no displayed range,
        /// or one whose unit cannot be converted, the whole spectrum from 0 to Length - 1 is
        /// allowed.
        /// </summary>
        private ValueRange GetAllowedIndexRange(ISpectrum analyzedSpectrum)
        {
            if (DisplayedRange.HasValue && DisplayedRange.Value.XAxisUnit.CanConvertTo(analyzedSpectrum.xAxisUnit))
            {
                XAxisRange convertedRange = analyzedSpectrum.xAxisUnit.ConvertValueTo(new XAxisRange(DisplayedRange.Value.XMin, DisplayedRange.Value.XMax, DisplayedRange.Value.XAxisUnit),analyzedSpectrum.ExcitationWavelengthRaman);
                int indexLow = (int)analyzedSpectrum.GetIndexAtX(convertedRange.Low);
                int indexHigh = (int)analyzedSpectrum.GetIndexAtX(convertedRange.High);
                return new ValueRange(indexLow, indexHigh);
            }
            else
            {
                return new ValueRange(0, analyzedSpectrum.Length - 1);
            }
        }

        #region Getting the analysis range
        /// <summary>
        /// Only the Spectrum view gets a peak search. Raw interferogram, oscilloscope sampling, raw
        /// spectrum and every other view, Interferogram included, go to GetIndexesInInterferogram.
        /// </summary>
        protected ValueRange GetIndexes(ISpectrum analyzedSpectrum, ValueRange allowedIndexRange)
        {
            if (analyzedSpectrum.DisplayedInView == DisplayView.Spectrum)
            {
                return GetIndexesInSpectrum(analyzedSpectrum, allowedIndexRange);
            }
            else if (analyzedSpectrum.DisplayedInView == DisplayView.RawInterferogram)
            {
                return GetIndexesInInterferogram(analyzedSpectrum, allowedIndexRange);
            }
            else if (analyzedSpectrum.DisplayedInView == DisplayView.OscilloscopeSampling)
            {
                return GetIndexesInInterferogram(analyzedSpectrum, allowedIndexRange);
            }
            else if (analyzedSpectrum.DisplayedInView == DisplayView.RawSpectrum)
            {
                return GetIndexesInInterferogram(analyzedSpectrum, allowedIndexRange);
            }
            else
            {
                return GetIndexesInInterferogram(analyzedSpectrum, allowedIndexRange);
            }
        }

        /// <summary>
        /// Finds the highest value inside the allowed range, then widens outwards while the
        /// 100-point average around each edge index stays above 5% of the raw peak. Example: a peak
        /// of 200 gives a cut-off of 10, and each side stops at the first index whose average is 10
        /// or less, or at the range edge.
        /// </summary>
        protected virtual ValueRange GetIndexesInSpectrum(ISpectrum analyzedSpectrum, ValueRange allowedIndexRange)
        {
            int indexOfPeak = new SpectrumInspector(analyzedSpectrum).IndexOfHighestValue(allowedIndexRange);
            double peakValue = analyzedSpectrum.Value[indexOfPeak];
            // Lower bound for the final window width, compared against the range after conversion
            // to wavenumbers; a Resolution of 0.5 requires a width of at least 16.
            double minimumWidth = analyzedSpectrum.Resolution * 32.0;

            int minIndex = (int)allowedIndexRange.Min;
            int maxIndex = (int)allowedIndexRange.Max;

            // These two store the found indexes:
            int lowIndex = Math.Max(indexOfPeak - 1, minIndex);
            int highIndex = Math.Min(indexOfPeak + 1, maxIndex);

            // Expand left and right until either the condition is met or we're at the edge of the scope.
            double cutOffFraction = 0.5 / 10;
            // The loop stops on the first index at or below the cut-off and keeps it, so each side
            // of the window includes one point under the threshold unless it hit the edge first.
            while (lowIndex > minIndex && GetSpectrumValueAtIndex(analyzedSpectrum, lowIndex) > cutOffFraction * peakValue)
            {
                lowIndex--;
            }
            while (highIndex < maxIndex && GetSpectrumValueAtIndex(analyzedSpectrum, highIndex) > cutOffFraction * peakValue)
            {
                highIndex++;
            }

            XAxisRange range = new XAxisRange(analyzedSpectrum.GetXAtIndex(lowIndex), analyzedSpectrum.GetXAtIndex(highIndex),
                analyzedSpectrum.xAxisUnit);
            Wavenumbers wavenumbers = new Wavenumbers();
            // The minimum-width check only runs when the x unit converts to wavenumbers; otherwise
            // the threshold-based window is returned as it is.
            if (range.Unit.CanConvertTo(wavenumbers))
            {
                range = wavenumbers.ConvertValueTo(range, analyzedSpectrum.ExcitationWavelengthRaman);

                // For very small spectral features, the width might still be too small.
                while (range.Width < minimumWidth && !(lowIndex == minIndex && highIndex == maxIndex))
                {
                    // Widens by one index per side on each pass, clamped to the allowed range,
                    // until the wavenumber width reaches 32 × Resolution or both sides sit on the
                    // edges.
                    lowIndex = Math.Max(lowIndex - 1, minIndex);
                    highIndex = Math.Min(highIndex + 1, maxIndex);
                    range = wavenumbers.ConvertValueTo(new XAxisRange(analyzedSpectrum.GetXAtIndex(lowIndex), analyzedSpectrum.GetXAtIndex(highIndex),
                        analyzedSpectrum.xAxisUnit), analyzedSpectrum.ExcitationWavelengthRaman);
                }
            }

            return new ValueRange(lowIndex, highIndex);
        }

        /// <summary>
        /// Base behaviour for non-spectrum views: the whole allowed range becomes the analysis
        /// range.
        /// </summary>
        protected virtual ValueRange GetIndexesInInterferogram(ISpectrum analyzedSpectrum, ValueRange allowedIndexRange)
        {
            return allowedIndexRange;
        }

        /// <summary>
        /// Smooths noise before the cut-off test by averaging from index - 50 up to, but excluding,
        /// min(index + 50, Length - 1). Example: index 200 in a 1000-point spectrum averages
        /// indexes 150 to 249, while index 990 averages 940 to 998, which is 59 values.
        /// </summary>
        private double GetSpectrumValueAtIndex(ISpectrum analyzedSpectrum, int index)
        {
            const int averageNum = 100;
            const int halfAverageNum = averageNum / 2;
            double sum = 0;
            double numValues = 0;
            var spectrumData = analyzedSpectrum.Value;
            for (int i = Math.Max(0, index - halfAverageNum); i < Math.Min(index + halfAverageNum, analyzedSpectrum.Length - 1); i++)
            {
                sum += spectrumData[i];
                numValues++;
            }
            return sum / numValues;
        }
        #endregion

        /// <summary>
        /// Writes the three parameters in one UpdateParameters call, with the excitation wavelength
        /// stored in vacuum nanometres.
        /// </summary>
        private void SetRange(XAxisRange newRange, bool updateAnalysis, double excitationWavelength)
        {
            Dictionary<string, PhysicalValue> TmpParameterInfo = new Dictionary<string, PhysicalValue>();
            TmpParameterInfo[FTSAnalysisOptions.XMin] = newRange.LowValue();
            TmpParameterInfo[FTSAnalysisOptions.XMax] = newRange.HighValue();
            TmpParameterInfo[FTSAnalysisOptions.ExcitationWavelength] = new PhysicalValue(excitationWavelength, Unit.nmVac);
            Options.UpdateParameters(TmpParameterInfo, updateAnalysis);
        }
    }
}
