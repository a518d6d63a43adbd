/*
 * Temperature units for spectrum y values, Celsius and Kelvin, converted into each other by an
 * offset. The offset is the absolute-zero constant in degrees Celsius: added going from Kelvin to
 * Celsius and subtracted going from Celsius to Kelvin. This applies to single values in each
 * concrete class, to every spectrum point through the math library, and to function outputs
 * through an Addition node. A unitless spectrum is only relabelled, and any other source throws
 * ConversionException.
 */
using System;
using SelteTia;
using DortaTo;
using RalleLin.MathFunctions;

namespace RalleLin
{
    /// <summary>
    /// A Temperature represents a temperature unit
    /// </summary>
    /// 
    /// <seealso cref="YAxisUnit" />
    public abstract class Temperature : YAxisUnit
    {
        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.YAxisUnit == this)
            {
                return;
            }

            if (spectrum.YAxisUnit == Unit.noUnit)
            {
                spectrum.YAxisUnit = this;
            }
            else if (spectrum.YAxisUnit == Unit.Kelvin || spectrum.YAxisUnit == Unit.Celsius)
            {
                // The source decides the sign. A Kelvin spectrum can only be headed to Celsius
                // here, since a match with this unit already returned, so it gets the constant
                // added; a Celsius spectrum gets it subtracted. The offset is narrowed to float
                // for the library.
                var scalar = spectrum.YAxisUnit == Unit.Kelvin ? Constant.AbsoluteZeroInDegreesCelsius : -Constant.AbsoluteZeroInDegreesCelsius;
                if (new LibraryMath().AddScalar(spectrum, (float)scalar).Failure)
                {
                    throw new ConversionException(this, spectrum);
                }
                spectrum.YAxisUnit = this;
            }
            else 
            {
                throw new ConversionException(this, spectrum);
            }
        }

        public override void ConvertFunctionTo(IFunction function)
        {
            // Compares through Equals, whereas the spectrum path compares the integer code.
            if (this.Equals(function.OutputUnit))
            {
                // nothing to do
                return;
            }

            if (function.OutputUnit == Unit.Kelvin || function.OutputUnit == Unit.Celsius)
            {
                double scalar = function.OutputUnit == Unit.Kelvin ? Constant.AbsoluteZeroInDegreesCelsius : -Constant.AbsoluteZeroInDegreesCelsius;
                // Wraps the old expression so the output becomes old output plus the signed
                // offset.
                function.function = new Addition(
                    function.function,
                    new Scalar(scalar)
                );
                function.OutputUnit = this.Copy();
            }
            else
            {
                throw new ConversionException(this, function);
            }
        }


        public override bool CanConvertTo(Unit otherUnit)
        {
            // Only the two temperature units count as targets.
            return otherUnit is Temperature;
        }

        public override string Description()
        {
            return "Temperature";
        }
    }

    /// <inheritdoc />
    public class DegreesCelsius : Temperature
    {
        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.Celsius;
        }
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            if (previousUnit == Unit.Kelvin)
                return value +  Constant.AbsoluteZeroInDegreesCelsius;

            throw new ConversionException(this, previousUnit);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "°C";
        }
    }

    /// <inheritdoc />
    public class Kelvin : Temperature
    {
        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.Kelvin;
        }
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            if (previousUnit == Unit.Celsius)
                return value - Constant.AbsoluteZeroInDegreesCelsius;

            throw new ConversionException(this, previousUnit);
        }
        /// <inheritdoc />
        public override string ToString()
        {
            return "K";
        }
    }
}
