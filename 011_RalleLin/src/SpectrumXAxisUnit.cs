/*
 * Base for spectrum x-axis units, holding the conversion constants and the value path every x-axis
 * unit shares. A value already in this unit or with no unit passes through unchanged; otherwise
 * each subclass's ConvertValueToImpl does the work. The overload taking an atmospheric environment
 * first routes air nanometres through Wavenumbers, so the environment is taken into account.
 */
using System;
using RalleLin.MathFunctions;

namespace RalleLin
{
    /// <summary>
    /// A SpectrumXAxisUnit represents a physical property is in X-Axis of spectrum
    /// </summary>
    /// 
    /// <seealso cref="YAxisUnit" />
    public abstract class SpectrumXAxisUnit : Unit
    {
        /// <summary>
        /// One cm⁻¹ equals this many THz, since the speed of light is 0.0299792458 × 10¹² cm/s;
        /// 20000 cm⁻¹ is about 599.6 THz.
        /// </summary>
        protected static readonly double WAVENUMBER_TO_THZ = 0.0299792458;        
        protected static readonly double WAVENUMBER_TO_EV = 0.00012398418743309972;        
        protected static readonly double THZ_TO_HZ = 1e12;
        protected static readonly double HZ_TO_THZ = 1 / THZ_TO_HZ;

        public override bool CanConvertTo(Unit otherUnit)
        {
            return otherUnit is SpectrumXAxisUnit;
        }

        protected abstract double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength);

        protected void UpdateXAxisRange(IFunction function)
        {
            double newXMin = this.ConvertValueTo(function.XMin, function.InputUnit, function.ExcitationWavelength);
            double newXMax = this.ConvertValueTo(function.XMax, function.InputUnit, function.ExcitationWavelength);
            // Reciprocal conversions reverse the order: 10000 to 20000 cm⁻¹ becomes 1000 to 500
            // nm, so the limits are sorted again.
            function.XMin = Math.Min(newXMin, newXMax);
            function.XMax = Math.Max(newXMin, newXMax);
        }
        public override double ConvertValueTo(double value, Unit previousUnit, AtmosphericEnvironment environment, double excitationWavelength)
        {
            if (previousUnit.Equals(this) || IsNoUnit(previousUnit))
            {
                return value;
            }

            if (previousUnit == Unit.nmAir)
            {
                // Air nanometres are first turned into wavenumbers using the environment, then
                // converted from wavenumbers into this unit.
                var newValue = new Wavenumbers().ConvertValueTo(value, previousUnit, environment, excitationWavelength);
                return ConvertValueTo(newValue, Unit.wavenumbers, excitationWavelength);
            }

            return ConvertValueTo(value, previousUnit, excitationWavelength);
        }
        public override double ConvertValueTo(double value, Unit previousUnit, double excitationWavelength)
        {
            if (previousUnit.Equals(this) || IsNoUnit(previousUnit))
            {
                return value;
            }

            return ConvertValueToImpl(value, previousUnit, excitationWavelength);
        }
    }
}
