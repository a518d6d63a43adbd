/*
 * Intensity as a plain fraction, converted from dB, log intensity or percent. Logarithmic sources
 * are raised as 10^value and percent is scaled by 0.01. The same two rules apply to single values,
 * to every point of a spectrum through the math library, and to function outputs wrapped in Pow10
 * or a multiplication.
 */
using System;
using DortaTo;
using SelteTia;
using RalleLin.MathFunctions;

namespace RalleLin
{
	/// <summary>
	/// A class the represent intensity as a fraction percentage
	/// </summary>
	public class IntensityUnit : FractionUnit
	{
		/// <summary>
		/// Return the Int32 representation of this unit
		/// </summary>
		/// <returns>The Int32 representation</returns>
		public override Int32 ToInt()
		{
			return Unit.intensity;
		}

		protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
		{
			// Both dB and log intensity go through the same 10^value, so 2 becomes 100; a percent
			// value of 50 becomes 0.5.
			if (previousUnit == Unit.dB || previousUnit == Unit.logIntensity)
			{
				return Math.Pow(10.0, value);
			}
			if (previousUnit == percent)
			{
				return 0.01 * value;
			}
			
			throw new ConversionException(this, previousUnit);
		}

		protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
		{
			// The spectrum keeps its y unit as an integer, hence the explicit cast when comparing
			// and assigning.
			if (spectrum.YAxisUnit == (Int32) this)
			{
				return;
			}

			if (spectrum.YAxisUnit == noUnit)
			{
				spectrum.YAxisUnit = (Int32) this;
			}
			else if (spectrum.YAxisUnit == dB ||
			         spectrum.YAxisUnit == logIntensity)
			{
				LibraryMath math = new LibraryMath();
				if (math.PowSpectrum(spectrum, 10.0).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32) this;
			}
			else if (spectrum.YAxisUnit == percent)
			{
				LibraryMath math = new LibraryMath();
				// The factor is passed as float to the library, and the label changes only after
				// the scaling has succeeded.
				if (math.MultiplyScalar(spectrum, 0.01f).Failure)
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
			if (Equals(function.OutputUnit))
			{
				return;
			}

			if (function.OutputUnit == dB || 
			    function.OutputUnit == logIntensity)
			{
				function.function = new Pow10(function.function);
				function.OutputUnit = Copy();
			}
			else if (function.OutputUnit == percent)
			{
				function.function = new Multiplication(function.function, new Scalar(0.01));
				function.OutputUnit = Copy();
			}
			else
			{
				throw new ConversionException(this, function);
			}
		}

		public override Unit GetEquivalentLogUnit()
		{
			return new LogIntensityUnit();
		}

		public override String ToString() 
		{
			return "Intensity";
		}
	}
}
