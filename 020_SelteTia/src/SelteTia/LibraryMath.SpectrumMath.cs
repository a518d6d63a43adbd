/*
 * Spectrum operations run on native spectra and on managed lists. Most spectrum methods copy x or
 * y out through Module1.GetX and GetY and compute in doubles. They then write y back with
 * Module1.SetArray and call Module1.UpdateYLimits so the stored limits follow the new data. Bad
 * input on spectrum methods comes back as an OperationResult with FTSFlag.ParameterError. The
 * list-based methods throw ArgumentException instead. Native result codes are passed through in
 * OperationResult unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteTia
{
    /// <summary>
    /// Spectrum math that works on the library's spectrum arrays.
    /// </summary>
    public partial class LibraryMath
    {
        /// <summary>
        /// Smallest and largest value of a native array, seeded as the managed scan is.
        /// </summary>
        private unsafe OperationResult CalculateMinMax(ArrayWrapper data, ref float minValue, ref float maxValue)
        {
            // ViewData gives a raw pointer, and the loop reads exactly data.Length floats from it.
            float* values = data.ViewData();
            // Seeding at the extremes lets the first element replace both. With Length 0, the
            // outputs stay float.MaxValue and float.MinValue.
            minValue = float.MaxValue;
            maxValue = float.MinValue;
            for (uint i = 0; i < data.Length; i++)
            {
                minValue = Math.Min(minValue, values[i]);
                maxValue = Math.Max(maxValue, values[i]);
            }
            return new OperationResult(0);
        }

        /// <summary>
        /// Discrete convolution of data with kernel. Same and Fast give data's length with the
        /// kernel centred, Full gives every overlap (length n + m - 1), CenterAtFirstPoint gives
        /// data's length with the kernel starting at the point itself.
        /// </summary>
        public virtual IList<float> Convolve(IList<float> data, IList<float> kernel, ConvolutionType type)
        {
            // Empty data is accepted. With n = 0 and m = 3, Full returns 2 zeros and the other
            // types return an empty array.
            if (null == data || null == kernel || 0 == kernel.Count)
            {
                throw new ArgumentException("Convolution needs data and a kernel.");
            }
            int n = data.Count, m = kernel.Count;
            float[] d = data.ToArray(), k = kernel.ToArray();
            // Products are summed in double and only cast to float on return.
            double[] full = new double[n + m - 1];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < m; j++)
                {
                    // Every product d[i]*k[j] is added at i + j, so full holds all n + m - 1
                    // overlap positions.
                    full[i + j] += d[i] * k[j];
                }
            }
            switch (type)
            {
                case ConvolutionType.Full:
                    return full.Select(v => (float)v).ToArray();
                case ConvolutionType.CenterAtFirstPoint:
                    // Taking the first n values makes output[i] combine d[i], d[i-1], ... with
                    // k[0], k[1], ....
                    return full.Take(n).Select(v => (float)v).ToArray();
                // This covers Same, Fast and any other value. Skipping (m - 1) / 2 centres the
                // kernel: with n = 5 and m = 3, one value is skipped and five are taken. With m =
                // 4, integer division also skips one.
                default:
                    return full.Skip((m - 1) / 2).Take(n).Select(v => (float)v).ToArray();
            }
        }

        public virtual unsafe OperationResult SpectrumBinaryMath(SpectrumStruct spectrum1, SpectrumStruct spectrum2, SpectrumMathOperator mathOperator)
        {
            if (null == spectrum1 || null == spectrum2)
            {
                // Names whichever argument was null, and spectrum1 if both were.
                throw new ArgumentNullException(null == spectrum1 ? "spectrum1" : "spectrum2", "The spectrum to spectrum binary math was null.");
            }
            // The operator enum is cast to math_operator by numeric value, so both enums must keep
            // the same numbering.
            return new OperationResult(Module1.SpectrumBinaryMath(spectrum1.Contents(), spectrum2.Contents(), (math_operator)mathOperator));
        }

        /// <summary>
        /// Derivative of the given order by x: finite differences, or Savitzky-Golay with a
        /// window of 5 points and a polynomial of the order (at least 2).
        /// </summary>
        public virtual unsafe OperationResult CalculateDerivative(SpectrumStruct spectrum, uint order, DerivativeType type)
        {
            // Order 0 is rejected, and the spectrum needs at least order + 1 points (a second
            // derivative needs three).
            if (null == spectrum || 0 == order || spectrum.Length < order + 1)
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            double[] x = Module1.GetX(spectrum.Contents());
            double[] y = Module1.GetY(spectrum.Contents());
            if (DerivativeType.SavitskyGolay == type)
            {
                // Step is the mean x spacing: x from 1000 to 1010 over 11 points gives 1.
                double step = (x[x.Length - 1] - x[0]) / (x.Length - 1);
                // The filter arguments come from the order: 2 + order / 2 in integer division
                // (order 1 gives 2, orders 2 and 3 give 3), and Math.Max(2, order + 1). Dividing
                // by step^order rescales the result to x units: with step 0.5 and order 2, every
                // value is multiplied by 4.
                y = Module1.SavitzkyGolay(y, 2 + (int)order / 2, Math.Max(2, (int)order + 1), (int)order).Select(v => v / Math.Pow(step, order)).ToArray();
            }
            else
            {
                // Each pass differentiates the previous pass's output, so order 2 applies the
                // difference twice.
                for (uint o = 0; o < order; o++)
                {
                    double[] derivative = new double[y.Length];
                    for (int i = 0; i < y.Length; i++)
                    {
                        // Uses central differences inside and one-sided differences at the ends.
                        // At i = 0, points 0 and 1 are used; at the last index, the last two
                        // points are used.
                        int a = Math.Max(0, i - 1), b = Math.Min(y.Length - 1, i + 1);
                        derivative[i] = (y[b] - y[a]) / (x[b] - x[a]);
                    }
                    y = derivative;
                }
            }
            // Only y is written back. x keeps its values.
            Module1.SetArray(spectrum.Contents()->I, y);
            Module1.UpdateYLimits(spectrum.Contents());
            return new OperationResult(0);
        }

        public virtual unsafe OperationResult ResampleSpectrum(SpectrumStruct spectrum, IList<double> newSamplePoints)
        {
            return new OperationResult(Module1.ResampleAtX(spectrum.Contents(), newSamplePoints));
        }

        public virtual unsafe OperationResult ResampleSpectrum(SpectrumStruct spectrum, IList<float> newSamplePoints)
        {
            // Float sample points are widened to double, and a null list is passed on as null.
            return new OperationResult(Module1.ResampleAtX(spectrum.Contents(), null == newSamplePoints ? null : newSamplePoints.Select(v => (double)v).ToList()));
        }

        /// <summary>
        /// Envelope of an interferogram: the magnitude of its analytic signal (Hilbert transform),
        /// written into destination.
        /// </summary>
        public virtual unsafe OperationResult CalculateEnvelope(SpectrumStruct source, SpectrumStruct destination)
        {
            if (null == source || null == destination || 0 == source.Length)
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            double[] y = Module1.GetY(source.Contents());
            double mean = y.Average();
            int n = y.Length;
            // The mean is removed first so the zero-frequency term carries almost nothing into the
            // envelope.
            double[] re = y.Select(v => v - mean).ToArray(), im = new double[n];
            Module1.Fft(re, im, false);
            // Bin 0 is left as is. Bins below (n + 1) / 2 are doubled, the middle bin of an even n
            // is kept, and the rest are zeroed. With n = 8, bins 1 to 3 are doubled, bin 4 is kept
            // and bins 5 to 7 are zeroed. With n = 7, bins 1 to 3 are doubled and bins 4 to 6 are
            // zeroed.
            for (int k = 1; k < n; k++)
            {
                double factor = k < (n + 1) / 2 ? 2.0 : (2 * k == n ? 1.0 : 0.0);
                re[k] *= factor;
                im[k] *= factor;
            }
            Module1.Fft(re, im, true);
            // Destination first receives source's contents, and only its y values are then
            // replaced by the envelope magnitude sqrt(re² + im²).
            source.CopyTo(destination);
            Module1.SetArray(destination.Contents()->I, Enumerable.Range(0, n).Select(i => Math.Sqrt(re[i] * re[i] + im[i] * im[i])).ToArray());
            destination.type = 7;
            Module1.UpdateYLimits(destination.Contents());
            return new OperationResult(0);
        }

        /// <summary>
        /// Removes jumps of more than pi between neighbouring phase values by adding multiples of
        /// 2 pi.
        /// </summary>
        public virtual unsafe OperationResult UnwrapSpectrum(SpectrumStruct spectrum)
        {
            if (null == spectrum || 0 == spectrum.Length)
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            // Works in place on the native float array, and the first point is the fixed
            // reference.
            float* y = spectrum.Contents()->I;
            double offset = 0.0;
            double previous = y[0];
            for (uint i = 1; i < spectrum.Length; i++)
            {
                double value = y[i];
                double jump = value - previous;
                previous = value;
                // Math.Round(jump / 2π) counts whole turns, and the offset accumulates over the
                // run. For example, with previous 3.0 and value -3.0, the jump -6.0 rounds to -1
                // turn, and the stored value is -3.0 + 2π ≈ 3.283. Jumps are measured between raw
                // input values. Math.Round's default rounds a jump of exactly π (0.5 turn) to 0.
                offset -= 2 * Math.PI * Math.Round(jump / (2 * Math.PI));
                y[i] = (float)(value + offset);
            }
            Module1.UpdateYLimits(spectrum.Contents());
            return new OperationResult(0);
        }

        /// <summary>
        /// Mertz phase correction: the phase is taken from the part of the interferogram within
        /// 1 / phaseResolution [cm] of zero path difference, the spectrum is rotated by it between
        /// minWavenr and maxWavenr, and the interferogram becomes the symmetric one of the real
        /// spectrum.
        /// </summary>
        public virtual unsafe OperationResult PhaseCorrectInterferogram(SpectrumStruct interferogram, float phaseResolution, float minWavenr, float maxWavenr)
        {
            // Needs at least 4 points and positive phaseResolution and sampling distance. The !(x
            // > 0) form also rejects NaN.
            if (null == interferogram || interferogram.Length < 4 || !(phaseResolution > 0) || !(interferogram.samplingDistance_cm_vac > 0))
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            double[] y = Module1.GetY(interferogram.Contents());
            int n = y.Length;
            double mean = y.Average();
            // Zero path difference is taken as the point farthest from the mean, and on a tie the
            // first such point wins.
            int zpd = 0;
            for (int i = 1; i < n; i++)
            {
                if (Math.Abs(y[i] - mean) > Math.Abs(y[zpd] - mean))
                {
                    zpd = i;
                }
            }
            int size = (int)Module1.FTS_GetNearestHigherPowerOfTwo((uint)n);
            double dx = interferogram.samplingDistance_cm_vac;
            // Wavenumber spacing of the FFT bins: size 1024 with dx 0.0001 cm gives about 9.77 per
            // cm.
            double dSigma = 1.0 / (size * dx);
            // Half-width of the phase window in points is 1 / (phaseResolution * dx), clamped to 2
            // .. size / 2. For example, phaseResolution 32 with dx 0.0001 gives 312.5, which
            // becomes 312.
            int half = (int)Math.Min(size / 2, Math.Max(2, 1.0 / (phaseResolution * dx)));
            double[] re = new double[size], im = new double[size], pr = new double[size], pi = new double[size];
            for (int i = 0; i < n; i++)
            {
                // Rotates the data so zpd sits at index 0 and earlier points wrap to the end. The
                // second modulo keeps k non-negative: with zpd 100, i 98 and size 1024, k is 1022.
                int k = ((i - zpd) % size + size) % size;
                re[k] = y[i] - mean;
                if (Math.Abs(i - zpd) < half)
                {
                    // A Hann weight is 1 at zpd and falls to 0 at ±half, so only the centre burst
                    // shapes the phase.
                    pr[k] = (y[i] - mean) * 0.5 * (1 + Math.Cos(Math.PI * (i - zpd) / half));
                }
            }
            Module1.Fft(re, im, false);
            Module1.Fft(pr, pi, false);
            for (int k = 0; k < size; k++)
            {
                // Bins above size / 2 are the mirrored negative frequencies, so bin k and bin size
                // - k get the same wavenumber.
                double sigma = (k <= size / 2 ? k : size - k) * dSigma;
                double phase = Math.Atan2(pi[k], pr[k]);
                // Projecting each bin onto its phase angle gives the real spectrum. Bins outside
                // minWavenr..maxWavenr are zeroed, and im is cleared so the inverse is of a purely
                // real spectrum.
                double corrected = re[k] * Math.Cos(phase) + im[k] * Math.Sin(phase);
                bool inside = sigma >= minWavenr && sigma <= maxWavenr;
                re[k] = inside ? corrected : 0.0;
                im[k] = 0.0;
            }
            Module1.Fft(re, im, true);
            double[] corrected_igram = new double[n];
            for (int i = 0; i < n; i++)
            {
                // Undoes the rotation with the same index formula and restores the removed mean.
                corrected_igram[i] = re[((i - zpd) % size + size) % size] + mean;
            }
            Module1.SetArray(interferogram.Contents()->I, corrected_igram);
            // Reached only when the input was accepted, so a rejected input leaves both data and
            // flag untouched.
            interferogram.phaseCorrection = 1;
            Module1.UpdateYLimits(interferogram.Contents());
            return new OperationResult(0);
        }

        /// <summary>
        /// A width in wavenumbers is the same width in Raman shift, whatever the excitation.
        /// </summary>
        public virtual double ConvertResolutionInWaveNumberToRamanWavenumber(double resolutionInWavenumbers, double excitationWavelength)
        {
            return resolutionInWavenumbers;
        }

        public virtual double[] SmoothData(IEnumerable<double> data, int type, int param1, int param2)
        {
            // A null result from Module1.Smooth marks an invalid type or parameter and becomes an
            // ArgumentException. A null data sequence already throws in ToArray.
            double[] result = Module1.Smooth(data.ToArray(), type, param1, param2);
            if (null == result)
            {
                throw new ArgumentException(string.Format("Invalid smoothing type {0:D} or parameters {1:D}, {2:D}.", type, param1, param2));
            }
            return result;
        }

        /// <summary>
        /// Gaussian fitted to the points startIdx..stopIdx, starting from the peak's moments.
        /// </summary>
        public virtual unsafe OperationResult FitGaussian(SpectrumStruct spectrum, uint startIdx, uint stopIdx, GaussianFitResult result)
        {
            double[] p;
            // Result is filled only on return code 0, so a failed fit leaves it untouched. The
            // width's sign is dropped so a non-negative value is reported.
            int rc = FitPeak(spectrum, startIdx, stopIdx, false, out p);
            if (0 == rc && null != result)
            {
                result.Amplitude = p[0];
                result.Mean = p[1];
                result.Sigma = Math.Abs(p[2]);
                result.Baseline = p[3];
            }
            return new OperationResult(rc);
        }

        public virtual unsafe OperationResult FitLorentzian(SpectrumStruct spectrum, uint startIdx, uint stopIdx, LorentzianFitResult result)
        {
            double[] p;
            int rc = FitPeak(spectrum, startIdx, stopIdx, true, out p);
            if (0 == rc && null != result)
            {
                result.Amplitude = p[0];
                result.Mean = p[1];
                result.Width = Math.Abs(p[2]);
                result.Baseline = p[3];
            }
            return new OperationResult(rc);
        }

        private unsafe int FitPeak(SpectrumStruct spectrum, uint startIdx, uint stopIdx, bool lorentzian, out double[] parameters)
        {
            parameters = null;
            // The range must hold at least two points and stopIdx must lie inside the spectrum.
            if (null == spectrum || startIdx >= stopIdx || stopIdx >= spectrum.Length)
            {
                return (int)FTSFlag.ParameterError;
            }
            double[] guess = Module1.PeakGuess(spectrum.Contents(), startIdx, stopIdx);
            // Both shapes start from PeakGuess's four values. The Lorentzian's width guess is
            // multiplied by 2.3548200450309493; the Gaussian takes it unchanged.
            FTSFUNC* function = lorentzian
                ? Module1.FTS_CreateLorentzian(guess[0], guess[1], 2.3548200450309493 * guess[2], guess[3])
                : Module1.FTS_CreateGaussian(guess[0], guess[1], guess[2], guess[3]);
            // The finally block frees the native function on every path, including when
            // FitFunction throws.
            try
            {
                double rss, rSquare;
                uint dof;
                int rc = Module1.FitFunction(function, spectrum.Contents(), startIdx, stopIdx, out rss, out rSquare, out dof);
                if (0 == rc)
                {
                    parameters = new double[4];
                    for (int i = 0; i < 4; i++)
                    {
                        // Values are copied out of native memory before the finally frees the
                        // function.
                        parameters[i] = function->parameters[i]->Value;
                    }
                }
                return rc;
            }
            finally
            {
                Module1.FreeFunction(function);
            }
        }

        public virtual double[] FitPolynomial(IEnumerable<double> xData, IEnumerable<double> yData, uint polyOrder)
        {
            double[] x = xData.ToArray(), y = yData.ToArray();
            // Needs more points than the order: order 2 needs at least 3.
            if (x.Length != y.Length || x.Length <= polyOrder)
            {
                throw new ArgumentException("The x and y data must be of equal length and longer than the polynomial order.");
            }
            return Module1.PolynomialFit(x, y, (int)polyOrder);
        }

        public virtual unsafe OperationResult FitPolynomial(SpectrumStruct spectrum, uint startIdx, uint stopIdx, uint polyOrder, PolynomialFitResult result)
        {
            // The inclusive range must hold at least polyOrder + 1 points. For order 3, indices
            // 10..13 pass and 10..12 fail.
            if (null == spectrum || startIdx > stopIdx || stopIdx >= spectrum.Length || stopIdx - startIdx < polyOrder)
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            int count = (int)(stopIdx - startIdx + 1);
            double[] x = Module1.GetX(spectrum.Contents()).Skip((int)startIdx).Take(count).ToArray();
            double[] y = Module1.GetY(spectrum.Contents()).Skip((int)startIdx).Take(count).ToArray();
            // With a null result, the input is checked but nothing is fitted, and 0 is still
            // returned.
            if (null != result)
            {
                result.Coefficients = Module1.PolynomialFit(x, y, (int)polyOrder);
                result.Order = polyOrder;
            }
            return new OperationResult(0);
        }
    }
}
