/*
 * Update option named Fixed. It reports itself as never directly updated, whichever device serial
 * and channel is asked about, and has nothing to check.
 */
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// Summary description for Fix.
	/// </summary>
	public sealed class Fix : SpecialUpdateOption
	{
		#region Constructors

		/// <summary>
		/// Called by Parser
		/// </summary>
		public Fix()
		{
		}
		public override string Name
		{
			get { return "Fixed"; }
		}
		public override string ParsableString()
		{
			return "Fixed";
		}
		public override string CompactDescription()
		{
			return this.Name;
		}
		public override string FullDescription()
		{
			return "fixed";
		}
		public override bool IsDirectlyUpdated()
		{
			return false;
		}
		public override bool IsDirectlyUpdated(string serial, ushort channelIndex)
		{
			return false;
		}
		#endregion Constructors

		protected override void CheckParameters()
		{
		}
	}
}
