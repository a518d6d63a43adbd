/*
 * Takes the logarithm of a scalar, a function or an array term to a settable base, 10 unless
 * changed. A base within 1E-6 of 10 or of e is written as Log10(...) or Ln(...). Any other base is
 * written as Log(base, ...).
 */
using System;
using SelteTia;
using System.Globalization;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	public sealed class LogX : UnaryOperator
	{
		#region Constructors

		public LogX()
		{
			this.Base = 10;
		}
		public double Base
		{
			get; set;
		}

		#endregion Constructors

		public override string Name
		{
			get { return "Log"; }
		}

		public override string CompactDescription()
		{
			return ParsableString();
		}
		public override string ParsableString()
		{
			// The 1E-6 tolerance still treats a base that is only approximately 10 or e as that
			// base; base 2 gives Log(2, ...) with the base in invariant culture.
			if (Math.Abs(Base - 10) < 1E-6)
			{
				return "Log10(" + this.input.ParsableString() + ")";
			}
			if (Math.Abs(Base - Math.E) < 1E-6)
			{
				return "Ln(" + this.input.ParsableString() + ")";
			}
			return Name + "(" + this.Base.ToString(CultureInfo.InvariantCulture) + ", " + this.input.ParsableString() + ")";
		}

		public override string FullDescription()
		{
			if (Math.Abs(Base - 10) < 1E-6)
			{
				return "the base 10 logarithm of " + this.input.FullDescription();
			}
			if (Math.Abs(Base - Math.E) < 1E-6)
			{
				return "the natural logarithm of " + this.input.FullDescription();
			}
			return string.Format(CultureInfo.InvariantCulture, "the base {0:F} logarithm of {1:S}", this.Base, this.input.FullDescription());
		}
		protected override void DoMathWithScalarInput()
		{
			PhysicalValue val = (PhysicalValue)input.GetValue();
			// For bases above 1, Math.Log returns NaN for negative values and negative infinity
			// for 0. The result has no unit.
			m_scalarResult = new PhysicalValue(Math.Log(val.value, Base), new NoUnit());
		}
		protected override void DoMathWithFunctionInput()
		{
			var f = PrepareOutputFunction();
			// Base 10 and base e get dedicated nodes; any other base is passed as a scalar node.
			if (Math.Abs(Base - 10) < 1E-6)
			{
				f.SetFunction(new DortaTo.Log10(f.GetDisplayedFunction()));
			}
			else if (Math.Abs(Base - Math.Exp(1)) < 1E-6)
			{
				f.SetFunction(new DortaTo.Ln(f.GetDisplayedFunction()));
			}
			else
			{
				f.SetFunction(new DortaTo.LogX(f.GetDisplayedFunction(), new DortaTo.Scalar(Base)));
			}
			f.ReinterpretYAxisUnit(new NoUnit());
		}
		protected override void DoMathWithArrayInput()
		{
			var output = this.GetOutputSpectrum();
			// Applied in place on the output spectrum through MathLib.
			var res = MathLib.LogSpectrum(output, Base);
			this.CheckResultForFailure(res);
			output.YAxisUnit = Unit.noUnit; //assume the input had a wrong unit, which would be cancelled by the logarithm operation in most cases.
		}
	}
}
