using System;

using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Simple string and integer type information for the cm unit
    /// </summary>
    public class Centimeter : LengthUnit
    {
        /// <summary>
        /// Tests if cm can use an SI prefix,
        /// e.g. kilo, mega, giga, milli, etc.
        /// </summary>
        /// <returns>True always</returns>
        public override bool CanUseSIPrefix()
        {
            // The prefix-free form is "m", so the prefix order is relative to the metre.
            return true;
        }
        /// <summary>
        /// Obtain the order of magnitude of the prefix as a power of 10.
        /// </summary>
        /// <returns>-2 for cm</returns>
        public override int PrefixOrder()
        {
            // Expressed as a power of ten (10^-2), unlike the base rule of multiples of 3.
            return -2;
        }
        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. cm</returns>
        public override int ToInt()
        {
            return Unit.cm;
        }
        /// <summary>
        /// Converting only to other length units is allowed
        /// </summary>
        /// <param name="otherUnit">The other unit</param>
        /// <returns>False unless 'otherUnit' is a LengthUnit</returns>
        public override bool CanConvertTo(Unit otherUnit)
        {
            // Decided by type only; ConvertValueTo itself only accepts cm or no-unit sources
            // through the base rule.
            return otherUnit is LengthUnit;
        }
        /// <summary>
        /// Physical conversion of 'value', expressed in an 'previousUnit'
        /// to a cm
        /// </summary>
        /// <returns>The newly calculated value in cm</returns>
        public override double ConvertValueTo(double value, Unit previousUnit,double excitationWavelength)
        {
            // Repeats the base pass-through rule; any other source falls into the base method,
            // which throws.
            if (previousUnit.Equals(this) || Unit.IsNoUnit(previousUnit))
            {
                return value;
            }

            return base.ConvertValueTo(value,previousUnit,excitationWavelength);
        }
        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "cm"</returns>
        public override string ToString()
        {
            return "cm";
        }
        /// <summary>
        /// Obtain the string representation of the unit, stripped of its prefix,
        /// e.g. cm => m
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "m"</returns>
        public override string ToStringWithoutPrefix()
        {
            return "m";
        }
        /// <summary>
        /// Obtain the 'X' or 'Y' axis label in human-readable language.
        /// 
        /// For instance, the 'X' axis label might be 'Wavenumbers' and the
        /// 'Y' axis label might be 'Intensity'.
        /// <returns>Optical Path Difference </returns>
        /// </summary>
        public override string Description()
        {
            return "Optical Path Difference";
        }
    }
}
