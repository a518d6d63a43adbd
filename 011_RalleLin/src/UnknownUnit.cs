using System;

namespace RalleLin
{
	/// <summary>
	/// A Y unit that is unknown - i.e., the data may carry multiple units
	/// and/or return an error on the unit when requested
	/// </summary>
	public class UnknownUnit : YAxisUnit
	{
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
			// The value is passed through unchanged whatever the source unit, even though
			// CanConvertTo reports false.
			return value; // Just return a chuck of data, we don't know what it is...
		}

		/// <summary>
		/// Determine whether a conversion to the other unit is possible
		/// </summary>
		/// <param name="otherUnit">The other unit</param>
		/// <returns>Whether the conversion is possible</returns>
		public override bool CanConvertTo(Unit otherUnit)
		{
			// Reports false for every target, including another UnknownUnit.
			return false; // We can never convert an unknown unit
		}

		/// <summary>
		/// Convert the Unit to its corresponding Int32 value
		/// </summary>
		/// <returns>The Int32 value describing this Unit</returns>
		public override Int32 ToInt()
		{
			return unknownY;
		}

		/// <summary>
		/// Get the corresponding logarithmic Y unit
		/// </summary>
		/// <returns>The corresponding logarithmic Y unit</returns>
		public override Unit GetEquivalentLogUnit()
		{
			// Lets unknown data still be shown on a log scale, with UnknownUnit kept as the linear
			// equivalent.
			return new LogarithmicUnit(this);
		}

		/// <summary>
		/// Return a string representation of this unit (suitable
		/// for axis labeling)
		/// </summary>
		/// <returns>A string representation of this unit</returns>
		public override String ToString()
		{
			return "Unknown unit";
		}
	}
}
