using System;

namespace RalleLin
{
	/// <summary>
	/// A unit representing that the mixed units appear in the objects measured, i.e., no
	/// real unit to represent the object as a whole.
	/// </summary>
	public class MixedUnits : Unit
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
			// The value is passed through without any change, since mixed data has no single
			// scale.
			return value;
		}

		/// <summary>
		/// Determine whether a conversion to the other unit is possible
		/// </summary>
		/// <param name="otherUnit">The other unit</param>
		/// <returns>Whether the conversion is possible</returns>
		public override bool CanConvertTo(Unit otherUnit)
		{
			// Reports false for every target, so XAxisRange comparisons with this unit throw
			// ArgumentException.
			return false; // We can never convert mixed units
		}

		/// <summary>
		/// Convert the Unit to its corresponding Int32 value
		/// </summary>
		/// <returns>The Int32 value describing this Unit</returns>
		public override Int32 ToInt()
		{
			return mixedUnits;
		}

		/// <summary>
		/// Return a string representation of this unit (suitable
		/// for axis labeling)
		/// </summary>
		/// <returns>A string representation of this unit</returns>
		public override String ToString()
		{
			return "Mixed Units";
		}
	}
}
