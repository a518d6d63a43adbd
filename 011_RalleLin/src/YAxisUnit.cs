using System;

using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Base class for all Y-axis units, excluding
    /// linear/log-modifier units. Examples of units that belong
    /// in this class would be mW, hPa, 1/cm^2, etc.
    /// </summary>
    public abstract class YAxisUnit : Unit
    {
        /// <inheritdoc/>
        /// <exception cref="ConversionException">If 'previousUnit' and 'this' have 
        /// value-dependent conversion functions and 'excitationWavelength' has a value of
        /// double.MaxValue</exception>
        public override double ConvertValueTo(double value, Unit previousUnit,double excitationWavelength)
        {
            // Identity and no-unit sources are handled here, so subclasses' ConvertValueToImpl
            // only sees genuinely different units.
            if (previousUnit.Equals(this) ||Unit.IsNoUnit(previousUnit))
            {
                return value;
            }
            else
            {
                return ConvertValueToImpl(value,previousUnit,excitationWavelength);
            }
        }

        /// <summary>
        /// Implementation of ConvertValueTo which is guaranteed to be called
        /// only when previousUnit and this are different and neither are considered
        /// a "noUnit".
        /// </summary>
        /// <inheritdoc cref="ConvertValueTo(double,Unit,double)"/>
        protected virtual double ConvertValueToImpl(double value, Unit previousUnit,double excitationWavelength)
        {
            // Default for Y-axis units with no conversion table: any other unit is rejected.
            throw new ConversionException(this,previousUnit);
        }


    } // abstract class YAxisUnit
} // Namespace RalleLin
