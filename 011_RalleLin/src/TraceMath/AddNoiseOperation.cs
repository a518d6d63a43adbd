/*
 * Adds approximately Gaussian noise in place to the output spectrum, scaled so that the y span
 * divided by the noise amplitude equals 10^(SNR/10). The constructor rejects negative SNR values.
 * Each data point gets its own sample, drawn from a generator seeded with the current clock ticks.
 */
using System;
using System.Collections.Generic;
using SelteTia;

namespace RalleLin.TraceMath
{
	public sealed class AddNoiseOperation : UnaryOperatorOnISpectrum, IArrayOutputOperation
	{
		private double DesiredSNR;

		public AddNoiseOperation(double signalToNoiseRatio)
		{
			if (signalToNoiseRatio < 0)
			{
				throw new CalculationFailureException("Cannot produce a trace with a negative SNR.");
			}
			DesiredSNR = signalToNoiseRatio;
		}

		public override string Name
		{
			get { return "Add Noise"; }
		}

		public override bool IsFunction
		{
			get { return false; }
		}

		public override bool IsScalar
		{
			get { return false; }
		}

		private static double dBmTomW(double value)
		{
			return System.Math.Pow(10, 0.1 * value);
		}

		protected override void DoMathWithArrayInput()
		{
			SpectrumStruct spectrum = GetOutputSpectrum();
			// sum of uniform random numbers approximating a gaussian distribution
			// N = 12
			// Mean = 6 = N/2
			// Standard deviation square = 1 = N/12
			// Support = [-6, 6]
			float amplitude = (float)((spectrum.y_max - spectrum.y_min) / dBmTomW(DesiredSNR));

			Random rand = new Random((int)DateTime.Now.Ticks);

			IList<float> data = spectrum.Value;
			for(int i=0; (ulong)i<spectrum.Length; i++)
			{
				double sum = 0;	
				for(int w = 0; w < 12; w++)
				{
					sum += rand.NextDouble();
				}
				// Subtracting 6 centres each sample on zero, so a point moves by at most six
				// amplitudes. For example, an SNR of 20 gives amplitude = span / 100.
				data[i] += (float)((sum - 6.0) * amplitude);
			}
		}
	}
}
