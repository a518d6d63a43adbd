/*
 * Base for analyzers that work on one trace of an input data set. Derived classes supply the input
 * helper, validation and analysis. This base creates the helper on first use of InputData and
 * builds shared steps on it. These steps copy the selected trace's index, axis, colour, units,
 * range, excitation wavelength and resolution into a result. They also turn a failed validation
 * into an ArgumentException and read the displayed spectrum's units.
 */
using System;
using RalleLin.Data;
using Unit = RalleLin.Unit;
using SelteTia;


namespace RalleLin.Analysis
{
    abstract class TraceAnalyzer : IAnalyzer
    {
        /// <summary>
        /// Library interface passed in at construction and used by derived analyzers for their
        /// calculations.
        /// </summary>
        protected IAnalysisInterface _libInterface;
        protected IAnalysisInputDataSet _inputData;

        protected TraceAnalyzer(IAnalysisInterface libInterface)
        {
            _libInterface = libInterface;
        }

        AnalysisInputHelper _inputDataHelper;
        /// <summary>
        /// Created by CreateDataHelper on the first read unless a helper was set earlier; the
        /// setter replaces it for all later calls.
        /// </summary>
        internal AnalysisInputHelper InputData
        {
            get
            {
                if (_inputDataHelper == null)
                    _inputDataHelper = CreateDataHelper();
                return _inputDataHelper;
            }
            set { _inputDataHelper = value; }
        }

        protected int LengthOfGeneratedSpectrum
        {
            // 2 to the power 14, that is 16384.
            get { return (int)Math.Pow(2, 14); }
        }
        internal abstract AnalysisInputHelper CreateDataHelper();
        public abstract bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options);
        public abstract void SetInputData(IAnalysisInputDataSet data);

        /// <summary>
        /// Convenience overload: no displayed range, and the analysis is updated.
        /// </summary>
        public void InitializeAnalysisRange(IAnalysisInputDataSet inputData, IAnalysisOptions options)
        {
            InitializeAnalysisRange(inputData, options, null, true);
        }

        /// <summary>
        /// Does nothing here; analyzers that need a starting range override it.
        /// </summary>
        public virtual void InitializeAnalysisRange(IAnalysisInputDataSet inputData, IAnalysisOptions options, DisplayRange? displayedRange, bool updateAnalysis)
        {

        }

        protected const string Error_Trace_is_null = "Analyzed Trace is null.";
        protected const string Error_Trace_is_empty = "Analyzed Trace is empty.";
        protected const string Error_Trace_not_measured = "Analyzed Trace is not a measured spectrum.";
        protected const string Error_Trace_has_no_xAxisData = "Analyzed Trace has no x-axis data.";
        protected const string Error_Trace_has_unknown_xAxisFormat = "Analyzed Trace is in unknown x-axis format.";


        public abstract IAnalysisResult Run(IAnalysisOptions options);

        /// <summary>
        /// The excitation wavelength is read only when the trace data is a TraceDataWithArray
        /// holding a spectrum; otherwise it is 0. Resolution is left unchanged for wavelength meter
        /// and coherence length results.
        /// </summary>
        public virtual void SetPropertiesOfAnalyzedTrace(AnalysisDataOfSingleTrace result, IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            uint index = InputData.GetIndexOfTraceToAnalyze(data, options);
            ITrace trace = InputData.GetTraceCollection(data, options).GetTrace((int)index);

            result.analyzedTrace.index = index;
            result.analyzedTrace.axis = trace.Axis;
            result.analyzedTrace.color = trace.Color;
            result.analyzedTrace.xAxisUnit = trace.data.GetXAxisUnit();
            result.analyzedTrace.yAxisUnit = trace.data.GetYAxisUnit();
            result.analyzedTrace.xAxisRange = new XAxisRange(trace.data.XMin, trace.data.XMax, trace.data.GetXAxisUnit());
            TraceDataWithArray newSpectrumTrace = trace.data as TraceDataWithArray;
            if (newSpectrumTrace != null && newSpectrumTrace.GetSpectrum() != null)
            {
                result.analyzedTrace.excitationWavelength = newSpectrumTrace.GetSpectrum().ExcitationWavelengthRaman;
            }
            else
            {
                result.analyzedTrace.excitationWavelength = 0;
            }

            if (!((result is WavelengthMeterData) || (result is CoherenceLengthData)))
                result.analyzedTrace.resolution = trace.Spectrum.Resolution;
        }

        /// <summary>
        /// Turns a false result from IsValidInputSpectrum into an ArgumentException carrying that
        /// method's message.
        /// </summary>
        protected virtual void CheckInputData(ISpectrum spectrum)
        {
            string errorMessage = string.Empty;
            if (!IsValidInputSpectrum(spectrum, out errorMessage))
            {
                throw new ArgumentException(errorMessage );
            }
        }

        /// <summary>
        /// Uses the selected trace's displayed spectrum, so the result takes the units the trace is
        /// shown in.
        /// </summary>
        public virtual void SetToDisplayedUnitsOfAnalyzedTrace(IAnalysisResult result, IAnalysisInputDataSet data, IAnalysisOptions analysisOptions)
        {
            uint index = InputData.GetIndexOfTraceToAnalyze(data, analysisOptions);
            ISpectrum trace = InputData.GetTraceCollection(data, analysisOptions).GetTrace(index).data.GetDisplayedSpectrum();
            result.SetXAxisUnit(trace.xAxisUnit, trace.ExcitationWavelengthRaman);
            result.SetYAxisUnit(trace.yAxisUnit);
        }

        public ISpectrum GetDisplayedSpectrum(IAnalysisResult result, IAnalysisInputDataSet data, IAnalysisOptions analysisOptions)
        {
            uint index = InputData.GetIndexOfTraceToAnalyze(data, analysisOptions);
            return InputData.GetTraceCollection(data, analysisOptions).GetTrace(index).data.GetDisplayedSpectrum();
        }

        public virtual Tuple<Unit, Unit> GetDisplayedUnitsOfAnalyzedTrace(IAnalysisResult result, IAnalysisInputDataSet data, IAnalysisOptions analysisOptions)
        {
            uint index = InputData.GetIndexOfTraceToAnalyze(data, analysisOptions);
            ISpectrum trace = InputData.GetTraceCollection(data, analysisOptions).GetTrace(index).data.GetDisplayedSpectrum();
            return new Tuple<Unit, Unit>(trace.xAxisUnit, trace.yAxisUnit);
        }

        // did not move this into a helper, because some of it is state for the analyzer
        public abstract IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options);

        protected abstract bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage);
    }

    /// <summary>
    /// Unlike it says in the name, this class does not work for all modes.
    /// </summary>
    abstract class TraceAnalyzerForAllModes : TraceAnalyzer
    {
        protected TraceAnalyzerForAllModes(IAnalysisInterface libInterface)
            : base(libInterface)
        {
        }


        /// <summary>
        /// Every derived analyzer gets a DualViewAnalysisHelper as its input helper.
        /// </summary>
        internal override AnalysisInputHelper CreateDataHelper()
        {
            return new DualViewAnalysisHelper();
        }

    }
}
