/*
 * Runs a curve fit on the displayed spectrum of a trace taken from the input data set, and returns
 * the fitted function and its fit statistics as a CurveFitData result. Run checks the options
 * type, picks the trace and its spectrum, and chooses a model. It lets the base class check the
 * data, then hands spectrum, model and options to DoAnalysis, which drives the injected
 * FunctionFit. SetInputData must be called before Run, and AutoSetup must be set before
 * InitializeAnalysisRange.
 */
using System;
using RalleLin.Data;
using RalleLin.MathFunctions;

namespace RalleLin.Analysis
{
    class CurveFitAnalyzer : TraceAnalyzerForAllModes
    {
        private IAutomaticTraceAnalysisSetup _autoSetup;
        /// <summary>
        /// Fitter used by every run of this instance; DoAnalysis sets its model function right
        /// before each fit.
        /// </summary>
        private FunctionFit _fit;

        public CurveFitAnalyzer(FunctionFit fit)
            : base(null)
        {
            _fit = fit;
        }

        public IAutomaticTraceAnalysisSetup AutoSetup
        {
            set
            {
                _autoSetup = value;
            }
            get
            {
                return _autoSetup;
            }
        }

        /// <summary>
        /// The options must be CurveFitAnalysisOptions, because any other type becomes null in the
        /// cast; the drawing settings of the new result are read from them.
        /// </summary>
        public static CurveFitData EmptyResult(IAnalysisOptions options)
        {
            CurveFitData result = new CurveFitData(options as CurveFitAnalysisOptions);
            return result;
        }

        public override bool IsValidInput(IAnalysisInputDataSet data,
            IAnalysisOptions options)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException("data", "Null data passed to CurveFitAnalyzer.IsValidInput.");
            }
            if (options == null)
            {
                throw new System.ArgumentNullException("options", "Null options passed to CurveFitAnalyzer.IsValidInput.");
            }
            var opt = options as CurveFitAnalysisOptions;
            if (opt == null)
            {
                throw new System.ArgumentException("Illegal options passed to CurveFitAnalyzer.IsValidInput");
            }

            // Only the displayed spectrum of the selected trace is tested, and the error message
            // from that check is dropped in favour of the pass or fail result.
            ITraceData tr = InputData.GetTraceToAnalyze(data, opt);
            string message;
            return IsValidInputSpectrum(GetSpectrumToAnalyze(tr), out message);
        }

        public override void SetInputData(IAnalysisInputDataSet data)
        {
            _inputData = data;
        }

        /// <summary>
        /// Passes options, trace and displayed range to the automatic setup and runs it; _autoSetup
        /// must have been assigned through AutoSetup first.
        /// </summary>
        public override void InitializeAnalysisRange(IAnalysisInputDataSet inputData, IAnalysisOptions options, DisplayRange? displayedRange, bool updateAnalysis)
        {
            ITraceData tr = InputData.GetTraceToAnalyze(inputData, options);
            ISpectrum spec = GetSpectrumToAnalyze(tr);
            _autoSetup.Options = options;
            _autoSetup.Data = tr;
            _autoSetup.DisplayedRange = displayedRange;
            _autoSetup.Run(updateAnalysis);
        }

        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            var opt = options as CurveFitAnalysisOptions;
            if (opt == null)
            {
                throw new System.ArgumentException("Illegal argument passed to CurveFitAnalyzer.Run");
            }
            // Reads the data set stored by SetInputData, so that call has to come before Run.
            ITraceData tr = InputData.GetTraceToAnalyze(_inputData, opt);
            ISpectrum spec = GetSpectrumToAnalyze(tr);
            IModelFunction model = GetModelFunction(opt);
            CheckInputData(spec);
            CurveFitData result = DoAnalysis(spec, model, opt);
            // Metadata and units are applied after DoAnalysis, so the units DoAnalysis copied from
            // the spectrum are replaced by those the trace reports.
            SetPropertiesOfAnalyzedTrace(result, _inputData, opt);
            result.SetXAxisUnit(tr.GetXAxisUnit(), spec.ExcitationWavelengthRaman);
            result.SetYAxisUnit(tr.GetYAxisUnit());
            result.analyzedView = InputData.AnalyzedView(options);
            result.Options = options;
            result.Analyzer = this;
            // Built from GetSpectrum, whereas the fit itself used the displayed spectrum.
            result.AnalyzedTraceData = TraceDataWithArray.CreateWithCopyOfSpectrum(tr.GetSpectrum());
            return result;
        }

        protected override bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage)
        {
            if (testedSpectrum == null)
            {
                errorMessage = Error_Trace_is_null;
                return false;
            }
            if (testedSpectrum.Length == 0)
            {
                errorMessage = Error_Trace_is_empty;
                return false;
            }
            // Only array-valued or min/max x axes pass; any other ValueFormat fails with the
            // unknown-format message.
            if ((testedSpectrum.xValueFormat == ValueFormat.Array) ||
                (testedSpectrum.xValueFormat == ValueFormat.MinMax))
            {
                // OK
            }
            else
            {
                errorMessage = Error_Trace_has_unknown_xAxisFormat;
                return false;
            }
            errorMessage = String.Empty;
            return true;
        }

        private ISpectrum GetSpectrumToAnalyze(ITraceData trace)
        {
            return trace.GetDisplayedSpectrum();
        }

        /// <summary>
        /// Without a model in the options, a ModelFunction_Polynomial built with argument 1 is
        /// fitted instead.
        /// </summary>
        static private IModelFunction GetModelFunction(CurveFitAnalysisOptions options)
        {
            if (options.ModelFunction != null)
            {
                return options.ModelFunction;
            }
            else
            {
                return new ModelFunction_Polynomial(1);
            }
        }

        /// <summary>
        /// Gets the x range from AnalysisRangeHelper and sets the model on _fit before DoFit, so
        /// the fit uses this call's model. The fit statistics are then copied into a fresh result,
        /// along with the fitted range, the spectrum's units and its time stamp.
        /// </summary>
        private CurveFitData DoAnalysis(ISpectrum spec, IModelFunction model, IAnalysisOptions options)
        {
            AnalysisRangeHelper helper = new AnalysisRangeHelper();
            XAxisRange wnrange = helper.GetAnalysisRange(spec, options);
            CurveFitData result = CurveFitAnalyzer.EmptyResult(options);

            _fit.SetModelFunction(model);
            FunctionFitResult fitResult = _fit.DoFit(spec, wnrange);

            result.Function = fitResult.Result;
            result.ResidualSumOfSquares = fitResult.ResidualSumOfSquares;
            result.RSquare = fitResult.RSquare;
            result.AdjustedRSquare = fitResult.AdjustedRSquare;
            result.residualDegreesOfFreedom = fitResult.residualDegreesOfFreedom;
            result.RootMeanSquareError = fitResult.RootMeanSquareError;
            result.xAxisRange = wnrange;           // override again with the actual fitted range
            result.SetYAxisUnit(spec.yAxisUnit);
            result.SetXAxisUnit(spec.xAxisUnit, spec.ExcitationWavelengthRaman);
            result.TimeStamp = spec.TimeStamp;
            return result;
        }

        /// <summary>
        /// Fits a given trace directly and skips the input checks and the metadata that Run adds;
        /// the hard cast throws InvalidCastException when options is not CurveFitAnalysisOptions.
        /// </summary>
        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
        {
            ISpectrum spec = GetSpectrumToAnalyze(analyzedTrace);
            CurveFitAnalysisOptions opt = (CurveFitAnalysisOptions)options;
            IModelFunction model = GetModelFunction(opt);
            return DoAnalysis(spec, model, opt);
        }
    }
}
