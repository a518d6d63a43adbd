/*
 * Expresses a Y value as the base-10 logarithm of a fractional intensity, converting values,
 * spectra and function trees from intensity, percent, dB or log intensity. Sources in dB or log
 * intensity are treated as already on this scale and pass through unchanged. Intensity is logged
 * directly, while percent is first scaled by 0.01, so 100 % maps to log10(1) = 0. Unsupported
 * sources raise ConversionException, and IntensityUnit is the paired linear unit.
 */
using System;
using DortaTo;
using SelteTia;
using RalleLin.MathFunctions;

namespace RalleLin
{
	/// <summary>
	/// A logarithmic intensity unit utilizing the fraction style range (i.e. 1=100%)
	/// </summary>
	public class LogIntensityUnit : FractionUnit
	{
		/// <summary>
		/// Convert the Unit to its corresponding Int32 value
		/// </summary>
		/// <returns>The Int32 value describing this Unit</returns>
		public override Int32 ToInt()
		{
			return Unit.logIntensity;
		}

		protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
		{
			if (previousUnit == dB || previousUnit == logIntensity)
			{
				return value;
			}
			if (previousUnit == intensity)
			{
				if (value <= 0.0) 
				{
					return 0.0;
				}
				return Math.Log10(value);
			}
			if (previousUnit == percent)
			{
				// For example, 50 % becomes log10(0.5), about -0.301, while 0 % or below returns
				// 0.0 instead of an infinite or undefined logarithm.
				if (value <= 0.0) 
				{
					return 0.0;
				}
				return Math.Log10(0.01 * value);
			}
			
			throw new ConversionException(this, previousUnit);
		}

		protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
		{
			// Spectra already in this unit, with no unit, in dB or in log intensity are only
			// relabelled, and their values are left untouched.
			if (spectrum.YAxisUnit == (Int32) this ||
			    Unit.IsNoUnit(spectrum.YAxisUnit) ||
			    spectrum.YAxisUnit == dB ||
			    spectrum.YAxisUnit == logIntensity)
			{
				spectrum.YAxisUnit = (Int32) this;
			}
			else if (spectrum.YAxisUnit == intensity)
			{
				LibraryMath math = new LibraryMath();
				if (math.SpectrumUnaryMath(spectrum, SpectrumMathOperator.MATH_LOG10).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32) this;
			}
			else if (spectrum.YAxisUnit == percent)
			{
				LibraryMath math = new LibraryMath();
				// The 0.01 scaling has to come before the logarithm, because log10(0.01·x) is not
				// the same as 0.01·log10(x).
				if (math.MultiplyScalar(spectrum, 0.01f).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				if (math.SpectrumUnaryMath(spectrum, SpectrumMathOperator.MATH_LOG10).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32) this;
			}
			else
			{
				throw new ConversionException(this, spectrum);
			}
		}

		public override void ConvertFunctionTo(IFunction function)
		{
			if (function.OutputUnit == dB || 
				 function.OutputUnit == logIntensity)
			{
				function.OutputUnit = Copy();
				return;
			}
			if (function.OutputUnit == intensity)
			{
				function.function = new Log10(function.function);
				function.OutputUnit = Copy();
			}
			else if (function.OutputUnit == percent)
			{
				function.function = new Log10(new Multiplication(function.function, new Scalar(0.01)));
				function.OutputUnit = Copy();
			}
			else
			{
				throw new ConversionException(this, function);
			}
		}
		
		public override bool IsLinear()
		{
			return false;
		}

		public override Unit GetEquivalentLinearUnit()
		{
			return new IntensityUnit();
		}

		public override String ToString() 
		{
			return "Log. Intensity";
		}
	}
}
