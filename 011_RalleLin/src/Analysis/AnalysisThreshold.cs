using System; 

namespace RalleLin.Analysis
{
    /// <summary>
    /// Used to extract the threshold value from the options used in analysis,
    /// reconcile it with the Analysis Single Spectrum<see cref="ISpectrum">spectrum</see> and return a PhysicalValue
    /// containing the updated threshold value and unit as described by the Spectrum to analyze. 
    /// </summary>
    public class AnalysisThreshold : IAnalysisThreshold
    {
        /// <summary>
        /// True when the options hold no threshold; GetValue then returns 0.
        /// </summary>
        private static bool SettingsDoesNotContainThreshold(IAnalysisOptions options)
        {
            return !options.Parameters.ContainsKey(FTSAnalysisOptions.Threshold);
        }

        private static void UpdateUnitIfNotSameAsSpectrum(ref PhysicalValue value, Unit displayedYAxisUnit)
        {
            if (!value.unit.Equals(displayedYAxisUnit))
            {
                if (displayedYAxisUnit.CanConvertTo(value.unit))
                {
                    // double.MaxValue is passed as the excitation wavelength; the y units handled
                    // here do not depend on it.
                    value = displayedYAxisUnit.ConvertValueTo(value, double.MaxValue);
                }
                else
                {
                    value = new PhysicalValue(value.value, displayedYAxisUnit);
                }
            }
        }

        private static void UpdateOptions(PhysicalValue newThresholdValue, Unit displayedYAxisUnitOfSpectrumToAnalyze, IAnalysisOptions options)
        {
            // The threshold is written back in the displayed y unit, so the next call finds it
            // already in that unit.
            PhysicalValue thresholdValueInSsmYUnit = displayedYAxisUnitOfSpectrumToAnalyze.ConvertValueTo(newThresholdValue, double.MaxValue);
            options.Parameters[FTSAnalysisOptions.Threshold] = thresholdValueInSsmYUnit;
        }

        private static void UpdateUnitIfNoUnit(ref PhysicalValue value, Unit displayedYAxisUnit)
        {
            if (Unit.IsNoUnit(value.unit))
            {
                value.unit = displayedYAxisUnit;
            }
        }

        /// <summary>
        /// Returns the threshold in the spectrum's y unit and rewrites the stored option in the
        /// displayed unit. When no threshold is stored it returns 0 and leaves the options
        /// unchanged.
        /// </summary>
        public virtual double GetValue(ISpectrum spectrumToAnalyze, Unit displayedYAxisUnitOfSpectrumToAnalyze,
                                       IAnalysisOptions options)
        {
            if (spectrumToAnalyze == null)
            {
                throw new ArgumentNullException("spectrumToAnalyze", "The spectrum to analyze must not be null.");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options", "The analysis options must not be null");
            }
            if (null == displayedYAxisUnitOfSpectrumToAnalyze)
            {
                // A null displayed unit is treated as NoUnit.
                displayedYAxisUnitOfSpectrumToAnalyze = new NoUnit();
            }

            if (SettingsDoesNotContainThreshold(options))
            {
                return 0.0;
            }

            PhysicalValue threshold = options.Parameters[FTSAnalysisOptions.Threshold];
            UpdateUnitIfNoUnit(ref threshold, spectrumToAnalyze.yAxisUnit);
            // When the display uses dBm per x unit, a dBm threshold is relabelled to that unit with no
            // change to its number.
            if (displayedYAxisUnitOfSpectrumToAnalyze.Equals(Unit.dBmNorm) &&
                threshold.unit.Equals(Unit.dBm))
            {
                threshold.unit = displayedYAxisUnitOfSpectrumToAnalyze;
            }
            UpdateUnitIfNotSameAsSpectrum(ref threshold, spectrumToAnalyze.yAxisUnit);
            UpdateOptions(threshold, displayedYAxisUnitOfSpectrumToAnalyze, options);
            return threshold.value;
        }
    }
}
