/*
 * Linear counts and their base-10 logarithm as y-axis units, converting single values, whole
 * spectra and function outputs in both directions. Counts turns log counts back into counts by
 * raising 10 to each value. It does this through Math.Pow for numbers, the library's PowSpectrum
 * for spectra and a Pow10 node for functions. LogCounts goes the other way with Math.Log10,
 * LogSpectrum and a Log10 node. Each class names its partner through GetEquivalentLogUnit or
 * GetEquivalentLinearUnit, and a unitless spectrum is only relabelled.
 */
using System;
using SelteTia;
using DortaTo;
using RalleLin.MathFunctions;

namespace RalleLin
{
    /// <summary>
    /// A Counts represents a count unit used in y-axis of a spectrum
    /// </summary>
    /// 
    /// <seealso cref="YAxisUnit" />
    /// 
    public class Counts : YAxisUnit
    {
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            if (previousUnit == logCounts)
            {
                // A log value of 2 gives 10² = 100 counts.
                return Math.Pow(10, value);
            }

            throw new ConversionException(this, previousUnit);
        }

        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            // The spectrum stores its unit as an integer code, so it is compared with this unit's
            // code.
            if (spectrum.YAxisUnit == ToInt())
            {
                return;
            }

            if (spectrum.YAxisUnit == Unit.noUnit)
            {
                spectrum.YAxisUnit = this;
            }
            else if (spectrum.YAxisUnit == logCounts)
            {
                // Raises 10 to each spectrum value; on failure the label stays unchanged and
                // ConversionException is thrown.
                if (new LibraryMath().PowSpectrum(spectrum, 10).Failure)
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
            if (function.OutputUnit == ToInt())
            {
                // Unlike the other branches, an output already in counts still gets a fresh copy
                // of this unit as its label, with the expression untouched.
                function.OutputUnit = this.Copy();
            } 
            else if (function.OutputUnit == logCounts)
            {
                // The old expression becomes the exponent, so an output of 3 now yields 1000.
                function.function = new Pow10(function.function);
                function.OutputUnit = this.Copy();
            }
            else
            {
                throw new ConversionException(this, function);
            }
        }

        /// <inheritdoc />
        public override Unit GetEquivalentLogUnit()
        {
            return new LogCounts();
        }

        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.counts;
        }

        public override bool CanConvertTo(Unit otherUnit)
        {
            // Only counts and log counts are accepted as targets.
            return otherUnit is Counts || otherUnit is LogCounts;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "Counts";
        }
    }

    /// <summary>
    /// A LogCounts represents a log count unit used in y-axis of a spectrum
    /// </summary>
    /// 
    /// <seealso cref="YAxisUnit" />
    /// 
    public class LogCounts : YAxisUnit
    {
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            if (previousUnit == counts)
            {
                // Zero and negative counts have no logarithm, so they map to 0 instead of NaN or
                // negative infinity; as a result 0 counts and 1 count both read 0.
                if (value <= 0)
                {
                    return 0;
                }
                else
                {
                    return Math.Log10(value);
                }
            }

            throw new ConversionException(this, previousUnit);
        }

        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.YAxisUnit == ToInt())
            {
                return;
            }

            if (spectrum.YAxisUnit == Unit.noUnit)
            {
                spectrum.YAxisUnit = this;
            }
            else if (spectrum.YAxisUnit == counts)
            {
                // Takes the base-10 logarithm of each spectrum value through the library; the
                // clamp above applies only to single values.
                if (new LibraryMath().LogSpectrum(spectrum, 10).Failure)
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
            if (function.OutputUnit == ToInt())
            {
                function.OutputUnit = this.Copy();
            }
            else if (function.OutputUnit == counts)
            {
                // Wraps the old expression in a base-10 logarithm, so an output of 1000 becomes 3.
                function.function = new Log10(function.function);
                function.OutputUnit = this.Copy();
            }
            else
            {
                throw new ConversionException(this, function);
            }
        }
        /// <inheritdoc />
        public override bool IsLinear()
        {
            // Marks this scale as logarithmic; its linear partner is Counts.
            return false;
        }

        /// <inheritdoc />
        public override Unit GetEquivalentLinearUnit()
        {
            return new Counts();
        }
        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.logCounts;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "Log. Counts";
        }
        
    }
}
