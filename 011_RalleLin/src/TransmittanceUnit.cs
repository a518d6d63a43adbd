using System;

namespace RalleLin
{
	/// <summary>
	/// An transmittance (fraction) unit for axes
	/// </summary>
	public class TransmittanceUnit : YAxisUnit
	{
		/// <summary>
		/// Gives the code and label only; no conversions are defined here.
		/// </summary>
		public override Int32 ToInt()
		{
			return Unit.transmittance;
		}

		public override String ToString() 
		{
			return "Transmittance";
		}
	}
}
