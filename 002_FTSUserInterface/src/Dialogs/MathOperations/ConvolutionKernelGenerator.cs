/*
 * Builds a Gaussian or Sinc convolution kernel that matches an input trace's x range, units and
 * excitation wavelength. Both constructors end with a stored trace, and a spectrum is first turned
 * into an array-backed trace. GenerateKernel builds an analytic function centred on the trace's
 * middle sample. For array-backed input, it samples that function on the input's own spectrum grid
 * and scales the samples so they sum to one. For any other input, the unsampled function is
 * returned as it is.
 */
using System;
using RalleLin;
using RalleLin.Data;
using RalleLin.MathFunctions;

using DortaTo;

namespace FTSUserInterface.Dialogs.MathOperations
{
	public class ConvolutionKernelGenerator
	{
		private ITraceData _inputTrace = null;

		public ConvolutionKernelGenerator(ITraceData inputTrace)
		{
			if (inputTrace == null)
				throw new ArgumentNullException("inputTrace", "The input trace to the kernel generator cannot be null.");

			_inputTrace = inputTrace;
		}

		/// <summary>
		/// Wrapping the spectrum with CreateWithCopyOfSpectrum gives a TraceDataWithArray, so
		/// kernels from this constructor are always sampled and normalized.
		/// </summary>
		public ConvolutionKernelGenerator(ISpectrum inputSpectrum)
		{
			if (inputSpectrum == null)
				throw new ArgumentNullException("inputSpectrum", "The input spectrum to the kernel generator cannot be null.");
			_inputTrace = TraceDataWithArray.CreateWithCopyOfSpectrum(inputSpectrum);
		}

		/// <summary>
		/// Wraps the single parameter in a one-element array; both kernel types read only
		/// parameters[0].
		/// </summary>
		public TraceData GenerateKernel(ConvolutionKernelType type, double parameter)
		{
			return GenerateKernel(type, new double[] { parameter });
		}

		public TraceData GenerateKernel(ConvolutionKernelType type, double[] parameters)
		{
			TraceDataFunction kernel = GenerateFunction(type, parameters);
			// Only array-backed input has a grid to sample on, so only this path normalizes.
			var tracedIntoSpectrum = _inputTrace as TraceDataWithArray;
			if (tracedIntoSpectrum != null)
			{
				var spectrum = kernel.GenerateSpectrum(tracedIntoSpectrum.GetSpectrum());
				NormalizeKernel(ref spectrum);
				return TraceDataWithArray.Wrap(spectrum);
			}

			return kernel;
		}

		/// <summary>
		/// Sums only the finite values, so NaN or infinite samples don't spoil the total. It then
		/// divides every sample by that sum, e.g. 1, 2, 1 sums to 4 and becomes 0.25, 0.5, 0.25. A
		/// sum whose magnitude is below float.Epsilon leaves the values unchanged, which avoids
		/// dividing by zero.
		/// </summary>
		private static void NormalizeKernel(ref ISpectrum kernelSpectrum)
		{
			var kernelValues = kernelSpectrum.Value;
			double sum = 0;
			foreach (var y in kernelValues)
			{
				if (!float.IsNaN(y) && !float.IsInfinity(y))
					sum += y;
			}

			const double epsilon = float.Epsilon;
			if (Math.Abs(sum) < epsilon)
				return;

			for (int i = 0; i < kernelSpectrum.Length; i++)
				kernelValues[i] = (float)(kernelValues[i] / sum);
		}

		private TraceDataFunction GenerateFunction(ConvolutionKernelType type, double[] parameters)
		{
			Function trace = null;
			// Centre of the x range; it is used as is only when the input has no sample array.
			double midpoint = ((_inputTrace.XMin + _inputTrace.XMax) / 2);
			var spectrum = _inputTrace as TraceDataWithArray;
			if (spectrum != null)
			{
				// For an even length the lower of the two middle samples is chosen, e.g. length 10
				// gives index 4; for length 9 the index is 4.
				double middleIndex = spectrum.GetLength() / 2;
				if (spectrum.GetLength() % 2 == 0)
					middleIndex--;

				midpoint = spectrum.GetXAtIndex(middleIndex);
			}
			if (type == ConvolutionKernelType.Sinc)
				trace = GenerateSinc(parameters, midpoint);
			else
				trace = GenerateGaussian(parameters, midpoint);
			trace.XMin = _inputTrace.XMin;
			trace.XMax = _inputTrace.XMax;
			trace.InputUnit = _inputTrace.xAxisUnit;
			trace.OutputUnit = _inputTrace.yAxisUnit;

			// Stays 0 when the input trace has no spectrum.
			double selectedCenterWavelength = 0.0;
			if (_inputTrace.GetSpectrum() != null)
				selectedCenterWavelength = _inputTrace.GetSpectrum().ExcitationWavelengthRaman;

			trace.ExcitationWavelength = selectedCenterWavelength;
			return new TraceDataFunction(trace);
		}

		private static Function GenerateGaussian(double[] parameters, double midX)
		{
			double a = parameters[0]; // FWHM
			// The FWHM is scaled by a fixed factor to give the width argument of Gaussian, whose
			// amplitude is 1 and offset 0.
			double widthParameter = a * 0.42466451;
			return new Function(new Gaussian(1.0, midX, widthParameter, 0.0));
		}

		private static Function GenerateSinc(double[] parameters, double midX)
		{
			double a = parameters[0]; // FWHM
			// The frequency is inversely proportional to the given width, so doubling a halves
			// freq.
			double freq = 3.7919023328828807 / a;
			return new Function(new Sinc(new Subtraction(new X(), new Scalar(midX)), freq));
		}
	}
}
