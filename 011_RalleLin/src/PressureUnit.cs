/*
 * Converts pressure between hPa, atmosphere, torr and psi for single values, spectra and
 * functions. ConvertValueToImpl picks a factor by the source unit, then by this unit's ToInt()
 * code; YAxisUnit.ConvertValueTo calls it only after handling an identical source or a no-unit
 * source, which return the value unchanged. Spectrum and function conversion get their factor by
 * converting 1.0 through that path, then scale by it.
 */
using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Base class for all pressure units
    /// </summary>
    public abstract class PressureUnit : YAxisUnit
    {
        /// <summary>
        /// Each factor multiplies a value in the first named unit to give the second; hPa and
        /// atmosphere are linked through Constant.AtmosphereInHectoPascal instead.
        /// </summary>
        private const double CONVERSION_FACTOR_TORR_TO_ATMOSPHERE       = 0.0013157858376511;
        private const double CONVERSION_FACTOR_PSI_TO_ATMOSPHERE        = 68.045963909874e-3;
        private const double CONVERSION_FACTOR_TORR_TO_HPA              = 1.3332236842105263;
        private const double CONVERSION_FACTOR_PSI_TO_HPA               = 68.94757293168;
        private const double CONVERSION_FACTOR_ATM_TO_TORR              = 760.0021001785282;
        private const double CONVERSION_FACTOR_HPA_TO_TORR              = 0.7500616827041697;
        private const double CONVERSION_FACTOR_PSI_TO_TORR              = 51.715075480176;
        private const double CONVERSION_FACTOR_ATM_TO_PSI               = 14.695948775514255;
        private const double CONVERSION_FACTOR_HPA_TO_PSI               = 1.4503773773021682e-2;
        private const double CONVERSION_FACTOR_TORR_TO_PSI              = 0.019336721269667897;

        /// <summary>
        /// Conversion method for literal values.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <param name="previousUnit">The previous unit of 'value'.</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        /// <returns>Equivalent of 'value' with 'previousUnit's units in this unit.</returns>
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            if ( previousUnit == Unit.hPa )
            {
                // The outer branch picks the source unit and this switch picks the target. A
                // source equal to the target never arrives here, because YAxisUnit.ConvertValueTo
                // returns such values first.
                switch ( this.ToInt() )
                {
                    case Unit.atmosphere:
                        return value/Constant.AtmosphereInHectoPascal;
                    case Unit.torr:
                        return value* CONVERSION_FACTOR_HPA_TO_TORR;
                    case Unit.psi:
                        return value* CONVERSION_FACTOR_HPA_TO_PSI;
                    default:
                        // A target code outside the listed cases goes back to ConvertValueTo with
                        // double.MaxValue as the excitation wavelength, since pressure does not
                        // depend on it.
                        return ConvertValueTo(value,previousUnit,double.MaxValue);
                }
            }
            else if ( previousUnit == Unit.atmosphere )
            {
                switch ( this.ToInt() )
                {
                    case Unit.hPa:
                        return value*Constant.AtmosphereInHectoPascal;
                    case Unit.torr:
                        // Example: 2 atm to torr gives 2 × 760.0021001785282 ≈ 1520.004.
                        return value* CONVERSION_FACTOR_ATM_TO_TORR;
                    case Unit.psi:
                        return value* CONVERSION_FACTOR_ATM_TO_PSI;
                    default:
                        return ConvertValueTo(value,previousUnit,double.MaxValue);
                }
            }
            else if ( previousUnit == Unit.torr )
            {
                switch ( this.ToInt() )
                {
                    case Unit.hPa:
                        return value* CONVERSION_FACTOR_TORR_TO_HPA;
                    case Unit.atmosphere:
                        return value* CONVERSION_FACTOR_TORR_TO_ATMOSPHERE;
                    case Unit.psi:
                        return value* CONVERSION_FACTOR_TORR_TO_PSI;
                    default:
                        return ConvertValueTo(value,previousUnit,double.MaxValue);
                }
            }
            else if( previousUnit == Unit.psi )
            {
                switch ( this.ToInt() )
                {
                    case Unit.hPa:
                        return value* CONVERSION_FACTOR_PSI_TO_HPA;
                    case Unit.atmosphere:
                        return value* CONVERSION_FACTOR_PSI_TO_ATMOSPHERE;
                    case Unit.torr:
                        return value* CONVERSION_FACTOR_PSI_TO_TORR;
                    default:
                        return ConvertValueTo(value,previousUnit,double.MaxValue);
                }
            }
            else
            {
                // Only the four pressure codes are handled here; any other source unit is not
                // convertible.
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
            else if ( spectrum.YAxisUnit == noUnit )
            {
                // A spectrum with no unit is only relabelled; its data are not scaled.
                spectrum.YAxisUnit = ToInt();
            }
            else if ( spectrum.YAxisUnit == hPa ||
                      spectrum.YAxisUnit == atmosphere ||
                      spectrum.YAxisUnit == torr ||
                      spectrum.YAxisUnit == psi )
            {
                // Converting 1.0 yields the linear factor, and each conversion here is a pure
                // multiply. For example, psi to hPa gives 68.94757293168. The factor is narrowed
                // to float for MultiplyScalar.
                var multiplier = ConvertValueTo(1.0,spectrum.YAxisUnit,double.MaxValue);
                if ( new LibraryMath().MultiplyScalar(spectrum,(float)multiplier).Failure )
                {
                    throw new ConversionException(this,spectrum);
                }
                // The label changes only after the multiply reports success, so a failure throws
                // with the old unit still set.
                spectrum.YAxisUnit = ToInt();
            }
            else
            {
                // A spectrum in a non-pressure unit is rejected here.
                throw new ConversionException(this,spectrum);
            }
        }

        public override void ConvertFunctionTo( MathFunctions.IFunction function )
        {
            // A function already in this unit is left untouched.
            if(Equals(function.OutputUnit))
            {
                return;
            }

            if(function.OutputUnit == Unit.hPa ||
                function.OutputUnit == Unit.atmosphere ||
                function.OutputUnit == Unit.torr ||
                function.OutputUnit == Unit.psi)
            {
                // The same 1.0 trick supplies the factor for the function's output.
                var multiplier = ConvertValueTo(1.0,function.OutputUnit,double.MaxValue);

                // The existing expression is wrapped in a multiplication node rather than
                // evaluated, so conversion is deferred to evaluation time.
                function.function = new DortaTo.Multiplication(
                    function.function,new DortaTo.Scalar(multiplier));
                function.OutputUnit = Copy();

            }
            else
            {
                // Unlike spectra, a function whose output has no unit is not relabelled but
                // throws.
                throw new ConversionException(this,function);
            }
        }

        public override bool CanConvertTo(Unit otherUnit)
        {
            // Convertibility is decided by type alone, without attempting a conversion, so any
            // PressureUnit subclass counts as convertible.
            return otherUnit is PressureUnit;
        }

        /// <summary>
        /// Obtain the 'X' or 'Y' axis label in human-readable language.
        /// 
        /// For instance, the 'X' axis label might be 'Wavenumbers' and the
        /// 'Y' axis label might be 'Intensity'.
        /// <returns>Pressure </returns>
        /// </summary>
        public override string Description()
        {
            // Every pressure unit shares this axis label.
            return "Pressure";
        }
    }
}
