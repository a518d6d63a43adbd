using System;
using DortaTo;
using SelteTia;
using RalleLin.MathFunctions;

namespace RalleLin
{
	/// <summary>
	/// An Y-range unit in percent
	/// </summary>
	public class Percent : FractionUnit
	{
		/// <summary>
		/// The derivative of a percentage is in percentage points, not percent.
		/// </summary>
		public override Unit Differentiate()
		{
			return new PercentagePoints();
		}

		protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
		{
			// Intensity 0.5 gives 50; log 0 gives 100.
			if (previousUnit == intensity)
				return 100 * value;
			if (previousUnit == logIntensity ||
			    previousUnit == dB)
				return 100 * Math.Pow(10, value);
			
			throw new ConversionException(this, previousUnit);
		}

		protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
		{
			if (spectrum.YAxisUnit == (Int32) this)
			{
				return;
			}
			
			if (spectrum.YAxisUnit == noUnit)	
			{
				// The no-unit case is handled by the base helper, not by relabelling here.
				ConvertSpectrumFromNoUnit(spectrum);
			}
			else if (spectrum.YAxisUnit == intensity)
			{
				LibraryMath math = new LibraryMath();
				if (math.MultiplyScalar(spectrum, 100).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32)this;
			}
			else if (spectrum.YAxisUnit == logIntensity ||
				 spectrum.YAxisUnit == dB)
			{
				LibraryMath math = new LibraryMath();
				// The power of ten comes first and the scale by 100 second; swapping them would
				// take 10^(100x).
				if (math.PowSpectrum(spectrum, 10).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				if (math.MultiplyScalar(spectrum, 100).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32)this;
			}
			else
			{
				throw new ConversionException(this, spectrum);
			}
		}

		public override void ConvertFunctionTo(IFunction function)
		{
			// The check compares the unit code, not Equals as the other fraction units do.
			if (function.OutputUnit == (Int32) this)
			{
				return;
			}
			if (function.OutputUnit == intensity)
			{
				function.function = new Multiplication(function.function, new Scalar(100));
				function.OutputUnit = Copy();
			}
			else if (function.OutputUnit == logIntensity || 
					function.OutputUnit == dB)
			{
				function.function = new Multiplication(new Pow10(function.function), new Scalar(100));
				function.OutputUnit = Copy();
			}
			else
			{
				throw new ConversionException(this, function);
			}
		}

		/// <summary>
		/// Convert the Unit to its corresponding Int32 value
		/// </summary>
		/// <returns>The Int32 value describing this Unit</returns>
		public override Int32 ToInt()
		{
			return Unit.percent;
		}

		/// <summary>
		/// Return a string representation of this unit (suitable
		/// for axis labeling)
		/// </summary>
		/// <returns>A string representation of this unit</returns>
		public override String ToString() 
		{
			return "%";
		}

		/// <summary>
		/// A full description of this unit
		/// </summary>
		/// <returns>A string describing this unit</returns>
		public override String Description() 
		{
			return "Percentage";
		}
	}
}
