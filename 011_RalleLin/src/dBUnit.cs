using System;

namespace RalleLin
{
	/// <summary>
	/// A logarithmic (dB) Y-Axis unit (e.g., used for spectra)
	/// </summary>
	public class dBUnit : LogIntensityUnit
	{
		/// <summary>
		/// Return the Int32 representation of this unit
		/// </summary>
		/// <returns>The Int32 representation</returns>
		public override Int32 ToInt()
		{
			// Inherits the conversions of LogIntensityUnit, so dB values here are handled as
			// base-10 logs of intensity.
			return dB;
		}

		/// <summary>
		/// Return a string representation of this unit (suitable
		/// for axis labeling)
		/// </summary>
		/// <returns>A string representation of this unit</returns>
		public override String ToString() 
		{
			return "dB";
		}

		/// <summary>
		/// A full description of this unit
		/// </summary>
		/// <returns>A string describing this unit</returns>
		public override String Description()
		{
			// Described as a difference because values in dB are relative, not absolute levels.
			return "Difference";
		}
	}
}
