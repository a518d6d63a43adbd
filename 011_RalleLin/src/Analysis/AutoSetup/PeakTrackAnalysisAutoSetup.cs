/*
 * Auto-setup for peak tracking: after the base range selection it sets a detection threshold and a
 * minimum peak strength of 3.01. Run writes the range with updateAnalysis false, so the analysis
 * is updated at most once, when Threshold and MinStrength are written. The threshold lies 15% up
 * from the bottom of the y limits that the spectrum reports after UpdateYLimits is given the
 * displayed x-range.
 */
using System.Collections.Generic;

namespace RalleLin.Analysis.AutoSetup
{
    sealed class PeakTrackAnalysisAutoSetup : AnalysisRangeAutoSetup
    {
        public override bool Run(bool updateAnalysis)
        {
            // A false result from the base run means no range was written, so no threshold is
            // written either.
            if(!base.Run(false))
            {
                return false;
            }
            PhysicalValue threshold = GetThreshold(Data.GetSpectrum());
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
        /// The 15% point is taken in the linear equivalent of a non-linear y unit and then
        /// converted back. Example: linear limits from 0 to 100 give a threshold of 15.
        /// </summary>
        private PhysicalValue GetThreshold(ISpectrum analyzedSpectrum)
        {
            // Without a displayed range, the spectrum's own x and y extents are used.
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
            
            double thresholdValueRange = 0.15; 
            
            PhysicalValue fullScaleThreshold = new PhysicalValue(analysisDataYRange.Low + (thresholdValueRange * analysisDataYRange.Width), analysisDataYRange.Unit);
            if (fullScaleThreshold.unit != analyzedSpectrum.yAxisUnit)
            {
                return analyzedSpectrum.yAxisUnit.ConvertValueTo(fullScaleThreshold, analyzedSpectrum.ExcitationWavelengthRaman);
            }
            else
            {
                return fullScaleThreshold;
            }         
        }

        private void SetParameters(PhysicalValue threshold, double minPeakHeight, bool updateAnalysis)
        {
            Dictionary<string, PhysicalValue> TmpParameterInfo = new Dictionary<string, PhysicalValue>();
            TmpParameterInfo[FTSAnalysisOptions.Threshold] = threshold;
            TmpParameterInfo[FTSAnalysisOptions.MinStrength] = new PhysicalValue( minPeakHeight, Unit.noUnit);
            Options.UpdateParameters(TmpParameterInfo, updateAnalysis);
        }

        /// <summary>
        /// Sets DisplayedRange to this spectrum's extents, which stays in place for later Run
        /// calls, and returns the threshold without writing to Options.
        /// </summary>
        public PhysicalValue AutoSetupForGivenSpectrum(ISpectrum spectrum)
        {
            DisplayedRange = new DisplayRange(spectrum.XMin, spectrum.XMax, spectrum.xAxisUnit, spectrum.YMin, spectrum.YMax, spectrum.yAxisUnit);
            return GetThreshold(spectrum);
        }
    }
}
