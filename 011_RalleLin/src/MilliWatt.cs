using System;

using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Simple string and integer type information for the milliWatt unit
    /// </summary>
    public class MilliWatt : PowerUnit
    {
        /// <summary>
        /// Converts from dBm to mW and returns mW.
        /// </summary>
        /// <param name="value">dBm as double value</param>
        /// <returns>double in mW</returns>
        public static double dBmTomW(double value)
        {
            // Inverse of the dBm-side mapping where 0 mW and below give negative infinity, so
            // minus infinity maps back to 0 mW.
            if( Double.IsNegativeInfinity(value) ) { return 0.0; }

            // mW = 10^(dBm/10): 20 dBm gives 100 mW and -3 dBm about 0.501 mW.
            return Math.Pow( 10.0, 0.1 * value );
        }

        /// <summary>
        /// Conversion method for literal values.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <param name="previousUnit">The previous unit of 'value'.</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        /// <returns>mW equivalent of 'value' with 'previousUnit's units.</returns>
        public override double ConvertValueTo(double value,Unit previousUnit,double excitationWavelength)
        {
            // Normalized and absolute forms are treated as interchangeable for single values; only
            // the log/linear scale changes.
            if( previousUnit == Unit.mW || previousUnit == Unit.mWNorm || Unit.IsNoUnit(previousUnit) )
            {
                return value;
            }
            else if( previousUnit == Unit.dBm || previousUnit == Unit.dBmNorm )
            {
                // dBmNorm is converted with the same formula as dBm.
                return dBmTomW( value );
            }
            else
            {
                throw new ConversionException(this,previousUnit);
            }
        }
        /// <summary>
        /// Conversion method given a non-linear object.
        /// </summary>
        /// <param name="spectrum">The spectrum to be converted.</param>
        protected override void ConvertSpectrumTo( SelteTia.SpectrumStruct spectrum )
        {
            // YAxisUnit is compared with the Unit operators, so this matches by code.
            if( spectrum.YAxisUnit == this )
            {
                // do nothing
            }
            else if( spectrum.YAxisUnit == noUnit )
            {
                spectrum.YAxisUnit = this;
            }
            else if( spectrum.YAxisUnit == dBm || spectrum.YAxisUnit == dBmNorm )
            {
                // The normalization flag tells the library whether the target is mW or mWNorm.
                if( UnitConvertor.ConvertSpectrumTomW(spectrum,IsNormalized()).Failure )
                {
                    throw new ConversionException(this,spectrum);
                }
                else
                {
                    spectrum.YAxisUnit = this;
                }
            }
            else if( spectrum.YAxisUnit == Unit.mWNorm )
            {
                // Reached only for the mW target, since a MilliWattPerXUnit target stops at the
                // first test.
                if( UnitConvertor.ConvertSpectrumToAbsolutePower( spectrum ).Failure )
                {
                    throw new ConversionException( this, spectrum );
                }
                else
                {
                    spectrum.YAxisUnit = this;
                }
            }
            else if(spectrum.YAxisUnit == Unit.mW )
            {
                // Reached only for the mWNorm target, since an mW target stops at the first test.
                if ( UnitConvertor.ConvertSpectrumToPowerDensity( spectrum ).Failure)
                {
                    throw new ConversionException( this,spectrum );
                }
                else
                {
                    spectrum.YAxisUnit = this;
                }
            }
            else
            {
                // Any other Y unit is replaced by NoUnit without an exception or change of the
                // data.
                spectrum.YAxisUnit = new NoUnit();
            }
        }

        /// <summary>
        /// Rewrites the function's output from dBm to mW symbolically, as 10^(0.1·f).
        /// </summary>
        public override void ConvertFunctionTo(MathFunctions.IFunction function)
        {
            if(Equals(function.OutputUnit))
            {
                return;
            }

            // Both dBm forms use the same formula; the normalization flag of the result comes from
            // this unit's copy.
            if(function.OutputUnit == Unit.dBm || function.OutputUnit == Unit.dBmNorm)
            {
                function.function = new DortaTo.Pow10(
                    new DortaTo.Multiplication(function.function,new DortaTo.Scalar(0.1)));
                function.OutputUnit = Copy();
            }
            else if(function.OutputUnit == Unit.mWNorm)
            {
                // Same scale, so only the unit label changes.
                function.OutputUnit = Copy();
            }
            else if(function.OutputUnit == Unit.mW)
            {
                function.OutputUnit = Copy();
            }
            else
            {
                // Other output units are handed to NoUnit's conversion, which decides whether they
                // convert or throw.
                new NoUnit().ConvertFunctionTo(function);
            }
        }
        
        /// <summary>
        /// Tests if mW can use an SI prefix,
        /// e.g. kilo, mega, giga, milli, etc.
        /// </summary>
        /// <returns>True always</returns>
        public override bool CanUseSIPrefix()
        {
            return true;
        }
        /// <summary>
        /// Obtain the order of magnitude in units of 10^3. Should be a multiple of 3.
        /// </summary>
        /// <returns>-3 for mW</returns>
        public override int PrefixOrder()
        {
            // In units of 10^3, so milli is -3 here as a power of ten, matching the prefix-free
            // "W".
            return -3;
        }
        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. mW</returns>
        public override int ToInt()
        {
            return Unit.mW;
        }

        /// <summary>
        /// Gets the equivalent logarithmic unit. In this case, its
        /// an instance of PowerdBm.
        /// </summary>
        /// <returns>PowerdBm instance.</returns>
        public override Unit GetEquivalentLogUnit()
        {
            // Returns a new dBm instance directly rather than wrapping this unit in a
            // LogarithmicUnit.
            return new PowerdBm();
        }

        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "mW"</returns>
        public override string ToString()
        {
            return "mW";
        }
        /// <summary>
        /// Obtain the string representation of the unit, stripped of its prefix,
        /// e.g. W => W
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "W"</returns>
        public override string ToStringWithoutPrefix()
        {
            return "W";
        }
        /// <summary>
        /// Obtain the 'X' or 'Y' axis label in human-readable language.
        /// 
        /// For instance, the 'X' axis label might be 'Wavenumbers' and the
        /// 'Y' axis label might be 'Intensity'.
        /// <returns>Power </returns>
        /// </summary>
        public override string Description()
        {
            return "Power";
        }
    }
}
