using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Static unit conversion methods.
    /// </summary>
    public static class UnitConversions
    {
        /// <summary>
        /// Gets the equivalent linearly-scaled Y axis unit type, provided
        /// a fully-formed power unit. These two should be equivalent, except for their
        /// linear/logarithmic scaling factor.
        /// </summary>
        /// <param name="oldUnit">The unit type in question</param>
        /// <returns>The new linear unit.</returns>
        public static Unit GetLinearEquivalent(Unit oldUnit)
        {
            // Each comparison goes through the Unit==int operator, so a null oldUnit falls to the
            // last branch and throws on Copy.
            if( oldUnit == Unit.dBm )
            {
                return Unit.mW;
            }
            else if( oldUnit == Unit.dBmNorm )
            {
                return Unit.mWNorm;
            }
            else if( oldUnit == Unit.logIntensity )
            {
                return Unit.intensity;
            }
            else if( oldUnit == Unit.calibratedLogIntensity )
            {
                return Unit.calibratedIntensity;
            }
            else if( oldUnit == Unit.logUnit )
            {
                // A generic log unit maps back to noUnit, not to the linear unit it was made from.
                return Unit.noUnit;
            }
            else if(oldUnit == Unit.logCounts)
            {
                return Unit.counts;
            }
            else
            {
                // Units with no listed log/linear pair, including already-linear ones, are
                // returned as copies.
                return oldUnit.Copy();
            }
        }

        /// <summary>
        /// Gets the equivalent logarithmic Y axis unit type,
        /// provided a fully-formed power unit.
        /// These two should be equivalent, except for their
        /// linear/logarithmic scaling factor.
        /// </summary>
        /// <param name="oldUnit">The unit type in question</param>
        /// <returns>The new log unit.</returns>
        public static Unit GetLogarithmicEquivalent(Unit oldUnit)
        {
            // Known power and intensity units map to their named log partners before the generic
            // fallback.
            if( oldUnit == Unit.mW )
            {
                return Unit.dBm;
            }
            else if( oldUnit == Unit.mWNorm )
            {
                return Unit.dBmNorm;
            }
            else if( oldUnit == Unit.intensity )
            {
                return Unit.logIntensity;
            }
            else if( oldUnit == Unit.calibratedIntensity )
            {
                return Unit.calibratedLogIntensity;
            }
            else if( oldUnit == Unit.counts )
            {
                return Unit.logCounts;
            }
            else if( !oldUnit.IsLinear() )
            {
                // Non-linear units without a named pair are kept as they are.
                return oldUnit.Copy();
            }
            else
            {
                // Any other linear unit collapses to the generic logUnit, so this is not
                // reversible: GetLinearEquivalent(logUnit) gives noUnit.
                return Unit.logUnit;
            }
        }

        /// <summary>
        /// Gets the equivalent normalized Y axis unit type,
        /// provided a fully-formed power unit.
        /// These two should be equivalent, except for their
        /// normalization.
        /// </summary>
        /// <param name="oldUnit">The unit type in question</param>
        /// <returns>The new normalized unit.</returns>
        public static Unit GetNormalizedEquivalent(Unit oldUnit)
        {
            // Only the mW and dBm families have normalized forms; other units are copied
            // unchanged.
            if( oldUnit == Unit.dBm )
            {
                return Unit.dBmNorm;
            }
            else if( oldUnit == Unit.mW )
            {
                return Unit.mWNorm;
            }
            else
            {
                return oldUnit.Copy();
            }
        }

        /// <summary>
        /// Gets the equivalent non-normalized Y axis unit type,
        /// provided a fully-formed power unit.
        /// These two should be equivalent, except for their
        /// normalization.
        /// </summary>
        /// <param name="oldUnit">The unit type in question</param>
        /// <returns>The new non-normalized unit.</returns>
        public static Unit GetNonNormalizedEquivalent(Unit oldUnit)
        {
            // Inverse of GetNormalizedEquivalent for the two power families; other units are
            // copied unchanged.
            if( oldUnit == Unit.dBmNorm )
            {
                return Unit.dBm;
            }
            else if( oldUnit == Unit.mWNorm )
            {
                return Unit.mW;
            }
            else
            {
                return oldUnit.Copy();
            }
        }

        /// <summary>
        /// Gets the equivalent Y axis unit type, provided an axis scaling,
        /// axis normalization, and Y-axis unit type.
        /// </summary>
        /// <param name="oldUnit">The unit type in question</param>
        /// <param name="scaling">The new linear/logarithmic scaling</param>
        /// <param name="powerMode">The new normalization</param>
        /// <returns>The new unit.</returns>
        public static Unit GetEquivalentUnit(Unit oldUnit,
            AxisScaling scaling, AxisPowerMode powerMode)
        {
            Unit equivUnit = null;

            // Scaling is applied before normalization, so dBmNorm with Linear and AbsolutePower
            // gives mWNorm and then mW.
            if( scaling == AxisScaling.Linear )
            {
                equivUnit = GetLinearEquivalent(oldUnit);
            }
            else
            {
                equivUnit = GetLogarithmicEquivalent(oldUnit);
            }

            if( powerMode == AxisPowerMode.AbsolutePower )
            {
                return GetNonNormalizedEquivalent(equivUnit);
            }
            else
            {
                return GetNormalizedEquivalent(equivUnit);
            }
        }

        /// <summary>
        /// Gets the equivalent Y axis unit type, provided an axis scaling,
        /// axis normalization, and Y-axis unit type.
        /// </summary>
        /// <param name="oldUnit">The unit type in question</param>
        /// <param name="settings">The new axis display
        /// settings</param>
        /// <returns>The new unit.</returns>
        public static Unit GetEquivalentUnit(Unit oldUnit,
            DisplaySettings settings)
        {
            return GetEquivalentUnit(oldUnit,settings.YAxisScaling,
                settings.YAxisPowerMode);
        }

        /// <summary>
        /// Reinterpret a wavelength value in nanometers as a length in centimeters.
        /// </summary>
        /// <param name="valueInWavelength">A value in wavelength. Will throw an exception if 'valueInWavelength' is not in nanometers. </param>
        /// <returns>The new PhysicalValue, as a length in cm.</returns>
        public static PhysicalValue ReinterpretAsLength( PhysicalValue valueInWavelength )
        {
            // Both nmAir and nmVac pass this check, and both are scaled by the same factor.
            if( !UnitProperties.IsWavelengthUnit( valueInWavelength.unit ) )
            {
                throw new System.ArgumentException("ReinterpretAsLength can only operate on values in wavelength", "valueInWavelength");
            }

            // 1 nm is 1e-7 cm, so 500 nm becomes 5e-5 cm.
            return new PhysicalValue( valueInWavelength.value * 1.0E-7, Unit.cm );
        }

        /// <summary>
        /// Reinterpret a wavelength range in nanometers as a length range in centimeters.
        /// </summary>
        /// <param name="valueInWavelength">A range in wavelength. Will throw an exception if 'valueInWavelength' is not in nanometers. </param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        /// <returns>The new XAxisRange, as a length in cm.</returns>
        public static XAxisRange ReinterpretAsLength( XAxisRange valueInWavelength, double excitationWavelength )
        {
            if( !UnitProperties.IsWavelengthUnit(valueInWavelength.Unit) )
            {
                throw new System.ArgumentException("ReinterpretAsLength can only operate on values in wavelength", "valueInWavelength");
            }

            PhysicalValue lowBound = ReinterpretAsLength( valueInWavelength.LowValue() );
            PhysicalValue highBound = ReinterpretAsLength( valueInWavelength.HighValue() );

            // Each bound is reinterpreted separately, then the range is rebuilt from the two
            // values.
            return new XAxisRange(lowBound,highBound, excitationWavelength);
        }

        /// <summary>
        /// Reinterpret a length value in centimeters as a wavelength in nanometers (vacuum).
        /// </summary>
        /// <param name="length">A value in length. Will throw an exception if 'length' is not in centimeters. </param>
        /// <returns>The new PhysicalValue, wavelength in nm.</returns>
        public static PhysicalValue ReinterpretAsWavelength( PhysicalValue length )
        {
            // Only cm is accepted here; other lengths are rejected.
            if( length.unit != Unit.cm )
            {
                throw new System.ArgumentException("ReinterpretAsWavelength can only operate on values in centimeter", "length");
            }

            // 1 cm is 1e7 nm, so 5e-5 cm becomes 500 nm. The result is always vacuum wavelength.
            return new PhysicalValue( length.value * 1.0E+7, Unit.nmVac );
        }

        /// <summary>
        /// Reinterpret a length range in centimeters as a wavelength range in nanometers (vacuum).
        /// </summary>
        /// <param name="length">A range in length. Will throw an exception if 'length' is not in centimeters. </param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        /// <returns>The new XAxisRange, wavelength in nm.</returns>
        public static XAxisRange ReinterpretAsWavelength( XAxisRange length, double excitationWavelength )
        {
            if( length.Unit != Unit.cm )
            {
                throw new System.ArgumentException("ReinterpretAsWavelength can only operate on values in centimeter", "length");
            }

            PhysicalValue lowBound = ReinterpretAsWavelength( length.LowValue() );
            PhysicalValue highBound = ReinterpretAsWavelength( length.HighValue() );

            return new XAxisRange( lowBound, highBound, excitationWavelength );
        }

        /// <summary>
        /// Checks if 'x' is physically linear with wavenumbers. Any of wavenumbers,
        /// THz and eV are linear with wavenumbers.
        /// </summary>
        /// <param name="xAxisUnit">The x axis unit type.</param>
        /// <returns>True if 'xAxisUnit' has a linear relation to wavenumbers.</returns>
        public static bool IsLinearWithWavenumber(Unit xAxisUnit)
        {
            // Only these three codes count; nm and Raman shift do not.
            return xAxisUnit == Unit.wavenumbers || xAxisUnit == Unit.THz ||
                xAxisUnit == Unit.eV;
        }
    }
}
