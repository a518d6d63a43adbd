using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Extensions.Logging;

using Thorlabs.CodedAperture.Helpers;
using Thorlabs.Deconvolution.Resampling.Ringing;
using Thorlabs.Deconvolution.RBF;
using Thorlabs.FTSLib.Statics;
using Thorlabs.OSA.Interop;



namespace Thorlabs.Deconvolution.Resampling
{
    /// <summary>
    /// This class in collection of methods and algorithms with implementation of Fourier Transform based algoritm
    /// and a method which is based on radial basis functions (RBF) and convolution in time.
    /// It is motivated by algorithms used in FTSLib.
    /// By default is expected that spectrum is normalized by DCsilicon value / average value before output.
    /// </summary>
    /// <typeparam name="T">Type of normalized spectrum as input of Oversampling</typeparam>
    /// <seealso cref="CodedAperture.Engine.RBF.BulgakovEN_RadialBasisFunctions">Original Example</seealso>
    /// <seealso cref="https://www.mathworks.com/matlabcentral/fileexchange/29161-radial-basis-functions-rbf/content/xw_qsp.m">Link to the original Matlab Code</seealso>
    public abstract class OversamplingBase<T>
    {
        /// <summary>
        /// An input needs at least two samples; RecalculateOutputLength rejects anything shorter
        /// before any FFT work is done.
        /// </summary>
        internal const int MinimumLength = 2;
        /// <summary>
        /// The oversampling multiplier must be at least 2, so the output is always at least twice
        /// as long as the input.
        /// </summary>
        public const int MinimumOversampling = 2;
        /// <summary>
        /// This is the upper limit for the output length. A product of input length and
        /// oversampling that reaches it is clamped to this value instead of being rejected.
        /// </summary>
        public const int MaximumOutputLength = 1073741824; // 2^30

        /// <summary>
        /// This is data logger for communication
        /// </summary>
        protected readonly ILogger _log;

        /// <summary>
        /// This is wrapper for FFT algorithms
        /// </summary>
        protected readonly IExportFFT _ftsLibWrapper;

        /// <summary>
        /// This is slicing interface for for convolut inside of slices of RBF
        /// </summary>
        private readonly IInterpolate<T> _slicingRBF;

        /// <summary>
        /// This is Gibbs Ringing detector to suppress in electrical signals
        /// </summary>
        protected readonly IRingingDetector<T> _ringingDetector;

        /// <summary>
        /// Kernel used for slicing interpolation
        /// </summary>
        public KernelRBF Kernel { get; private set; }

        /// <summary>
        /// This constructor takes the kernel from the interpolator and wraps the interpolator in a
        /// SlicingRBF that shares this logger. The FFT wrapper, interpolator and ringing detector
        /// must all be non-null.
        /// </summary>
        public OversamplingBase(IExportFFT ftsLibWrapper, IInterpolateRBF<T> interpRBF, IRingingDetector<T> ringingDetector, ILogger logger = null)
        {
            _log = logger;

            _ftsLibWrapper = ftsLibWrapper ?? throw new ArgumentNullException(nameof(ftsLibWrapper), "FTSLib Wrapper argument is required");

            if (interpRBF == null)
            {
                throw new ArgumentNullException(nameof(interpRBF), "RBF Interpolator argument is required");
            }

            // The kernel is read here because SmoothProcessSpectrum1D compares it with Gauss to
            // decide whether the RBF output is also smoothed.
            Kernel = interpRBF.Kernel;
            _slicingRBF = new SlicingRBF<T>(interpRBF, _log);
            _ringingDetector = ringingDetector ?? throw new ArgumentNullException(nameof(ringingDetector), "Ringing Detector for Gibbs Phenomennon suppression is required");
        }

        /// <summary>
        /// This constructor takes the slicing interpolator and kernel as given. Neither is checked
        /// for null, and the kernel is not checked against the interpolator; only the FFT wrapper
        /// and the ringing detector are validated.
        /// </summary>
        public OversamplingBase(IExportFFT ftsLibWrapper, IInterpolate<T> slice, IRingingDetector<T> ringingDetector, KernelRBF kernel, ILogger logger = null)
        {
            _log = logger;

            _ftsLibWrapper = ftsLibWrapper ?? throw new ArgumentNullException(nameof(ftsLibWrapper), "FTSLib Wrapper argument is required");

            Kernel = kernel;
            _slicingRBF = slice; // assume the interpolator object was setup correctly elsewhere
            _ringingDetector = ringingDetector ?? throw new ArgumentNullException(nameof(ringingDetector), "Ringing Detector for Gibbs Phenomennon suppression is required");
        }

        #region API level methods

        /// <summary>
        /// Recommended method for Resampling - rough increase of resolution without any smoothing with highest possible speed and accuracy.
        /// </summary>
        public bool StrictProcessSpectrum1D(ReadOnlyMemory<T> data, int oversampling, out T[] processed)
        {
            // Every failure path, including exceptions, still sets processed through NoResult, so
            // the out array is always assigned.
            try
            {
                // checking of input parameters
                if (!CheckInputData(data, oversampling, out int lengthInput, out int lengthOutput, out ReadOnlyMemory<T> validData))
                {
                    // If validation fails, the fallback result has the input length, not the
                    // requested output length.
                    return NoResult<T>(lengthInput, out processed);
                }

                // The output length has already been rounded to a power of two or clamped by
                // CheckInputData. It can therefore differ from data.Length * oversampling.
                if (!AlgoTrackFFT(validData, lengthOutput, out processed))
                {
                    return NoResult<T>(lengthOutput, out processed);
                }

                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot resample Spectrum in StrictProcessSpectrum1D");
                // In the exception path the fallback length is the unadjusted product, which may
                // differ from the length a successful call would return.
                return NoResult<T>(data.Length * oversampling, out processed);
            }
        }

        /// <summary>
        /// Main API level method - gently precise smoothing of spectrum.
        /// It combines the speed of FFT with precision of RBF and prevention of Gibbs Phenomenon.
        /// </summary>
        /// <param name="data">OSA spectrum or any other values</param>
        /// <param name="coord">Coordinates of new points</param>
        /// <param name="processed">Processed spectrum</param>
        /// <param name="isSaturated">Set to true if the spectrum is known to be saturated, otherwise false.</param>
        /// <returns>True if the operation was successful, otherwise false</returns>
        public bool SmoothProcessSpectrum1D(ReadOnlyMemory<T> data, ReadOnlyMemory<double> coord, out T[] processed, bool isSaturated = false)
        {
            // The output length is taken only from coord. CheckInputData then requires it to be a
            // whole multiple of the power-of-two input length.
            int lengthOutput = coord.Length;
            try
            {
                // checking of input parameters
                if (!CheckInputData(data, lengthOutput, out int lengthOrig, out ReadOnlyMemory<T> validData))
                {
                    return NoResult<T>(lengthOutput, out processed);
                }

                // The FFT track and the RBF track both produce coord.Length samples; Merge_FFT_RBF
                // depends on this.
                if (!AlgoTrackFFT(validData, lengthOutput, out T[] fft))
                {
                    return NoResult<T>(lengthOutput, out processed);
                }

                // If the Kernel function is Gauss - the spectrum is also ripple smoothed during the precise interpolation
                if (!OversampleInterpolateRBF(data, coord, out T[] rbf, Kernel == KernelRBF.Gauss))
                {
                    return NoResult<T>(lengthOutput, out processed);
                }

                // its assumed that both collections are the same length, but just in case of some unexpected error
                if (!Merge_FFT_RBF(data, fft, rbf, isSaturated, out processed))
                {
                    // Merge_FFT_RBF has already set processed on failure, so it is returned
                    // without calling NoResult again.
                    return false;
                }

                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot resample Spectrum in SmoothProcessSpectrum1D");
                return NoResult<T>(lengthOutput, out processed);
            }
        }

        /// <summary>
        /// This method is experimental. Smooth Oversampling solely of RBF without FFT
        /// </summary>
        /// <param name="src">This is original memory with values</param>
        /// <param name="coord">These are new poitions of nodes</param>
        /// <param name="processed"></param>
        /// <returns></returns>
        public bool RbfProcessSpectrum1D(ReadOnlyMemory<T> src, ReadOnlyMemory<double> coord, out T[] processed, bool withSmoothing = false)
        {
            // This path supports only power-of-two input and output lengths and does not run the
            // FFT or the ringing merge.
            var lengthOrig = src.Length;
            var lengthOutput = coord.Length;
            if (!ResamplingExtensions.IsPowerOfTwo(lengthOrig) || !ResamplingExtensions.IsPowerOfTwo(lengthOutput))
            {
                _log?.LogError($"Input data length of {lengthOrig} or Output data length {lengthOutput} is not a power of too, this variant is not supported yet");
                return NoResult<T>(lengthOutput, out processed);
            }

            return OversampleInterpolateRBF(src, coord, out processed, withSmoothing);
        }

        /// <summary>
        /// This methods returns vector which is results of making of output coordinates after making of shifted Inverse FFT
        /// </summary>
        /// <param name="lengthOrig">Original length of spectrum vector</param>
        /// <param name="lengthOutput">Legnth of the output resampled spectrum vector</param>
        /// <param name="coord">Vector of output coordinates, which can be used by some additional components like Logarithmic Resampling</param>
        /// <returns></returns>
        public bool RecalculateCoordinates(int lengthOrig, int lengthOutput, out double[] coord)
        {
            // The coordinates are allocated before validation, so on failure the caller receives a
            // zero-filled array of lengthOutput.
            coord = new double[lengthOutput];
            try
            {
                if (lengthOrig >= lengthOutput)
                {
                    _log?.LogError($"Input data length of {lengthOrig} must be shorter than output {lengthOutput} for oversampling");
                    return false;
                }

                if (!ResamplingExtensions.IsPowerOfTwo(lengthOrig))
                {
                    _log?.LogError($"Input data length of {lengthOrig} is not a power of too, this variant is not supported yet");
                    return false;
                }

                // The coordinates are in units of the original sample index. For example, 8 input
                // samples and 32 output samples give a step of 0.25 and coordinates 0, 0.25, …,
                // 7.75. The first coordinate stays 0, and the last is lengthOrig − step, never
                // lengthOrig itself.
                double nodeStep = (double)lengthOrig / lengthOutput;
                for (int i = 1; i < lengthOutput; i++)
                {
                    // Each value is built by accumulating the previous one, so floating-point
                    // rounding grows along the vector when the step is not exactly representable.
                    coord[i] = coord[i - 1] + nodeStep;
                }

                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot make direct FFT in RecalculateCoordinates");
                return false;
            }
        }

        public bool RecalculateOutputLength(int lengthOrig, int oversampling, out int lengthOutput)
        {
            return RecalculateOutputLength(lengthOrig, oversampling, out _, out lengthOutput);
        }

        #endregion // API level methods

        #region Components of Resampling Algorithm

        /// <summary>
        /// This is the FFT track. It scales the data and converts it to complex, runs the forward
        /// FFT, splits the Nyquist bin, zero-pads the spectrum up to lengthOutput, runs the inverse
        /// FFT, and returns signed magnitudes.
        /// </summary>
        private bool AlgoTrackFFT(ReadOnlyMemory<T> data, int lengthOutput, out T[] processed)
        {
            // Passing true applies the 1/N prescale in RealToComplex before the forward transform.
            if (!RealToComplex(data, true, out var fftPrepare))
            {
                return NoResult(lengthOutput, out processed);
            }

            if (!MakeFFT(fftPrepare, out var fft1))
            {
                return NoResult(data.Length, out processed);
            }

            // The Nyquist bin must be split before padding, because after padding it no longer
            // sits at the centre of the spectrum.
            if (!CalcSplitNyquistBin(fft1, out var NyquistBin, out var NyquistBinConj))
            {
                return NoResult(data.Length, out processed);
            }

            // The zero-padded spectrum has lengthOutput bins, so the inverse FFT yields
            // lengthOutput time samples.
            if (!ZeroPadFreq(fft1, lengthOutput, out var fft2, NyquistBin, NyquistBinConj))
            {
                return NoResult(data.Length, out processed);
            }

            if (!MakeInverseFFT(fft2, out var inverseFFT))
            {
                return NoResult(data.Length, out processed);
            }

            // The sign comes from the phase, so a negative real-valued sample keeps its sign
            // instead of becoming a positive magnitude.
            if (!ComplexToAbs(inverseFFT, out processed))
            {
                return false;
            }

            return true;
        }
        #endregion // Components of Resampling Algorithm

        /// <summary>
        /// Recalculate of the output length with respect of needs of FFT and RBF/Convolution algorithms,
        /// which requires that the memory length is in power of two
        /// </summary>
        /// <param name="lengthOrig">The length of the original vector</param>
        /// <param name="oversampling">The requested oversample multiplier</param>
        /// <param name="lengthOutput">The length OF THE OUTPUT vector, that have to be used for creation of new instance of the collection!!!</param>
        /// <returns></returns>
        public bool RecalculateOutputLength(int lengthOrig, int oversampling, out int lengthInput, out int lengthOutput)
        {
            // lengthInput starts as the original length. It is replaced by NearestPowerOfTwo only
            // on the non-power-of-two failure path below, which lets CheckInputData allocate a
            // buffer of that size.
            lengthInput = lengthOrig;

            // check zero length or too short minimum length of source vector
            lengthOutput = lengthInput;
            // Zero and one sample are both rejected. In that case lengthOutput equals the input
            // length.
            if (lengthInput < MinimumLength)
            {
                _log?.LogError($"Input data length of {lengthInput} is too short, must be minimum {MinimumLength}");
                return false;
            }

            // check minimum oversampling parameter
            if (oversampling < MinimumOversampling)
            {
                _log?.LogError($"Oversampling rate of {oversampling} is too small, must be minimum {MinimumOversampling}");
                return false;
            }

            // adjust for power of two for the output vector length
            lengthOutput = lengthInput * oversampling;
            // The clamp to MaximumOutputLength is reported through the logger, but the method
            // still goes on and may return true.
            if (lengthOutput >= MaximumOutputLength)
            {
                lengthOutput = MaximumOutputLength;
                _log?.LogError($"Too long output length for given input length of {lengthInput} and resample rate of {oversampling} was adjusted to maximum supported: {lengthOutput}");
            }
            else if (!ResamplingExtensions.IsPowerOfTwo(lengthOutput))
            {
                // For example, 100 samples with oversampling 3 give 300. That is not a power of
                // two, so it is replaced with NearestPowerOfTwo(300), and the final oversampling
                // factor no longer equals the requested one.
                lengthOutput = ResamplingExtensions.NearestPowerOfTwo(lengthOutput);
                _log?.LogError($"Output length for given input length of {lengthInput} and resample rate of {oversampling} was adjusted to power of two value: {lengthOutput}");
            }

            // processing with input length - step 2
            if (!ResamplingExtensions.IsPowerOfTwo(lengthInput))
            {
                _log?.LogError($"Input data length of {lengthInput} is not a power of too, this variant is not supported yet");

                lengthInput = ResamplingExtensions.NearestPowerOfTwo(lengthInput); // Note: we need to make nearest even if it will be padded/truncated to create enough space for output data AFTER we recalculate output length!
                return false;
            }

            return true;
        }

        /// <summary>
        /// On success validData is the caller's memory unchanged. On failure it may be replaced by
        /// a zero-filled array of the adjusted input length, which holds none of the original
        /// samples.
        /// </summary>
        public bool CheckInputData<Tdata>(ReadOnlyMemory<Tdata> data, int oversampling, out int lengthInput, out int lengthOutput, out ReadOnlyMemory<Tdata> validData)
        {
            validData = data;

            int lengthOrig = data.Length;

            // challenge to calculate valid lengths
            if (!RecalculateOutputLength(lengthOrig, oversampling, out lengthInput, out lengthOutput))
            {
                // A new buffer is allocated only when RecalculateOutputLength changed the input
                // length, which happens on the non-power-of-two path.
                if (lengthInput != lengthOrig)
                {
                    validData = new Tdata[lengthInput];
                }

                return false; // we cannot calculate anything
            }

            // processing with input length - step 2
            if (!ResamplingExtensions.IsPowerOfTwo(lengthInput))
            {
                _log?.LogError($"Input data length of {lengthInput} is not a power of too, this variant is not supported yet");

                lengthInput = ResamplingExtensions.NearestPowerOfTwo(lengthInput); // Note: we need to make nearest even if it will be padded/truncated to create enough space for output data AFTER we recalculate output length!
                validData = new Tdata[lengthInput];
                return false; // we cannot calculate anything
            }

            return true;
        }

        /// <summary>
        /// In this overload the output length is given, for example by the length of coord, instead
        /// of being derived from an oversampling factor.
        /// </summary>
        public bool CheckInputData<Tdata>(ReadOnlyMemory<Tdata> data, int lengthOutput, out int lengthInput, out ReadOnlyMemory<Tdata> validData)
        {
            validData = data;

            lengthInput = data.Length;
            if (!ResamplingExtensions.IsPowerOfTwo(lengthInput))
            {
                _log?.LogError($"Input data length of {lengthInput} is not a power of too, this variant is not supported yet");

                lengthInput = ResamplingExtensions.NearestPowerOfTwo(lengthInput); // Note: we need to make nearest even if it will be padded/truncated to create enough space for output data AFTER we recalculate output length!
                validData = new Tdata[lengthInput];
                return false; // we cannot calculate anything
            }

            // The output must be a whole multiple of the input. For example, 8 input samples allow
            // 16, 24 or 32 output samples, but not 20.
            if (lengthOutput % lengthInput != 0)
            {
                _log?.LogError($"Output data length of {lengthOutput} is not proportional to length of original dataset");

                return false; // we cannot calculate anything
            }

            return true;
        }

        #region Resampling Methods

        /// <summary>
        /// This shared fallback is used by every failure path so that out arrays are always
        /// assigned with a predictable length.
        /// </summary>
        protected static bool NoResult<TArr>(int length, out TArr[] processed) => ResamplingExtensions.NoResult<TArr>(length, out processed);

        /// <summary>
        /// The base implementations only report failure. A derived type for the concrete sample
        /// type must override these conversions for any algorithm to succeed.
        /// </summary>
        public virtual bool RealToComplex(ReadOnlyMemory<T> src, bool fftPrepare, out complex_f[] result) => NoResult(src.Length, out result);

        public virtual bool ComplexToAbs(ReadOnlyMemory<complex_f> src, out T[] result) => NoResult(src.Length, out result);

        public virtual bool RealFromComplex(ReadOnlyMemory<complex_f> src, out T[] result) => NoResult(src.Length, out result);

        protected virtual bool DoubleToTarget(double[] processed, out T[] result) => NoResult(processed.Length, out result);

        public bool MakeFFT(ReadOnlyMemory<complex_f> src, out complex_f[] result)
        {
            try
            {
                result = _ftsLibWrapper.DirectFFT(src);
                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot make direct FFT in MakeFFT");
                return NoResult(src.Length, out result);
            }
        }

        /// <summary>
        /// A real N-point signal has a single Nyquist bin at N/2. When the spectrum is padded, that
        /// energy must be shared equally between the positive and negative Nyquist positions. Each
        /// half gets the original value divided by 2, and the negative side gets the complex
        /// conjugate so that the padded spectrum stays Hermitian.
        /// </summary>
        public static bool CalcSplitNyquistBin(ReadOnlyMemory<complex_f> fft, out complex_f split, out complex_f splitConj)
        {
            // Zero padding for new bin in upper half of the input FFT memory
            var fftLength = fft.Length;
            // For an input of length 8 this is index 4. The input length is expected to be even,
            // which the power-of-two check ensures.
            var NyquistBinPos = fftLength / 2;
            var noPad = fft.Span[NyquistBinPos]; // original Nyquist bin
            split = new complex_f(noPad.re / 2f, noPad.im / 2f);
            splitConj = new complex_f(split.re, split.im * -1f);

            return true;
        }

        /// <summary>
        /// For example, 8 input bins padded to 16 give half = 4. Bins 0..3 go to 0..3, the split
        /// Nyquist halves go to 4 and 12, and bins 5..7 go to 13..15. Bins 5..11 stay at zero. The
        /// lengthOutput must be greater than fftLength, or the slices overlap or go out of range.
        /// </summary>
        public bool ZeroPadFreq<TComp>(ReadOnlyMemory<TComp> fft, int lengthOutput, out TComp[] result, TComp splitElement, TComp splitElementConj)
        {
            try
            {
                var fftLength = fft.Length;
                var half = fftLength / 2;

                ReadOnlySpan<TComp> low = fft.Slice(0, half).Span;
                // The original Nyquist bin at index half is skipped here, because it is replaced
                // by the two split values.
                ReadOnlySpan<TComp> upper = fft.Slice(half + 1, half - 1).Span;

                result = new TComp[lengthOutput];
                var fft2 = result.AsSpan();

                Span<TComp> lowHalf = fft2.Slice(0, half);
                Span<TComp> upperHalf = fft2.Slice(lengthOutput - half + 1, half - 1);

                // The two split values are written to the positions directly after the low half
                // and directly before the upper half.
                fft2[half] = splitElement;
                fft2[lengthOutput - half] = splitElementConj;

                low.CopyTo(lowHalf);
                upper.CopyTo(upperHalf);
                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot zero pad in frequency domain in ZeroPadFreq");
                return NoResult<TComp>(lengthOutput, out result);
            }
        }

        public bool MakeInverseFFT(ReadOnlyMemory<complex_f> src, out complex_f[] result)
        {
            try
            {
                result = _ftsLibWrapper.InverseFFT(src);
                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot make inverse FFT in MakeInverseFFT");
                return NoResult(src.Length, out result);
            }
        }

        /// <summary>
        /// Radial Basis Function with Convolution
        /// </summary>
        /// <param name="src">Data which were just shifted by inverse FFT</param>
        /// <param name="coord">Coordinates of new points in original coordinate system in doubles</param>
        /// <returns></returns>
        /// <seealso cref="https://www.mathworks.com/matlabcentral/fileexchange/29161-radial-basis-functions-rbf/content/xw_qsp.m"/>
        /// <remarks>RBF and convolution are used togather to eliminate ripple effect caused by Runge's phenomenon</remarks>
        public bool OversampleInterpolateRBF(ReadOnlyMemory<T> src, ReadOnlyMemory<double> coord, out T[] result, bool withSmoothing = false)
        {
            int lengthOutput = coord.Length;
            try
            {
                // WARNING: RBF interpolation ripples if values contain negative, in need of sign shift
                double opticalShift = 0;
                // The shift is applied only when the interpolator uses NNLS; otherwise it stays 0.
                // The shift is the magnitude of the most negative sample, so the shifted data has
                // no value below zero.
                if (_slicingRBF.IsUsingNNLS)
                {
                    // is a negative value in our spectral data
                    // we assume zero optical power at 0 nm for our high speed use case
                    double negativeValue = SearchMinValue(src);
                    if (negativeValue < 0)
                    {
                        opticalShift = (negativeValue * -1);
                    }
                }

                // Interpolation using the Radial Basis Function
                if (!_slicingRBF.Interpolate1D(src, coord, out var processed, opticalShift))
                {
                    _log?.LogError("Cannot make interpolation in OversampleInterpolateRBF");
                    return NoResult(lengthOutput, out result);
                }

                // Convolution of Smoothing Filter
                var processed2 = withSmoothing ? SmoothOversampleInterpolateRBF(src.Length, processed) : processed;
                if (!DoubleToTarget(processed2, out result))
                {
                    _log?.LogError("Cannot convert double result of interpolation to target data type in OversampleInterpolateRBF");
                    return NoResult(lengthOutput, out result);
                }
                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot make interpolation in OversampleInterpolateRBF");
                return NoResult(lengthOutput, out result);
            }
        }

        /// <summary>
        /// Kernel size is the oversampling ratio forced to be odd. For example, 64 outputs from 8
        /// inputs give scale 8, then 7, and kSigma (7 − 1) / 3 = 2. Ratios of 2 to 6 give scale 1,
        /// 3 or 5, so no filtering is done at those ratios.
        /// </summary>
        public double[] SmoothOversampleInterpolateRBF(int lengthOrig, double[] processed)
        {
            try
            {
                // Convolution of Smoothing Filter is put on as additional step of the InterpN procedure
                // it's recomamended to make convolution before decimation, but it was changed
                // for better speed because we cannot perform convolution efficiently on FFT fine-grid
                // because measuring length is always power of 2 and Kernel length cannot be power of 2
                // (Some analysis indicated that is not so harmful for output spectrum, but still highly recomended to keep 2x oversampling)
                int scale = processed.Length / lengthOrig; // reminder: always equal to oversampling used to FFT
                if (scale % 2 == 0)
                {
                    scale--; // It must be always odd number
                }
                if (scale < 7)
                {
                    return processed; // no point to filter kernel with such short length (but still should have been processed with RBF)
                }
                // This is integer division. For example, scale 9 gives kSigma 2, and scale 11
                // gives 3.
                var kSigma = (scale - 1) / 3; // Gauss Integral Constant!
                var g = StatsUtilities.KernelGauss(scale, kSigma).ToArray();
                var filteredResult = Interpolation.Convolution(processed, g);
                return filteredResult;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot do optional smoothing of interpolation output in SmoothOversampleInterpolateRBF");
                return processed; // Graceful return original processing without error
            }
        }

        /// <summary>
        /// Do actual merging or rather mixing of two results togather in spectrum with marking of prevented areas
        /// </summary>
        /// <param name="orig">Original data which was used to FFT</param>
        /// <param name="afterPadFftInverse">Result of FFT with set zero elements in high frequency, which causes splitting (ripple effect) of sharp pick in a new sample space</param>
        /// <param name="rbf">Result of RBF with Convolution which is free of ripple effect, but is smoothed</param>
        /// <param name="result">The final result of resampling process</param>
        /// <returns>True if process is successfull, otherwise false</returns>
        public bool Merge_FFT_RBF(ReadOnlyMemory<T> orig, ReadOnlyMemory<T> afterPadFftInverse, ReadOnlyMemory<T> rbf, bool isSaturated, out T[] result)
        {
            int lengthOutput = afterPadFftInverse.Length;
            try
            {
                // The prevent mask from the detector is indexed with the same range, so it is
                // expected to have lengthOutput entries.
                if (lengthOutput != rbf.Length)
                {
                    _log?.LogError("Cannot merge datasets of different length in Merge_FFT_RBF");
                    return NoResult<T>(lengthOutput, out result);
                }

                // Ringing is detected on the FFT result compared with the original data. The
                // saturation flag is passed through to the detector unchanged.
                if (!_ringingDetector.DetectRinging(orig, afterPadFftInverse, isSaturated, out bool[] prevent, out int[] indexes))
                {
                    _log?.LogError("Cannot detect areas for ringing suppression in Merge_FFT_RBF");
                    return NoResult<T>(lengthOutput, out result);
                }

                // Creation of the result vector
                result = new T[lengthOutput]; // Creation of new memory is required

                // Merging of Inverse FFT and RBF with Convolution in one smooth result, RBF result used in prevented areas
                ReadOnlySpan<T> iFft = afterPadFftInverse.Span;
                // Each output sample comes entirely from one source, either RBF or FFT; no
                // weighted blending is done.
                ReadOnlySpan<T> smRbf = rbf.Span;
                for (int i = 0; i < lengthOutput; i++)
                {
                    result[i] = prevent[i] ? smRbf[i] : iFft[i]; // the operator may be suppressed by compiler with corresponding optimalizations 
                }

                return true;
            }
            catch (Exception E)
            {
                _log?.LogError(E, "Cannot make inverse FFT in Merge_FFT_RBF");
                return NoResult<T>(lengthOutput, out result);
            }
        }
        #endregion // Resampling Methods

        /// <summary>
        /// This is a method specific for data engine of the resampler, for FFT it returns 0, but for spectral power it detects negative value below zero
        /// </summary>
        /// <param name="data">WDM spectral data</param>
        /// <returns>0 or negative value if detected</returns>
        protected virtual double SearchMinValue(ReadOnlyMemory<T> data) => 0;
    }
}
