/*
 * Converts a scalar, a function or an array trace to absorbance by taking -log10 of the value,
 * first dividing by 100 when the input is in percent; the result carries an arbitrary unit.
 */
using System;
using DortaTo;
using RalleLin.Data;
using SelteTia;

namespace RalleLin.TraceMath
{
	public sealed class ConvertToAbsorbance : UnaryOperator
	{
		public ConvertToAbsorbance() 
		{ }

		public override string Name 
		{ 
			get 
			{
				return "Absorbance";
			} 
		}

		protected override void DoMathWithScalarInput()
		{
			PhysicalValue input = (PhysicalValue)this.input.GetValue();
			if (input.unit == (uint)Unit.percent)
			{
// Conversion from % to absorption is A = - LOG10(%Transmission/100)
				this.m_scalarResult = new PhysicalValue((-Math.Log10(input.value/100)), new ArbitraryUnit());
			}
			else
			{
				// Non-percent input is taken as a fraction, so 0.5 gives -log10(0.5) ≈ 0.301, the
				// same result that 50 % gives above.
				this.m_scalarResult = new PhysicalValue((-Math.Log10(input.value)), new ArbitraryUnit());
			}
		}

		protected override void DoMathWithFunctionInput()
		{
			TraceDataFunction output = this.PrepareOutputFunction();
			if (output.GetYAxisUnit() == (uint)Unit.percent)
			{
// Conversion from % to absorption is A = - LOG10(%Transmission/100)
				output.SetFunction(new DortaTo.Division(output.GetDisplayedFunction(), new Scalar(100)));
			}
			// Each SetFunction wraps the current displayed function, so this order builds
			// -log10(f/100) or -log10(f).
			output.SetFunction(new Log10(output.GetDisplayedFunction()));
			output.SetFunction(new Negation(output.GetDisplayedFunction()));
			output.ReinterpretYAxisUnit(new ArbitraryUnit());
		}

		protected override void DoMathWithArrayInput()
		{
			// The output is filled with a copy of the input first, so the library call writes
			// absorbance into an output that already holds the input's data and layout.
			this.CopyDataToOutput(this.GetInputAsArray());
			SpectrumStruct inputSpectrum = GetRawSpectrum(GetInputAsArray());
			SpectrumStruct outputSpectrum = GetRawSpectrum(GetOutputArray());
			OperationResult result = MathLib.ConvertToAbsorbance(inputSpectrum, outputSpectrum);
			this.CheckResultForFailure(result);
		}
	}
}
