using System;

using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Simple string and integer type information for the dBm unit
    /// </summary>
    public class PowerdBm : PowerUnit
    {
        /// <summary>
        /// Converts from mW to dBm and returns dBm.
        /// </summary>
        /// <param name="value">mW as double value</param>
        /// <returns>double in dBm</returns>
        protected static double mWtoDBm(double value)
        {
            // Zero or negative power has no logarithm, so it maps to negative infinity; dBmTomW
            // maps that back to 0.
            if ( value <= 0.0 ) { return Double.NegativeInfinity; }

            // dBm = 10·log10(mW): 100 mW gives 20 dBm and 0.5 mW about -3.01 dBm.
            return 10.0 * Math.Log10( value );
        }

        /// <summary>
        /// Conversion method for literal values.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <param name="previousUnit">The previous unit of 'value'.</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        /// <returns>dBm equivalent of 'value' with 'previousUnit's units.</returns>
        public override double ConvertValueTo(double value, Unit previousUnit,double excitationWavelength)
        {
            // dBmNorm is treated like dBm for single values.
            if( previousUnit == Unit.dBm
                || previousUnit == Unit.dBmNorm
                || Unit.IsNoUnit(previousUnit) )
            {
                return value;
            }
            else if( previousUnit == mW || previousUnit == Unit.mWNorm )
            {
                return mWtoDBm(value);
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
            if( spectrum.YAxisUnit == this )
            {
                // do nothing
            }
            else if( spectrum.YAxisUnit == noUnit )
            {
                spectrum.YAxisUnit = this;
            }
            else if( spectrum.YAxisUnit == mW || spectrum.YAxisUnit == mWNorm )
            {
                // The normalization flag tells the library whether the target is dBm or dBmNorm.
                if( UnitConvertor.ConvertSpectrumTodBm(spectrum,IsNormalized()).Failure )
                {
                    throw new ConversionException(this,spectrum);
                }
                else
                {
                    spectrum.YAxisUnit = this;
                }
            }
            else if( spectrum.YAxisUnit == dBmNorm )
            {
                // Reached only for the dBm target, since a dBmNorm target stops at the first test.
                if( UnitConvertor.ConvertSpectrumToAbsolutePower( spectrum ).Failure )
                {
                    throw new ConversionException( this, spectrum );
                }
                else
                {
                    spectrum.YAxisUnit = this;
                }
            }
            else if(spectrum.YAxisUnit == Unit.dBm )
            {
                // Reached only for the dBmNorm target.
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
                // Any other Y unit is wrapped as a LogarithmicUnit; the data values are not
                // changed.
                spectrum.YAxisUnit = new LogarithmicUnit(spectrum.YAxisUnit);
            }
        }

        /// <summary>
        /// Rewrites a linear output symbolically as 10·log10(f).
        /// </summary>
        public override void ConvertFunctionTo(MathFunctions.IFunction function)
        {
            if(Equals(function.OutputUnit))
            {
                return;
            }

            if(function.OutputUnit == Unit.mW || function.OutputUnit == Unit.mWNorm)
            {
                function.function = new DortaTo.Multiplication(
                    new DortaTo.Log10(function.function),new DortaTo.Scalar(10.0));
                function.OutputUnit = Copy();
            }
            else if(function.OutputUnit == Unit.dBmNorm || function.OutputUnit == Unit.dBm)
            {
                function.OutputUnit = Copy();
            }
            else
            {
                // Other outputs are handed to LogarithmicUnit's conversion.
                new LogarithmicUnit().ConvertFunctionTo(function);
            }   
        }

        /// <summary>
        /// Differentiate a unit, if possible.
        /// Differentiates a power-normalized unit-enhanced
        /// unit in dBm into a true unit: dB.
        /// </summary>
        /// <returns>The resulting unit.</returns>
        public override Unit Differentiate()
        {
            // The derivative of a dBm signal is a ratio, so it is labelled dB.
            return new dBUnit();
        }

        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. dBm</returns>
        public override int ToInt()
        {
            return Unit.dBm;
        }

        /// <summary>
        /// Flag unit as non-linear.
        /// </summary>
        /// <returns>False always.</returns>
        public override bool IsLinear()
        {
            // Makes Scaling report Log and excludes this unit from the linear helpers.
            return false;
        }

        /// <summary>
        /// Gets the equivalent linear unit. In this case, its
        /// an instance of MilliWatt().
        /// </summary>
        /// <returns>MilliWatt instance.</returns>
        public override Unit GetEquivalentLinearUnit()
        {
            return new MilliWatt();
        }

        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "dBm"</returns>
        public override string ToString()
        {
            return "dBm";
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
