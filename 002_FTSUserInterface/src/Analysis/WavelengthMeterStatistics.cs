/*
 * Accumulates wavelength-meter readings in nanometres vacuum, the base unit handed to
 * AnalysisStatistics. Readings already in that unit go in directly. Other legal spectrum x-axis
 * units are first converted using the excitation wavelength, while NaN readings skip conversion.
 * Any other unit is rejected with an ArgumentException naming the unit's numeric code.
 */
using System;

using RalleLin;

namespace FTSUserInterface.Analysis
{
    internal sealed class WavelengthMeterStatistics : AnalysisStatistics
    {

        #region constructors

        public WavelengthMeterStatistics()
            : base(new NanometersVacuum())
        { }

        #endregion

        #region member functions

        public override void Update(PhysicalValue newValue, double excitationWavelength)
        {
            if (newValue.unit == Unit.nmVac)
            {
                UpdateWithValue(newValue.value, newValue.unit, excitationWavelength);
            }
            else if (UnitProperties.IsLegalSpectrumXaxisUnit(newValue.unit))
            {
                if (!double.IsNaN(newValue.value))
                {
                    // Only the value is converted; the reading's original unit is passed alongside
                    // it.
                    UpdateWithValue(this.BaseUnit.ConvertValueTo(newValue, excitationWavelength).value, newValue.unit, excitationWavelength);
                }
                else
                {
                    UpdateWithValue(newValue.value, newValue.unit, excitationWavelength);
                }
            }
            else
            {
                throw new ArgumentException("Cannot update the wavelength meter statistics with a value which is not a valid spectrum x-axis unit. " +
                                            "This value had the unit of: " + ((int)newValue.unit).ToString("D"), nameof(newValue));
            }
        }

        #endregion member functions
    }
}
