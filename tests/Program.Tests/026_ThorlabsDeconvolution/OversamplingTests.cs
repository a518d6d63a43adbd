/*
 * Checks that the RBF path of OversamplingDouble, built with a linear kernel, reproduces a linear
 * ramp on a grid four times finer. The FFT export handed to the engine is a stub, so the test
 * fails if the engine uses it at any point.
 */
using System;
using System.Linq;
using Thorlabs.Deconvolution.RBF;
using Thorlabs.Deconvolution.Resampling;
using Thorlabs.Deconvolution.Resampling.Ringing;
using Thorlabs.FTSLib.Statics;
using Thorlabs.OSA.Interop;
using Xunit;

namespace Program.Tests.DeconvolutionTests
{
    public class OversamplingTests
    {
        /// <summary>
        /// The RBF path resamples without any FFT, so every FFT call fails the test.
        /// </summary>
        private sealed class NoFFT : IExportFFT
        {
            public complex_f[] DirectFFT(ReadOnlyMemory<complex_f> source) => throw new NotSupportedException();
            public complex_f[] DirectFFT(ReadOnlyMemory<float> source) => throw new NotSupportedException();
            public complex_f[] DirectFFT(ReadOnlyMemory<double> source) => throw new NotSupportedException();
            public complex_f[] InverseFFT(ReadOnlyMemory<complex_f> source) => throw new NotSupportedException();
            public float[] ComplexAbs(ReadOnlyMemory<complex_f> source) => throw new NotSupportedException();
            public float[] ComplexPhase(ReadOnlyMemory<complex_f> source) => throw new NotSupportedException();
        }

        [Fact]
        public void RbfOversamplingOfARampGivesTheRampOnTheFinerGrid()
        {
            // Same engine as the plug-in builds: linear slicing interpolator and peak-wings detector.
            ILinearResample<double> engine = new OversamplingDouble(new NoFFT(), new InterpolateLinearDouble(null), new PeakWingsDetectorDouble(null), KernelRBF.Linear);
            // Eight samples, 10, 12, …, 24, so each value is 10 + 2 × index.
            double[] ramp = Enumerable.Range(0, 8).Select(i => 10.0 + 2.0 * i).ToArray();

            // A factor of 4 turns the 8 input samples into 32 output points. Their coordinates are
            // in units of the input index.
            Assert.True(engine.RbfProcessSpectrum1D(ramp, 4, out double[] processed, out double[] coord));

            Assert.Equal(32, processed.Length);
            // Rounding to 9 decimals absorbs floating-point error in the computed coordinates 0,
            // 0.25, …, 7.75.
            Assert.Equal(Enumerable.Range(0, 32).Select(i => i * 0.25), coord.Select(c => Math.Round(c, 9)));
            // Only points up to coordinate 7.0 are checked (i = 28 gives 10 + 2 × 7 = 24). The
            // last three lie beyond the final input sample, and the test leaves them
            // unconstrained.
            for (int i = 0; i <= 28; i++)
                Assert.Equal(10.0 + 2.0 * coord[i], processed[i], 6);
        }
    }
}
