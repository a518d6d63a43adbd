/*
 * Each test builds a spectrum from Gaussian peaks whose correct result is known by construction.
 * It then checks one routine against that result: the NNLS solver from the factory, a PLS
 * polynomial fit, the FWHM area at the array edges, the rolling-ball baseline, and mixture
 * analysis when the library lacks the requested range. Every test builds its own fixtures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.CodedAperture;
using Thorlabs.CodedAperture.Helpers;
using Thorlabs.CodedAperture.Helpers.Solver;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Analysis;
using Thorlabs.SpectraData.Exchange;
using Xunit;
using SpectraMixture = Thorlabs.SpectraData.Analysis.Mixture;

namespace Program.Tests.CodedApertureTests
{
    public class SolverAndBaselineTests
    {
        /// <summary>
        /// Unnormalised Gaussian of height 1 at center: Gauss(30, 30, 4) is 1, and Gauss(34, 30, 4)
        /// is exp(-0.5), about 0.607.
        /// </summary>
        private static double Gauss(int i, double center, double sigma) => Math.Exp(-0.5 * Math.Pow((i - center) / sigma, 2));

        /// <summary>
        /// Three references whose main peaks sit at samples 30, 50 and 85, so they barely overlap
        /// and each amount of a mixture shows up in its own peak.
        /// </summary>
        private static double[][] References(int length) => new[]
        {
            Enumerable.Range(0, length).Select(i => Gauss(i, 30, 4) + 0.2 * Gauss(i, 70, 6)).ToArray(),
            Enumerable.Range(0, length).Select(i => Gauss(i, 50, 5)).ToArray(),
            Enumerable.Range(0, length).Select(i => 0.5 * Gauss(i, 20, 3) + Gauss(i, 85, 4)).ToArray()
        };

        [Fact]
        public void NnlsFromFactoryRecoversTheAmountsOfAKnownMixture()
        {
            double[][] references = References(100);
            double[] amounts = { 0.3, 0.5, 0.2 };
            // The mixture is an exact weighted sum with no noise, so every amount can be held to
            // 1e-3. At sample 30 it is about 0.3006, almost all from the first reference.
            double[] mixture = Enumerable.Range(0, 100).Select(i => references.Select((r, k) => amounts[k] * r[i]).Sum()).ToArray();

            LeastSquaresSolverFactory.GetSolver(LeastSquaresSolvers.NNLS).Solve(references, mixture, out double[] components);

            Assert.Equal(amounts.Length, components.Length);
            for (int k = 0; k < amounts.Length; k++)
                Assert.InRange(components[k], amounts[k] - 1e-3, amounts[k] + 1e-3);
        }

        [Fact]
        public void PlsPolynomialFitReturnsTheCoefficientsOfAKnownParabola()
        {
            double[] x = Enumerable.Range(0, 100).Select(i => (double)i).ToArray();
            double[] y = x.Select(v => 2 + 3 * v - 0.5 * v * v).ToArray();

            // The expected array shows the coefficients come back constant term first. Rounding to
            // 6 decimals absorbs floating-point error; for example, at x = 10 the data is 2 + 30 -
            // 50 = -18.
            double[] coefficients = Interpolation.FitPolynomial(x, y, 2, LeastSquaresSolvers.PLS).ToArray();

            Assert.Equal(new[] { 2.0, 3.0, -0.5 }, coefficients.Select(c => Math.Round(c, 6)));
        }

        [Fact]
        public void FwhmAreaOfAPeakOnTheFirstOrLastSampleIsRejected()
        {
            double[] x = Enumerable.Range(0, 20).Select(i => (double)i).ToArray();
            // The peaks are centred on sample 0 and sample 19, so one half of each curve lies
            // outside the array and no half-height crossing exists on that side.
            double[] falling = x.Select(v => 100 * Gauss((int)v, 0, 4)).ToArray();
            double[] rising = x.Select(v => 100 * Gauss((int)v, 19, 4)).ToArray();

            Assert.Null(Interpolation.DetermineAreaFWHM_FromValue(x, falling, 0, out _, out _));
            Assert.Null(Interpolation.DetermineAreaFWHM_FromValue(x, rising, 19, out _, out _));
        }

        [Fact]
        public void RollingBallSeparatesAPeakFromASlopedBaseline()
        {
            const int length = 1000;
            double[] slope = Enumerable.Range(0, length).Select(i => 100 + 0.5 * i).ToArray();
            double[] spectrum = Enumerable.Range(0, length).Select(i => slope[i] + 1000 * Gauss(i, 500, 4)).ToArray();

            // Index 1 of the result is held to the known baseline and index 0 to the baseline-free
            // signal. At sample 500 the input is 350 + 1000, and about 1000 should remain after
            // subtraction; at 250 the sloped line (225) should vanish.
            double[][] result = new BaselineRollingBall(length, 90, 90).RollingBallExtender(spectrum);

            Assert.InRange(result[1][250], slope[250] - 2, slope[250] + 2);
            Assert.InRange(result[1][750], slope[750] - 2, slope[750] + 2);
            Assert.InRange(result[0][500], 950, 1010);
            Assert.InRange(result[0][250], -2, 2);
        }

        [Fact]
        public void RollingBallTailAveragesTheMaximaFromItsWindowToTheEnd()
        {
            const int length = 1024;
            double[] spectrum = Enumerable.Range(0, length).Select(i => 100 + 10.0 * i).ToArray();
            var dynamic = new BaselineRollingBall(Enumerable.Range(0, length).Select(i => 790 + 0.2 * i));
            // Its transition ends 13 points before the end, where no full window follows it.
            var lateTransition = new BaselineRollingBall(Enumerable.Range(0, length).Select(i => 728.9 + 0.2 * i));

            foreach (var rollingBall in new[] { dynamic, lateTransition, new BaselineRollingBall(length, 300, 90) })
            {
                rollingBall.RollingBallExtender(spectrum, out _, out _, out double[] maxima, out double[] smooth);

                // The smoothed value at first must equal the mean of the maxima from first -
                // WindowSmooth to the end of the array. The loop checks this for a per-sample
                // width sequence, a late-transition sequence and a fixed width.
                int first = rollingBall.Padding - rollingBall.WindowSmooth;
                Assert.Equal(maxima.Skip(first - rollingBall.WindowSmooth).Average(), smooth[first], 6);
            }
        }

        [Fact]
        public void MixtureAnalysisOfARangeTheLibraryLacksFindsNothing()
        {
            foreach (bool fingerprintOnly in new[] { true, false })
            {
                int[] wavenumbers = Enumerable.Range(500, 100).ToArray();
                double[] intensity = References(100)[1];
                var library = new RamanLibrary
                {
                    Identification = new Identification { CompoundAmount = 1, TypeSingleRange = (int)TypeMixtureAnalysis.SingleRangeThreshold, ParamSolver = new double[6] },
                    WavenumbersFngrPrntR = fingerprintOnly ? wavenumbers : null,
                    WavenumbersHighFreqR = fingerprintOnly ? null : wavenumbers,
                    Library = new List<Substance> { fingerprintOnly ? new Substance { IntensityFngrPrntR = intensity } : new Substance { IntensityHighFreqR = intensity } }
                };
                var analysis = new MixtureAnalysis();
                analysis.ConnectLibrary(library);
                // The source asks for the opposite range to the one the library holds, so in both
                // passes no component can match and the result must be empty.
                var source = new SpectraMixture { TypeSpectralRange = (int)(fingerprintOnly ? TypeSpectralRange.HighFrequency : TypeSpectralRange.Fingerprint) };

                Assert.Empty(analysis.RunMixtureAnalysis(ref source));
            }
        }
    }
}
