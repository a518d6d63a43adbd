using System;

namespace RalleLin
{
	/// <summary>
	/// A calibrated percentage style intensity
	/// </summary>
	public class CalibratedIntensityUnit : CalibratedFractionUnit
	{
		/// <summary>
		/// Convert the Unit to its corresponding Int32 value
		/// </summary>
		/// <returns>The Int32 value describing this Unit</returns>
		public override Int32 ToInt()
		{
			return Unit.calibratedIntensity;
		}

		public override Unit GetEquivalentLogUnit()
		{
			return new LogCalibratedIntensityUnit();
		}

		public override String ToString() 
		{
			return "Cal. Intensity";
		}

		public override String Description() 
		{
			return "Calibrated Intensity";
		}
	}
}
