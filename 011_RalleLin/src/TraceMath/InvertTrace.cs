/*
 * Computes the reciprocal of a scalar, a function or an array term.
 */
using SelteTia;
using RalleLin.Data;


namespace RalleLin.TraceMath
{
	/// <summary>
	/// Inversion of a term.
	/// </summary>
	public sealed class InvertTrace : UnaryOperator
	{
		#region Constructors

		/// <summary>
		/// Called by Parser
		/// </summary>
		public InvertTrace()
		{
		}
		public override string Name
		{
			get { return "Invert"; }
		}
		#endregion Constructors

		protected override void DoMathWithScalarInput()
		{
			PhysicalValue val = (PhysicalValue)input.GetValue();
			// Double division, so a value of 0 gives infinity; the unit becomes Unit.unknownY.
			m_scalarResult = new PhysicalValue(1 / val.value, Unit.unknownY);
		}
		protected override void DoMathWithFunctionInput()
		{
			var f = PrepareOutputFunction();
			// For a logarithmic y unit the inverse is a negation, since log(1/x) = -log(x).
			// Otherwise it is 1 divided by the function.
			if (UnitProperties.IsLogUnit(f.GetYAxisUnit()))
			{
				f.SetFunction(new DortaTo.Multiplication(new DortaTo.Scalar(-1.0), f.GetDisplayedFunction()));
			}
			else
			{
				f.SetFunction(new DortaTo.Division(new DortaTo.Scalar(1.0), f.GetDisplayedFunction()));
			}
		}
		protected override void DoMathWithArrayInput()
		{
			var res = MathLib.InvertSpectrum(GetOutputSpectrum());
			this.CheckResultForFailure(res);
		}
	}
}
