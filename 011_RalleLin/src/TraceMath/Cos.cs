/*
 * Takes the cosine of a scalar, a function or an array trace, and marks scalar and function
 * results as unitless.
 */
using System;
using DortaTo;
using RalleLin.Data;
using SelteTia;

namespace RalleLin.TraceMath
{
	public sealed class Cos : UnaryOperator
	{
		public Cos()
		{ }

		public override string Name 
		{ 
			get 
			{
				return "Cos";
			} 
		}

		protected override void DoMathWithScalarInput()
		{
			PhysicalValue input = (PhysicalValue)this.input.GetValue();
			// Math.Cos reads the value in radians, so an input of 3.14159 gives about -1.
			this.m_scalarResult = new PhysicalValue(Math.Cos(input.value), new NoUnit());
		}

		protected override void DoMathWithFunctionInput()
		{
			TraceDataFunction output = this.PrepareOutputFunction();
			output.SetFunction(new DortaTo.Cos(output.GetDisplayedFunction()));
			output.ReinterpretYAxisUnit(new NoUnit());
		}

		protected override void DoMathWithArrayInput()
		{
			// The cosine is applied in place to the spectrum returned by GetOutputSpectrum.
			SpectrumStruct spectrum = this.GetOutputSpectrum();
			OperationResult result = MathLib.SpectrumUnaryMath(spectrum, SpectrumMathOperator.Cosine);
			this.CheckResultForFailure(result);
		}
	}
}
