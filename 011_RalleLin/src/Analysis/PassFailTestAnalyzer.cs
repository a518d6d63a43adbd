/*
 * Runs the pass/fail test on a spectrum trace: it finds the smallest and largest finite y value
 * inside the analysis x range and compares them with the YMin and YMax limits. Run takes the trace
 * from the input set stored by SetInputData, checks it and calls DoAnalysis. It then sets units
 * and attaches the options, the analyzer and the spectrum to the result, while AnalyzeTrace calls
 * DoAnalysis alone. The minimum is tested against the first option set and the maximum against the
 * second. If the options give an empty range, an assigned AutoSetup is run once to fill it;
 * otherwise an exception is thrown.
 */
using System;
using System.Linq;
using SelteTia;
using RalleLin.Data;
using RalleLin;

namespace RalleLin.Analysis
{
    internal class PassFailTestAnalyzer : TraceAnalyzer
    {
        // Members: 
        private IAnalysisRangeHelper _rangeHelper;
        /// <summary>
        /// This field may be null. In that case DoAnalysis cannot recover an empty range, and
        /// InitializeAnalysisRange needs it to be set.
        /// </summary>
        private IAutomaticTraceAnalysisSetup _autoSetup;

        // Constuctor:
        public PassFailTestAnalyzer(IAnalysisInterface libInterface) : base(libInterface)
        {
            _rangeHelper = new AnalysisRangeHelper();
        }

        // Method:
        public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            // Null or wrongly typed arguments throw, while a bad spectrum only returns false and
            // its error message is dropped.
            if (data == null) { throw new ArgumentNullException("data", "Null data passed to PassFailAnalyzer.IsValidInput."); }
            if (options == null) { throw new ArgumentNullException("options", "Null options passed to PassFailAnalyzer.IsValidInput."); }
            if (!(options is PassFailTestAnalysisOptions)) { throw new ArgumentException("Illegal options passed to PassFailAnalyzer.IsValidInput"); }

            ITraceData trace = InputData.GetTraceToAnalyze(data, options);
            string errorMessage = string.Empty;
            return IsValidInputSpectrum(this.GetSpectrumToAnalyze(trace), out errorMessage);
        }

        // Properties: 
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

        // Initialisation:
        public override void SetInputData(IAnalysisInputDataSet data)
        {
            _inputData = data;
        }

        public override void InitializeAnalysisRange(IAnalysisInputDataSet inputData, IAnalysisOptions options, DisplayRange? displayedRange, bool updateAnalysis)
        {
            ITraceData inputTrace = InputData.GetTraceToAnalyze(inputData, options);
            ISpectrum spectrumToAnalyze = GetSpectrumToAnalyze(inputTrace);
            // AutoSetup must be assigned before this call; it receives the options, the trace and
            // the displayed range, and then runs.
            _autoSetup.Options = options;
            _autoSetup.Data = inputTrace;
            _autoSetup.DisplayedRange = displayedRange; 
            _autoSetup.Run(updateAnalysis);
        }

        private XAxisRange SetupValidAnalysisRange(ISpectrum spectrumToAnalyze, XAxisRange initialRange, ref IAnalysisOptions options)
        {
            // Full x extent of the spectrum.
            XAxisRange validRange = new XAxisRange(spectrumToAnalyze);

            //update the start/stop wl before any analysis is performed
            if (validRange.Contains(initialRange, spectrumToAnalyze.ExcitationWavelengthRaman))
            {
                // A contained but empty range throws, and a contained non-empty one returns the
                // full extent without touching the options.
                if (initialRange.IsEmpty)
                    throw new ArgumentException("The analysis range is empty.");

                return validRange;
            }

            // A range that lies outside the spectrum is replaced by the full extent, which is
            // written back into the options.
            this.SaveRangeToOptions(ref options, validRange, spectrumToAnalyze.ExcitationWavelengthRaman);
            return validRange;
        }

        /// <summary>
        /// Changes the parameter dictionary of the given options object in place.
        /// </summary>
        private void SaveRangeToOptions(ref IAnalysisOptions options, XAxisRange newRange, double excitationWavelength)
        {
            //Note that options have already set the x-axis unit for the parameters. 
            options.Parameters[FTSAnalysisOptions.XMin] = newRange.LowValue();
            options.Parameters[FTSAnalysisOptions.XMax] = newRange.HighValue();

            // The excitation wavelength is stored in vacuum nanometres next to the range.
            options.Parameters[FTSAnalysisOptions.ExcitationWavelength] = new PhysicalValue(excitationWavelength, Unit.nmVac);
        }


        // Analysis
        public IAnalysisResult Run( IAnalysisOptions options1, IAnalysisOptions options2)
        {
            // The trace comes from the input set given to SetInputData, so that call must come
            // first.
            ITraceData trace = InputData.GetTraceToAnalyze(_inputData, options1);
            ISpectrum spec = GetSpectrumToAnalyze(trace);

            //return an invalid result object if the input spectrum is bad. 
            CheckInputData(spec);

            PassFailTestData peaksResult = DoAnalysis(trace, options1, options2);
            this.SetPropertiesOfAnalyzedTrace(peaksResult, _inputData, options1);

            peaksResult.SetXAxisUnit(trace.GetXAxisUnit(), trace.ExcitationWavelengthRaman);
            peaksResult.SetYAxisUnit(trace.GetYAxisUnit());

            //store analysis options and a copy of the analyzed trace
            peaksResult.Options = options1;
            peaksResult.Analyzer = this;
            peaksResult.AnalyzedTraceData = TraceDataWithArray.CreateWithCopyOfSpectrum(spec);

            return peaksResult;
        }

        /// <summary>
        /// With one set of options, its limits are tested on both the minimum and the maximum.
        /// </summary>
        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            return Run(options, options);
        }

        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
        {
            // Skips the input check, the unit setup and the attaching of options, analyzer and
            // spectrum that Run does.
            return DoAnalysis(analyzedTrace, options, options);
        }

        internal override AnalysisInputHelper CreateDataHelper()
        {
            return new SpectrumTraceAnalysisHelper();
        }


        // Private:
        #region Private Methods: For Validation
        protected override bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage)
        {
            // Checks run in a fixed order and the first failure sets the message: null, empty, not
            // an emission spectrum, then x values in neither Array nor MinMax format.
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

            if (testedSpectrum.Type != SpectrumType.EmissionSpectrum)
            {
                errorMessage = Error_Trace_not_measured;
                return false;
            }

            if (!(testedSpectrum.xValueFormat == ValueFormat.Array || testedSpectrum.xValueFormat == ValueFormat.MinMax))
            {
                errorMessage = Error_Trace_has_unknown_xAxisFormat;
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }
        #endregion

        #region Private Methods: Range Manipulation
        private ISpectrum GetSpectrumToAnalyze(ITraceData trace)
        {
            return trace.GetSpectrum();
        }

        private XAxisRange GetRangeForAnalysis(ISpectrum spectrumToAnalyze, IAnalysisOptions options)
        {

            // Uses the RangeHelper property, and an empty result falls back to
            // SetupValidAnalysisRange.
            XAxisRange range = RangeHelper.GetAnalysisRange(spectrumToAnalyze, options);

            if (range.IsEmpty)
                return this.SetupValidAnalysisRange(spectrumToAnalyze, range, ref options);

            return range;
        }
        #endregion

        #region Private Methods: Analysis Code

        private PassFailTestData DoAnalysis(ITraceData spectrumToAnalyze, IAnalysisOptions options1, IAnalysisOptions options2)
        {
            // A local helper is used here, separate from the RangeHelper property.
            AnalysisRangeHelper rangeHelper = new AnalysisRangeHelper();

            XAxisRange analysisRange = rangeHelper.GetAnalysisRange(spectrumToAnalyze, options1);

            if (analysisRange.IsEmpty)
            {
                // An assigned AutoSetup is run once without updating the analysis, and then the
                // range is read again from options1.
                if (_autoSetup != null)
                {
                    _autoSetup.Options = options1;
                    _autoSetup.Run(false);
                    analysisRange = rangeHelper.GetAnalysisRange(spectrumToAnalyze, options1);
                }
                if (analysisRange.IsEmpty)
                {
                    throw new ArgumentException("The analyzed range is empty.");
                }
            }
            // Maps the x value range onto spectrum indices.
            XAxisRange indexRangeForAnalysis = CalculateStartAndStopIndex(spectrumToAnalyze, analysisRange);

            PassFailTestData result = new PassFailTestData();

            // Determine the minimum and maximum valid values within the analysis range
            int startidx = (int)Math.Ceiling(indexRangeForAnalysis.Low);
            // Both bounds round up. With low 2.3 and high 7.8, the first value is read at 2.3 and
            // then indices 3 to 7, with the high index itself excluded. A whole low such as 2.0
            // reads index 2 twice, which does not change a minimum or maximum.
            int endidx = (int)Math.Ceiling(indexRangeForAnalysis.High);
            // Both extremes start from the value at the fractional low index. That value takes
            // part only if it is finite; otherwise the extremes start empty.
            double firstValue = spectrumToAnalyze.GetValueAtIndex(indexRangeForAnalysis.Low);
            // Finiteness is judged after a cast to float, so a double too large for float, such as
            // 1e300, becomes infinity and is skipped.
            bool firstIsFinite = !(float.IsNaN((float)firstValue) || float.IsInfinity((float)firstValue));
            double minValue = firstIsFinite ? firstValue : double.PositiveInfinity;
            double maxValue = firstIsFinite ? firstValue : double.NegativeInfinity;
            // If no value is finite, minValue stays +∞ and maxValue stays −∞, so MinMin and MaxMax
            // come out true and the other two false.
            for (int i = startidx; i < endidx; i++)
            {
                double spectrumValue = spectrumToAnalyze.GetValueAtIndex(i);
                if (!(float.IsNaN((float)spectrumValue) || float.IsInfinity((float)spectrumValue)))
                { 
                    minValue = ((spectrumValue < minValue) ? spectrumValue : minValue);
                    maxValue = ((spectrumValue > maxValue) ? spectrumValue : maxValue);
                }
            }
            // The comparisons are strict. With YMin -1000, YMax 1000, a minimum of 5 and a maximum
            // of 2000, the first three tests pass and MaxMax fails; a value equal to a limit
            // fails.
            result.MinMinYTestPassed = minValue > options1.Parameters[FTSAnalysisOptions.YMin].value;
            result.MaxMinYTestPassed = minValue < options1.Parameters[FTSAnalysisOptions.YMax].value;
            result.MinMaxYTestPassed = maxValue > options2.Parameters[FTSAnalysisOptions.YMin].value;
            result.MaxMaxYTestPassed = maxValue < options2.Parameters[FTSAnalysisOptions.YMax].value;
              
            // The result stores the x value range, not the index range.
            result.xAxisRange = analysisRange;
            result.SetYAxisUnit(spectrumToAnalyze.yAxisUnit);
            result.SetXAxisUnit(spectrumToAnalyze.xAxisUnit, spectrumToAnalyze.ExcitationWavelengthRaman);
            result.analyzedView = InputData.AnalyzedView(options1);
            result.TimeStamp = spectrumToAnalyze.TimeStamp;
            return result;

        }

        private static XAxisRange CalculateStartAndStopIndex(ITraceData spec, XAxisRange valueRange)
        {
            // Both index bounds are tagged with pixel units.
            return new XAxisRange(spec.GetIndexAtX(valueRange.Low), spec.GetIndexAtX(valueRange.High), Unit.pixels);
        }
        #endregion
    }
}
