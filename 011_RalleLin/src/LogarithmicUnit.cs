using System;
using DortaTo;
using SelteTia;
using RalleLin.MathFunctions;

namespace RalleLin
{
	/// <summary>
	/// A logarithmic Y-unit
	/// </summary>
	public class LogarithmicUnit : YAxisUnit
	{
		/// <summary>
		/// The corresponding linear (physical) unit
		/// </summary>
		private Unit _linearEquivalent;

		public LogarithmicUnit()
		{
		}

		/// <summary>
		/// A null linear equivalent is allowed; GetEquivalentLinearUnit then falls back to NoUnit.
		/// </summary>
		public LogarithmicUnit(Unit linearEquivalent)
		{
			if (linearEquivalent != null && !linearEquivalent.IsLinear())
				throw new ArgumentException("The linear equivalent to LogarithmicUnit must be linear.",
				                            "linearEquivalent");
			_linearEquivalent = linearEquivalent;
		}

		/// <summary>
		/// Convert the numeric value from the previous unit to the current one
		/// </summary>
		/// <param name="value">The value to convert</param>
		/// <param name="previousUnit">The previous unit</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>The new value</returns>
		public override double ConvertValueTo(Double value, Unit previousUnit,
			double excitationWavelength)
		{
			// Every other source unit takes a plain log10, with zero or below giving 0.0; there is
			// no exception for unsupported units.
			if (previousUnit.Equals(this)) return value;
			return value <= 0.0 ? 0.0 : Math.Log10(value);
		}

		/// <summary>
		/// Convert the spectrum values from the current unit to the new unit
		/// (the new unit is usually obtained in another manner)
		/// </summary>
		/// <param name="spectrum">The spectrum to convert</param>
		protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
		{
 			// dBm and dBmNorm are taken as already logarithmic and are left unchanged, without
 			// relabelling.
 			if (spectrum.YAxisUnit == (Int32) this ||
 			    spectrum.YAxisUnit == dBm ||
 			    spectrum.YAxisUnit == dBmNorm)
			{
				// Already in the wanted Unit - do nothing
				return;
			}
			if (spectrum.YAxisUnit == mW)
			{
				// Power unit
				if (UnitConvertor.ConvertSpectrumTodBm(spectrum, false).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32) this;
			}
			else if (spectrum.YAxisUnit == mWNorm)
			{
				// Normalized power unit
				if (UnitConvertor.ConvertSpectrumTodBm(spectrum, true).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32) this;
			}
			else
			{
				// All other cases use a simple functional mapping
				LibraryMath math = new LibraryMath();
				// Any other unit, including none, gets a plain base-10 log.
				if (math.LogSpectrum(spectrum, 10.0).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32) this;
			}
		}

		/// <summary>
		/// Convert the IFunction values from the current unit to the new unit
		/// </summary>
		/// <param name="function">The MathFunction</param>
		public override void ConvertFunctionTo(IFunction function)
		{
			if (function.OutputUnit == (Int32) this ||
			    function.OutputUnit == dBm ||
			    function.OutputUnit == dBmNorm)
			{
				return;
			}

			// An output unit of 0 (no unit) gets a plain Log10 with no scaling.
			if (function.OutputUnit == noUnit)
			{
				function.function = new Log10(function.function);
				function.OutputUnit = Copy();
			}
			else if (function.OutputUnit == mW ||
			         function.OutputUnit == mWNorm)
			{
				// Power unit
				function.function = new Multiplication(new Log10(function.function), new Scalar(10.0));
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
			return logUnit;
		}

		/// <summary>
		/// Tells if the value is linear or not. Log units are not but
		/// linear units are.
		/// </summary>
		/// <returns>Whether the value is linear or not</returns>
		public override bool IsLinear()
		{
			return false;
		}

		/// <summary>
		/// Returns the equivalent linear unit 
		/// </summary>
		public override Unit GetEquivalentLinearUnit()
		{
			// A log unit made without a linear equivalent reports NoUnit.
			if (null == _linearEquivalent)
			{
				return new NoUnit();
			}
			return _linearEquivalent;
		}

		/// <summary>
		/// Convert the Unit to its corresponding String value
		/// </summary>
		/// <returns>The String value describing this Unit</returns>
		public override String ToString()
		{
			return "Log Units";
		}
	}
}
