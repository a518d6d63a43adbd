/*
 * Keeps a running per-point maximum. When AreComparable accepts the pair, each new array is merged
 * into the current output with MathLib.MaxSpectrum. Otherwise the new array replaces the output
 * and the hold restarts.
 */
using System;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// Holds the maximum of the incoming data.
	/// </summary>
	public abstract class Maximum : Comparison
	{
		#region Constructors

		/// <summary>
		/// Called by Parser
		/// </summary>
		protected Maximum()
		{
		}

		public override string Name
		{
			get { return "MaxHold"; }
		}
		protected override void DoMath(TraceDataWithArray newData)
		{
			var maxData = this.operationOutput.GetData() as TraceDataWithArray;
			if (this.AreComparable(maxData, newData))
			{
				var res = MathLib.MaxSpectrum(GetRawSpectrum(maxData), GetRawSpectrum(newData));
				this.CheckResultForFailure(res);
			}
			else
			{
				this.CopyDataToOutput(newData);
			}
		}
		#endregion Constructors
	}
}
