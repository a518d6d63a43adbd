/*
 * Applies the exponential function to a scalar, a function trace or an array trace.
 */
using System;
using System.Globalization;
using SelteTia;
using RalleLin.Data;


namespace RalleLin.TraceMath
{
	/// <summary>
	/// Exponential function of a term.
	/// </summary>
	public sealed class Exp : UnaryOperator
	{
		#region Constructors

		/// <summary>
		/// Called by Parser
		/// </summary>
		public Exp()
		{
		}


		public override string Name
		{
			get { return "Exp"; }
		}
		public override string FullDescription()
		{
			return string.Format(CultureInfo.InvariantCulture, "the exponent of {0:S}", input.FullDescription());
		}	
		#endregion Constructors

		protected override void DoMathWithScalarInput()
		{
			PhysicalValue val = (PhysicalValue)input.GetValue();
			// The result has no unit, whatever unit the input had.
			m_scalarResult = new PhysicalValue(Math.Exp(val.value), new NoUnit());
		}

		protected override void DoMathWithFunctionInput()
		{
			// The output function is rebuilt as exp of its displayed function and marked unitless.
			var f = PrepareOutputFunction();
			f.SetFunction(new DortaTo.Exp(f.GetDisplayedFunction()));
			f.ReinterpretYAxisUnit(new NoUnit());
		}

		protected override void DoMathWithArrayInput()
		{
			// Applied in place on the output spectrum; here the y unit is left as it is.
			var output = this.GetOutputSpectrum();
			var res = MathLib.SpectrumUnaryMath(output, SpectrumMathOperator.SpectrumMathOperatorExp);
			this.CheckResultForFailure(res);
		}
	}
}
