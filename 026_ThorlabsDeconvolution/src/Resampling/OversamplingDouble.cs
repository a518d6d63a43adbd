using System;

using Microsoft.Extensions.Logging;

using Thorlabs.Deconvolution.Resampling.Ringing;
using Thorlabs.Deconvolution.RBF;
using Thorlabs.FTSLib.Statics;
using Thorlabs.OSA.Interop;



namespace Thorlabs.Deconvolution.Resampling
{
    public class OversamplingDouble : OversamplingBase<Double>, ILinearResample<Double>
    {
        /// <summary>
        /// This constructor uses a PeakWingsDetectorDouble created with the same logger as the
        /// default ringing detector.
        /// </summary>
        public OversamplingDouble(IExportFFT ftsLibWrapper, IInterpolateRBF<double> interpRBF, ILogger logger)
            : this(ftsLibWrapper, interpRBF, new PeakWingsDetectorDouble(logger), logger)
        {
            // use the above ctor with hard coded PeakWingsDetectorDouble
            // can not define inside base ctor because of circular dependency on _log
        }

        public OversamplingDouble(IExportFFT ftsLibWrapper, IInterpolateRBF<double> interpRBF, IRingingDetector<double> ringingDetector, ILogger logger = null)
            : base(ftsLibWrapper, interpRBF, ringingDetector, logger)
        {
        }

        /// <summary>
        /// This overload also uses PeakWingsDetectorDouble, but it takes a ready-made slicing
        /// interpolator and an explicit kernel.
        /// </summary>
        public OversamplingDouble(IExportFFT ftsLibWrapper, IInterpolate<double> slice, KernelRBF kernel, ILogger logger = null)
            : this(ftsLibWrapper, slice, new PeakWingsDetectorDouble(logger), kernel, logger)
        {
            // use the above ctor with harcoded PeakWingsDetectorDouble
            // can not define inside base ctor because of circular dependency on _log
        }

        public OversamplingDouble(IExportFFT ftsLibWrapper, IInterpolate<double> slice, IRingingDetector<double> ringingDetector, KernelRBF kernel, ILogger logger = null)
                   : base(ftsLibWrapper, slice, ringingDetector, kernel, logger)
        {
        }

        #region Resampling Methods

        public override bool RealToComplex(System.ReadOnlyMemory<Double> src, bool fftPrepare, out complex_f[] result)
        {
            int lengthOrig = src.Length;
            try
            {
                // reminder: when the FFT is versus Frequency, we need to reverse, when the FFT is versus OPD no reverse required
                // Note: Memory to Memory operation is followed by copying which could be removed with some code changes. (On The Other Hand it's elegant)
                double fftPreScale = fftPrepare ? (1.0 / lengthOrig) : 1.0;

                result = new complex_f[lengthOrig]; // It is not much elegant BUT we need new memory here
                ReadOnlySpan<Double> source = src.Span;
                for (int i = 0; i < lengthOrig; i++)
                {
                    // Samples are narrowed from double to float in the complex type. Precision
                    // beyond float is lost before the FFT, and the imaginary part is always 0.
                    result[i] = new complex_f((float)(source[i] * fftPreScale), 0);
                }
                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot convert data to array of complex values in RealToComplex of double");
                return NoResult(lengthOrig, out result);
            }
        }

        public override bool RealFromComplex(ReadOnlyMemory<complex_f> src, out Double[] result)
        {
            int lengthOrig = src.Length;
            try
            {
                result = new Double[lengthOrig]; // It is not much elegant BUT we need new memory here
                ReadOnlySpan<complex_f> source = src.Span;
                for (int i = 0; i < lengthOrig; i++)
                {
                    // Only the real part is kept; any imaginary residue is dropped.
                    result[i] = source[i].re;
                }
                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot convert array of complex values to original data format in RealFromComplex of double");
                return NoResult(lengthOrig, out result);
            }
        }

        public override bool ComplexToAbs(ReadOnlyMemory<complex_f> src, out Double[] result)
        {
            int lengthOrig = src.Length;
            try
            {
                result = new Double[lengthOrig]; // It is not much elegant BUT we need new memory here

                var absValue = _ftsLibWrapper.ComplexAbs(src);
                var phaseValue = _ftsLibWrapper.ComplexPhase(src);
                // A phase outside [−π/2, π/2] means the real part is negative. That sample is
                // returned as a negative magnitude, so the sign of a real signal is restored after
                // the inverse FFT.
                double half = Math.PI * 0.5;
                double halfNeg = half * -1.0;

                for (int i = 0; i < lengthOrig; i++)
                {
                    if ((phaseValue[i] > half) || (phaseValue[i] < halfNeg)) // get ready for -pi to pi phase range
                    {
                        result[i] = absValue[i] * -1.0;
                    }
                    else
                    {
                        result[i] = absValue[i];
                    }
                }

                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot convert array of complex values to original data format in ComplexToAbs of double");
                return NoResult(lengthOrig, out result);
            }
        }

        protected override bool DoubleToTarget(double[] processed, out Double[] result)
        {
            // The interpolator's array is returned as is, without copying, so the caller and the
            // RBF result share the same array.
            result = processed; // no conversion required
            return true;
        }
        #endregion // Resampling Methods

        /// <summary>
        /// This is a method specific for data engine of the resampler, for FFT it returns 0, but for spectral power it detects negative value below zero
        /// </summary>
        /// <param name="data">WDM spectral data</param>
        /// <returns>0 or negative value if detected</returns>
        protected override double SearchMinValue(ReadOnlyMemory<double> data)
        {
            // The minimum over all samples is returned even when it is positive. The caller
            // applies a shift only when the result is below zero.
            ReadOnlySpan<double> view = data.Span;
            int length = view.Length;
            // Reading index 0 makes an empty input throw here. That exception is caught in
            // OversampleInterpolateRBF.
            double minValue = view[0];
            for (int i = 0; i < length; i++)
            {
                if (view[i] < minValue)
                {
                    minValue = view[i];
                }
            }

            return minValue;
        }
    }
}
