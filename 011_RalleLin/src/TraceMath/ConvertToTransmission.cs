/*
 * Inverse of the absorbance conversion: computes 10^(-value) for a scalar, a function or an array
 * trace and marks scalar and function results as unitless.
 */
using System;
using DortaTo;
using RalleLin.Data;
using SelteTia;

namespace RalleLin.TraceMath
{
	public sealed class ConvertToTransmission : UnaryOperator
	{
		public ConvertToTransmission() 
		{ }

		public override string Name 
		{ 
			get 
			{
				return "Transmission";
			} 
		}

		protected override void DoMathWithScalarInput()
		{
			PhysicalValue input = (PhysicalValue)this.input.GetValue();
			// The result is a fraction, not a percent: an absorbance of 0.301 gives about 0.5.
			this.m_scalarResult = new PhysicalValue(Math.Pow(10, -input.value), new NoUnit());
 		}

		protected override void DoMathWithFunctionInput()
		{
			TraceDataFunction output = this.PrepareOutputFunction();
			// Builds 10^(-f) around the current displayed function in a single step.
			output.SetFunction(new Pow10(new Negation(output.GetDisplayedFunction())));
			output.ReinterpretYAxisUnit(new NoUnit());
		}
		
		protected override void DoMathWithArrayInput()
		{
			this.CopyDataToOutput(this.GetInputAsArray());
			SpectrumStruct inputSpectrum = GetRawSpectrum(GetInputAsArray());
			SpectrumStruct outputSpectrum = GetRawSpectrum(GetOutputArray());
			OperationResult result = MathLib.ConvertToTransmission(inputSpectrum, outputSpectrum);
			this.CheckResultForFailure(result);
		}
	}
}
