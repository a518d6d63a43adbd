using System;

namespace RalleLin
{
	/// <summary>
	/// An Y-axis unit in percent points
	/// </summary>
	public class PercentagePoints : YAxisUnit
	{
		/// <summary>
		/// No conversions are defined here; this unit only comes from Percent.Differentiate.
		/// </summary>
		public override Int32 ToInt()
		{
			return Unit.percentagePoints;
		}

		public override String ToString() 
		{
			return "pp";
		}

		public override String Description()
		{
			return "Percentage Points";
		}
	}
}
