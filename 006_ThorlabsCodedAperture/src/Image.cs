using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Numerics;
using System.Xml.Serialization;

using Thorlabs.CodedAperture.Helpers;
using Thorlabs.CodedAperture.Helpers.Solver;
using Thorlabs.CodedAperture.Runner;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Calibration;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.SpectraData.Spectrometer;

namespace Thorlabs.CodedAperture
{
    public class Image : IDisposable, ICloneable, IEquatable<Image>
    {
        #region Defines
        /// <summary>
        /// Default range for the ushort constructors that take no range; 4095 is the largest 12-bit
        /// value, so any larger pixel makes construction throw.
        /// </summary>
        public const uint DefaultDynamicRange = 4095;
        /// <summary>
        /// Upper limit accepted by the constructor, equal to int.MaxValue. This lets SubtractImage
        /// cast every stored value to int and lets EliminateHotPixels_1D add two uint pixels
        /// without wrapping.
        /// </summary>
        public const uint MaximumDynamicRange_32bit = 2147483647;
        /// <summary>
        /// Equal to short.MaxValue. 16-bit input whose maximum exceeds it, while still fitting the
        /// given range, is widened into the 32-bit array at construction.
        /// </summary>
        public const uint MaximumDynamicRange_16bit = 32767;

        /// <summary>
        /// Default portion for CheckSaturationHistogram: IlluminationMajorityLevel becomes the
        /// level reached by the brightest 1% of mask pixels.
        /// </summary>
        public const double SaturatedPixelsPortionLimit = 0.01;
        /// <summary>
        /// IsSaturated is true only when DynamicRangeUtilization is strictly above this ratio.
        /// </summary>
        public const double DynamicRangeOverlightThreshold = 0.9;

        /// <summary>
        /// GetDarkCurrentOffset_Kiralux uses it to drop samples lying farther than this many
        /// standard deviations from the mean.
        /// </summary>
        private const double HotRatio = 3;          // Ratio of hotness S / sigma:   S - Signal, sigma - standard deviation
        #endregion


        #region Private fields
        /// <summary>
        /// Passed to every CodedApertureException thrown here; it is null for images built by the
        /// shorter constructors and by Clone.
        /// </summary>
        readonly ILogger _logger;
        readonly uint _dynamicRange;
        /// <summary>
        /// After construction exactly one of the two pixel arrays is set: the 16-bit one by
        /// default, the 32-bit one when the input was uint or exceeded 32767.
        /// </summary>
        ushort[] _pixelData16bit;
        uint[] _pixelData32bit;
        /// <summary>
        /// Copies of the pixels taken just before SubtractImage overwrites them.
        /// GetEffectivePixelDataArray hands them out for histograms once a background has been
        /// subtracted.
        /// </summary>
        ushort[] _pixelData16bit_backup;
        uint[] _pixelData32bit_backup;

        readonly ushort _height;
        readonly ushort _width;

        /// <summary>
        /// Written by the BlackLevel setter and by Clone. RedefineDarkLevelOffset falls back to
        /// this value when it is given a dark level of 0.
        /// </summary>
        uint _blackLevel;
        double _darkLevelOffset;
        /// <summary>
        /// Dark offset that was in force before SubtractImage replaced it.
        /// GetDynamicRangeUtilization uses it after a subtraction, and CreateHistogramMaskArea may
        /// overwrite it with an explicit dark level.
        /// </summary>
        double _darkLevelOffset_backup;

        /// <summary>
        /// Stays -1 until set; the TypeSource setter stores whatever
        /// ToolValidation.ValidateEnumOptional returns for TypeSignalSource.
        /// </summary>
        int _typeSource = -1;
        /// <summary>
        /// Read and written only under _backgroundLock. It is true while SubtractImage is
        /// computing, so a second caller throws instead of subtracting twice.
        /// </summary>
        bool _backgroundSubtractIsRunning;
        bool _disposedValue;
        /// <summary>
        /// Three states used by CorrectAlignment: false means not yet corrected, null means a
        /// correction has been claimed and is in progress, true means the pixels were corrected.
        /// </summary>
        bool? _alignmentCorrected = false;
        #endregion


        #region Public properties
        /// <summary>
        /// Both getters return the stored array itself, not a copy, so writing through them changes
        /// the image; whichever storage is unused is null.
        /// </summary>
        public ushort[] PixelData_16bit { get { return _pixelData16bit; } }
        public uint[] PixelData_32bit { get { return _pixelData32bit;}  }
        /// <summary>
        /// Filled only by PopulatePixels2D_16bit and null until that runs.
        /// </summary>
        public ushort[][] PixelData2D { get; private set; }

        /// <summary>
        /// The index is a pixel value and each entry counts the mask pixels with that value.
        /// </summary>
        public int[] Histogram { get; private set; }
        /// <summary>
        /// Starts empty. EliminateHotPixels_1D sets it to null first and then to the (row, column)
        /// pairs it processed.
        /// </summary>
        public List<(uint rows, uint columns)> HotPixels { get; private set; } = new List<(uint, uint)>();
        /// <summary>
        /// A correction still in progress (null) is reported as false.
        /// </summary>
        public bool? AlignmentCorrected { get { return _alignmentCorrected.GetValueOrDefault(false); } }
        public ushort Height { get { return _height; } }
        public ushort Width { get { return _width; } }
        /// <summary>
        /// The Image dynamic range (0 ÷ 65535 - for 16 bit, or 0 ÷ 2147483647) - for 32 bit
        /// </summary>
        public uint DynamicRange { get { return _dynamicRange; } }
        public bool WithExcitation { get; set; }
        public double Exposure { get; set; }
        public double Gain { get; set; }
        public uint BlackLevel 
        {
            get { return _blackLevel; }
            set 
            { 
                if (value != _blackLevel)
                {
                    _blackLevel = value;        // Re-Set the instance black level
                    // The field is assigned first, so every change leaves DarkLevelOffset equal to
                    // the new black level: RedefineDarkLevelOffset keeps a non-zero value as it is
                    // and, for 0, reads back the already updated BlackLevel.
                    RedefineDarkLevelOffset(value);
                }
            }
        }
        public string DeviceId { get; set; }
        public int TypeSource
        {
            get { return _typeSource; }
            set
            {
                _typeSource = ToolValidation.ValidateEnumOptional((int)value, typeof(TypeSignalSource));
            }
        }
        public uint Id { get; set; }
        public Guid GUID { get; set; }
        public DateTime DateTimeStarted { get; private set; }
        public DateTime DateTimeAcquired { get; private set; }
        public string CameraFirmware { get; set; }
        public string CameraModel { get; set; }
        /// <summary>
        /// UnpackMaskFromArray sets this to the number of leading columns left out of each mask
        /// row.
        /// </summary>
        public uint LaserCutArea { get; set; }        // LaserCutArea identifies the left bound area on the right of which the sensor calibration to be performed
        /// <summary>
        /// Rows copied by GetMaskArea, each Width - LaserCutArea values long and placed at the slot
        /// named by the third item of the mask tuple.
        /// </summary>
        public uint[][] MaskArea { get; private set; }
        /// <summary>
        /// MaskArea minus DarkLevelOffset, stored as doubles, so values may be negative.
        /// </summary>
        public double[][] MaskAreaClean { get; private set; }

        /// <summary>
        /// The first mask row, which is the whole result of ProcessWithSaturationCheck_1D; null
        /// before any unpacking.
        /// </summary>
        public uint[] LineArea { get { return MaskArea?[0]; } }
        public double[] LineAreaClean { get { return MaskAreaClean?[0]; } }

        /// <summary>
        /// The Image dynamic range utilization ratio, such as (IlluminationMajorityLevel - DarkLevelOffset) / (DynamicRange - DarkLevelOffset)
        /// </summary>
        public double DynamicRangeUtilization { get { return GetDynamicRangeUtilization(); } }
        /// <summary>
        /// Signal level: the smallest number above which sits the fraction of pixels of (length of line * numPortionPixels)
        ///               numPortionPixels is defined in settings as the part pixels used to enable integration time adjustment and overexposure
        /// </summary>
        public uint IlluminationMajorityLevel { get; set; }
        /// <summary>
        /// Median signal level: the smallest number above which sits half of all pixels
        /// </summary>
        public uint IlluminationMedianLevel { get; set; }
        /// <summary>
        /// With DynamicRange 4095, offset 95 and majority level 3695, the ratio is 3600 / 4000 =
        /// 0.9, which is not saturated; 3696 would be.
        /// </summary>
        public bool IsSaturated { get { return DynamicRangeUtilization > DynamicRangeOverlightThreshold; } }
        public int HotPixelsEliminated { get { return HotPixels == null ? 0 : HotPixels.Count; } }
        public bool BackgroundImageSubtracted { get; private set; } = false;
        /// <summary>
        /// Numerical offset from zero value that has to be subtracted from any pixel or spectral point to get zero noise level
        /// </summary>
        public double DarkLevelOffset { get { return _darkLevelOffset; } }
        public double SensorTemperature { get; set; }
        public double CameraTemperature { get; set; }
        public double ExcitationWavelength { get; set; }
        public double AcquisitionTime { get { return ToolValidation.GetAcquisitionTime(Exposure, Gain); } }
        #endregion


        #region Constructors

        /// <summary>
        /// Uses DefaultDynamicRange and the current time as both the start and acquisition
        /// timestamps.
        /// </summary>
        public Image(IEnumerable<ushort> data, ushort height, ushort width)
            : this(data, height, width, DateTime.Now, DateTime.Now) { }
        /// <summary>
        /// uint input gets the widest accepted range, MaximumDynamicRange_32bit, and no logger.
        /// </summary>
        public Image(IEnumerable<uint> data, ushort height, ushort width)
            : this(data, height, width, MaximumDynamicRange_32bit, null, DateTime.Now, DateTime.Now) { }
        public Image(IEnumerable<ushort> data, ushort height, ushort width, DateTime timestamp, DateTime finished)
            : this(data, height, width, DefaultDynamicRange, null, timestamp, finished) { }
        public Image(IEnumerable<ushort> data, ushort height, ushort width, uint dynamicRange, ILogger logger, DateTime timestamp, DateTime finished) 
            : this(data, null, height, width, dynamicRange, logger, timestamp, finished) { }
        public Image(IEnumerable<uint> data, ushort height, ushort width, uint dynamicRange, ILogger logger, DateTime timestamp, DateTime finished) 
            : this(null, data, height, width, dynamicRange, logger, timestamp, finished) { }
        /// <summary>
        /// Callers pass one pixel sequence and null for the other. The checks run in order: input
        /// present, range cap, dimensions, maximum value, then the copy.
        /// </summary>
        Image(IEnumerable<ushort> data16bit, IEnumerable<uint> data32bit, ushort height, ushort width, uint dynamicRange, 
              ILogger logger, DateTime timestamp, DateTime finished)
        {
            GUID = new Guid();
            DateTimeStarted = timestamp;
            DateTimeAcquired = finished;
            _logger = logger;

            // An empty but non-null sequence passes here and fails later in ValidateDimensions,
            // unless height × width is 0, in which case Max throws.
            if ((data16bit == null) && (data32bit == null))
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Cannot create Image dataset: given pixel values are empty");
            }

            // Ranges above int.MaxValue are refused so that every stored pixel fits an int.
            if (dynamicRange > MaximumDynamicRange_32bit)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, 
                                                 $"Cannot create Image dataset with dynamic range of {dynamicRange}: Maximum supported Dynamic range is 31 bit");
            }
            else
            {
                _dynamicRange = dynamicRange;
            }


            // Holds the offending maximum as text; it is non-empty only when some pixel exceeds
            // the dynamic range.
            string dataRangeExceedingMaximumValue = string.Empty;
            // Check data dimensions
            if (data16bit != null)
            {
                ValidateDimensions(data16bit, height, width);
                ushort max16bit = data16bit.Max();
                // Example: with range 65535 and a maximum of 40000 the check passes, and since
                // 40000 > 32767 the data is widened into the 32-bit sequence and later stored only
                // there.
                if (max16bit > dynamicRange)
                {
                    dataRangeExceedingMaximumValue = $"{max16bit}";
                }
                else if ((max16bit > MaximumDynamicRange_16bit) && (data32bit == null))
                {
                    // Duplicate to prepare for 32 bit perspective
                    data32bit = data16bit.Select(x => (uint)x);
                }
            }
            else
            {
                ValidateDimensions(data32bit, height, width);
                uint max32bit = data32bit.Max();
                if (max32bit > dynamicRange)
                {
                    dataRangeExceedingMaximumValue = $"{max32bit}";
                }
            }

            if (!string.IsNullOrEmpty(dataRangeExceedingMaximumValue))
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid,
                                                 $"Cannot create Image dataset: Given pixel data exceed specified " +
                                                 $"Dynamic range of {dynamicRange}, having value of {dataRangeExceedingMaximumValue}");
            }

            // save the values taking from an ooutside storage
            if (data32bit != null)
            {
                // The stored array is a fresh copy, so later changes to the caller's collection do
                // not reach the image. Widened 16-bit input ends up only in this 32-bit array.
                _pixelData32bit = data32bit.ToArray().Clone() as uint[];
            }
            else
            {
                _pixelData16bit = data16bit.ToArray().Clone() as ushort[];
            }

            _height = height;
            _width = width;
        }
        #endregion

        
        #region Public Methods
        /// <summary>
        /// Processes the image operating the image in space of 1d array data assumption that the sensor is a camera line one or two lines
        /// </summary>
        public bool ProcessWithSaturationCheck_1D(Thorlabs.SpectraData.Calibration.CodedAperture alignment, uint laserCutCol = 0, double darkLevel = 0.0f)
        {
            // A single tuple (0, 0, 0) selects image row 0 with no dark rows skipped and stores it
            // in MaskArea slot 0; GetMaskArea never reads the first item.
            List<Tuple<int, int, int>> maskRows = new List<Tuple<int, int, int>> { new Tuple<int, int, int>(0, 0, 0) };
            return ProcessWithSaturationCheck_MaskArea(alignment, maskRows, laserCutCol, darkLevel);
        }
        /// <summary>
        /// Processes the image operating the image in space of 2d array data assumption that the sensor is a camera matrix one in a general case
        /// </summary>
        public bool ProcessWithSaturationCheck_MaskArea(Thorlabs.SpectraData.Calibration.CodedAperture alignment, IEnumerable<Tuple<int, int, int>> maskRows, uint laserCutCol = 0, double darkLevel = 0, int roiCutTop = 0)
        {
            // The result stays true only if unpacking succeeds, the image is not saturated and
            // SubtractDarkCurrent finds a MaskArea.
            bool process = true;
            // The return value is not used: a null alignment or an earlier correction just leaves
            // the pixels unchanged. It runs before unpacking so that MaskArea is cut from the
            // corrected pixels.
            CorrectAlignment(alignment);
            process &= UnpackMaskFromArray(maskRows, laserCutCol, darkLevel, roiCutTop);
            if (!process) { return process; }

            /* Histogram */
            CreateHistogramMaskArea(maskRows, laserCutCol, darkLevel, roiCutTop);
            // Reads the Histogram just built into IlluminationMajorityLevel and
            // IlluminationMedianLevel, and IsSaturated on the next line is derived from those
            // levels.
            CheckSaturationHistogram(SaturatedPixelsPortionLimit);
            process &= !IsSaturated;

            // &= evaluates its right side every time, so MaskAreaClean is produced even when the
            // saturation check has already made the result false.
            process &= SubtractDarkCurrent();

            return process;
        }
        /// <summary>
        /// Guards the false-to-null claim in CorrectAlignment, so only one caller per instance
        /// starts a correction.
        /// </summary>
        private object _alignmentCheckLock = new object();
        private bool CorrectAlignment(Thorlabs.SpectraData.Calibration.CodedAperture alignment)
        {
            // Without alignment data nothing changes and _alignmentCorrected keeps its state.
            if (alignment == null) return false;

            lock (_alignmentCheckLock)
            {
                // Ensure correct alignment in the first passing by: avoid double correction in one object
                if ((_alignmentCorrected == null) || _alignmentCorrected == true)
                {
                    // Previous pass was already completed or already done here:
                    // - avoid implementing the mask rows unpacking here (just do nothing)
                    return false;
                }
                else
                {
                    // Marks the correction as claimed; a concurrent or later caller now sees null
                    // and returns.
                    _alignmentCorrected = null;
                }
            }

            // Only an amendment-type alignment alters pixels, through CorrectRawImage applied to
            // whichever array is filled.
            if (alignment.IsAmendment)
            {
                // Data above the 16-bit range lives only in the 32-bit array (see the
                // constructor), so the array is chosen by which one holds the pixels.
                if (_pixelData32bit != null)
                {
                    _pixelData32bit = alignment.CorrectRawImage<uint>(_pixelData32bit);             // optical tilt correction
                }
                else
                {
                    _pixelData16bit = alignment.CorrectRawImage<ushort>(_pixelData16bit);           // optical tilt correction
                }
                _alignmentCorrected = true;
            }
            else
            {
                // No correction was applied, so the state returns to false and a later call with
                // other alignment data can still correct.
                _alignmentCorrected = false;
            }

            return true;
        }

        /// <summary>
        /// Counts every mask pixel value into Histogram. Normally it reuses MaskArea from
        /// UnpackMaskFromArray; after a background subtraction it instead cuts a fresh mask area
        /// from the backup raw pixels, so saturation is judged on the signal as it was read.
        /// </summary>
        public bool CreateHistogramMaskArea(IEnumerable<Tuple<int, int, int>> maskRows = null, uint laserCutCol = 0, double darkLevel = 0.0f, int roiCutTop = 0)
        {
            bool process = true;
            uint[][] samp = null;

            if (BackgroundImageSubtracted)
            {
                // maskRows must be supplied in this branch, and roiCutTop shifts the rows down
                // just as it does during unpacking.
                samp = GetMaskArea(maskRows, laserCutCol, roiCutTop, true);
                // A positive dark level replaces the pre-subtraction offset that
                // GetDynamicRangeUtilization uses once a background has been subtracted.
                if (darkLevel > 0.0) { _darkLevelOffset_backup = darkLevel; }
                // Whenever a background was subtracted the method returns false, although the
                // histogram is still built.
                process = false;
            }
            else
            {
                samp = MaskArea;
            }

            if (samp == null)
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Empty container of MaskArea - try to use instead ProcessWithSaturationCheck_MaskArea");

            // The array length is the largest pixel value plus one; values {0, 2, 2} give [1, 0,
            // 2].
            int[] histo = new int[samp.Select(x => x.Max()).Max() + 1];
            foreach (uint[] row in samp) { foreach (uint x in row) { histo[x]++; } }
            Histogram = histo;
            return process;
        }

        public void CheckSaturationHistogram(double criteria = SaturatedPixelsPortionLimit)
        {
            // Needs the Histogram from CreateHistogramMaskArea, a non-zero pixel total and a
            // criteria value below 1.
            int[] hist = Histogram ?? throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Histogram is not yet calculated, run first CreateHistogramMaskArea");
            double pixelCount = hist.Sum();
            if (pixelCount == 0) throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Empty Histogram");
            if (criteria >= 1) throw new ArgumentOutOfRangeException("Wrong saturated pixels portion settings in the application");

            // Majority level: walks down from the top bin until at least pixelCount × criteria
            // pixels are counted, never going below bin 1. For 1000 pixels and 0.01 it stops at
            // the highest value that, together with all bins above it, covers 10 pixels.
            double val = pixelCount * criteria;
            double sum = 0;
            uint i = (uint)hist.Length;
            while ((sum < val) && (i > 1)) { i--; sum += hist[i]; }
            IlluminationMajorityLevel = i;

            // Median: walks up until half the pixels are counted; i has already stepped past that
            // bin, hence i - 1. For Histogram [1, 0, 2] half is 1.5, the count reaches 3 at bin 2,
            // and both levels come out as 2.
            val = pixelCount / 2;
            sum = 0;
            i = 0;
            while ((sum < val) && (i < hist.Length)) { sum += hist[i]; i++; }
            IlluminationMedianLevel = (uint)((i > 0) ? i - 1 : 0);
        }
        #endregion
        

        #region Private Methods
        /// <summary>
        /// Returns the 32-bit array when it is set, otherwise the 16-bit one. Only histogram
        /// requests after a background subtraction get the raw backup; unpacking and dark
        /// correction always see the current, shifted pixels. Throws when neither array is set, as
        /// after Dispose.
        /// </summary>
        Array GetEffectivePixelDataArray(bool forHistogram)
        {
            Array samp = null;

            if (_pixelData32bit != null)
            {
                if (forHistogram && BackgroundImageSubtracted && _pixelData32bit_backup != null)
                {
                    samp = (Array)_pixelData32bit_backup;
                }
                else
                {
                    samp = (Array)_pixelData32bit;
                }
            }

            if ((samp == null) && (_pixelData16bit != null))
            {
                if (forHistogram && BackgroundImageSubtracted && _pixelData16bit_backup != null)
                {
                    samp = (Array)_pixelData16bit_backup;
                }
                else
                {
                    samp = (Array)_pixelData16bit;
                }
            }

            if (samp == null) 
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Empty pixel data");


            return samp;
        }

        /// <summary>
        /// Computes (IlluminationMajorityLevel - offset) / (DynamicRange - offset), using the
        /// pre-subtraction offset after a background subtraction because the histogram then comes
        /// from raw pixels. Returns 0 when DynamicRange equals the current DarkLevelOffset.
        /// </summary>
        double GetDynamicRangeUtilization()
        {
            if (DynamicRange != DarkLevelOffset)
            {
                double darkLevelOffset = BackgroundImageSubtracted ? _darkLevelOffset_backup : DarkLevelOffset;
                return (IlluminationMajorityLevel - darkLevelOffset) / (DynamicRange - darkLevelOffset);
            }
            else return 0;
        }
        /// <summary>
        /// Detects hot pixels exclusively in the spectral image range
        /// from the assumption that neighbours must not be hot to be detected
        /// Hot = deviation average(TBD) > m * Sigma
        /// ValueThreshold = m * Sigma
        /// </summary>
        public List<(uint rows, uint columns)> IdentifyHotPixelsProfile_16bit(out double aveDiffThreshold, out IEnumerable<double> coefLeft
                                                         , out IEnumerable<double> coefRght, out Exception exception)
        {
            // Works on the 16-bit array only. Any exception, including the one
            // PopulatePixels2D_16bit raises for 32-bit images, is placed in the exception out
            // parameter and an empty list is returned.
            List<(uint rows, uint columns)> hotPixels = new List<(uint rows, uint columns)>();
            aveDiffThreshold = 0;
            coefLeft = null;
            coefRght = null;
            exception = null;

            try
            {
                PopulatePixels2D_16bit();
                int imgHeight = Height;
                int imgWidth = Width;
                int shortWidthIdx = imgWidth - 1;
                ushort[][] pixels = PixelData2D;


                // diffLeft holds each pixel minus the pixel to its right, and diffRght each pixel
                // minus the pixel to its left, with 0 where that neighbour is missing. For a row
                // 10, 30, 12 they are -20, 18, 0 and 0, 20, -18.
                int[][] diffLeft = new int[imgHeight][];
                int[][] diffRght = new int[imgHeight][];
                for (uint row = 0; row < imgHeight; row++)
                {
                    diffLeft[row] = new int[imgWidth];
                    diffRght[row] = new int[imgWidth];

                    diffLeft[row][0] = pixels[row][0] - pixels[row][1];
                    diffRght[row][0] = 0;

                    for (uint c = 1; c < shortWidthIdx; c++)
                    {
                        diffLeft[row][c] = pixels[row][c] - pixels[row][c + 1];
                        diffRght[row][c] = pixels[row][c] - pixels[row][c - 1];
                    }

                    diffLeft[row][shortWidthIdx] = 0;
                    diffRght[row][shortWidthIdx] = pixels[row][shortWidthIdx] - pixels[row][shortWidthIdx - 1];
                }

                // One threshold per column that has a real neighbour difference: difThreshLeft
                // covers columns 0 to Width - 2, and difThreshRght covers columns 1 to Width - 1,
                // stored one slot lower. Each is three times StatsUtilities.StandardDeviation_Mean
                // over that column's differences down all rows; every difference also goes into
                // diffSpaceToEval.
                double[] difThreshLeft = new double[imgWidth - 1];
                double[] difThreshRght = new double[imgWidth - 1];
                List<int> diffSpaceToEval = new List<int>(imgHeight * imgWidth * 2);
                for (uint col = 0; col < imgWidth; col++)
                {
                    int[] diffSpaceLeft = new int[imgHeight];
                    int[] diffSpaceRght = new int[imgHeight];

                    for (uint row = 0; row < imgHeight; row++)
                    {
                        diffSpaceLeft[row] = diffLeft[row][col];
                        diffSpaceRght[row] = diffRght[row][col];
                        diffSpaceToEval.Add(diffSpaceLeft[row]);
                        diffSpaceToEval.Add(diffSpaceRght[row]);
                    }

                    if (col != shortWidthIdx)
                    {
                        difThreshLeft[col] = StatsUtilities.StandardDeviation_Mean(diffSpaceLeft, 0) * 3;
                    }

                    if (col != 0)
                    {
                        difThreshRght[col - 1] = StatsUtilities.StandardDeviation_Mean(diffSpaceRght, 0) * 3;
                    }
                }

                // A pooled threshold over all differences, the zero edge entries included; half of
                // it becomes the lowest threshold allowed per column.
                aveDiffThreshold = StatsUtilities.StandardDeviation_Mean(diffSpaceToEval, 0) * 3;
                double dropTotl = aveDiffThreshold / 2;

                List<double> numbers = ToolValidation.CreateSpace(1, imgWidth);
                List<double> numbers_1 = ToolValidation.CreateSpace(1, imgWidth - 1);
                List<double> numbers_2 = ToolValidation.CreateSpace(2, imgWidth);
                // Cubic fits smooth the per-column thresholds over column position and are
                // evaluated at every column, then clamped from below at dropTotl.
                coefLeft = Interpolation.FitPolynomial(numbers_1, difThreshLeft, order: 3, LeastSquaresSolvers.PLS);
                coefRght = Interpolation.FitPolynomial(numbers_2, difThreshRght, order: 3, LeastSquaresSolvers.PLS);
                IEnumerable<double> polynomL = Interpolation.ApplyPolynom(coefLeft, numbers);
                IEnumerable<double> polynomR = Interpolation.ApplyPolynom(coefRght, numbers);
                double[] usedThershold_L = polynomL.Select(x => x < dropTotl ? dropTotl : x).ToArray();
                double[] usedThershold_R = polynomR.Select(x => x < dropTotl ? dropTotl : x).ToArray();
                // A pixel is flagged when it exceeds either neighbour by more than its column's
                // threshold on that side; column 0 is never flagged. Rows and columns are scanned
                // in order, so the list is row-major, which EliminateHotPixels_1D relies on to
                // pair neighbours.
                for (uint row = 0; row < imgHeight; row++)
                { 
                    for (uint col = 1; col < imgWidth; col++)
                    {
                        if ((diffLeft[row][col] > usedThershold_L[col]) || (diffRght[row][col] > usedThershold_R[col]))
                        {
                            hotPixels.Add((row, col));
                        }
                    }
                }
            }
            catch (Exception ex) { exception = ex; }

            return hotPixels;
        }

        /// <summary>
        /// Replacement values are read from a copy of the pixels, so a pixel that has already been
        /// replaced never feeds a neighbour's average. The live array is written only when the
        /// helper reports no exception, each listed pixel getting the truncated mean of its two
        /// neighbours: 100 and 103 give 101.
        /// </summary>
        public int EliminateHotPixels_1D(List<(uint rows, uint columns)> hotMap, out Exception exception)
        {
            // Cleared first; the helper then sets it to the processed pairs, even when it stops on
            // an exception.
            HotPixels = null;

            if (_pixelData32bit != null)
            {
                uint[] pixels32bit = _pixelData32bit.Clone() as uint[];
                List<(uint column, uint valL, uint valR)> signalForSubstitution = EliminateHotPixels_1D(pixels32bit, hotMap, out exception);
                if ((signalForSubstitution != null) && (signalForSubstitution.Count > 0) && (exception == null))
                {
                    foreach ((uint column, uint valL, uint valR) in signalForSubstitution)
                    {
                        // The first tuple item holds the flattened pixel index. Two values within
                        // the 31-bit range add up without exceeding uint.
                        _pixelData32bit[column] = (uint)((valL + valR) / 2.0f);
                    }
                }
            }
            else
            {
                ushort[] pixels16bit = _pixelData16bit.Clone() as ushort[];
                List<(uint column, ushort valL, ushort valR)> signalForSubstitution = EliminateHotPixels_1D(pixels16bit, hotMap, out exception);
                if ((signalForSubstitution != null) && (signalForSubstitution.Count > 0) && (exception == null))
                {
                    foreach ((uint column, ushort valL, ushort valR) in signalForSubstitution)
                    {
                        // ushort operands are added as int, so the sum cannot wrap.
                        _pixelData16bit[column] = (ushort)((valL + valR) / 2.0f);
                    }
                }
            }

            return HotPixels == null ? 0 : HotPixels.Count;
        }

        /// <summary>
        /// Builds a (flattened index, left value, right value) list from the row-major hotMap
        /// without changing pixelData.
        /// </summary>
        List<(uint column, T valL, T valR)> EliminateHotPixels_1D<T>(IEnumerable<T> pixelData, List<(uint rows, uint columns)> hotMap, out Exception exception)
        {
            exception = null;
            List<(uint column, T valL, T valR)> model = new List<(uint column, T valL, T valR)>();
            List<(uint rows, uint columns)> hotPixels = new List<(uint rows, uint columns)>();

            if (hotMap != null)
            {
                try
                {
                    int pixelCount = pixelData.Count();
                    int hotMapCount = hotMap.Count;
                    int hotMapCountShortOne = hotMapCount - 1;
                    int widthShortOne = Width - 1;
                    int pointer = 0;
                    // Empty maps, or maps with as many entries as pixels, are
                    // ignored, and no pixel is replaced.
                    if ((hotMapCount > 0) && (hotMapCount < pixelCount))
                    {
                        while (pointer < hotMapCount)
                        {
                            uint curRow = hotMap[pointer].rows;
                            uint curCol = hotMap[pointer].columns;
                            uint nxtRow = curRow;
                            uint nxtCol = curCol;
                            if (pointer < hotMapCountShortOne)
                            {
                                nxtRow = hotMap[pointer + 1].rows;
                                nxtCol = hotMap[pointer + 1].columns;
                            }

                            // Two entries form a pair when the next one is in the same row and one
                            // column to the right; both get the left neighbour of the first and
                            // the right neighbour of the second. With Width 10 and hot (2, 4), (2,
                            // 5), indices 24 and 25 both take data[23] and data[26], and the
                            // pointer advances by 2.
                            bool sameLineSameRowDiffCol = ((curRow == nxtRow) && ((curCol + 1) == nxtCol));
                            uint crnPixIdx = curRow * Width + curCol;                                       // A current pixel: hot pixel to replace
                            uint nxtPixIdx = sameLineSameRowDiffCol ? nxtRow * Width + nxtCol : crnPixIdx;  // A next pix in the same line, same row, and by one pix column right (being row and col - indexes)
                            T valL; T valR;
                            // At an edge only one neighbour exists and serves as both values: at
                            // column 0 it is the pixel right of the pair or single pixel, at the
                            // last column the pixel to the left.
                            if ((curCol == 0) || (nxtCol == widthShortOne))
                            {
                                if (curCol == 0)
                                {
                                    valL = pixelData.ElementAt((int)nxtPixIdx + 1);
                                }
                                else
                                {
                                    valL = pixelData.ElementAt((int)crnPixIdx - 1);
                                }
                                valR = valL;
                            }
                            else
                            {
                                valL = pixelData.ElementAt((int)crnPixIdx - 1);
                                valR = pixelData.ElementAt((int)nxtPixIdx + 1);
                            }

                            model.Add((crnPixIdx, valL, valR));
                            hotPixels.Add((curRow, curCol));
                            if (sameLineSameRowDiffCol)
                            {
                                model.Add((nxtPixIdx, valL, valR));
                                hotPixels.Add((nxtRow, nxtCol));
                            }

                            pointer = pointer + (sameLineSameRowDiffCol ? 2 : 1);
                        }
                    }
                }
                catch (Exception ex) { exception = ex; }
            }

            HotPixels = hotPixels;
            return model;
        }

        /// <summary>
        /// Subtracts DarkLevelOffset from every MaskArea value into new double rows, leaving
        /// MaskArea unchanged. Returns false only when nothing has been unpacked yet.
        /// </summary>
        public bool SubtractDarkCurrent()
        {
            if (MaskArea == null) return false;

            double offset = DarkLevelOffset;
            double[][] maskArea = new double[MaskArea.GetLength(0)][];
            for (int i = 0; i < MaskArea.GetLength(0); i++) 
            {
                maskArea[i] = MaskArea[i].Select(x => ((double)x - offset)).ToArray();
            }
            MaskAreaClean = maskArea;
            return true;
        }

        /// <summary>
        /// Subtracts another frame of equal range and pixel count value by value, then shifts the
        /// result up so its smallest value is 0, keeping the raw pixels and the old dark offset as
        /// backups. Succeeds at most once per instance; a repeated or concurrent call throws.
        /// </summary>
        public bool SubtractImage(Image other)
        {
            if (other == null)
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Given background image is empty");
            if (other.DynamicRange != DynamicRange)
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Dynamic range of given background image does not fit Dynamic range of image under subtraction");
            int sizeOfBkImg = other.Height * other.Width;
            // Only the total pixel count is compared, so a 4 × 6 and a 6 × 4 image are accepted
            // together.
            if ((sizeOfBkImg == 0) || (sizeOfBkImg != (Height * Width)))
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Dimensions of given background image do not fit height and width of image under subtraction");
            if ((other._pixelData16bit == null) && (other._pixelData32bit == null))
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Empty data in given background image");
            if ((_pixelData16bit == null) && (_pixelData32bit == null))
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Empty data in image under subtraction");

            // The difference is a lazy query, computed first by Min below and enumerated again
            // when the shifted pixels are stored. Casting to int loses nothing because the range
            // is capped at int.MaxValue.
            IEnumerable<int> intSubtract = null;

            if (_pixelData32bit != null)
            {
                intSubtract = _pixelData32bit.Zip((IEnumerable<uint>)other._pixelData32bit ?? other._pixelData16bit.Select(x => (uint)x), (s, b) => (int)s - (int)b);
            }
            else
            {
                intSubtract = _pixelData16bit.Zip((IEnumerable<uint>)other._pixelData32bit ?? other._pixelData16bit.Select(x => (uint)x), (s, b) => (int)s - (int)b);
            }

            // The flag check and the set share one lock so only one caller gets past; the heavier
            // work below runs outside it.
            lock (_backgroundLock)
            {
                if (_backgroundSubtractIsRunning)
                    throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "subtraction of the Background image was already started");

                if (BackgroundImageSubtracted)
                    throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "A Background image was already subtracted");

                _backgroundSubtractIsRunning = true;
            }

            bool status = false;
            try           // save result of background subtraction
            {
                int min = intSubtract.Min();
                // Example: differences -3, 5 and 10 give offset 3, stored pixels 0, 8 and 13, and
                // DarkLevelOffset 3. With no negative difference the offset is 0, and
                // RedefineDarkLevelOffset then takes BlackLevel as the new dark offset.
                int offset = ((min < 0) ? min * (-1) : 0);

                // The backups must be taken before the pixels are replaced, because the histogram
                // and the utilization ratio read them afterwards.
                _darkLevelOffset_backup = _darkLevelOffset;
                RedefineDarkLevelOffset(offset);        // Offset is being defined as absolute value of the minimum data element

                if (_pixelData32bit != null)
                {
                    _pixelData32bit_backup = _pixelData32bit.Clone() as uint[];
                    _pixelData32bit = intSubtract.Select(x => (uint)(x + offset)).ToArray();  // Save the data in the current Image settings!!!
                }
                else
                {
                    _pixelData16bit_backup = _pixelData16bit.Clone() as ushort[];
                    _pixelData16bit = intSubtract.Select(x => (ushort)(x + offset)).ToArray();  // Save the data in the current Image settings!!!
                }

                status = true;
            }
            catch (Exception ex)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, "Cannot save result of Background image subtraction", ex);
            }
            finally
            {
                // Runs on success and failure alike: the running flag is cleared, and
                // BackgroundImageSubtracted becomes true only if status did, so a failed attempt
                // can be retried.
                lock (_backgroundLock)
                {
                    BackgroundImageSubtracted = status;
                    _backgroundSubtractIsRunning = false;
                }
            }
            return status;
        }

        /// <summary>
        /// Validates the mask rows and the laser cut, settles the dark offset, then copies the rows
        /// into MaskArea. Returns true or throws, wrapping any copy failure in a
        /// CodedApertureException.
        /// </summary>
        public bool UnpackMaskFromArray(IEnumerable<Tuple<int, int, int>> maskRows, uint laserCutCol = 0, double darkLevel = 0, int roiCutTop = 0)
        {
            if ((maskRows == null) || (maskRows.Count() == 0))
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ConfigurationForBinningIsNotDefined, 
                                                 "Binning parameters are undefined");
            }

            if (laserCutCol >= Width)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ConfigurationForBinningIsNotDefined, 
                                                 "Laser Cut Area exceeds Image width");
            }

            // roiCutTop takes precedence: the first roiCutTop rows are treated as dark rows and
            // the offset is estimated from them. Otherwise a non-zero darkLevel is applied, but
            // not after a background subtraction, which set its own offset.
            if (roiCutTop > 0) 
            {
                RedefineDarkLevelOffset(roiCutTop: roiCutTop);
            }
            else if ((darkLevel != 0) && !BackgroundImageSubtracted)
            {
                RedefineDarkLevelOffset(darkLevel);
            }

            try
            {
                // The same roiCutTop shifts every mask row down past the dark rows.
                MaskArea = GetMaskArea(maskRows, laserCutCol, roiCutTop, false);
                LaserCutArea = laserCutCol;
                return true;
            }
            catch (Exception ex)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, 
                                                 $"Cannot unpack mask area from the given image pixel data", ex);
            }
        }

        /// <summary>
        /// Redefine Dark Level Offset:
        ///  - either automatically assessing whether it is Kiralux image without BlackLevel having been taken from the instrument
        ///  - or with instrument being defined by a calling party having taken it from the instrument
        /// </summary>
        /// <param name="darkLevel"></param>
        /// <param name="roiCutTop"></param>
        /// <returns>Assessed value of Dark Level</returns>
        public double RedefineDarkLevelOffset(double darkLevel = 0, int roiCutTop = 0)
        {
            // A darkLevel of 0 means use BlackLevel, a negative value gives 0, and a positive
            // value is taken as is. A positive roiCutTop overrides all of these with
            // GetDarkCurrentOffset_Kiralux over the first roiCutTop × Width pixels, for example
            // the first 2048 values for Width 1024 and roiCutTop 2.
            double newDarkLevelOffset = darkLevel;

            if (darkLevel == 0) 
            {
                newDarkLevelOffset = BlackLevel;
            }

            if (darkLevel < 0.0d)
            {
                newDarkLevelOffset = 0.0d;
            }

            if (roiCutTop > 0) 
            {
                IEnumerable<int> samples = null;

                if (_pixelData32bit != null)
                {
                    samples = _pixelData32bit.Take(roiCutTop * Width).Select(x => (int)x);
                }
                else
                {
                    samples = _pixelData16bit.Take(roiCutTop * Width).Select(x => (int)x);
                }

                newDarkLevelOffset = GetDarkCurrentOffset_Kiralux(samples);
            }

            _darkLevelOffset = newDarkLevelOffset;
            return newDarkLevelOffset;
        }
        /// <summary>
        /// Guards _backgroundSubtractIsRunning and BackgroundImageSubtracted inside SubtractImage.
        /// </summary>
        private object _backgroundLock = new object();
        /// <summary>
        /// Get "Mask Area": the ROI subset of pixels data usually corresponding to the active sensor area
        /// </summary>
        /// <param name="maskRows">2D masks rows: indication of top and bottom rows coordinates indexes</param>
        /// <param name="laserCutArea">Left column coordinate index not to include to the Mask Area</param>
        /// <param name="discoveredDarkPixels">Number of read dummy leading rows</param>
        /// <returns>2D dataset of pixel values depicting the sensor data as exactly it has been read from the instrument: without deductions</returns>
        uint[][] GetMaskArea(IEnumerable<Tuple<int, int, int>> maskRows, uint laserCutArea, int discoveredDarkPixels, bool forHistogram)
        {
            // Item2 is the source row and Item3 the destination slot; distinct Item3 values from 0
            // to count - 1 fill every slot. Example: Width 1024, laserCutArea 24, Item2 3 and two
            // dark rows copy 1000 values starting at (3 + 2) × 1024 + 24 = 5144.
            int clearWidth = Width - (int)laserCutArea;
            uint[][] pixels = new uint[maskRows.Count()][];
            Array samp = GetEffectivePixelDataArray(forHistogram);
            // Cut out unused dark pixels
            foreach (Tuple<int, int, int> row in maskRows)
            {
                pixels[row.Item3] = new uint[clearWidth];
                // Array.Copy widens ushort elements to uint, so the same copy serves 16-bit and
                // 32-bit images.
                Array.Copy(sourceArray: samp
                         , sourceIndex: (row.Item2 + discoveredDarkPixels) * Width + laserCutArea
                         , destinationArray: pixels[row.Item3]
                         , destinationIndex: 0
                         , clearWidth);
            }
            return pixels;
        }
        #endregion


        #region Public Methods Retaling to Spectr computation extra data
        public string GetFileName()
        {
            // Exposure and Gain are truncated to whole numbers and zero-padded, so Exposure 250.7
            // gives 00250ms and Gain 6 gives 06dB; characters unfit for file names are then
            // removed.
            string fileName = $"{DeviceId}-{DateTimeStarted.ToString("yyMMdd'-'HHmmss.f")}_{string.Format("{0:00000}", (uint)Exposure)}ms_{string.Format("{0:00}", (uint)Gain)}dB_{string.Format("{0:00}", BlackLevel)}blklvl_{ToolValidation.IDcb(GUID)}";
            return ToolValidation.FilterInvalidCharsInStringForFilename(fileName);
        }

        /// <summary>
        /// Splits the flat 16-bit array into Height rows of Width values in PixelData2D. A 32-bit
        /// image has no 16-bit array, so reading pixels.Length throws for it.
        /// </summary>
        public void PopulatePixels2D_16bit()
        {
            int height = Height;
            int width = Width;
            if (height == 0 || width == 0)
            {
                throw new CodedApertureException(null, CodeCodedApertureException.ImageDataNotValid, "Sensor geometry characteristics are undefined");
            }

            ushort[] pixels = _pixelData16bit;
            if (pixels.Length != (height * width))
            {
                throw new CodedApertureException(null, CodeCodedApertureException.ImageDataNotValid, "Sensor geometry characteristics do not match the Pixels data");
            }

            ushort[][] pixels2D = new ushort[height][];
            for (int r = 0; r < height; r++)
            {
                pixels2D[r] = new ushort[width];
                Array.Copy(pixels, r * width, pixels2D[r], 0, width);
            }

            PixelData2D = pixels2D;
        }

        public Camera TransferDataIntoOutputDataset_Instrument()
        {
            // Copies camera identity, temperatures and sensor geometry into a new Camera record;
            // no pixel data goes with it.
            return new Camera() {
                SerialNumber = this.DeviceId,
                ModelName = this.CameraModel,
                Firmware = this.CameraFirmware,
                TemperatureElectronics = this.CameraTemperature,
                TemperatureSensor = this.SensorTemperature,
                SensorHeight = (uint)this.Height,
                SensorWidth = (uint)this.Width,
                SensorDynamicRange = this.DynamicRange,
            };
        }
        #endregion


        #region Public Kiralux tiny method
        /// <summary>
        /// from an assumption that Dark "Level" is an order of magnitude lower than FW Desired Dark "Level"
        /// comparing with Max and reducing STD by 3 Sigmas (stepwise with an amendment on the discrete data)
        /// </summary>
        /// <param name="darkPixels"></param>
        /// <returns>Dark value average of a geometry set where it could be supposed there is Dark Level</returns>
        public static double GetDarkCurrentOffset_Kiralux(IEnumerable<int> darkPixels)
        {
            // Drops every sample equal to the maximum, takes the mean and population standard
            // deviation of the rest, drops samples more than HotRatio sigmas from that mean, and
            // returns the mean of what remains. For 10, 10, 12, 11, 50: 50 goes, the mean is
            // 10.75, sigma is about 0.83, nothing lies beyond 2.49, so the result is 10.75. If all
            // samples are equal the list empties and Average throws.
            List<double> numbs = darkPixels.Select(x => (double)x).ToList();
            double maxVal = numbs.Max();
            numbs.RemoveAll(x => x == maxVal);
            double mean = numbs.Average();
            double sigma = Math.Sqrt((numbs.Select(x => Math.Pow((x - mean), 2.0)).Sum()) / numbs.Count);
            numbs.RemoveAll(x => Math.Abs(x - mean) > (HotRatio * sigma));
            return numbs.Average();
        }
        #endregion

        #region ICloneable implemetation for Image
        public object Clone()
        {
            // Goes through the core constructor, which copies and revalidates the pixel arrays,
            // then copies the derived state. _blackLevel and _darkLevelOffset are assigned
            // directly, so the offset is kept as stored rather than recomputed. Backups, the
            // pre-subtraction offset and the running flag are not copied, so a clone builds
            // histograms from its current pixels.
            Image camImage = new Image(_pixelData16bit, _pixelData32bit, _height, _width, _dynamicRange, null
                                          , DateTimeStarted, DateTimeAcquired)
            {
                BackgroundImageSubtracted = BackgroundImageSubtracted,
                _blackLevel = this._blackLevel,
                CameraFirmware = CameraFirmware,
                CameraModel = CameraModel,
                CameraTemperature = CameraTemperature,
                _darkLevelOffset = this._darkLevelOffset,
                _alignmentCorrected = this.AlignmentCorrected,
                DeviceId = DeviceId,
                IlluminationMajorityLevel = IlluminationMajorityLevel,
                IlluminationMedianLevel = IlluminationMedianLevel,
                ExcitationWavelength = ExcitationWavelength,
                Exposure = Exposure,
                Gain = Gain,
                GUID = GUID,
                SensorTemperature = SensorTemperature,
                TypeSource = TypeSource,
                WithExcitation = WithExcitation,

                Id = this.Id,
                LaserCutArea = this.LaserCutArea,
                Histogram = this.Histogram == null ? null : this.Histogram.Clone() as int[],
                PixelData2D = ToolValidation.Clone2DArray(PixelData2D),
                MaskArea = ToolValidation.Clone2DArray(MaskArea),
                MaskAreaClean = ToolValidation.Clone2DArray(MaskAreaClean),
                HotPixels = HotPixels == null ? null : (HotPixels.ToArray().Clone() as (uint rows, uint columns)[]).ToList()
            };
            return camImage;
        }
        #endregion

        #region Implementing IEquatable<Image>

        public bool Equals(Image other)
        {
            // Compares metadata, both pixel arrays, Histogram, HotPixels and MaskArea by content;
            // MaskAreaClean, PixelData2D and the backup data take no part.
            if (other == null) return false;

            bool sbk = true;
            sbk &= AcquisitionTime == other.AcquisitionTime;
            #region Other non-dimanic parameters check
            sbk &= BackgroundImageSubtracted == other.BackgroundImageSubtracted;
            sbk &= _blackLevel == other._blackLevel;
            sbk &= CameraFirmware == other.CameraFirmware;
            sbk &= CameraModel == other.CameraModel;
            sbk &= CameraTemperature == other.CameraTemperature;
            sbk &= _darkLevelOffset == other._darkLevelOffset;
            sbk &= DateTimeAcquired == other.DateTimeAcquired;
            sbk &= DateTimeStarted == other.DateTimeStarted;
            sbk &= DeviceId == other.DeviceId;
            sbk &= DynamicRange == other.DynamicRange;
            sbk &= IlluminationMajorityLevel == other.IlluminationMajorityLevel;
            sbk &= IlluminationMedianLevel == other.IlluminationMedianLevel;
            sbk &= ExcitationWavelength == other.ExcitationWavelength;
            sbk &= Exposure == other.Exposure;
            sbk &= Gain == other.Gain;
            sbk &= GUID == other.GUID;
            sbk &= Height == other.Height;
            sbk &= SensorTemperature == other.SensorTemperature;
            sbk &= TypeSource == other.TypeSource;
            sbk &= Width == other.Width;
            sbk &= WithExcitation == other.WithExcitation;
            sbk &= HotPixelsEliminated == other.HotPixelsEliminated;
            sbk &= Id == other.Id;
            sbk &= LaserCutArea == other.LaserCutArea;
            #endregion

            #region Comparing dynamic data
            if (_pixelData16bit == null)
            {
                sbk &= other._pixelData16bit == null;
            }
            else
            {
                sbk &= other._pixelData16bit != null && _pixelData16bit.SequenceEqual(other._pixelData16bit);
            }

            if (_pixelData32bit == null)
            {
                sbk &= other._pixelData32bit == null;
            }
            else
            {
                sbk &= other._pixelData32bit != null && _pixelData32bit.SequenceEqual(other._pixelData32bit);
            }

            if (Histogram == null)
            {
                sbk &= other.Histogram == null;
            }
            else
            {
                sbk &= other.Histogram != null && Histogram.SequenceEqual(other.Histogram);
            }            

            if (HotPixels == null)
            {
                sbk &= other.HotPixels == null;
            }
            else
            {
                sbk &= other.HotPixels != null && HotPixels.SequenceEqual(other.HotPixels);
            }

            if (MaskArea == null)
            {
                sbk &= other.MaskArea == null;
            }
            else if (MaskArea.Length == 0)
            {
                sbk &= other.MaskArea != null && other.MaskArea.Length == 0;
            }
            else
            {
                // MaskArea rows are compared one by one only after the row counts match.
                sbk &= other.MaskArea != null && MaskArea.Length == other.MaskArea.Length;
                if (sbk)
                {
                    for (int lc = 0; lc < MaskArea.Length; lc++)
                        sbk &= MaskArea[lc].SequenceEqual(other.MaskArea[lc]);
                }
            }
            #endregion
            return sbk;
        }
        #endregion

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            // Releases references to the pixel and derived data once; later calls do nothing, and
            // methods that need pixels then throw from GetEffectivePixelDataArray.
            if (!_disposedValue)
            {
                _pixelData16bit = null;
                _pixelData32bit = null;
                PixelData2D = null;
                Histogram = null;
                MaskArea = null;
                MaskAreaClean = null;
                HotPixels = null;

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in the "Dispose(bool disposing)" method above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        bool ValidateDimensions<T>(IEnumerable<T> pixels, ushort imh, ushort imw)
        {
            // Throws unless height × width equals the number of values, so 2 × 3 needs exactly 6;
            // otherwise it returns true.
            int szim = imh * imw;
            int szpx = pixels.Count();
            if (szim != szpx)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ImageDataNotValid, 
                                                 $"Given image dimensions {imh} x {imw} do not match amount of data pixels: {szpx}");
            }

            return true;
        }
    }
}
