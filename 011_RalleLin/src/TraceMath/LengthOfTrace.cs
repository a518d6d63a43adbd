/*
 * Yields the number of points in the input's displayed spectrum as a unitless scalar, and reports
 * itself as a scalar rather than any kind of trace.
 */
using RalleLin.Data;


namespace RalleLin.TraceMath
{
	/// <summary>
	/// Number of data points of a trace.
	/// </summary>
	public sealed class LengthOfTrace : UnaryOperatorOnISpectrum
	{
		#region Constructors

		/// <summary>
		/// Called by Parser
		/// </summary>
		public LengthOfTrace()
		{
		}
		public override string Name
		{
			get { return "Length"; }
		}
		public override object GetValue()
		{
			return m_scalarResult;
		}
		public override bool IsFunction
		{
			get { return false; }
		}
		public override bool IsSpectrum
		{
			get { return false; }
		}
		public override bool IsInterferogram
		{
			get { return false; }
		}
		public override bool IsRawSpectrum
		{
			get { return false; }
		}
		public override bool IsRawInterferogram
		{
			get { return false; }
		}
		public override bool IsScalar
		{
			get { return true; }
		}
		#endregion Constructors

		protected override void DoMathWithArrayInput()
		{
			// The count comes from the displayed spectrum, and GetValue returns it.
			var input = this.GetInputAsArray().GetDisplayedSpectrum();
			m_scalarResult = new PhysicalValue(input.Length, new NoUnit());
		}
	}
}
