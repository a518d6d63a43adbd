using System;
using DortaTo;
using SelteTia;
using RalleLin.MathFunctions;

namespace RalleLin
{
	/// <summary>
	/// A `no unit` Y-unit
	/// </summary>
	public class NoUnit : YAxisUnit
	{
		// This unit is just there as a placeholder
		// or a default value where no valid unit is present.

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
			// Only log units are undone, with 10^value; any other unit is passed through with its
			// value unchanged and no error.
			if (previousUnit.Equals(this))
				return value;
			if (logUnit == previousUnit)
				return Math.Pow(10, value);

			// Unsupported conversion - we just return the same value
			return value;
		}

		/// <summary>
		/// Convert the numeric value from the previous unit to the current one
		/// </summary>
		/// <param name="value">The value to convert</param>
		/// <param name="previousUnit">The previous unit</param>
		/// <param name="atmosphere">The atmosphere the conversion is taking place in</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>The new value</returns>
		public override double ConvertValueTo(Double value, Unit previousUnit,
			AtmosphericEnvironment atmosphere,
			double excitationWavelength)
		{
			return ConvertValueTo(value, previousUnit, excitationWavelength);
		}

		/// <summary>
		/// Convert the spectrum values from the current unit to the new unit
		/// (the new unit is usually obtained in another manner)
		/// </summary>
		/// <param name="spectrum">The spectrum to convert</param>
		protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
		{
			// mW and mWNorm are relabelled to no unit, and their data is left as it is.
			if (spectrum.YAxisUnit == (Int32) this ||
			    spectrum.YAxisUnit == mW ||
			    spectrum.YAxisUnit == mWNorm)
			{
				// Already in the wanted Unit - do nothing
				spectrum.YAxisUnit = (Int32) this;
			}
			else
			{
				if (spectrum.YAxisUnit == logUnit)
				{
					// One of the Log Units
					LibraryMath math = new LibraryMath();
					if (math.PowSpectrum(spectrum, 10).Failure)
					{
						throw new ConversionException(this, spectrum);
					}
					// After undoing the log the tag is set to 0, which is the ToInt value of this
					// unit.
					spectrum.YAxisUnit = noUnit;
				}
				else
				{
					// Any other unit is relabelled without converting the data, so the values stay
					// in the old scale.
					spectrum.YAxisUnit = (Int32) this;
				}
			}
		}

		/// <summary>
		/// Convert the IFunction values from the current unit to the new unit
		/// </summary>
		/// <param name="function">The IFunction</param>
		public override void ConvertFunctionTo(IFunction function)
		{
			if (function.OutputUnit == (Int32) this ||
			    function.OutputUnit == mW ||
			    function.OutputUnit == mWNorm)
			{
				// Already in the wanted Unit - do nothing
				return;
			}

			if (function.OutputUnit == logUnit)
			{
				// One of the Log Units
				function.function = new Pow10(function.function);
				function.OutputUnit = Copy();
			}
			else if (function.OutputUnit == dBm ||
			         function.OutputUnit == dBmNorm)
			{
				// Power unit
				function.function = new Pow10(new Multiplication(function.function, new Scalar(0.1)));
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
			// 0 is the "no unit" code that other units check for with YAxisUnit == noUnit.
			return noUnit;
		}

		/// <summary>
		/// Get the corresponding logarithmic Y unit
		/// </summary>
		/// <returns>The corresponding logarithmic Y unit</returns>
		public override Unit GetEquivalentLogUnit()
		{
			// The log unit keeps this unit as its linear equivalent, so the conversion can go
			// back.
			return new LogarithmicUnit(this);
		}

		/// <summary>
		/// Return a string representation of this unit (suitable
		/// for axis labeling)
		/// </summary>
		/// <returns>A string representation of this unit</returns>
		public override String ToString()
		{
			return "-";
		}

		/// <summary>
		/// A full description of this unit
		/// </summary>
		/// <returns>A string describing this unit</returns>
		public override String Description()
		{
			return "No unit";
		}
	}
}
