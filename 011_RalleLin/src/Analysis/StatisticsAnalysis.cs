/*
 * Computes descriptive statistics over an x-axis range of one trace. StatisticsAnalysis is the
 * mode entry: it supplies the name, icon and controller, and creates fresh options and an empty
 * StatisticsData. StatisticsAnalysisOptions holds the range, excitation wavelength, trace index
 * and data view keys. StatisticsAnalyzer validates the displayed spectrum and resolves the range,
 * asking the automatic setup to fill it when empty. It then converts the x bounds to sample
 * indices and walks those samples once. The walk accumulates mean, variance, mean square, an
 * |y|-weighted x average, min and max, and counts NaN and infinite samples separately.
 * StatisticsData holds the numbers and exports them as a one-row table with units attached.
 */
using System;
using System.Collections.Generic;
using System.Data;

using RalleLin.Data;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Declares support for the spectrum, interferogram, raw interferogram, oscilloscope sampling
    /// and raw spectrum views. Its members only describe the mode and create the matching
    /// controller, options and result objects.
    /// </summary>
    public class StatisticsAnalysis : AnalysisModeBase, ISpectrumAnalysis, IInterferogramAnalysis, IRawInterferogramAnalysis, IOscilloscopeSamplingAnalysis, IRawSpectrumAnalysis
    {
        public StatisticsAnalysis()
            : base()
        {
        }

        public override string Name { get { return "Statistics Analysis"; } }

        public override System.Drawing.Image Icon
        {
            get { return Resources.StatisticsAnalysis_24; }
        }

        public override string Description { get { return "Calculates the Total Optical Statistics in a Specified Wavelength Range."; } }

        public override IAnalysisController NewController() { return new StatisticsAnalysisController(this); }

        public override IAnalysisResult NewResult()
        {
            return new StatisticsData();
        }

        public override IAnalysisOptions NewOptions()
        {
            return new StatisticsAnalysisOptions();
        }
    }

    /// <summary>
    /// Options for this mode: a drawable x range with blue as the default colour, and the same name
    /// set by every constructor.
    /// </summary>
    sealed class StatisticsAnalysisOptions : AnalysisOptionWithDrawableXAxisRange
    {

        private void SetupDisplayProperties()
        {
            DefaultColor = System.Drawing.Color.Blue;
        }

        /// <summary>
        /// Starts with an excitation wavelength of 0.0.
        /// </summary>
        public StatisticsAnalysisOptions()
            : base(0.0)
        {
            this._name = "StatisticsAnalysis";
            this.SetupDisplayProperties();
        }

        public StatisticsAnalysisOptions(IAnalysisController controller, double excitationWavelength)
            : base(controller, excitationWavelength)
        {
            this._name = "StatisticsAnalysis";
            SetupDisplayProperties();            
        }

        public StatisticsAnalysisOptions(Dictionary<string, PhysicalValue> p, double excitationWavelength)
            : base(p, excitationWavelength)
        {
            this._name = "StatisticsAnalysis";
            SetupDisplayProperties();
        }

        /// <summary>
        /// Rebuilt from the current parameter dictionary and excitation wavelength through the
        /// dictionary constructor.
        /// </summary>
        public override IAnalysisOptions Clone()
        {
            return new StatisticsAnalysisOptions(_parameters, _excitationWavelength);
        }

        /// <summary>
        /// Returns a new set on each call, holding the five keys this analysis reads.
        /// </summary>
        public override HashSet<string> ListAllParameters()
        {

            return new HashSet<string>()
            {
                FTSAnalysisOptions.XMin,
                FTSAnalysisOptions.XMax,
                FTSAnalysisOptions.ExcitationWavelength,
                FTSAnalysisOptions.TraceIndex,
                FTSAnalysisOptions.DataView
            };
        }

        /// <summary>
        /// Accepts every display view.
        /// </summary>
        public override bool IsValidInDisplayView(DisplayView view)
        {
            return true;
        }
        protected override string LowerEdgeTooltipText { get { return "Statistics Analysis From"; } }
        protected override string UpperEdgeTooltipText { get { return "Statistics Analysis To"; } }
    }

    /// <summary>
    /// Uses the dual-view input helper from its base class. Validation uses the trace's displayed
    /// spectrum, while the statistics are read from the trace data itself.
    /// </summary>
    class StatisticsAnalyzer : TraceAnalyzerForAllModes
    {
        /// <summary>
        /// Used by InitializeAnalysisRange and exposed through RangeHelper. DoAnalysis builds its
        /// own AnalysisRangeHelper instead, so a replacement set here does not affect it.
        /// </summary>
        IAnalysisRangeHelper _rangeHelper;
        /// <summary>
        /// DoAnalysis checks this for null before use, but InitializeAnalysisRange uses it
        /// unconditionally.
        /// </summary>
        IAutomaticTraceAnalysisSetup _autoSetup;

        public StatisticsAnalyzer(SelteTia.IAnalysisInterface libInterface)
            : base(libInterface)
        {
            _rangeHelper = new AnalysisRangeHelper();
        }

        /// <summary>
        /// Null arguments and non-statistics options throw; a spectrum that fails the checks only
        /// returns false.
        /// </summary>
        public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            if (data == null)
                throw new ArgumentNullException("data", "Null data passed to StatisticsAnalyzer.IsValidInput.");
            if (options == null)
                throw new ArgumentNullException("options", "Null options passed to StatisticsAnalyzer.IsValidInput.");

            var opt = options as StatisticsAnalysisOptions;
            if (opt == null)
                throw new ArgumentException("Illegal argument passed to StatisticsAnalyzer.IsValidInput");

            string tmp = string.Empty;
            return IsValidInputSpectrum(GetSpectrumToAnalyze(data, opt), out tmp );
        }

        public IAnalysisRangeHelper RangeHelper
        {
            get { return _rangeHelper; }
            set { _rangeHelper = value; }
        }

        public IAutomaticTraceAnalysisSetup AutoSetup
        {
            get { return _autoSetup; }
            set { _autoSetup = value; }
        }

        public override void SetInputData(IAnalysisInputDataSet data)
        {
            _inputData = data;
        }

        /// <summary>
        /// When the stored options give an empty range, the displayed spectrum's full span and its
        /// Raman excitation wavelength are written into the options first. The automatic setup then
        /// receives options that already hold that full range.
        /// </summary>
        public override void InitializeAnalysisRange(IAnalysisInputDataSet inputData, IAnalysisOptions options, DisplayRange? displayedRange, bool updateAnalysis)
        {
            RalleLin.ISpectrum spectrumToAnalyze = GetSpectrumToAnalyze(inputData, options);
            ITraceData analyzedTrace = InputData.GetTraceToAnalyze(inputData, options);

            if (this._rangeHelper.GetAnalysisRange(spectrumToAnalyze, options).IsEmpty)
            {
                XAxisRange fullRange = new XAxisRange(spectrumToAnalyze);

                options.Parameters[FTSAnalysisOptions.XMin] = fullRange.LowValue();
                options.Parameters[FTSAnalysisOptions.XMax] = fullRange.HighValue();

                options.Parameters[FTSAnalysisOptions.ExcitationWavelength] = new PhysicalValue(spectrumToAnalyze.ExcitationWavelengthRaman, new NanometersVacuum());
            }

            _autoSetup.Options = options;
            _autoSetup.Data = analyzedTrace;
            _autoSetup.DisplayedRange = displayedRange;
            _autoSetup.Run(updateAnalysis);
        }

        /// <summary>
        /// The option type is checked first. CheckInputData throws ArgumentException with the first
        /// failed check's message before any statistics are computed.
        /// </summary>
        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            var opt = options as StatisticsAnalysisOptions;
            if (opt == null)
                throw new ArgumentException("Illegal argument passed to StatisticsAnalyzer.Run");

            ITraceData analyzedTrace = GetTraceToAnalyze(_inputData, opt);
            CheckInputData(GetSpectrumToAnalyze(_inputData, opt));
            StatisticsData result = DoAnalysis(analyzedTrace, opt);
            SetPropertiesOfAnalyzedTrace(result, _inputData, opt);
            result.Options = options;
            result.Analyzer = this;
            result.AnalyzedTraceData = TraceDataWithArray.CreateWithCopyOfSpectrum(analyzedTrace.GetSpectrum());
            return result;
        }

        /// <summary>
        /// Looser than the power check: there is no unit or spectrum-type requirement, only
        /// non-null, at least one sample, and an array or min/max x format.
        /// </summary>
        protected override bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage)
        {
            if (testedSpectrum == null)
            {
                errorMessage = Error_Trace_is_null;
                return false;
            }
            if (testedSpectrum.Length <= 0)
            {
                errorMessage = Error_Trace_is_empty;
                return false;
            }
            if (testedSpectrum.xValueFormat != ValueFormat.Array && testedSpectrum.xValueFormat != ValueFormat.MinMax)
            {
                errorMessage = Error_Trace_has_unknown_xAxisFormat;
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Picks the trace at the index that the input helper reads from the options.
        /// </summary>
        private ITraceData GetTraceToAnalyze(IAnalysisInputDataSet data, IAnalysisOptions analysisOptions)
        {
            uint indexOfTraceToAnalyze = InputData.GetIndexOfTraceToAnalyze(data, analysisOptions);
            return InputData.GetTraceCollection(data, analysisOptions).GetTrace((int)indexOfTraceToAnalyze).data;
        }

        private ISpectrum GetSpectrumToAnalyze(IAnalysisInputDataSet data, IAnalysisOptions analysisOptions)
        {
            return ( GetTraceToAnalyze(data, analysisOptions) ).GetDisplayedSpectrum();
        }

        /// <summary>
        /// The range is resolved in this order: the options as given; then, if empty and an
        /// automatic setup exists, the options after one setup run without update. If the range is
        /// still empty, ArgumentException is thrown.
        /// </summary>
        private StatisticsData DoAnalysis(ITraceData spec, IAnalysisOptions options)
        {
            AnalysisRangeHelper rangeHelper = new AnalysisRangeHelper();
            XAxisRange analysisRange = rangeHelper.GetAnalysisRange(spec, options);

            if (analysisRange.IsEmpty)
            {
                if (_autoSetup != null)
                {
                    _autoSetup.Options = options;
                    _autoSetup.Run(false);
                    analysisRange = rangeHelper.GetAnalysisRange(spec, options);
                }
                if (analysisRange.IsEmpty)
                    throw new ArgumentException("The analyzed range is empty.");
            }

            // Converts the two range ends to fractional sample indices; the loop below rounds them
            // inward.
            XAxisRange indexRange = CalculateStartAndStopIndex(spec, analysisRange);

            StatisticsData result = new StatisticsData();

            // mean, cit and RMSSquared are the running mean, the running sum of squared deviations
            // and the running mean of squares. t sums |y| and u sums |y| times x.
            double mean = 0;
            double cit = 0;
            double n = 0;// Number of values between start and stop index
            double t = 0;
            double u = 0;
            double RMSSquared = 0;
            // Min and max are taken from the first valid sample iterated; with none they stay NaN.
            double min = double.NaN;
            double max = double.NaN;
            bool containInf = false;
            bool containNaN = false;

            
            // The samples inside the range, both ends included. Indices 2.3 to 7.0 visit samples
            // 3 to 7.
            int firstIndex = (int)Math.Ceiling( indexRange.Low );
            int lastIndex = (int)Math.Floor(indexRange.High);
            for (int i = firstIndex; i <= lastIndex; i++)
            {
                double value = spec.GetValueAtIndex(i);
                // The NaN and infinity tests use the value narrowed to float. A finite double
                // beyond float range therefore counts as infinite and is left out of every
                // statistic.
                if (float.IsNaN((float)value))
                    containNaN = true;
                else if (float.IsInfinity((float)value))
                    containInf = true;
                else
                {
                    // Use Welford/Knuth variance algorithm and RMS
                    double xMinusmean = value - mean;
                    // Example for values 1, 2, 3: mean goes 1, 1.5, 2; the mean of squares goes 1,
                    // 2.5, 4.667; cit goes 0, 0.5, 2.0. So the variance is 2/2 = 1 and the RMS is
                    // about 2.160.
                    double xSquareMinusRMSSquared = value * value - RMSSquared;
                    // The x coordinate of the sample, used only as the weight's position in the
                    // weighted average.
                    double index = spec.GetXAtIndex(i);
                    n++;
                    mean += xMinusmean / n;
                    RMSSquared += xSquareMinusRMSSquared / n;
                    cit += xMinusmean * (value - mean);

                    // add weighted mean
                    double valueMagnitude = Math.Abs(value);
                    t += valueMagnitude;
                    u += valueMagnitude * index;

                    min = value < min || double.IsNaN(min) ? value : min;
                    max = value > max || double.IsNaN(max) ? value : max;
                }
            }
            // Example: |y| of 1 at x 10 and 3 at x 20 gives t = 4, u = 70 and a weighted average
            // of 17.5. When every valid value is zero, or there is no valid value, the average is
            // set to 0 instead of dividing.
            if (t <= double.Epsilon)
                u = 0;
            else
                u /= t;

            result.numberOfValues = (uint)n;
            result.mean = mean;
            result.RMS = Math.Sqrt(RMSSquared);
            // Sample variance divides by n − 1, so a single valid sample gives 0/0, which is NaN,
            // and the standard deviation is NaN too.
            result.variance = cit / (n - 1.0);
            result.standardDeviation = Math.Sqrt(result.variance);
            result.weightedAverage = u;
            result.minValue = min;
            result.maxValue = max;
            result.containsInf = containInf;
            result.containsNaN = containNaN;
            // numberOfValues and validValueNum both hold the count of finite samples.
            // fullSpectrumLength is not set here.
            result.validValueNum = (uint)n;
            result.xAxisRange = analysisRange;
            result.SetYAxisUnit(spec.yAxisUnit);
            result.SetXAxisUnit(spec.xAxisUnit, spec.ExcitationWavelengthRaman);
            result.analyzedView = InputData.AnalyzedView(options);
            result.TimeStamp = spec.TimeStamp;
            return result;
        }

        /// <summary>
        /// Example: if GetIndexAtX returns 2.3 and 7.0 for the range ends, the result spans 2.3 to
        /// 7.0 in NoUnit. DoAnalysis then reads these as sample indices, not x values.
        /// </summary>
        private static XAxisRange CalculateStartAndStopIndex(ITraceData spec, XAxisRange valueRange)
        {
            // block needed to cut down on array size, and limit the comparisons
            return new XAxisRange( spec.GetIndexAtX(valueRange.Low), spec.GetIndexAtX(valueRange.High), new NoUnit() );
        }      

        /// <summary>
        /// Skips the option type check and CheckInputData that Run performs. The trace properties
        /// come from the data set stored by SetInputData, not from analyzedTrace.
        /// </summary>
        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions StatisticsOptions)
        {
            StatisticsData result = DoAnalysis(analyzedTrace, StatisticsOptions);
            SetPropertiesOfAnalyzedTrace(result, _inputData, StatisticsOptions);
            return result;
        }
    }

    /// <summary>
    /// Statistics result. The attributes give each reported field a label and a unit kind: y unit
    /// for the value measures, x unit for the weighted average, no unit for counts and flags.
    /// validValueNum has no attribute.
    /// </summary>
    [AnalysisOutputClass("Statistics Analysis")]
    public class StatisticsData : AnalysisResultOfSpectrumXAxisRange
    {

        [AnalysisResultAttribute("Mean Value", Unit.unknownY)]
        public double mean;
        [AnalysisResultAttribute("Variance", Unit.noUnit)]
        public double variance;
        [AnalysisResultAttribute("Standard Deviation", Unit.unknownY)]
        public double standardDeviation;
        [AnalysisResultAttribute("Number of Values", Unit.noUnit)]
        public uint numberOfValues;
        [AnalysisResultAttribute("Weighted Average", Unit.unknownX)]
        public double weightedAverage;
        [AnalysisResultAttribute("Min Value", Unit.unknownY)]
        public double minValue;
        [AnalysisResultAttribute("Max Value", Unit.unknownY)]
        public double maxValue;
        [AnalysisResultAttribute("Root Mean Square", Unit.unknownY)]
        public double RMS;
        [AnalysisResultAttribute("Spectrum Length", Unit.noUnit, Debug = true)]
        public uint fullSpectrumLength;

        public uint validValueNum;

        [AnalysisResultAttribute("Data contains NaN", Unit.noUnit)]
        public bool containsNaN;
        [AnalysisResultAttribute("Data contains Infinite Values", Unit.noUnit)]
        public bool containsInf;

        public StatisticsData()
        {
            Description = "Statistics_Analysis_Results";
            ResetData();
        }

        /// <summary>
        /// Copies every statistics field, including both counts and both flags; the rest comes from
        /// the base copy constructor.
        /// </summary>
        public StatisticsData(StatisticsData other)
            : base(other)
        {
            mean = other.mean;
            variance = other.variance;
            standardDeviation = other.standardDeviation;
            numberOfValues = other.numberOfValues;
            weightedAverage = other.weightedAverage;
            minValue = other.minValue;
            maxValue = other.maxValue;
            RMS = other.RMS;
            fullSpectrumLength = other.fullSpectrumLength;
            validValueNum = other.validValueNum;
            containsNaN = other.containsNaN;
            containsInf = other.containsInf;
            analyzedView = other.analyzedView;
        }

        public override void Clear()
        {
            ResetData();
        }

        public override IAnalysisResult Clone()
        {
            return new StatisticsData(this);
        }

        /// <summary>
        /// Stores a copy of the unit without converting any value, so mean, min, max and the other
        /// measures keep their numbers whatever unit is set.
        /// </summary>
        public override void SetYAxisUnit(Unit newUnit)
        {
            _yAxisUnit = newUnit.Copy();
        }

        /// <summary>
        /// Only xAxisRange is converted, after the given excitation wavelength is saved into
        /// analyzedTrace for the conversion to use; weightedAverage keeps its number. If conversion
        /// fails, the range falls back to 0..0 wavenumbers while the unit still changes.
        /// </summary>
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
            if (xAxisUnit.Equals(newUnit))
            {
                return;
            }
            analyzedTrace.excitationWavelength = excitationWavelength;
            try
            {
                xAxisRange = newUnit.ConvertValueTo(xAxisRange, analyzedTrace.excitationWavelength);
            }
            catch (ConversionException)
            {
                xAxisRange = new XAxisRange(0,0,new Wavenumbers());
            }
            _xAxisUnit = newUnit;
        }

        /// <summary>
        /// Wraps each value with the unit current at export time: variance as NoUnit, the weighted
        /// average in the x unit, and the other measures in the y unit.
        /// </summary>
        public override DataTable GenerateTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("mean", typeof(PhysicalValue));
            table.Columns.Add("variance", typeof(PhysicalValue));
            table.Columns.Add("standardDeviation", typeof(PhysicalValue));
            table.Columns.Add("numberOfValues", typeof(int));
            table.Columns.Add("weightedAverage", typeof(PhysicalValue));
            table.Columns.Add("minValue", typeof(PhysicalValue));
            table.Columns.Add("maxValue", typeof(PhysicalValue));
            table.Columns.Add("RMS", typeof(PhysicalValue));
            table.Columns.Add("fullSpectrumLength", typeof(int));
            table.Columns.Add("validValueNum", typeof(int));
            table.Columns.Add("containsNaN", typeof(bool));
            table.Columns.Add("containsInf", typeof(bool));

            table.Columns.Add("IndexOfTraceAnalyzed", typeof(int));
            table.Columns.Add("TimeStamp", typeof(DateTime));
            table.Rows.Add(new PhysicalValue(mean, yAxisUnit), new PhysicalValue(variance, new NoUnit()), new PhysicalValue(standardDeviation, yAxisUnit), numberOfValues, new PhysicalValue(weightedAverage, xAxisUnit), new PhysicalValue(minValue, yAxisUnit), new PhysicalValue(maxValue, yAxisUnit), new PhysicalValue(RMS, yAxisUnit),
                fullSpectrumLength, validValueNum, containsNaN, containsInf, analyzedTrace.index, TimeStamp);

            return table;
        }

        /// <summary>
        /// Zeroes all numbers and flags, and restores wavenumber and milliwatt units with an empty
        /// range.
        /// </summary>
        private void ResetData()
        {
            mean = 0;
            variance = 0;
            standardDeviation = 0;
            numberOfValues = 0;
            weightedAverage = 0;
            minValue = 0;
            maxValue = 0;
            RMS = 0;
            fullSpectrumLength = 0;
            validValueNum = 0;
            containsNaN = false;
            containsInf = false;
            _xAxisUnit = new Wavenumbers();
            _yAxisUnit = new MilliWatt();
            xAxisRange = new XAxisRange(0,0,new Wavenumbers() );
        }
    }
}
