/*
 * Angle units for spectrum y values, radians and degrees, that convert plain numbers, whole
 * spectra and function outputs into each other. Each concrete class supplies only its value
 * conversion from the other angle unit. The shared base turns that conversion into one scale
 * factor. It applies the factor either to every spectrum point through the math library or by
 * wrapping the function in a multiplication. A source with no unit is only relabelled, and any
 * non-angle source throws ConversionException.
 */
using System;
using SelteTia;
using DortaTo;
using RalleLin.MathFunctions;

namespace RalleLin
{
    /// <summary>
    /// A AngleUnit represents a angle unit
    /// </summary>
    /// 
    /// <seealso cref="YAxisUnit" />
    public abstract class AngleUnit : YAxisUnit
    {
        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.YAxisUnit == this)
            {
                return;
            }

            // A unitless spectrum only takes this label; its values are left as they are.
            if (spectrum.YAxisUnit == Unit.noUnit)
            {
                spectrum.YAxisUnit = this;
                return;
            }

            if (spectrum.YAxisUnit == Unit.degrees || spectrum.YAxisUnit == Unit.radians)
            {

                var underlyingUnit = (Unit)spectrum.YAxisUnit;
                // The factor is what one source unit is worth in this unit: for a degrees spectrum
                // headed to radians, ConvertValueToImpl gives 1 × π / 180 ≈ 0.01745. Neither angle
                // conversion reads the wavelength argument.
                var scalar = ConvertValueTo(1.0, underlyingUnit, double.MaxValue);
                // The factor is narrowed to float for the library call, and the label changes only
                // after the scaling has succeeded.
                if (new LibraryMath().MultiplyScalar(spectrum, (float)scalar).Failure)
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
            if (this.Equals(function.OutputUnit))
            {
                // nothing to do
                return;
            }

            if (function.OutputUnit == Unit.degrees || function.OutputUnit == Unit.radians)
            {
                var underlyingUnit = (Unit)function.OutputUnit.ToInt();
                double scalar = ConvertValueTo(1.0, underlyingUnit, double.MaxValue);
                // Wraps the existing expression instead of replacing it, so the output becomes old
                // output × factor; degrees to radians gives f(x) × 0.01745.
                function.function = new Multiplication(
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
            return otherUnit is AngleUnit;
        }

        public override string Description()
        {
            return "Angle";
        }
    }

    /// <inheritdoc />
    public class RadiansAngle : AngleUnit
    {
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            // Only degrees are accepted as a source; 90 becomes π / 2 ≈ 1.5708.
            if (previousUnit == degrees)
                return value * Math.PI / 180.0;

            throw new ConversionException(this, previousUnit);
        }

        /// <inheritdoc />
        public override int ToInt()
        {
            return radians;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "rad";
        }
    }

    /// <inheritdoc />
    public class DegreesAngle : AngleUnit
    {
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            // Only radians are accepted as a source; 1.5708 becomes about 90.
            if (previousUnit == radians)
                return value * 180.0 / Math.PI;

            throw new ConversionException(this, previousUnit);
        }

        /// <inheritdoc />
        public override int ToInt()
        {
            return degrees;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "deg";
        }
    }
}
