using System;

namespace RalleLin
{
	/// <summary>
	/// An index unit
	/// </summary>
	public class IndexUnit : XAxisUnit
	{
		/// <summary>
		/// A fixed code of 7; it is stored through ToInt, so it must stay stable.
		/// </summary>
		public override Int32 ToInt()
		{
			return 7;
		}

		/// <summary>
		/// Determine whether a conversion to the other unit is possible
		/// </summary>
		/// <param name="otherUnit">The other unit</param>
		/// <returns>Whether the conversion is possible</returns>
		public override bool CanConvertTo(Unit otherUnit)
		{
			// Indices cannot be mapped to physical units, so every conversion is refused.
			return false; // No direct conversion possible
		}

		public override String ToString() 
		{
			return "Index";
		}

		public override String Description()
		{
			return "Index";
		}
	}
}
