using System;

using RalleLin;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Keeps the power statistics in mW, whatever unit the incoming values use.
    /// </summary>
    sealed class PowerStatistics : AnalysisStatistics
    {
        public PowerStatistics()
            :base(new MilliWatt())
        {
        }

        public override void Update(PhysicalValue newValue, double excitationWavelength)
        {
            // Only mW and dB values are accepted. dB values are converted to mW first, but the
            // original unit is passed on with the value.
            if (newValue.unit == Unit.mW) //If the value to determine the power is in mW from the x-positioner, use it directly,
            {
                UpdateWithValue(newValue.value, newValue.unit, excitationWavelength);
            }
            else if (newValue.unit == Unit.dBm) //else if the value is in dBm convert it to mW before    
            {
                UpdateWithValue(BaseUnit.ConvertValueTo(newValue, excitationWavelength).value, newValue.unit, excitationWavelength);
            }
            else
            {
                throw new ArgumentException(string.Format("Cannot update the power statistics with a value which is not in mW nor dBm. This value had the unit of: {0:D}",
                    newValue.unit),"newValue");
            }
        }
    }
}
