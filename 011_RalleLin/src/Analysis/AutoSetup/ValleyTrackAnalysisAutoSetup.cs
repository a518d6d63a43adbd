/*
 * Auto-setup for valley tracking: after the base range selection it writes a threshold and a
 * minimum strength of 3.01. Run stores the range with updateAnalysis false, so only the final
 * parameter write may update the analysis. Unlike peak tracking, the threshold sits 15% below the
 * top of the y limits rather than above the bottom.
 */
using System.Collections.Generic;
   
namespace RalleLin.Analysis.AutoSetup
{
    sealed class ValleyTrackAnalysisAutoSetup : AnalysisRangeAutoSetup
    {
        public override bool Run(bool updateAnalysis)
        {
            if (!base.Run(false))
            {
                return false;
            }
            PhysicalValue threshold = GetThreshold();
            double minPeakHeight = 3.01;
            SetParameters(threshold, minPeakHeight, updateAnalysis);
            return true;
        }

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
        /// Reads the spectrum from Data and updates its y limits for the displayed x-range, or for
        /// its full extent when none is set. It then takes the 85% point of those limits, working
        /// in the linear equivalent for a non-linear unit. Example: limits from 0 to 100 give 85.
        /// </summary>
        private PhysicalValue GetThreshold()
        {
            ISpectrum analyzedSpectrum = Data.GetSpectrum();
            var displayedRange = DisplayedRange ?? new DisplayRange(analyzedSpectrum.XMin, analyzedSpectrum.XMax,
                analyzedSpectrum.xAxisUnit, analyzedSpectrum.YMin, analyzedSpectrum.YMax, analyzedSpectrum.yAxisUnit);
            analyzedSpectrum.UpdateYLimits(
                analyzedSpectrum.xAxisUnit.ConvertValueTo(
                    new XAxisRange(displayedRange.XMin, displayedRange.XMax, displayedRange.XAxisUnit), analyzedSpectrum.ExcitationWavelengthRaman));

            XAxisRange analysisDataYRange = new XAxisRange(analyzedSpectrum.YMin, analyzedSpectrum.YMax, analyzedSpectrum.yAxisUnit);
            if (!analyzedSpectrum.yAxisUnit.IsLinear())
            {
                analysisDataYRange = analyzedSpectrum.yAxisUnit.GetEquivalentLinearUnit()
                    .ConvertValueTo(analysisDataYRange, analyzedSpectrum.ExcitationWavelengthRaman);
            }
            const double thresholdValueRange = 0.15;
            PhysicalValue fullScaleThreshold = new PhysicalValue(analysisDataYRange.High - (thresholdValueRange * analysisDataYRange.Width), analysisDataYRange.Unit);
            if (fullScaleThreshold.unit != analyzedSpectrum.yAxisUnit)
            {
                return analyzedSpectrum.yAxisUnit.ConvertValueTo(fullScaleThreshold, analyzedSpectrum.ExcitationWavelengthRaman);
            }
            else
            {
                return fullScaleThreshold;
            }
        }

        /// <summary>
        /// Threshold and MinStrength are written in one UpdateParameters call.
        /// </summary>
        private void SetParameters(PhysicalValue threshold, double minPeakHeight, bool updateAnalysis)
        {
            Dictionary<string, PhysicalValue> TmpParameterInfo = new Dictionary<string, PhysicalValue>();
            TmpParameterInfo[FTSAnalysisOptions.Threshold] = threshold;
            TmpParameterInfo[FTSAnalysisOptions.MinStrength] = new PhysicalValue( minPeakHeight, Unit.noUnit );
            Options.UpdateParameters(TmpParameterInfo, updateAnalysis);
        }
    }
}
