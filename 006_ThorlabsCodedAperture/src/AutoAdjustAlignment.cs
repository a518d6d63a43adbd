using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Thorlabs.CodedAperture.Calibration;
using Thorlabs.CodedAperture.Helpers;
using Thorlabs.CodedAperture.Runner;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Calibration;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.SpectraData.Spectrometer;

namespace Thorlabs.CodedAperture
{
    public class AutoAdjustAlignment : IDisposable
    {
        #region Constant
        private const int DefaultThresholdZero = 0;
        private const int DefaultThresholdCircle = 16;
        private const int DefaultThresholdVertical = 4;
        private const int DefaultThresholdHorizontal = 2;
        #endregion

        #region Fields
        private readonly SpectraData.Calibration.CodedAperture _alignment;
        private readonly ILogger _log;
        private readonly double[] _kernel;
        private bool _isSingleSource = false;
        private bool _isRamanSource = false;
        private ushort[] _imgSrcNeon = null;
        private ushort[] _imgSrcPS = null;
        private double[] _imgCrc = null;
        private double[] _imgVert = null;
        private double[] _imgHoriz = null;
        private bool _disposedValue = false; // To detect redundant calls
        #endregion

        #region Properties
        public ILogger Log => _log;
        public SpectraData.Calibration.CodedAperture Alignment => _alignment;
        public bool? IsInitialized { get; private set; } = null;
        public int ThresholdCircle { get; set; } = DefaultThresholdCircle;
        public int ThresholdVertical { get; set; } = DefaultThresholdVertical;
        public int ThresholdHorizontal { get; set; } = DefaultThresholdHorizontal;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="AutoAdjustAlignment"/> with specified configuration of calibration source and tolerance of an autoadjustment.
        /// </summary>
        /// <param name="alignment">A valid class of CodedAperture configuration.</param>
        /// <param name="zeroTolerance">If true set tolerance limits for an autoadjustment to 0.</param>
        /// <param name="kernel">Can be NULL, then no gauss smoothing applied.</param>
        /// <param name="calibrationSource">A path of calibration file to start logging the assessment process of autoadjustment.</param>
        /// <exception cref="System.ArgumentNullException" />
        public AutoAdjustAlignment(SpectraData.Calibration.CodedAperture alignment, bool zeroTolerance, double[] kernel, string calibrationSource) : this(alignment, zeroTolerance, kernel, (ILogger)null)
        {
            //No Exception forwarding
            try
            {
                // A logger that is already set up keeps its output, and an invalid path leaves the
                // default logger uninitialized; any failure here is ignored so construction still
                // succeeds.
                if (_log != null && !_log.IsInitialized && ToolValidation.CheckInvalidCharsInStringForPath(calibrationSource))
                {
                    string path = Path.GetDirectoryName(calibrationSource);
                    string source = Path.GetFileNameWithoutExtension(calibrationSource);
                    // A path without an extension-free name falls back to the full file name.
                    _log.SetOutputPath(path, string.IsNullOrEmpty(source) ? Path.GetFileName(calibrationSource) : source, true);
                    _log.Initialize();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Creates a new instance of <see cref="AutoAdjustAlignment"/> with specified configuration of calibration source and tolerance of an autoadjustment.
        /// </summary>
        /// <param name="alignment">A valid class of CodedAperture configuration.</param>
        /// <param name="zeroTolerance">If true set tolerance limits for an autoadjustment to 0.</param>
        /// <param name="kernel">Can be NULL, then no gauss smoothing applied.</param>
        /// <exception cref="System.ArgumentNullException" />
        public AutoAdjustAlignment(SpectraData.Calibration.CodedAperture alignment, bool zeroTolerance, double[] kernel) : this(alignment, zeroTolerance, kernel, (ILogger)null)
        { }

        /// <summary>
        /// Creates a new instance of <see cref="AutoAdjustAlignment"/> with specified configuration of calibration source and tolerance of an autoadjustment.
        /// </summary>
        /// <param name="alignment">A valid class of CodedAperture configuration.</param>
        /// <param name="zeroTolerance">If true set tolerance limits for an autoadjustment to 0.</param>
        /// <param name="kernel">Can be NULL, then no gauss smoothing applied.</param>
        /// <param name="logger">A valid instance of logging tool. If NULL creates an instance of a default implementation.</param>
        /// <exception cref="System.ArgumentNullException" />
        public AutoAdjustAlignment(SpectraData.Calibration.CodedAperture alignment, bool zeroTolerance, double[] kernel, ILogger logger)
        {
            _alignment = alignment ?? throw new ArgumentNullException(nameof(alignment));

            if (zeroTolerance)
            {
                ThresholdCircle = DefaultThresholdZero;
                ThresholdVertical = DefaultThresholdZero;
                ThresholdHorizontal = DefaultThresholdZero;
            }
            else
            {
                ThresholdCircle = DefaultThresholdCircle;
                ThresholdVertical = DefaultThresholdVertical;
                ThresholdHorizontal = DefaultThresholdHorizontal;
            }

            _kernel = kernel;

            //Can be NULL then use the default implementation
            if (logger != null)
            {
                _log = logger;
                return;
            }

            _log = new Logger(string.Empty, string.Empty);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Add an image of Neon lamp and its properties to the <see cref="AutoAdjustAlignment"/> .
        /// </summary>
        /// <param name="neon">An image that correspondes to Neon lamp source as an uint16 array.</param>
        /// <returns></returns>
        public bool AddSourceImageNeon(ushort[] neon)
        {
            if (neon == null)
            {
                return false;
            }

            // The image must match the calibrated dimensions exactly; a copy is stored so later
            // changes by the caller have no effect.
            if (neon.Length != _alignment.ImageWidth * _alignment.ImageHeight)
            {
                return false;
            }

            _imgSrcNeon = neon.Clone() as ushort[];
            return true;
        }

        /// <summary>
        /// Add an image of Polystyrene Raman source and its properties to the <see cref="AutoAdjustAlignment"/> .
        /// </summary>
        /// <param name="polystyrene">An image that correspondes to Polystyrene Raman lamp source as an uint16 array.</param>
        /// <returns></returns>
        public bool AddSourceImageBroad(ushort[] polystyrene)
        {
            if (polystyrene == null)
            {
                return false;
            }

            if (polystyrene.Length != _alignment.ImageWidth * _alignment.ImageHeight)
            {
                return false;
            }

            _imgSrcPS = polystyrene.Clone() as ushort[];
            return true;
        }

        /// <summary>
        /// Initialize preprocessing of source images.
        /// Images should be provided before initialization with <see cref="AddSourceImageNeon(ushort[])" /> and <see cref="AddSourceImageBroad(ushort[])" />.
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            // Neon feeds the horizontal check; polystyrene, when present, feeds the angle and
            // vertical checks. With Neon alone the same processed image serves all three and the
            // instance is marked single source; without a usable Neon image it is marked Raman
            // only.
            double[] proc;
            if (_imgSrcNeon != null && InitializeImage(_imgSrcNeon, true, out proc))
            {
                _isRamanSource = false;
                _imgHoriz = proc;

                double[] procI;
                if (_imgSrcPS != null && InitializeImage(_imgSrcPS, true, out procI))
                {
                    _imgCrc = procI;
                    _imgVert = procI;
                    _isSingleSource = false;
                }
                else
                {
                    _imgCrc = proc;
                    _imgVert = proc;
                    _isSingleSource = true;
                }

                IsInitialized = true;
            }
            else
            {
                _isRamanSource = true;
                _imgHoriz = null;

                double[] procI;
                if (_imgSrcPS != null && InitializeImage(_imgSrcPS, true, out procI))
                {
                    _imgCrc = procI;
                    _imgVert = procI;
                    IsInitialized = true;
                }
                else
                {
                    IsInitialized = false;
                }

                _isSingleSource = false;
            }

            //Clear resources
            _imgSrcNeon = null;
            _imgSrcPS = null;
            TraceAlignmentAdjustInitialize();

            //Return computed result
            return IsInitialized ?? false;
        }

        /// <summary>
        /// Preprocessing of nonmodified images of Neon type or Polystyrene Raman with possible smoothing.
        /// </summary>
        /// <param name="img">Input raw image.</param>
        /// <param name="withSmooth">If really needed the procedure expects valid smoothing kernel.</param>
        /// <param name="proc">Output preprocessed image.</param>
        /// <returns></returns>
        public bool InitializeImage(ushort[] img, bool withSmooth, out double[] proc)
        {
            try
            {
                ushort minLevel = img.Min();
                // Subtracting the image minimum makes the darkest pixel zero, removing a constant
                // offset before smoothing. An empty image makes Min throw, which is caught and
                // reported as failure.
                proc = img.Select(x => (double)(x - minLevel)).ToArray().Clone() as double[];

                //Use smoothing and rectangling
                if (withSmooth && _kernel != null)
                {
                    proc = Interpolation.Convolution(proc, _kernel);
                    // Convolution leaves distorted columns near the left and right edges, so a
                    // border one kernel length wide is zeroed on each side.
                    proc = CleanImageFrame(proc, _kernel.Length, 0);
                }
            }
            catch
            {
                proc = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the left and right border columns of every image row with a pad value.
        /// Images narrower than three kernel lengths are returned unchanged.
        /// </summary>
        /// <param name="pixels">Image pixels.</param>
        /// <param name="kernelLength">Width of the border to replace on each side.</param>
        /// <param name="padValue">Value written to the border columns.</param>
        public double[] CleanImageFrame(double[] pixels, int kernelLength, double padValue = 0)
        {
            int width = _alignment.ImageWidth;
            int height = _alignment.ImageHeight;

            // For a 64 column kernel the image needs at least 192 columns; narrower images keep
            // their borders because zeroing would leave too little content.
            if (width < kernelLength * 3)
            {
                return pixels;
            }

            double[] cleaned = new double[width * height];
            for (int row = 0; row < height; row++)
            {
                int rowStart = row * width;
                for (int col = 0; col < width; col++)
                {
                    int pos = rowStart + col;
                    bool isBorder = col < kernelLength || col >= width - kernelLength;
                    cleaned[pos] = isBorder ? padValue : pixels[pos];
                }
            }

            return cleaned;
        }

        /// <summary>
        /// Defines if <see cref="AutoAdjustAlignment"/> is needed to be adjusted.
        /// Returns TRUE when any of the detected values per axis reports a deviation above predefined threshold level, otherwise false.
        /// A result is possible to interpretate as a shift from the original. Till that there are no other way to find the values on the axis.
        /// </summary>
        /// <param name="calibration">Valid calibration to retrieve a spectral response.</param>
        /// <param name="ex" />
        /// <exception cref="System.ArgumentNullException" />
        public bool CheckIfAlignmentAdjustNeeded(ICalibration calibration, out AggregateException ex)
        {
            // Combines the three axis values as a Euclidean length; with the default thresholds
            // 16, 4 and 2 the overall limit is sqrt(256 + 16 + 4) ≈ 16.6, logged as 17.
            double GetMetric(double circle, double vert, double horiz)
            {
                return Math.Sqrt(Math.Pow(circle, 2) + Math.Pow(vert, 2) + Math.Pow(horiz, 2));
            }

            if (calibration == null)
            {
                ex = new AggregateException(new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, nameof(CheckIfAlignmentAdjustNeeded), new ArgumentNullException(nameof(calibration))));
                return false;
            }

            var catchExceptions = new List<Exception>();
            bool isPossibleAmendment = false;

            //Circle Misalignment
            SpectrometerException exCircle;
            int shiftCircle = CheckAngle(out exCircle);
            bool isThresholdCircleExceeded = Math.Abs(shiftCircle) > ThresholdCircle;
            // An amendment flag on the alignment forces the correction step even when the
            // threshold is not exceeded, so a stored offset can be rewritten with the newly
            // measured value.
            if (isThresholdCircleExceeded || _alignment.IsAmendment)
            {
                // Correcting the angle first changes the images that the vertical and horizontal
                // checks below measure, so the order circle, vertical, horizontal is significant.
                isPossibleAmendment |= CorrectAngle(shiftCircle, ref exCircle);
            }
            TraceAssessmentStep(nameof(_alignment.OffsetCircle), shiftCircle, ThresholdCircle, isThresholdCircleExceeded, shiftCircle != _alignment.OffsetCircle);
            if (exCircle != null)
            {
                catchExceptions.Add(exCircle);
            }

            //Binning Misalignment
            SpectrometerException exVert;
            int shiftVert = CheckBinning(calibration.Binning, out exVert);
            bool isThresholdVertExceeded = Math.Abs(shiftVert) > ThresholdVertical;
            if (isThresholdVertExceeded || _alignment.IsAmendment)
            {
                isPossibleAmendment |= CorrectVertical(shiftVert, ref exVert);
            }
            TraceAssessmentStep(nameof(_alignment.OffsetVertical), shiftVert, ThresholdVertical, isThresholdVertExceeded, shiftVert != _alignment.OffsetVertical);
            if (exVert != null)
            {
                catchExceptions.Add(exVert);
            }

            //Dispersion Misalignment
            bool isThresholdHorizExceeded;
            int shiftHoriz;
            // With only a Raman image there is no Neon spectrum, so the stored horizontal offset
            // is reported as the detected value and never counts as exceeded.
            if (_isRamanSource)
            {
                isThresholdHorizExceeded = false;
                shiftHoriz = _alignment.OffsetHorizontal;
                WriteLogTrace($"Skip Assessment of {nameof(_alignment.OffsetHorizontal)} step", $"Only Raman image wa provided at initialization");
            }
            else
            {
                SpectrometerException exHoriz;
                shiftHoriz = CheckDispersion(calibration, out exHoriz);
                isThresholdHorizExceeded = Math.Abs(shiftHoriz) > ThresholdHorizontal;
                if (isThresholdHorizExceeded || _alignment.IsAmendment)
                {
                    isPossibleAmendment |= CorrectDispersion(shiftHoriz, ref exHoriz);
                }
                TraceAssessmentStep(nameof(_alignment.OffsetHorizontal), shiftHoriz, ThresholdHorizontal, isThresholdHorizExceeded, shiftHoriz != _alignment.OffsetHorizontal);
                if (exHoriz != null)
                {
                    catchExceptions.Add(exHoriz);
                }
            }

            //Known exceptions
            if (catchExceptions.Take(1).Any())
            {
                ex = new AggregateException(catchExceptions);
            }
            else
            {
                ex = null;
            }

            //General results
            bool result = isThresholdCircleExceeded | isThresholdVertExceeded | isThresholdHorizExceeded;

            double detectedMetric = GetMetric(shiftCircle, shiftVert, shiftHoriz);
            double thresholdMetric = GetMetric(ThresholdCircle, ThresholdVertical, ThresholdHorizontal);
            TraceAssessmentStep("Overall", (int)Math.Round(detectedMetric), (int)Math.Round(thresholdMetric), result, isPossibleAmendment);

            return result;
        }

        /// <summary>
        /// Determines the amount of a rotation of the binning rows comparing to zero angle.
        /// If applyed to the ReferenceIMGNeon data processed by <see cref="AutoAdjustAlignment" /> in the same configuration,
        /// the result should be 0.
        /// </summary>
        /// <param name="ex" />
        /// <exception cref="System.Exception" />
        public int CheckAngle(out SpectrometerException ex)
        {
            int result = 0;
            ex = null;
            try
            {
                int width = _alignment.ImageWidth;
                int height = _alignment.ImageHeight;

                // The two strips start at a quarter and a half of the width and are an eighth
                // wide, each rounded down to whole hundreds; for a width of 1920 this gives
                // columns 400 and 900 with a strip width of 200. Widths below 400 give a zero left
                // offset, which the check after the binning evaluation rejects.
                int leftoffset = (int)Math.Floor(width / 100.0 / 4) * 100;
                int rightoffset = (int)Math.Floor(width / 100.0 / 4 * 2) * 100;
                int rightBound = (int)Math.Floor(width / 100.0 / 4 / 2) * 100;
                var roiImg1 = GetROI(_imgCrc, width, height, 0, leftoffset, rightBound, height);
                var roiImg2 = GetROI(_imgCrc, width, height, 0, rightoffset, rightBound, height);

                //Get vertical profiles of pixel values
                var profileImg1 = GetImageProfileVertical(roiImg1, rightBound, height);
                var profileImg2 = GetImageProfileVertical(roiImg2, rightBound, height);

                //Calculate mask rows and with them relative value of the twist
                int[] ticks1, ticks2;
                int maskStart1, maskStart2;
                CharacterizationSequence seqimg1;
                bool binned1 = EvaluateBinning(profileImg1, out ticks1, out maskStart1, out seqimg1);
                bool binned2 = EvaluateBinning(profileImg2, out ticks2, out maskStart2, out seqimg1);

                if (binned1 && binned2 && leftoffset > 0 && rightoffset > 0 && leftoffset < rightoffset)
                {
                    // The difference of the first mask row positions is the fallback; it is
                    // replaced by the mean of all per-row differences only when those differences
                    // scatter less than a third of a mask element.
                    double tickshift = maskStart1 - maskStart2;
                    var dif = ticks1.Zip(ticks2, (x, y) => x - y);
                    double val = StatsUtilities.Average(dif);

                    //check deviation
                    if (StatsUtilities.StandardDeviation_Mean(dif, val) < Alignment.MaskElementResolution / 3.0)
                    {
                        tickshift = val;
                    }

                    // The row shift between the two strips is scaled to the full image width; a
                    // difference of 2 rows over 500 columns on a 1920 wide image yields round(2 /
                    // 500 * 1920) = 8.
                    result = (int)Math.Round(tickshift / (rightoffset - leftoffset) * width);
                }
                else
                {
                    ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, "Not valid result of binning assessment in CheckAngle");
                }
            }
            catch (Exception exr)
            {
                ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, "Error occurred at binning assessment in CheckAngle", exr);
            }
            return result;
        }

        /// <summary>
        /// Determines the amount of a misalignment by the vertical axis comparing to the original.
        /// </summary>
        /// <param name="origBinning">Original (assumed) position of the binning rows alignment.</param>
        /// <param name="ex" />
        /// <exception cref="System.ArgumentNullException" />
        public int CheckBinning(ushort[,] origBinning, out SpectrometerException ex)
        {
            int[] radial;
            try
            {
                //Define autofocus area as specified on the rulers of binning on the gui
                radial = new int[_alignment.MaskOrder];
                for (int i = 0; i < _alignment.MaskOrder; i++)
                {
                    radial[i] = origBinning[i, 0];
                }
            }
            catch (Exception exr)
            {
                ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, "No valid reference binning provided for CheckBinning", exr);
                return 0;
            }

            return CheckBinning(radial, out ex);
        }

        /// <summary>
        /// Determines the amount of a misalignment by the vertical axis comparing to the original.
        /// </summary>
        /// <param name="origBinning">Original (assumed) positions of the binning rows alignment in radial metric [0 : MaskElementLength].</param>
        /// <param name="ex" />
        public int CheckBinning(int[] origBinning, out SpectrometerException ex)
        {
            int result = 0;
            ex = null;

            try
            {
                //Convolute VProfile using slightly larger kernel
                double[] largeKernel;
                int[] ticks;
                int maskStart;
                double[] vertProfile;

                // A single Neon image has sharper line structure than a broadband one, so its
                // profile is smoothed with a 19 point Gauss of sigma 3 convolved with the
                // configured kernel; this path needs a non-null kernel.
                if (_isSingleSource)
                {
                    double[] tmpKernel = StatsUtilities.KernelGauss(19, 3.0).ToArray();
                    largeKernel = Interpolation.Convolution(tmpKernel, _kernel);
                    vertProfile = GetImageProfileVertical(_imgVert, _alignment.ImageWidth, _alignment.ImageHeight, true, largeKernel);
                }
                else
                {
                    vertProfile = GetImageProfileVertical(_imgVert, _alignment.ImageWidth, _alignment.ImageHeight, true);
                }


                CharacterizationSequence seq;
                bool binned = EvaluateBinning(vertProfile, out ticks, out maskStart, out seq); //Relative positions of mask rows

                // A first mask row at position zero is treated as not found, and the result stays
                // 0 with no exception.
                if (binned && maskStart > 0)
                {
                    var dif = ticks.Zip(origBinning, (x, y) => x - y);

                    // Outlier filtering at three standard deviations runs only when the per-row
                    // differences are not all equal; with equal values the filter would have
                    // nothing to remove.
                    if (dif.Min() != dif.Max())
                    {
                        //Extract deviations
                        double mean, std;
                        dif = StatsUtilities.FilterDeviation(dif.Select(x => (double)x), out mean, 3.0, out std).Select(x => (int)x);
                    }

                    result = (int)Math.Round(StatsUtilities.Average(dif));
                }

            }
            catch (Exception exr)
            {
                ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, "CheckBinning", exr);
            }

            return result;
        }

        /// <summary>
        /// Determines the amount of a misalignment by the horizontal axis comparing to the original.
        /// </summary>
        /// <param name="calibration">Calibration to retrieve the response of the reference source.</param>
        /// <param name="ex" />
        /// <exception cref="SpectrometerException">Something went wrong.</exception>
        public int CheckDispersion(ICalibration calibration, out SpectrometerException ex)
        {
            // Without a Neon image the stored horizontal offset is returned along with an
            // exception, so the caller's threshold test sees no change.
            if (_isRamanSource || _imgHoriz == null)
            {
                ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, "Cannot make Dispersion Assessment without Neon Lamp image");
                return _alignment.OffsetHorizontal;
            }

            int result = 0;
            ex = null;
            // An unloaded calibration yields 0 with no exception, which reads the same as a
            // perfectly aligned image.
            if (calibration == null || !calibration.IsUploaded)
            {
                return 0;
            }

            try
            {
                var reconstruct = new Reconstruction(calibration, _log);
                var scale = (calibration.ResponseNIST[0].Clone() as double[]).ToList();
                var neon = new Dictionary<double, double>();

                // The smoothed double values are truncated to ushort to build a camera image for
                // the reconstruction; the other fields are fixed so no real acquisition metadata
                // is required.
                var images = new Image(_imgHoriz.Select(x => (ushort)x), (ushort)_alignment.ImageHeight, (ushort)_alignment.ImageWidth, (uint)calibration.DynamicRange, reconstruct?.Log, DateTime.Now, DateTime.Now)
                {
                    GUID = Guid.NewGuid(),
                    Id = 0,
                    Exposure = 1,
                    Gain = 0,
                    BlackLevel = 0,
                    DeviceId = string.Empty,
                    CameraModel = string.Empty,
                    CameraFirmware = string.Empty,
                    CameraTemperature = 20,
                    SensorTemperature = 20,
                    TypeSource = (int)TypeSignalSource.Neon,
                    ExcitationWavelength = 0
                };

                bool isNotSaturated = images.ProcessWithSaturationCheck_MaskArea(null, calibration.MaskRows, calibration.LaserCut, images.BlackLevel, calibration.DiscoveredDarkPixels);
                if (!isNotSaturated)
                {
                    ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, $"The Neon Lamp image is saturated");
                    return _alignment.OffsetHorizontal;
                }

                var measurement = new Measurement(calibration, string.Empty, false, Guid.NewGuid(), Guid.NewGuid())
                {
                    DateTimeStarted = DateTime.Now,
                    Operator = string.Empty,
                    Spectra = new List<Spectrum>(),
                    Images = new List<Image>(),
                    AcquisitionTime = new double[2]
                };

                reconstruct.GetSpectrumFromMaskArea(measurement, images, 0);
                var spe = measurement.Spectra.First(y => y.TypeSpectralRange == 1).IntensityCorrected;

                int iEnd = scale.Count;
                // A spectrum whose length differs from the reference wavelength scale cannot be
                // compared point by point, so 0 is returned with no exception.
                if (iEnd != spe.Length)
                {
                    return 0;
                }

                //Heuristic approach to concider possible wavelength shift pm10nm
                result = EvaluateShiftOfMaximumNeon(spe.ToList(), scale);
                // Coarse shifts of more than 5 samples, found from the strongest Neon line, are
                // applied to the scale first so the peak identification starts near the right
                // lines; smaller coarse shifts are discarded and only the fine peak offsets are
                // used.
                if (Math.Abs(result) > 5 && result < iEnd)
                {
                    scale = ShiftWavelengthsArray(scale, result);
                }
                else
                {
                    result = 0;
                }

                //Peaks identification
                var peaks = SpectralLampNeon.IdentifyPeaks(scale.ToArray(), spe);
                var peaksClarified = SpectralLampNeon.ClarifyPeaks(peaks, scale.ToArray(), spe, out bool isClarified);

                //Calculate linear proportion between detected wavenumbers and right and left peaks
                double leftOrigWnms = peaks[peaks.Keys.Min()][0];
                double rightOrigWnms = peaks[peaks.Keys.Max()][0];
                int leftPeakPosition = scale.IndexOf(leftOrigWnms);
                int rightPeakPosition = scale.IndexOf(rightOrigWnms);

                if (rightOrigWnms != leftOrigWnms && rightPeakPosition != leftPeakPosition)
                {
                    // Pixels per wavelength unit come from the outermost identified peaks; peaks
                    // at 600 and 700 nm found at indices 100 and 300 give 0.5 nm per pixel, so a
                    // peak 1 nm off counts as a 2 pixel shift.
                    double difPixelToWnm = (rightOrigWnms - leftOrigWnms) / (rightPeakPosition - leftPeakPosition);
                    var toUse = isClarified ? peaksClarified : peaks;
                    List<double> keys = toUse.Keys.ToList();
                    keys.Sort((first, second) => first.CompareTo(second));
                    foreach (double key in keys)
                    {
                        double[] sp;
                        if (toUse.TryGetValue(key, out sp) && sp != null && sp.Length > 0)
                        {
                            neon.Add(key, (sp[0] - key) / difPixelToWnm);
                        }
                    }
                }

                if (neon.Count > 0)
                {
                    // The coarse shift and the averaged per-peak fine shift add up to the reported
                    // horizontal shift.
                    result += (int)Math.Round(StatsUtilities.Average(neon.Values));
                }
            }
            catch (Exception exr)
            {
                ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, nameof(CheckDispersion), exr);
            }

            return result;
        }

        /// <summary>
        /// Detects the positions of the mask rows within the vertical profiles of both Neon and Broadeband images, which are contained inside.
        /// </summary>
        /// <param name="profile">The vertical profile of an image.</param>
        /// <param name="revised" />
        /// <param name="sequence" />
        /// <param name="maskStart">The position of the first(initial) mask rows.</param>
        public bool EvaluateBinning(double[] profile, out int[] revised, out int maskStart, out CharacterizationSequence sequence)
        {
            maskStart = 0;
            int totalLen = profile?.Length ?? 0;
            int maskOrder = _alignment.MaskOrder;
            int maskAssumedCount = maskOrder - 1;
            int maskSectionLen = _alignment.MaskElementResolution - 1;
            sequence = new CharacterizationSequence();
            revised = new int[maskOrder];

            if (profile == null || totalLen <= maskOrder)
            {
                return false;
            }

            //Check valid inputs
            if (profile == null)
            {
                return false;
            }

            //Detect peaks and valleys
            int entryIndex = -1, entryRec = 1, entryValueRec = 6;
            bool entryRise = true;
            bool revPossible = false;
            bool revPossibleValue = false;
            double avgProfile = StatsUtilities.Median(profile);
            // Walks the profile and opens a new entry after two consecutive rises that follow a
            // sink, so a single noisy sample does not split a row.
            for (int i = 1; i < totalLen - 1; i++)
            {
                if (profile[i] > profile[i - 1]) //Rise
                {
                    revPossibleValue = false;

                    if (revPossible)
                    {
                        if (entryRise)
                        {
                            //RecRise (and upper peak) found
                            if (entryIndex >= 0)
                            {
                                sequence.AddRecord(entryIndex, entryValueRec, profile[i - 1]); //record peak before found vaslley
                                sequence.AddRecord(entryIndex, 3, i - 1);
                            }

                            entryIndex++;

                            //Init new entry
                            sequence.AddRecord(entryIndex, 4, profile[i - 1]); //start value of a rise, in any case RecLeftRise
                            sequence.AddRecord(entryIndex, entryRec, i - 1); //start position of a rise, in any case RecLeftRise

                            entryRise = false;
                        }
                    }
                    else
                    {
                        revPossible = true;
                    }
                }
                else //Sink
                {
                    revPossible = false;

                    if (entryIndex >= 0)
                    {
                        double curr;
                        if (sequence.TryGetRecord(entryIndex, 5, out curr))
                        {
                            if (curr < profile[i - 1])
                            {
                                sequence.AddRecord(entryIndex, 5, profile[i - 1]);
                                sequence.AddRecord(entryIndex, 2, i - 1);
                            }
                        }
                        else
                        {
                            sequence.AddRecord(entryIndex, 5, profile[i - 1]);
                            sequence.AddRecord(entryIndex, 2, i - 1);
                        }

                        // Above the median two sinks in a row are needed before a new rise is
                        // allowed; below the median one sink is enough.
                        if (profile[i - 1] > avgProfile)
                        {
                            if (revPossibleValue)
                            {
                                entryRise = true;
                                revPossibleValue = false;
                            }
                            else
                            {
                                revPossibleValue = true;
                            }
                        }
                        else
                        {
                            entryRise = true;
                            revPossibleValue = false;
                        }
                    }
                }
            }

            //Complete last entry in any case
            if (entryIndex >= 0)
            {
                sequence.AddRecord(entryIndex, 6, profile[totalLen - 1]);
                sequence.AddRecord(entryIndex, 3, totalLen - 1);
            }


            //Check detected rise/sink value ratio
            int totalDetected = entryIndex + 1;
            for (int i = 0; i < totalDetected; i++)
            {
                double peak, rleft, rright;
                if (sequence.TryGetRecord(i, 5, out peak) && sequence.TryGetRecord(i, 4, out rleft) && sequence.TryGetRecord(i, 6, out rright))
                {
                    if (peak > rleft && peak > rright)
                    {
                        double rProfile = peak - (rleft + rright) / 2;
                        sequence.AddRecord(i, 7, rProfile);
                    }
                }
            }


            //Trim detected rises
            if (_alignment != null)
            {
                // With a nonzero angle offset the outermost entries may be cut partial rows, so
                // they are dropped before selecting.
                if (_alignment.OffsetCircle != 0)
                {
                    sequence.DropEdges();
                }
            }


            //Select mask rows by peaks height
            if (sequence.Rows < maskOrder)
            {
                return false;
            }

            // The MaskOrder tallest peaks are kept and then sorted back by position, so the rows
            // come out top to bottom.
            var ordered = sequence.RowsBySorting(7, true);
            ordered = ordered.Take(maskOrder);
            var biggestRowIdx = ordered.ToList();

            //Restore peaks order in-between a mask assuming it
            //so the peaks mask might increase in its amount
            biggestRowIdx.Sort((first, second) => first.CompareTo(second));

            //Restore the first mask
            double maskStartT;
            if (sequence.TryGetRecord(biggestRowIdx[0], 2, out maskStartT))
            {
                maskStart = (int)maskStartT;
            }
            else
            {
                return false;
            }

            // The first of the selected peaks only gives the mask start; the remaining peaks must
            // number exactly MaskOrder minus one.
            ordered = biggestRowIdx.Skip(1);
            if (ordered.Count() != maskAssumedCount)
            {
                return false;
            }


            //Duplicate the found valley and assign its position to the corresponding
            int currRecStart = 2, indexOfPeakStart = 8, indexOfPeakEnd = 9;
            foreach (int recPv in ordered)
            {
                double range;
                if (sequence.TryGetRecord(recPv, currRecStart, out range))
                {
                    sequence.AddRecord(recPv, indexOfPeakStart, range);
                    sequence.AddRecord(recPv, indexOfPeakEnd, range);
                }
                else
                {
                    return false;
                }
            }


            //Complete mask half shifted positions when preudo-masks was found
            foreach (int recPv in ordered)
            {
                // Each range is widened one sample at a time toward the lower neighbour,
                // MaskElementResolution minus one times, to find where the row begins; a range
                // that reaches the profile edge fails the evaluation.
                for (int i = 0; i < maskSectionLen; i++) //Within half the distance between two defined mask rows
                {
                    double PvProfileValue, PsP, PeP;
                    if (sequence.TryGetRecord(recPv, currRecStart, out PvProfileValue) &&
                        sequence.TryGetRecord(recPv, indexOfPeakStart, out PsP) &&
                        sequence.TryGetRecord(recPv, indexOfPeakEnd, out PeP) && PsP > 1 && PeP < totalLen - 1)
                    { //Check boundary values

                        int PsV = (int)PsP;
                        int PeV = (int)PeP;

                        bool isSmallerOnTheLeft;
                        if (profile[PsV - 1] < profile[PeV + 1])
                        {
                            isSmallerOnTheLeft = true;

                            if (profile[PeV] < profile[PeV + 1] && PeV != (int)PvProfileValue + 1)
                            {
                                //left is true
                                isSmallerOnTheLeft = false;
                            }
                        }
                        else
                        {
                            isSmallerOnTheLeft = false;

                            if (profile[PsV] < profile[PsV - 1] && PsV != (int)PvProfileValue - 1)
                            {
                                //left is false
                                isSmallerOnTheLeft = true;
                            }
                        }

                        if (isSmallerOnTheLeft)
                        {
                            sequence.AddRecord(recPv, indexOfPeakEnd, PeV + 1);
                        }
                        else
                        { //left is false
                            sequence.AddRecord(recPv, indexOfPeakStart, PsV - 1);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            //Put masks together
            int middleMask = _alignment.MaskCentral;
            for (int idx = 0; idx < maskAssumedCount; idx++)
            {
                int currRecIddx = ordered.ElementAt(idx);
                int currIdx = idx;
                // The central mask row has no detected peak of its own, so indices from
                // MaskCentral on are moved up by one to leave its slot free.
                if (idx >= middleMask)
                {
                    currIdx += 1;
                }

                double fnd;
                if (sequence.TryGetRecord(currRecIddx, indexOfPeakStart, out fnd))
                {
                    revised[currIdx] = (int)fnd;
                }
                else
                {
                    return false;
                }

                //All determined mask rows mutual alignment
                if (idx == middleMask)
                {
                    double dmask;
                    if (sequence.TryGetRecord(currRecIddx, 1, out dmask)) //Add the central mask row if it was outside
                    {
                        int pixelRff = (int)dmask;
                        if (profile[pixelRff - 1] < profile[pixelRff + 1])
                        {
                            revised[middleMask] = pixelRff - (int)Math.Ceiling(maskSectionLen / 2.0);
                        }
                        else
                        {
                            revised[middleMask] = pixelRff - (int)Math.Floor(maskSectionLen / 2.0);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines a position to a shift equivalence respectively to an original values.
        /// </summary>
        public static int EvaluateShiftOfMaximum(IEnumerable<double> spectrum, IEnumerable<double> orig, double origPos)
        {
            // The reference position must lie strictly inside the scale range and both sequences
            // must have equal length, otherwise the shift is 0.
            if (spectrum == null || orig == null || spectrum.Count() != orig.Count() || origPos <= orig.ElementAt(0) || origPos >= orig.ElementAt(orig.Count() - 1))
            {
                return 0;
            }

            try
            {
                double maxPeakNeon = spectrum.Max();
                int maxPosNeon = spectrum.ToList().IndexOf(maxPeakNeon);
                var absHlpValues = orig.Select(x => Math.Abs(x - origPos)).ToList();
                double minDiff = absHlpValues.Min();
                int wmnPosOrig = absHlpValues.IndexOf(minDiff);

                // Positive when the spectrum maximum lies at a higher index than the scale point
                // nearest the reference wavelength.
                return maxPosNeon - wmnPosOrig;
            }
            catch
            { }

            return 0;
        }

        private static int EvaluateShiftOfMaximumNeon(IEnumerable<double> spectrum, IEnumerable<double> orig)
        {
            var lampNeon = SpectralLampNeon.StandardNeon;
            double argwmn;
            try
            {
                double maxLevel = lampNeon.Values.Max();
                argwmn = lampNeon.Where(x => x.Value == maxLevel).FirstOrDefault().Key;
            }
            catch
            {
                // Used only when the standard Neon table cannot be read.
                argwmn = 837.7608;
            }

            return EvaluateShiftOfMaximum(spectrum, orig, argwmn);
        }

        /// <summary>
        /// Extract a subarray used within <see cref="AutoAdjustAlignment" />.
        /// </summary>
        public double[] GetROIFrame(double[] img, int width, int height, int topLeftRow, int topLeftColumn, int bottomRightRow, int bottomRightColumn)
        {
            if (bottomRightRow <= topLeftRow)
            {
                throw new ArgumentException(nameof(bottomRightRow));
            }

            if (bottomRightColumn <= topLeftColumn)
            {
                throw new ArgumentException(nameof(bottomRightColumn));
            }

            // Both corner coordinates are inclusive, so the window size is one more than the
            // coordinate difference.
            int nCols = bottomRightColumn - topLeftColumn + 1;
            int nRows = bottomRightRow - topLeftRow + 1;
            return GetROI(img, width, height, topLeftRow, topLeftColumn, nCols, nRows);
        }

        /// <summary>
        /// Extract a subarray used within <see cref="AutoAdjustAlignment" />.
        /// </summary>
        public double[] GetROI(double[] img, int width, int height, int topLeftRow, int topLeftColumn, int windowWidth, int windowHeight)
        {
            if (img == null)
            {
                throw new ArgumentNullException(nameof(img));
            }

            if (width == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(width));
            }

            if (height == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(height));
            }

            if (img.Length != width * height)
            {
                throw new ArgumentOutOfRangeException(nameof(img));
            }

            if (windowWidth <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(windowWidth));
            }

            if (windowHeight <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(windowHeight));
            }

            // The window must lie fully inside the image on both axes.
            if (topLeftColumn < 0 || topLeftColumn + windowWidth > width)
            {
                throw new ArgumentOutOfRangeException(nameof(topLeftColumn));
            }

            if (topLeftRow < 0 || topLeftRow + windowHeight > height)
            {
                throw new ArgumentOutOfRangeException(nameof(topLeftRow));
            }

            double[] interstingPart = new double[windowWidth * windowHeight];
            for (int i = 0; i < windowHeight; i++)
            {
                int posOfWindowLine = i * windowWidth;
                int posOfInterstingPartStart = (topLeftRow + i) * width + topLeftColumn;
                for (int j = 0; j < windowWidth; j++)
                {
                    interstingPart[posOfWindowLine] = img[posOfInterstingPartStart];
                    posOfWindowLine++;
                    posOfInterstingPartStart++;
                }
            }

            return interstingPart;
        }

        /// <summary>
        /// Returns a vertical profile of a point-spread function.
        /// </summary>
        public double[] GetImageProfileVertical(double[] img, int width, int height, bool smooth = false, double[] customKernel = null)
        {
            if (img == null)
            {
                throw new ArgumentNullException(nameof(img));
            }

            if (width == 0)
            {
                throw new ArgumentException(nameof(width));
            }

            if (height == 0)
            {
                throw new ArgumentException(nameof(height));
            }

            if (img.Length != width * height)
            {
                throw new ArgumentException(nameof(img));
            }

            double[] profile = new double[height];
            for (int i = 0; i < height; i++)
            {
                double[] rowOfData = new double[width];
                Array.Copy(img, i * width, rowOfData, 0, width);

                // Each profile value is the sum of one image row.
                profile[i] = rowOfData.Sum();
            }

            return GetImageProfileAmend(profile, smooth, customKernel);
        }

        /// <summary>
        /// Returns a horizontal profile of a point-spread function.
        /// </summary>
        public double[] GetImageProfileHorizontal(double[] img, int width, int height, bool smooth = false, double[] customKernel = null)
        {
            if (img == null)
            {
                throw new ArgumentNullException(nameof(img));
            }

            if (width == 0)
            {
                throw new ArgumentException(nameof(width));
            }

            if (height == 0)
            {
                throw new ArgumentException(nameof(height));
            }

            if (img.Length != width * height)
            {
                throw new ArgumentException(nameof(img));
            }

            double[] profile = new double[width];
            for (int i = 0; i < width; i++)
            {
                profile[i] = 0;
                int iPixelPos = i;
                for (int j = 0; j < height; j++)
                {
                    profile[i] += img[iPixelPos];
                    iPixelPos += width;
                }
            }

            return GetImageProfileAmend(profile, smooth, customKernel);
        }

        private double[] GetImageProfileAmend(double[] profile, bool smooth = false, double[] customKernel = null)
        {
            double minLevel = profile.Min();
            // The profile is moved so its minimum is zero before optional smoothing.
            if (minLevel != 0)
            {
                profile = profile.Select(x => x - minLevel).ToArray();
            }

            //Figure out if the filtering required
            if (smooth)
            {
                // A custom kernel takes precedence; with neither kernel present the profile is
                // returned unsmoothed.
                var use = customKernel != null ? customKernel : _kernel;
                if (use != null)
                {
                    profile = Interpolation.Convolution(profile, use);
                }
            }

            return profile;
        }

        private bool CorrectAngle(int amend, ref SpectrometerException ex)
        {
            bool result = false;
            // A detection that already failed is never applied, so a faulty measurement cannot
            // overwrite the stored offset.
            if (ex != null)
            {
                return result;
            }

            try
            {
                if (amend != _alignment.OffsetCircle)
                {
                    _alignment.OffsetCircle = amend;
                    result = true;
                }

                // The working images are corrected for every nonzero amount, even when the stored
                // offset is unchanged, so later checks measure the corrected images.
                if (amend != 0)
                {
                    if (!_isRamanSource && _imgHoriz != null)
                    {
                        _imgHoriz = _alignment.CorrectOffsetCircle(_imgHoriz);
                    }

                    if (!_isSingleSource && _imgVert != null)
                    {
                        _imgVert = _alignment.CorrectOffsetCircle(_imgVert);
                    }
                    else
                    {
                        _imgVert = _imgHoriz;
                    }
                }
            }
            catch (Exception exr)
            {
                ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, "Cannot apply angle correction", exr);
            }

            return result;
        }

        private bool CorrectVertical(int amend, ref SpectrometerException ex)
        {
            bool result = false;
            if (ex != null)
            {
                return result;
            }

            try
            {
                if (amend != _alignment.OffsetVertical)
                {
                    _alignment.OffsetVertical = amend;
                    result = true;
                }

                if (amend != 0)
                {
                    if (!_isRamanSource && _imgHoriz != null)
                    {
                        _imgHoriz = _alignment.CorrectOffsetVertical(_imgHoriz);
                    }

                    if (!_isSingleSource && _imgVert != null)
                    {
                        _imgVert = _alignment.CorrectOffsetVertical(_imgVert);
                    }
                    else
                    {
                        _imgVert = _imgHoriz;
                    }
                }

            }
            catch (Exception exr)
            {
                ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, "Cannot apply vertical shift correction", exr);
            }

            return result;
        }

        private bool CorrectDispersion(int amend, ref SpectrometerException ex)
        {
            bool result = false;
            if (ex != null)
            {
                return result;
            }

            try
            {
                if (amend != _alignment.OffsetHorizontal)
                {
                    _alignment.OffsetHorizontal = amend;
                    result = true;
                }

                if (amend != 0)
                {
                    if (!_isRamanSource && _imgHoriz != null)
                    {
                        _imgHoriz = _alignment.CorrectOffsetHorizontal(_imgHoriz);
                    }

                    if (!_isSingleSource && _imgVert != null)
                    {
                        _imgVert = _alignment.CorrectOffsetHorizontal(_imgVert);
                    }
                    else
                    {
                        _imgVert = _imgHoriz;
                    }
                }

            }
            catch (Exception exr)
            {
                ex = new CodedApertureException(_log, CodeCodedApertureException.AutoAdjustAlignment, "Cannot apply horizontal shift correction", exr);
            }

            return result;
        }

        /// <summary>
        /// Exports the amended image after <see cref="AutoAdjustAlignment.CheckIfAlignmentAdjustNeeded(ICalibration, out AggregateException)"/> call returned true.
        /// </summary>
        public ushort[] ExportAmendedImageNeon()
        {
            return ExportAmendedImage(_imgHoriz);
        }

        /// <summary>
        /// Exports the amended image after <see cref="AutoAdjustAlignment.CheckIfAlignmentAdjustNeeded(ICalibration, out AggregateException)"/> call returned true.
        /// </summary>
        public ushort[] ExportAmendedImageBroad()
        {
            return ExportAmendedImage(_imgVert);
        }

        private ushort[] ExportAmendedImage(double[] pixels)
        {
            if (pixels == null)
            {
                return null;
            }

            // Pixels are scaled so the maximum becomes 4095; an all-zero image gives an all-zero
            // result of the same length.
            double level = pixels.Max();
            if (level != 0)
            {
                //Leave the 12bit range to avoid an overflow
                return pixels.Select(x => (ushort)((x / level) * Image.DefaultDynamicRange)).ToArray();
            }

            return new ushort[pixels.Length];
        }

        /// <summary>
        /// Shifts the supplied array of wavelengths values by a specified amount.
        /// </summary>
        /// <param name="orig" />
        /// <param name="shift">
        /// Amount of steps to shift the array by.
        /// Value could be 0 or a negative/positive integer.
        /// </param>
        public static List<double> ShiftWavelengthsArray(List<double> orig, int shift)
        {
            // A shift equal to or above the element count, or fewer than two elements, is
            // rejected; a negative shift of the same size is rejected by the later check.
            if (orig == null || orig.Count < 2 || shift >= orig.Count)
            {
                throw new ArgumentNullException(nameof(orig));
            }

            //Shared approach
            int iEnd = orig.Count;
            if (iEnd < 2 || shift >= orig.Count)
            {
                throw new ArgumentException(nameof(orig));
            }

            if (Math.Abs(shift) >= iEnd)
            {
                throw new ArgumentException(nameof(shift));
            }

            // Values pushed in at the ends are extrapolated with the step between the last two
            // elements; with a step of 0.5 and a shift of 2 the first two become orig[0] - 1.0 and
            // orig[0] - 0.5.
            double wlDiff = orig[iEnd - 1] - orig[iEnd - 2];
            double[] shifted = new double[iEnd];

            //Invert negative value and calculate in the same area
            int shiftXCount = shift;
            // A negative shift moves values toward the start and extrapolates past the last
            // element.
            if (shift < 0)
            {
                shiftXCount *= -1;
                Array.Copy(orig.ToArray(), shiftXCount, shifted, 0, iEnd - shiftXCount);

                for (int i = 1; i <= shiftXCount; i++)
                {
                    shifted[iEnd - i] = orig[iEnd - 1] + wlDiff * (shiftXCount - i + 1);
                }

                return shifted.ToList();
            }

            //Copy positive property
            Array.Copy(orig.ToArray(), 0, shifted, shift, iEnd - shift);

            if (shift == 0)
            {
                return shifted.ToList();
            }

            for (int i = 0; i < shiftXCount; i++)
            {
                shifted[i] = orig[0] - wlDiff * (shiftXCount - i);
            }

            return shifted.ToList();
        }

        /// <summary>
        /// Sets the output stream of logging tool in <see cref="AutoAdjustAlignment" />.
        /// </summary>
        /// <param name="outputUri">A folder of a filename uri.</param>
        public bool SetLogTraceOutput(string outputUri)
        {
            bool isInitialized = true;
            //Just ignore this section
            if (ToolValidation.CheckInvalidCharsInStringForPath(outputUri))
            {
                try
                {
                    // Used only to raise an exception on a malformed path; the result of the
                    // existence test is ignored.
                    File.Exists(outputUri); //To throw exception when fail
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Error occurred in SetLogTraceOutput:\n" + ex.ToString());
                    isInitialized = false;
                }
            }

            //Apply values
            if (isInitialized == true)
            {
                string path = Path.GetDirectoryName(outputUri);
                string source = Path.GetFileNameWithoutExtension(outputUri);
                _log.SetOutputPath(path, source, true);
                isInitialized = _log.Initialize();
            }

            return isInitialized;
        }

        private bool TraceAssessmentStep(string subject, int detected, int threshold, bool result, bool isChanged)
        {
            //NO ERROR SENDING!
            try
            {
                //Write LogTrace file
                string header = $"Finished Assessment of {subject ?? "unknown"} step";
                StringBuilder text = new StringBuilder();
                text.AppendLine($"Deviation detected: {detected} pixels comparing to threshold limit of {threshold} pixels");
                // Amendment is reported as needed only when the threshold is exceeded and the
                // detected value differs from the stored offset.
                text.AppendLine($"Threshold {(result ? "is" : "not")} exceeded, amendment of current alignment {(result && isChanged ? "is" : "not")} needed.");

                return WriteLogTrace(header, text.ToString());
            }
            catch (Exception ex)
            {
                //Proceed no feedback
                _log.WriteWarningLog("Error occurred when creating logging message for AutoAdjustAlignment", ex.ToString());
            }

            return false;
        }

        private bool TraceAlignmentAdjustInitialize()
        {
            //NO ERROR SENDING!
            try
            {
                //Write LogTrace file
                string header = $"Alignment Adjust requested";
                StringBuilder text = new StringBuilder();

                if (IsInitialized != null && IsInitialized == true)
                {
                    text.AppendLine($"Source images provided: {("Neon Lamp" + (_isSingleSource ? string.Empty : " and Polystyrene Raman"))}");
                }
                else
                {
                    text.AppendLine("Cannot initialize alignment engine.");
                }

                return WriteLogTrace(header, text.ToString());
            }
            catch (Exception ex)
            {
                //Proceed no feedback
                _log.WriteWarningLog("Error occurred when creating logging message for AutoAdjustAlignment", ex.ToString());
            }

            return false;
        }

        private bool WriteLogTrace(string header, string message)
        {
            //NO ERROR SENDING!
            try
            {
                //Write LogTrace file
                _log.WriteInfoLog(header, message.ToString());
            }
            catch (Exception ex)
            {
                //Proceed no feedback
                _log.WriteWarningLog("Error occurred when logging event of AutoAdjustAlignment", ex.ToString());
            }

            // Returns whether the logger is initialized, not whether this message was written.
            return _log.IsInitialized;
        }
        #endregion

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Free memory from used objects
                _imgSrcNeon = null;
                _imgSrcPS = null;
                _imgCrc = null;
                _imgVert = null;
                _imgHoriz = null;

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Clear resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
