/*
 * Holds the calibration state of a coded-aperture spectrometer and derives from it per-row
 * distortion lookup tables, amplitude correction factors and a two-stage baseline-correction
 * engine. CalibrationDatasetReduction is the main chain. It expands RowFitCoefficients into
 * per-pixel source positions in SrcIdx, then splits them into floor/ceiling indices and weights.
 * It takes an amplitude transform either from the Raman.xml reference under _source or from
 * ResponseNIST through a fixed polynomial, then builds AmplitudeCorrectionFactor and the
 * rolling-ball engines. ResponseNIST is the shared table that the converters, laser setters and
 * amplitude code all read and rewrite. Binning, RowFitCoefficients, MaskXAlignAdjust and
 * ResponseNIST must be filled before the reduction and alignment methods run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using Thorlabs.CodedAperture.Helpers;
using Thorlabs.CodedAperture.Helpers.Solver;
using Thorlabs.CodedAperture.Runner;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Calibration;
using xSpectrometer = Thorlabs.SpectraData.Spectrometer;

namespace Thorlabs.CodedAperture.Calibration
{
    public class Calibration : ICalibration, IDisposable
    {
        /// <summary>
        /// Wavenumbers below 200 are treated as unusable by ConvertAmplitudeCorrectionCoefficients;
        /// their factors are copied from a neighbouring usable point instead of being computed.
        /// </summary>
        private const double WavenumbersCut = 200;

        /// <summary>
        /// Directory searched for Excitation/Raman.xml; it must pass the path-character check and
        /// exist, or UploadDispersionAndAmplitudeCorrection throws.
        /// </summary>
        protected string _source;
        protected readonly Logger _logger;
        /// <summary>
        /// Gates RecalculateAmplitudeCorrection and decides whether SetLaserWavelength rewrites the
        /// wavenumber rows of ResponseNIST.
        /// </summary>
        protected bool _isUploaded;
        protected Thorlabs.SpectraData.Calibration.CodedAperture _alignment;
        protected Excitation _excitation = new Excitation();
        private bool _isInitializedRB;
        /// <summary>
        /// Default borders: primary 500..1800 and secondary 2400..3700, so the gap below is 2400 -
        /// 500 = 1900 and the secondary range is the primary shifted by 1900 with the same width.
        /// </summary>
        private static readonly int[] s_defaultWavenumbersRange = new int[] { 500, 1800, 2400, 3700 };
        /// <summary>
        /// default gap between constant and dynamic ranges
        /// </summary>
        private static readonly int s_defaultWavenumbersRangeGap = s_defaultWavenumbersRange[2] - s_defaultWavenumbersRange[0];

        /// <summary>
        /// Two engines run in sequence by RunBaselineCorrection: the dynamic one first on the raw
        /// spectrum, then the fixed one on its output.
        /// </summary>
        private BaselineRollingBall _fixedRB;
        private BaselineRollingBall _dynamicRB;

        private static readonly UInt16 s_dynamicRange = 4095;
        private static readonly int s_imageWidth = 4096;
        private static readonly int s_imageHeight = 2160;

        private static readonly int s_discoveredDarkPixels_Kiralux = 0;

        private bool _disposedValue;

        /// <summary>
        /// LaserCut is the index of the first reference wavelength above this 788 nm limit.
        /// </summary>
        protected static readonly double s_maximumAllowedLaserWavelength = 788; // nM

        /// <summary>
        /// Determines if Calibration Dataset has been loaded from appropriate dataset folder
        /// </summary>
        public bool IsUploaded
        {
            get { return _isUploaded; }
        }

        public Thorlabs.SpectraData.Calibration.CodedAperture Alignment
        {
            get { return _alignment; }
            set
            {
                // The value is replaced only when it is a different reference and passes
                // serialization validation; a rejected value leaves the old alignment in place
                // without any error.
                if (_alignment != value)
                {
                    if (ToolValidation.ValidateSerialization(value, typeof(Thorlabs.SpectraData.Calibration.CodedAperture), out _))
                    {
                        _alignment = value;
                    }
                }
            }
        }

        public float[,] BinaryMask { get; protected set; }

        public double[][] Operator { get; protected set; }

        /// <summary>
        /// version name from configurator app
        /// </summary>
        [MinLength(0)]
        public string Version { get; protected set; } = string.Empty;

        /// <summary>
        /// version date from configurator app
        /// </summary>
        [MinLength(0)]
        public string Date { get; protected set; } = string.Empty;

        /// <summary>
        /// Number of mask rows every per-row loop walks; RowFitCoefficients and Binning need at
        /// least this many rows.
        /// </summary>
        public int Order { get; protected set; } = 64;

        /// <summary>
        /// Row index that GetBinningRows leaves out.
        /// </summary>
        public int Central { get; protected set; } = 31;

        [MinLength(1)]
        public string ProductionSeries { get; protected set; } = "S64C42D441A1";

        public UInt16 DynamicRange { get; protected set; } = s_dynamicRange;

        public int Width { get; protected set; } = s_imageWidth;

        public int Height { get; protected set; } = s_imageHeight;

        public virtual int DiscoveredDarkPixels { get; set; } = s_discoveredDarkPixels_Kiralux;

        public UInt32 LaserCut { get; protected set; }

        public List<double> PrimaryWavenumbersRange { get; private set; } = new List<double> { s_defaultWavenumbersRange[0], s_defaultWavenumbersRange[1] };
        /// <summary>
        /// Coefficients 0..5 of the fifth-order polynomial evaluated in
        /// ConvertAmplitudeCorrectionCoefficients; each read builds a new array, so callers cannot
        /// change the stored values.
        /// </summary>
        public virtual double[] ConfigNISTCoefficients { get { return new double[] { 9.71937E-02, 2.28325E-04, -5.86762E-08, 2.16023E-10, -9.77171E-14, 1.15596E-17 }; } }
        /// <summary>
        /// Nine symmetric weights that sum to about 1, so smoothing with them keeps the overall
        /// signal level.
        /// </summary>
        public virtual double[] ConfigSmoothingKernel { get { return new double[] { 0.000328566809728450, 0.015395496938738400, 0.100221996124117200, 0.233394695100804200, 0.301318490053223400, 0.233394695100804200, 0.100221996124117200, 0.015395496938738400, 0.000328566809728450 }; } }

        public List<double> SecondaryWavenumbersRange { get; private set; } = new List<double> { s_defaultWavenumbersRange[0] + s_defaultWavenumbersRangeGap, s_defaultWavenumbersRange[1] + s_defaultWavenumbersRangeGap };

        /// <summary>
        /// Row 0 holds wavelengths, rows 1 and 2 the matching wavenumbers for the primary and
        /// secondary laser, row 3 the amplitude reference intensities; rows 1 to 3 are indexed in
        /// step with row 0.
        /// </summary>
        public double[][] ResponseNIST { get; protected set; } = new double[4][];

        /// <summary>
        /// Replaced by a three-row array in GetAmplitudeCorrectionCoefficients: the transform
        /// itself, then its primary-range and secondary-range resamplings.
        /// </summary>
        public double[][] AmplitudeCorrectionFactor { get; protected set; } = new double[2][];

        public Excitation ExcitationSource
        {
            get { return _excitation; }
        }
        public double LasersRatio
        {
            get
            {
                double _ratio = 1;
                // The ratio stays 1 unless at least two lasers are active and the secondary ratio
                // is nonzero; for example primary 3 and secondary 1.5 give 2.
                if (_excitation != null && _excitation.CurrentAmount >= 2 && _excitation.SecondaryIntensityRatio != 0)
                    _ratio = _excitation.PrimaryIntensityRatio / _excitation.SecondaryIntensityRatio;
                return _ratio;
            }
        }

        public short[] MaskXAlignAdjust { get; protected set; }

        public ushort[,] Binning { get; protected set; }

        /// <summary>
        /// Triples of (row, column, running index) in the form produced by GetBinningRows.
        /// </summary>
        public List<Tuple<int, int, int>> MaskRows { get; protected set; }
        
        public short[] Shifts { get; protected set; }

        public float[,] RowFitCoefficients { get; protected set; }

        public double[][] SrcIdx { get; protected set; }

        public int[][][] SrcIdxInt { get; protected set; }

        public double[][][] SrcIdxWgt { get; protected set; }

        public Calibration(string logPath)
            : this(logPath, 1, s_defaultWavenumbersRange, false)
        {
        }

        public Calibration(string logPath, int lasers)
            : this(logPath, lasers, s_defaultWavenumbersRange, false)
        {
        }

        public Calibration(string logPath, int lasers, int[] borders)
            : this(logPath, lasers, borders, false)
        {
        }

        /// <summary>
        /// internal constructor used for testing
        /// </summary>
        /// <param name="logPath"></param>
        /// <param name="lasers"></param>
        /// <param name="withLogs"></param>
        internal Calibration(string logPath, int lasers, bool withLogs)
            : this(logPath, lasers, s_defaultWavenumbersRange, withLogs)
        {
        }

        /// <summary>
        /// The lasers argument is not read here; only borders and withLogs shape the object.
        /// </summary>
        private Calibration(string logPath, int lasers, int[] borders, bool withLogs)
        {
            // A null log path becomes an empty string.
            _logger = new Logger(logPath ?? String.Empty, "Calibration", withLogs, false);
            // The primary border pair is used only if it starts above 0, increases and ends below
            // 4000; otherwise the 500..1800 default applies.
            if (borders != null && borders.Length > 1 && borders[0] > 0 && borders[1] > borders[0] && borders[1] < 4000)
            {
                PrimaryWavenumbersRange = ToolValidation.CreateSpace(borders[0], borders[1]);
            }
            else
            {
                PrimaryWavenumbersRange = ToolValidation.CreateSpace(s_defaultWavenumbersRange[0], s_defaultWavenumbersRange[1]);
            }

            // The second pair must follow the first, increase, end below 4000 and have the same
            // width as the first pair; {400,1600,2000,3200} passes because both widths are 1200.
            if (borders != null && borders.Length > 3 && borders[2] > borders[1] && borders[3] > borders[2] && borders[3] < 4000 && borders[3] - borders[2] == borders[1] - borders[0])
            {
                SecondaryWavenumbersRange = ToolValidation.CreateSpace(borders[2], borders[3]);
            }
            else
            {
                // Fallback: the chosen primary range shifted by 1900, so 500..1800 becomes
                // 2400..3700.
                SecondaryWavenumbersRange = ToolValidation.CreateSpace(((int)PrimaryWavenumbersRange.First()) + s_defaultWavenumbersRangeGap, (int)PrimaryWavenumbersRange.Last() + s_defaultWavenumbersRangeGap);
            }
        }

        /// <summary>
        /// Builds a fresh alignment from the mask and image properties, fills its coefficients,
        /// then assigns it through the Alignment setter. The result reports only whether the
        /// coefficients were computed, not whether the setter accepted the object.
        /// </summary>
        protected bool InitializeCodedApertureDataset()
        {
            Thorlabs.SpectraData.Calibration.CodedAperture alignmentLoc = new Thorlabs.SpectraData.Calibration.CodedAperture()
            {
                MaskVersion = ProductionSeries,
                TypeConfig = Version,
                MaskOrder = Order,
                MaskCentral = Central,
                ImageWidth = Width,
                ImageHeight = Height
            };
            bool result = UpdateCodedApertureDataset(ref alignmentLoc);
            Alignment = alignmentLoc;
            return result;
        }

        /// <summary>
        /// fills the alignment with dispersion, smile, distortion and binning coefficients
        /// </summary>
        /// <returns>false if the coefficients could not be computed</returns>
        public bool UpdateCodedApertureDataset(ref Thorlabs.SpectraData.Calibration.CodedAperture alignment)
        {
            // Any exception, for example from a null ResponseNIST[0], MaskXAlignAdjust,
            // RowFitCoefficients or Binning, turns the result into false, and fields already
            // written stay written. A failed dispersion fit or smile interpolation only skips that
            // field and still returns true.
            bool result = true;
            try
            {
                // Order 4 selects the strict branch of FitDispersion, so every residual of the
                // wavelength-versus-index fit must round to 0 at six decimals.
                if (FitDispersion(ResponseNIST[0], 4, out var dispersion))
                {
                    alignment.Dispersion = dispersion.ToArray();
                }

                if (InterpolateSmile(MaskXAlignAdjust.Select(x => (double)x).ToArray(), out var coefSmile))
                {
                    alignment.SmileCorrection = coefSmile.ToArray();
                }

                // The array is sized by RowFitCoefficients rows but filled for Order rows; rows
                // past Order stay null, and fewer rows than Order throw and make the method return
                // false.
                var distortion = new double[RowFitCoefficients.GetLength(0)][];
                for (int r = 0; r < Order; r++)
                {
                    int len = RowFitCoefficients.GetLength(1);
                    distortion[r] = new double[len];
                    for (int c = 0; c < len; c++)
                        distortion[r][c] = RowFitCoefficients[r, c];
                }
                alignment.DistortionCorrection = distortion;

                var bins = new int[Binning.GetLength(0)];
                // Each row's binning start column becomes its bin entry.
                for (int r = 0; r < Order; r++)
                    bins[r] = Binning[r, 0];
                // Resolution is the inclusive column span of row 0; for example columns 100..163
                // give 64.
                alignment.MaskElementResolution = Binning[0, 1] - Binning[0, 0] + 1;
                alignment.Binning = bins;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Splits the smile samples into three equal parts of length floor(n/3) and fits a parabola
        /// through sample j of each part. The coefficient sets are then reduced by FilterDeviation,
        /// whose discarded dev output is not used. With 10 samples the part length is 3 and sample
        /// 9 is ignored. Fewer than 4 samples return false with zero coefficients.
        /// </summary>
        private bool InterpolateSmile(double[] smile, out IEnumerable<double> coefSmile)
        {
            coefSmile = new double[] { 0, 0, 0 };

            if (smile == null || smile.Length < 4)
                return false;

            var lenRestored = (int)Math.Floor((smile.Length / 3.0));
            var aVector = new double[lenRestored];
            var bVector = new double[lenRestored];
            var cVector = new double[lenRestored];

            for (int j = 0; j < lenRestored; j++)
            {
                // The sample indices themselves serve as the x positions of the three points.
                var x = new double[] { j, j + lenRestored, j + lenRestored + lenRestored };
                var y = new double[] { smile[j], smile[j + lenRestored], smile[j + lenRestored + lenRestored] };
                var abc = Interpolation.AnalyticalLagrange_SecondOrder(x, y);
                aVector[j] = abc[0];
                bVector[j] = abc[1];
                cVector[j] = abc[2];
            }
            StatsUtilities.FilterDeviation(aVector, out double aValue, 1.0, out double dev);
            StatsUtilities.FilterDeviation(bVector, out double bValue, 1.0, out dev);
            StatsUtilities.FilterDeviation(cVector, out double cValue, 1.0, out dev);
            coefSmile = new double[] { aValue, bValue, cValue };
            return true;
        }

        /// <summary>
        /// The order matters: SetDistortionCorrectionCoefficients must run first because
        /// ReduceDistortionCorrectionCoefficients reads SrcIdx. The amplitude source is chosen by
        /// ResponseNIST[0]: when it is null the reference file supplies the transform and replaces
        /// ResponseNIST, otherwise the polynomial conversion is used. InitializeRollingBall then
        /// throws if ResponseNIST[0] is still null or empty.
        /// </summary>
        protected void CalibrationDatasetReduction()
        {
            SetDistortionCorrectionCoefficients();
            ReduceDistortionCorrectionCoefficients();

            double[] transform;
            if (ResponseNIST[0] == null)
            {
                transform = UploadDispersionAndAmplitudeCorrection(); //service linearized AmplitudeCorrection from SDK
            }
            else
            {
                transform = ConvertAmplitudeCorrectionCoefficients(); //raw AmplitudeCorrection converted from NISTCoefficients and standard polynom
            }
            AmplitudeCorrectionFactor = GetAmplitudeCorrectionCoefficients(transform);
            InitializeRollingBall(ResponseNIST[0]);
        }

        /// <summary>
        /// Walks every row except Central and emits each column from Binning[row,0] to
        /// Binning[row,1] inclusive, numbered consecutively across rows. Spans 10..12 on row 0 and
        /// 20..21 on row 1 give (0,10,0), (0,11,1), (0,12,2), (1,20,3), (1,21,4).
        /// </summary>
        protected List<Tuple<int, int, int>> GetBinningRows()
        {
            var rowBins = new List<Tuple<int, int, int>>();
            int mr = 0;
            for (int row = 0; row < Order; row++)
            {
                if (row == Central) continue;
                for (int col = Binning[row, 0]; col <= Binning[row, 1]; col++) rowBins.Add(new Tuple<int, int, int>(row, col, mr++));
            }
            return rowBins;
        }

        /// <summary>
        /// Evaluates each row's polynomial at every pixel x, so that SrcIdx[o][x] = sum over j of
        /// RowFitCoefficients[o,j] * x^j. buff holds x^j, starting at 1. With coefficients (2, 0.5)
        /// and x = 4, step 0 adds 2 and step 1 adds 0.5 * 4, giving 4.
        /// </summary>
        protected void SetDistortionCorrectionCoefficients()
        {
            SrcIdx = new double[Order][];
            double[][] buff = new double[Order][];
            SrcIdx[0] = new double[Width];
            buff[0] = new double[Width].Select(x => 1.0).ToArray();
            for (int i = 1; i < Order; i++)
            {
                // Rows start out sharing one zero array; this is harmless because each Zip below
                // produces a new array per row.
                SrcIdx[i] = SrcIdx[0];
                buff[i] = buff[0];
            }

            for (int j = 0; j < RowFitCoefficients.GetLength(1); j++)
            {
                for (int o = 0; o < Order; o++)
                    SrcIdx[o] = SrcIdx[o].Zip(buff[o], (s, o1) => s + (o1 * RowFitCoefficients[o, j])).ToArray();
                // No further power is needed after the last coefficient.
                if (j < RowFitCoefficients.GetLength(1) - 1)
                {
                    for (int x = 0; x < Width; x++)
                        buff[0][x] *= x;
                    for (int o = 1; o < Order; o++)
                        buff[o] = buff[0];
                }
            }
        }

        /// <summary>
        /// For every row, SrcIdxInt holds floor indices, ceiling indices and the list of columns
        /// usable for interpolation, while SrcIdxWgt holds the lower and upper pixel weights.
        /// </summary>
        protected void ReduceDistortionCorrectionCoefficients()
        {
            SrcIdxInt = new int[Order][][];
            SrcIdxWgt = new double[Order][][];
            for (int o = 0; o < Order; o++)
            {
                SrcIdxInt[o] = new int[3][];
                SrcIdxWgt[o] = new double[2][];
            }

            for (int o = 0; o < Order; o++)
            {
                SrcIdxInt[o][0] = SrcIdx[o].Select(x => (int)Math.Floor(x)).ToArray();
                SrcIdxInt[o][1] = SrcIdx[o].Select(x => (int)Math.Ceiling(x)).ToArray();
                // Weight of the lower pixel is 1 - (p - floor) and of the upper pixel p - floor; for p =
                // 3.25 that is 0.75 and 0.25. For an integer p the weights are 1 and 0.
                SrcIdxWgt[o][0] = SrcIdx[o].Zip(SrcIdxInt[o][0], (p, s) => 1 - (p - s)).ToArray();
                // The upper weight uses the floor as well, so lower plus upper weight is always 1.
                SrcIdxWgt[o][1] = SrcIdx[o].Zip(SrcIdxInt[o][0], (p, s) => p - s).ToArray();
            }

            for (int o = 0; o < Order; o++)
            {
                // A column is kept only when both neighbours lie on the detector; with Width 4096
                // a position of -0.3 (floor -1) or 4095.2 (ceiling 4096) is dropped.
                List<int> first = new List<int>();
                for (int j = 0; j < SrcIdxInt[o][0].Length; j++)
                {
                    // Make sure the source pixels we need are both on the detector.
                    if (0 <= SrcIdxInt[o][0][j] && SrcIdxInt[o][1][j] < Width) first.Add(j);
                }
                SrcIdxInt[o][2] = first.ToArray();
            }
        }

        /// <summary>
        /// Row 0 is the transform on the detector grid. Rows 1 and 2 resample it onto the primary
        /// and secondary wavenumber ranges, using ResponseNIST rows 1 and 2 as the x values.
        /// </summary>
        protected double[][] GetAmplitudeCorrectionCoefficients(double[] transform)
        {
            return new double[3][]
            {
                transform,//dispersion
                Interpolation.LinearInterpolation1D(ResponseNIST[1], transform, PrimaryWavenumbersRange).ToArray(),
                Interpolation.LinearInterpolation1D(ResponseNIST[2], transform, SecondaryWavenumbersRange).ToArray()
            };
        }

        /// <summary>
        /// Evaluates the polynomial at each primary wavenumber and divides by the reference
        /// intensity scaled to its maximum. Noisy or low-wavenumber points reuse the previous
        /// usable factor, and leading unusable points take the first usable one. With maximum 1000
        /// and intensities [5, 500, 8, 1000], index 1 is first usable, so factor[1] = p1 * 2,
        /// factor[2] = factor[1], factor[3] = p3 and factor[0] = factor[1].
        /// </summary>
        protected double[] ConvertAmplitudeCorrectionCoefficients()
        {
            if (ResponseNIST == null || ResponseNIST[1] == null || ResponseNIST[3] == null || ResponseNIST[3].Length != ResponseNIST[1].Length || ResponseNIST[1].Length == 0)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ApertureEngineNotReady, "Amplitude Reference Spectrum is invalid");
            }
            //equation: f(x)=C+B*x+A*x*x+D*x*x*x+E*x*x*x*x+F*x*x*x*x*x
            var respAmCorr = ResponseNIST[1].Select(x => ConfigNISTCoefficients[0] + ConfigNISTCoefficients[1] * x + ConfigNISTCoefficients[2] * Math.Pow(x, 2) + ConfigNISTCoefficients[3] * Math.Pow(x, 3) + ConfigNISTCoefficients[4] * Math.Pow(x, 4) + ConfigNISTCoefficients[5] * Math.Pow(x, 5)).ToArray();
            var recFactor = new double[respAmCorr.Length];

            var intens = ResponseNIST[3].Max();
            if (intens <= 0)
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ApertureEngineNotReady, "Amplitude Reference Spectrum is non-positive");
            }
            // Points under 1% of the maximum intensity are treated as noise.
            var noise = intens / 100;
            int iter = 0;
            // Finds the first index that is both above the noise level and at least 200
            // wavenumbers.
            for (; iter < respAmCorr.Length && (ResponseNIST[3][iter] < noise || ResponseNIST[1][iter] < WavenumbersCut); iter++) ;//ResponseNIST[1][iter] - converted to be linear on wavenumbers

            if (iter < respAmCorr.Length)
            {
                recFactor[iter] = respAmCorr[iter] / ResponseNIST[3][iter] * intens;
                for (int r = iter + 1; r < respAmCorr.Length; r++)
                {
                    if (ResponseNIST[3][r] < noise || ResponseNIST[1][r] < WavenumbersCut)
                        recFactor[r] = recFactor[r - 1];
                    else
                        recFactor[r] = respAmCorr[r] / ResponseNIST[3][r] * intens;
                }
                if (iter > 0)
                {
                    for (int r = iter - 1; r >= 0; r--)
                    {
                        recFactor[r] = recFactor[r + 1];
                    }
                }
            }
            else
            {
                // Reached only when no point is usable; the message reports the last index
                // examined.
                throw new CodedApertureException(_logger, CodeCodedApertureException.ApertureEngineNotReady, String.Format("Amplitude Reference Spectrum is not valid - check details below:\n\tAmplitude Reference Spectrum length is {0};\n\tMaximum Wavenumber is {1};\n\tMaximum Intensity value is {2}\n\tExcitation Wavelength taken {3} nm;\n\tStopped at index {4};\n\tWavelength value is {5}",
                    respAmCorr.Length, ResponseNIST[1][iter - 1],
                    intens,
                    ExcitationSource != null ? ExcitationSource.PrimaryWavelength : 0,
                    iter - 1, ResponseNIST[0] != null && ResponseNIST[0].Length >= iter ? ResponseNIST[0][iter - 1] : 0
                    ));
            }
            return recFactor;
        }

        /// <summary>
        /// Loads the reference file, rebuilds all four ResponseNIST rows from its wavelengths with
        /// the current laser wavelengths, and sets Width to the number of wavelengths. The file's
        /// amplitude correction is returned unchanged, without the polynomial conversion.
        /// </summary>
        private double[] UploadDispersionAndAmplitudeCorrection()
        {
            if (!ToolValidation.CheckInvalidCharsInStringForPath(_source) || !Directory.Exists(_source))
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ApertureEngineNotReady, "Calibration Dataset storage is undefined: " + _source);
            }
            var fullPath = Path.Combine(_source, "Excitation", "Raman.xml");
            if (!File.Exists(fullPath))
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ApertureEngineNotReady, "Calibration Dataset file is not found: " + fullPath);
            }
            xSpectrometer.Raman raman;
            string error;
            if (ToolValidation.UploadCalibrationDataset(fullPath, out raman, out error))
            {
                if (raman.SpectraReference == null)
                {
                    throw new CodedApertureException(_logger, CodeCodedApertureException.ApertureEngineNotReady, "Given Calibration Dataset does not contain necessary reference data");
                }

                var wave = raman.SpectraReference.Wavelengths;
                ResponseNIST = new double[4][]
                {
                    wave,// Read spectra wavelengths
                    ConvertWavelenthsToWavenumbers(wave).ToArray(),// Calculate spectra wavenumbers from wavelengths
                    ConvertWavelenthsToWavenumbers(wave, 1).ToArray(),// Calculate spectra wavenumbers from wavelengths
                    raman.SpectraReference.AmplitudeCorrection// Read spectral amplitude correction
                };
                LaserCut = (UInt32)ResponseNIST[0].ToList().FindIndex(x => x > s_maximumAllowedLaserWavelength);
                // Width changes here, after SetDistortionCorrectionCoefficients has already used
                // the previous value in CalibrationDatasetReduction.
                Width = wave.Length;

                return raman.SpectraReference.AmplitudeCorrection;
            }
            else
            {
                throw new CodedApertureException(_logger, CodeCodedApertureException.ApertureEngineNotReady, "Cannot read Calibration Dataset: " + error + (String.IsNullOrEmpty(fullPath) ? String.Empty : " from path " + fullPath));
            }
        }

        //single real time initialization
        private void InitializeRollingBall(IEnumerable<double> scale)
        {
            if (scale == null || scale.Count() == 0) throw new ArgumentException("Cannot initialize Baseline Correction engine for empty scale");
            // The fixed engine is sized only by the point count, with the constants 300 and 90;
            // the dynamic engine is built from the scale values themselves.
            _fixedRB = new BaselineRollingBall(scale.Count(), 300, 90);
            _dynamicRB = new BaselineRollingBall(scale);
            _isInitializedRB = true;
        }

        /// <summary>
        /// runs baseline correction algorithm on the given spectrum
        /// </summary>
        /// <param name="spectrum">original spectrum</param>
        /// <returns></returns>
        public Tuple<IEnumerable<double>, IEnumerable<double>> RunBaselineCorrection(IEnumerable<double> spectrum)
        {
            // Returns null when the engines are not initialized or when either stage returns
            // missing arrays or lengths that differ from the input. The first array of the dynamic
            // stage feeds the fixed stage, and the result pairs the fixed stage's first array with
            // the element-wise sum of both stages' second arrays.
            if (_isInitializedRB)
            {
                var resultRB = _dynamicRB.RollingBallExtender(spectrum); // extent algorthm - surface 1
                if (resultRB != null && resultRB[0] != null && resultRB[1] != null && resultRB[0].Length == spectrum.Count() && resultRB[0].Length == resultRB[1].Length)
                {
                    var resultRB2 = _fixedRB.RollingBallExtender(resultRB[0]); // constant algorithm - surface 2
                    if (resultRB2 != null && resultRB2[0] != null && resultRB2[1] != null && resultRB2[0].Length == spectrum.Count() && resultRB2[0].Length == resultRB2[1].Length)
                    {
                        var result = resultRB[1].Zip(resultRB2[1], (x, y) => x + y);
                        return new Tuple<IEnumerable<double>, IEnumerable<double>>(resultRB2[0], result);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Item 0 sets the primary laser and item 1 the secondary; any other item returns false but
        /// still calls UpdateAmount. After upload, only the matching wavenumber row is recomputed,
        /// and AmplitudeCorrectionFactor is left as it was.
        /// </summary>
        public bool SetLaserWavelength(double wavelength, int item = 0)
        {
            var result = false;
            if (wavelength <= 0 || _excitation == null) return result;

            if (item == 0)
            {
                _excitation.PrimaryWavelength = wavelength;
                if (IsUploaded) ResponseNIST[1] = ConvertWavelenthsToWavenumbers(ResponseNIST[0]).ToArray();//update PrimaryLaser wavenumbers
                result = true;
            }
            if (item == 1)
            {
                _excitation.SecondaryWavelength = wavelength;
                if (IsUploaded) ResponseNIST[2] = ConvertWavelenthsToWavenumbers(ResponseNIST[0], 1).ToArray();//update SeconaryLaser wavenumbers
                result = true;
            }
            _excitation.UpdateAmount();
            return result;
        }

        /// <summary>
        /// Ratios must be positive; they feed LasersRatio. Items other than 0 or 1 return false.
        /// </summary>
        public bool SetLasersRatio(double ratio, int item)
        {
            var result = false;
            if (ratio <= 0 || _excitation == null) return result;
            if (item == 0)
            {
                _excitation.PrimaryIntensityRatio = ratio;
                result = true;
            }
            if (item == 1)
            {
                _excitation.SecondaryIntensityRatio = ratio;
                result = true;
            }
            _excitation.UpdateAmount();
            return result;
        }

        public bool SetLasersPower(int power, int item)
        {
            var result = false;
            if (_excitation == null) return result;
            // Negative powers are clamped to 0 rather than rejected.
            if (power < 0) power = 0;
            if (item == 0)
            {
                _excitation.PrimaryPower = power;
                result = true;
            }
            if (item == 1)
            {
                _excitation.SecondaryPower = power;
                result = true;
            }
            _excitation.UpdateAmount();
            return result;
        }

        /// <summary>
        /// Requires an uploaded dataset and exactly one intensity per reference point. The input is
        /// smoothed with a Gaussian kernel built from 299 and 49, stored as ResponseNIST[3], and
        /// the amplitude factors are rebuilt from it.
        /// </summary>
        public bool RecalculateAmplitudeCorrection(IEnumerable<double> responseNIST)
        {
            if (!IsUploaded) return false;
            if (responseNIST == null) throw new CodedApertureException(_logger, CodeCodedApertureException.ApertureEngineNotReady, "NIST Response is empty", new ArgumentNullException("NIST Response intensities"));
            if (responseNIST.Count() != ResponseNIST[3].Length) throw new CodedApertureException(_logger, CodeCodedApertureException.ApertureEngineNotReady, "NIST Response does not fit the Spectral Range", new ArgumentOutOfRangeException("NIST Response intensities"));

            var gaussKernel = StatsUtilities.KernelGauss(299, 49).ToArray();
            var smoothNist = Interpolation.Convolution(responseNIST.ToArray(), gaussKernel);
            ResponseNIST[3] = smoothNist;
            var transform = ConvertAmplitudeCorrectionCoefficients(); //raw AmplitudeCorrection converted from NISTCoefficients and standard polynom
            AmplitudeCorrectionFactor = GetAmplitudeCorrectionCoefficients(transform);

            return true;
        }

        public IEnumerable<double> ConvertWavelenthsToWavenumbers(IEnumerable<double> wavelengths, int excitationSourceNumber = 0)
        {
            int error = -1;
            double primaryWL;
            // Only sources 0 and 1 map to a laser; any other number passes double.MaxValue and
            // error code 1 to the checked converter.
            if (excitationSourceNumber < 0 || excitationSourceNumber > 1)
            {
                primaryWL = double.MaxValue;
                error = 1;
            }
            else
                primaryWL = excitationSourceNumber == 1 ? this.ExcitationSource.SecondaryWavelength : this.ExcitationSource.PrimaryWavelength;
            return UnitConverter.ConvertWavelenthsToWavenumbersChecked(wavelengths, primaryWL, error);
        }
        public IEnumerable<double> ConvertWavenumbersToWavelenths(IEnumerable<double> wavenumbers, int excitationSourceNumber = 0)
        {
            int error = -1;
            double primaryWL;
            // Same source selection as the wavelength-to-wavenumber conversion above.
            if (excitationSourceNumber < 0 || excitationSourceNumber > 1)
            {
                primaryWL = double.MaxValue;
                error = 1;
            }
            else
                primaryWL = excitationSourceNumber == 1 ? this.ExcitationSource.SecondaryWavelength : this.ExcitationSource.PrimaryWavelength;
            return UnitConverter.ConvertWavenumbersToWavelenthsChecked(wavenumbers, primaryWL, error);
        }

        /// <summary>
        /// fits a polynomial of the given order over the point indices and checks the residuals
        /// </summary>
        internal static bool FitDispersion(IEnumerable<double> points, uint order, out IEnumerable<double> coef)
        {
            // The fit uses the point positions 0..n-1 as x values against the given values.
            var indices = Enumerable.Range(0, points.Count()).Select(x => (double)x);
            coef = Interpolation.FitPolynomial(indices, points, order, LeastSquaresSolvers.PLS);
            var residuals = Interpolation.ApplyPolynom(coef, indices).Zip(points, (fitted, actual) => fitted - actual);
            bool result;
            // Above order 3 every residual must round to 0 at six decimals, so 0.0000004 passes
            // and 0.000001 fails. Lower orders allow a residual of up to 2 after rounding to a
            // whole number, so 2.6 fails while 2.5 passes, because Math.Round rounds halves to
            // even by default.
            if (order > 3)
                result = residuals.All(r => Math.Round(r, 6) == 0);
            else
                result = residuals.Select(r => Math.Round(r, 0)).All(r => Math.Abs(r) <= 2);
            return result;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Runs only once; the disposing flag does not change what is released. After this,
            // ResponseNIST is null, so methods that index it throw.
            if (!_disposedValue)
            {
                Operator = null;
                MaskXAlignAdjust = null;
                Shifts = null;
                SrcIdx = null;
                SrcIdxInt = null;
                SrcIdxWgt = null;
                ResponseNIST = null;
                AmplitudeCorrectionFactor = null;
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Stops the finalizer declared in CalibrationBinary from running again after an
            // explicit Dispose.
            GC.SuppressFinalize(this);
        }
    }
}
