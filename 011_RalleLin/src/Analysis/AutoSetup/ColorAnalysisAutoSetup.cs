/*
 * Sets the color-analysis threshold from the spectrum's values inside the visible band. Run checks
 * Options and Data and requires a non-empty spectrum whose y unit is calibrated. It converts 380
 * to 700 nm (vacuum) into the spectrum's x unit and index span, then takes the minimum and maximum
 * there. The stored threshold lies 5% of the way from that minimum to that maximum, in the
 * spectrum's y unit.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.Analysis.AutoSetup
{
    sealed class ColorAnalysisAutoSetup : IAutomaticTraceAnalysisSetup
    {
        public ITraceData Data { get; set; }
        public DisplayRange? DisplayedRange { get; set; }
        public IAnalysisOptions Options { get; set; }

        public bool Run(bool updateAnalysis)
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
                // Ignore the full data range. Analyze only the visible range.
                XAxisRange dataRange = new XAxisRange(380, 700, Unit.nmVac);
                dataRange = analyzedSpectrum.xAxisUnit.ConvertValueTo(dataRange, analyzedSpectrum.ExcitationWavelengthRaman);
                // The low fractional index is rounded down and the high one rounded up, so both
                // band edges fall inside the span.
                int indexLow = (int)Math.Floor(analyzedSpectrum.GetIndexAtX(dataRange.Low));
                int indexHigh = (int)Math.Ceiling(analyzedSpectrum.GetIndexAtX(dataRange.High));

                DortaTo.MinAndMaxValue minMax = DortaTo.Statistics.CalculateMinMax(analyzedSpectrum.Value, indexLow, indexHigh);
                PhysicalValue thresholdValue = new PhysicalValue(CalculateAutoYAxis(minMax.min, minMax.max, analyzedSpectrum.yAxisUnit), analyzedSpectrum.yAxisUnit);

                SetThreshold(thresholdValue, updateAnalysis);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// On a linear axis the threshold is yMin plus 5% of the span, so 0 to 2 gives 0.1. For any
        /// other scaling, both limits are converted to the equivalent linear unit, the 5% point is
        /// taken there and then converted back. The threshold therefore sits 5% up the linear span,
        /// not 5% of the logarithmic one.
        /// </summary>
        public double CalculateAutoYAxis(double yMin, double yMax, Unit yAxis)
        {
            if (yAxis.Scaling != AxisScaling.Linear)
            {
                var convertedMin = yAxis.GetEquivalentLinearUnit().ConvertValueTo(new PhysicalValue(yMin, yAxis));
                var convertedMax = yAxis.GetEquivalentLinearUnit().ConvertValueTo(new PhysicalValue(yMax, yAxis));
                double minThreshold = convertedMin.value + (convertedMax.value - convertedMin.value) * 0.05;
                return yAxis.ConvertValueTo(new PhysicalValue(minThreshold, yAxis.GetEquivalentLinearUnit())).value;
            }
            else
            {
                return yMin + (yMax - yMin) * 0.05;
            }
        }

        /// <summary>
        /// A spectrum without a calibrated y unit makes Run return false.
        /// </summary>
        private bool IsValidSpectrum(ISpectrum analyzedSpectrum)
        {
            if (analyzedSpectrum == null || analyzedSpectrum.Length == 0 || !UnitProperties.IsCalibratedUnit(analyzedSpectrum.yAxisUnit))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Only the Threshold parameter is changed.
        /// </summary>
        private void SetThreshold(PhysicalValue newThresholdValue, bool updateAnalysis)
        {
            Dictionary<string, PhysicalValue> TmpParameterInfo = new Dictionary<string, PhysicalValue>();
            TmpParameterInfo[FTSAnalysisOptions.Threshold] = newThresholdValue;
            Options.UpdateParameters(TmpParameterInfo, updateAnalysis);
        }
    }
}
