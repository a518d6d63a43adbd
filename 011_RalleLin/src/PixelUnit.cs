using System;

namespace RalleLin
{
	/// <summary>
	/// An pixel unit
	/// </summary>
	public class PixelUnit : XAxisUnit
	{
		public override Int32 ToInt()
		{
			// A fixed code of 9; it is stored through ToInt, so it must stay stable.
			return 9;
		}

		/// <summary>
		/// Determine whether a conversion to the other unit is possible
		/// </summary>
		/// <param name="otherUnit">The other unit</param>
		/// <returns>Whether the conversion is possible</returns>
		public override bool CanConvertTo(Unit otherUnit)
		{
			// Pixel positions have no mapping to physical units here, so every conversion is
			// refused.
			return false; // No direct conversion possible
		}

		public override String ToString() 
		{
			return "Pixel";
		}

		public override String Description()
		{
			return "Pixel number";
		}
	}
}
