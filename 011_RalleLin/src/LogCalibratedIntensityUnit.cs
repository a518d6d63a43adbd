using System;

namespace RalleLin
{
	/// <summary>
	/// A logarithmic intensity unit utilizing the fraction style range (i.e. 1=100%)
	/// </summary>
	public class LogCalibratedIntensityUnit : CalibratedFractionUnit
	{
		/// <summary>
		/// Convert the Unit to its corresponding Int32 value
		/// </summary>
		/// <returns>The Int32 value describing this Unit</returns>
		public override Int32 ToInt()
		{
			// Shares the conversion logic of CalibratedFractionUnit; only the identity values
			// differ.
			return Unit.calibratedLogIntensity;
		}

		public override bool IsLinear()
		{
			return false;
		}

		public override Unit GetEquivalentLinearUnit()
		{
			return new CalibratedIntensityUnit();
		}

		public override String ToString() 
		{
			return "Log. Cal. Intensity";
		}
	}
}
