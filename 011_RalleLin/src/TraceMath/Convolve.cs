/*
 * Convolves an array trace with a kernel, which may be an array trace or a function trace that is
 * first sampled into a spectrum; the convolution is centred at the kernel's first point and the
 * result replaces the output spectrum's values, growing it if needed.
 */
using System;
using System.Collections.Generic;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	public sealed class Convolve : UnaryOperatorOnISpectrum
	{
		public Convolve()
		{ }

		public Convolve(ITraceData kernel)
		{
			this.Kernel = kernel;
		}

		public ITraceData Kernel { get; set; }

		public override string Name
		{
			get
			{
				return "Convolve";
			}
		}

		public override bool IsFunction
		{
			get
			{
				return false;
			}
		}

		protected override void CheckParameters()
		{
			base.CheckParameters();
			// Kernel can be set after construction, so its presence is checked here, before any
			// math runs.
			if (this.Kernel == null)
			{
				throw new CalculationFailureException("Cannot calculate the convolution if the Kernel is null");
			}
		}

		protected override void DoMathWithArrayInput()
		{
			SpectrumStruct input = base.GetOutputSpectrum();
			TraceDataWithArray kernelWithArray = this.Kernel as TraceDataWithArray;
			if (kernelWithArray != null)
			{
				IList<float> output = MathLib.Convolve(input.Value, GetRawSpectrum(kernelWithArray).Value, ConvolutionType.CenterAtFirstPoint);
				SetData(input, output);
				return;
			}
			TraceDataFunction kernelAsFunction = this.Kernel as TraceDataFunction;
			// A kernel that is not an array trace is treated as a function and sampled into a
			// temporary spectrum, which the using block disposes.
			using (SpectrumBase kernelAsSpectrum = kernelAsFunction.GenerateSpectrum(16384) as SpectrumBase)
			{
				IList<float> output = MathLib.Convolve(input.Value, kernelAsSpectrum.ViewData().Value, ConvolutionType.CenterAtFirstPoint);
				SetData(input, output);
			}
		}

		private void SetData(SpectrumStruct destination, IList<float> data)
		{
			int length = data.Count;
			// The destination only grows, keeping X and phase arrays if it had them; Length is
			// then set to the result's count either way.
			if (destination.Length < data.Count)
			{
				destination.Resize((uint)length, destination.X != null, destination.Phi != null);
			}
			destination.Length = (uint)length;
			IList<float> destinationArray = destination.Value;
			for (int i = 0; i < length; i++)
			{
				destinationArray[i] = data[i];
			}
		}
	}
}
