/*
 * Finds spectral valleys by preparing a spectrum from the selected trace and passing it to the
 * ValleyTrack routine of the library interface, then copying the returned records into a
 * ValleyTrackData result. Run and CreateDataHelper pick their trace through the data set stored by
 * SetInputData, so that call must come first. AutoSetup must be set before
 * InitializeAnalysisRange. Run converts the result into the trace's own axis units and attaches
 * the options and analyzer. AnalyzeTrace returns the DoAnalysis output directly, in the units of
 * the prepared spectrum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelteTia;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    internal class ValleyTrackAnalyzer : TraceAnalyzerWithThreshold
    {
        public ValleyTrackAnalyzer(IAnalysisInterface libInterface)
            : base(libInterface)
        {
        }

        /// <summary>
        /// Throws for null arguments or for options of another type. Otherwise it returns whether
        /// the chosen trace yields a spectrum that passes IsValidInputSpectrum. The trace is taken
        /// from the data argument, not from the stored data set.
        /// </summary>
        public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "Null data passed to ValleyTrackAnalyzer.IsValidInput.");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options", "Null options passed to ValleyTrackAnalyzer.IsValidInput.");
            }
            if (!(options is ValleyTrackAnalysisOptions))
            {
                throw new ArgumentException("Illegal argument passed to ValleyTrackAnalyzer.IsValidInput");
            }
            string message = string.Empty;
            ITraceData trace = InputData.GetTraceToAnalyze(data, options);
            return IsValidInputSpectrum(GetSpectrumToAnalyze(trace), out message);
        }

        #region Public properties

        /// <summary>
        /// InitializeAnalysisRange fills this helper with options, trace and displayed range before
        /// running it. It starts as null.
        /// </summary>
        public IAutomaticTraceAnalysisSetup AutoSetup
        {
            get
            {
                return _autoSetup;
            }
            set
            {
                _autoSetup = value;
            }
        }

        #endregion
        #region Private fields

        private IAutomaticTraceAnalysisSetup _autoSetup = null;

        #endregion

        public override void InitializeAnalysisRange(IAnalysisInputDataSet inputData, IAnalysisOptions options, DisplayRange? displayedRange, bool updateAnalysis)
        {
            ITraceData trace = InputData.GetTraceToAnalyze(inputData, options);
            // The returned spectrum is discarded. The call is made only for the checks that
            // building the spectrum performs, before the auto setup runs.
            GetSpectrumToAnalyze(trace);						// Check validity
            _autoSetup.Options = options;
            _autoSetup.Data = trace;
            _autoSetup.DisplayedRange = displayedRange;
            _autoSetup.Run(updateAnalysis);
        }

        public override void SetInputData(IAnalysisInputDataSet data)
        {
            // Run and CreateDataHelper read this stored set.
            _inputData = data;
        }

        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            // A missing options object or one of the wrong type ends the run with an
            // ArgumentException before any data is read.
            ValleyTrackAnalysisOptions valleyTrackOptions = options as ValleyTrackAnalysisOptions;
            if (valleyTrackOptions == null)
            {
                throw new ArgumentException("Illegal argument passed to ValleyTrackAnalyzer.Run");
            }

            ITraceData trace = InputData.GetTraceToAnalyze(_inputData, valleyTrackOptions);
            ISpectrum analyzedSpectrum = GetSpectrumToAnalyze(trace);
            // The prepared spectrum is checked before the native call.
            CheckInputData(analyzedSpectrum);
            // DoAnalysis labels the result with the units of the prepared spectrum. These can
            // differ from the trace's own units when the display is normalized.
            ValleyTrackData analysisResult = DoAnalysis(analyzedSpectrum, trace.GetYAxisUnit(), valleyTrackOptions);
            SetPropertiesOfAnalyzedTrace(analysisResult, _inputData, valleyTrackOptions);
            // Switching units on ValleyTrackData converts the stored locations and levels into the
            // trace's units. The x conversion reads analyzedTrace.excitationWavelength, and it
            // runs after SetPropertiesOfAnalyzedTrace has received the result.
            analysisResult.SetXAxisUnit(trace.GetXAxisUnit(), trace.ExcitationWavelengthRaman);
            analysisResult.SetYAxisUnit(trace.GetYAxisUnit());
            analysisResult.Options = options;
            analysisResult.Analyzer = this;
            // Keeps GetSpectrum of the trace rather than the prepared spectrum that was handed to
            // the native routine.
            analysisResult.AnalyzedTraceData = TraceDataWithArray.CreateWithCopyOfSpectrum(trace.GetSpectrum());
            return analysisResult;
        }

        /// <summary>
        /// Chooses the helper by the display view of the stored data. RawSpectrum gets
        /// RawSpectrumTraceAnalysisHelper. Spectrum, any other view, or no data set yet all get
        /// SpectrumTraceAnalysisHelper.
        /// </summary>
        internal override AnalysisInputHelper CreateDataHelper()
        {
            if (_inputData != null)
            {
                // Acquired data
                if (_inputData.settings.DisplayView == DisplayView.Spectrum)
                {
                    return new SpectrumTraceAnalysisHelper();
                }
                else if (_inputData.settings.DisplayView == DisplayView.RawSpectrum)
                {
                    return new RawSpectrumTraceAnalysisHelper();
                }
            }
            return new SpectrumTraceAnalysisHelper();
        }

        /// <summary>
        /// Checks null, then zero length, then the x format, which must be Array or MinMax. The
        /// first failure sets errorMessage and returns false, and success sets it to an empty
        /// string.
        /// </summary>
        protected override bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage)
        {
            if (testedSpectrum == null)
            {
                errorMessage = Error_Trace_is_null;
                return false;
            }

            // Is the spectrum not empty?
            if (testedSpectrum.Length == 0)
            {
                errorMessage = Error_Trace_is_empty;
                return false;
            }

            // Is it in Value/List format?
            if (testedSpectrum.xValueFormat != ValueFormat.Array && testedSpectrum.xValueFormat != ValueFormat.MinMax)
            {
                errorMessage = Error_Trace_has_unknown_xAxisFormat;
                return false;
            }

            errorMessage = String.Empty;
            return true;
        }

        /// <summary>
        /// Builds the spectrum the native routine works on. A trace that is not TraceDataWithArray
        /// is treated as TraceDataFunction and sampled at LengthOfGeneratedSpectrum points.
        /// </summary>
        private ISpectrum GetSpectrumToAnalyze(ITraceData trace)
        {
            TraceDataWithArray tvd = trace as TraceDataWithArray;
            TraceDataFunction tdf = trace as TraceDataFunction;
            if (tvd == null)
            {
                return tdf.GenerateSpectrum(LengthOfGeneratedSpectrum);
            }
            else
            {
                ISpectrum displaySpec = tvd.GetDisplayedSpectrum();
                // When the displayed y unit is normalized, the stored spectrum is cloned and
                // converted into the displayed x unit and into the normalized equivalent of its
                // own y unit. The analysis then runs on normalized values. Otherwise an
                // unconverted clone is used.
                if (displaySpec.yAxisUnit.IsNormalized())
                {
                    ISpectrum s = tvd.GetSpectrum().Clone();
                    displaySpec.xAxisUnit.ConvertSpectrumTo(s);
                    Unit unit = UnitConversions.GetNormalizedEquivalent(tvd.GetSpectrum().yAxisUnit);
                    unit.ConvertSpectrumTo(s);
                    return s;
                }
                else
                {
                    return tvd.GetSpectrum().Clone();
                }
            }
        }

        /// <summary>
        /// Falls back to the value 3 with a dBUnit when the options hold no MinStrength entry. The
        /// value goes to the native call and is stored as minPeakHeight_dB.
        /// </summary>
        private static PhysicalValue GetMinStrength(ValleyTrackAnalysisOptions options)
        {
            PhysicalValue s;
            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.MinStrength, out s))
            {
                s.value = 3;
                s.unit = new dBUnit();
            }
            return s;
        }

        /// <summary>
        /// The analysis range arrives as x values and is turned into sample indices for the native
        /// call, while the result keeps the x-value range. The threshold is computed against the
        /// displayed y unit through Threshold, which supplies a default AnalysisThreshold if none
        /// was set.
        /// </summary>
        private ValleyTrackData DoAnalysis(ISpectrum spectrumToAnalyze, Unit displayedYAxisUnitOfSpectrum, ValleyTrackAnalysisOptions options)
        {
            AnalysisRangeHelper helper = new AnalysisRangeHelper();
            XAxisRange valueRange = helper.GetAnalysisRange(spectrumToAnalyze, options);

            XAxisRange searchRange = CalculateStartAndStopIndex(spectrumToAnalyze, valueRange);
            int MaxNumberOfPeaks = GetMaxValleyNum(options);
            double threshold = Threshold.GetValue(spectrumToAnalyze, displayedYAxisUnitOfSpectrum, options);
            PhysicalValue minStrength = GetMinStrength(options);

            ValleyTrackData data = new ValleyTrackData();
            data.SetYAxisUnit(spectrumToAnalyze.yAxisUnit);
            data.SetXAxisUnit(spectrumToAnalyze.xAxisUnit, spectrumToAnalyze.ExcitationWavelengthRaman);
            SpectrumBase internalSpectrum = spectrumToAnalyze as SpectrumBase;
            // Precondition: the spectrum is a SpectrumBase, whose ViewData is sent to the native
            // routine. The index range is cast to int, so 12.0 and 480.0 become start 12 and stop
            // 480.
            ValleyTrackAnalysisResult ret = _libInterface.ValleyTrack(internalSpectrum.ViewData(), threshold, minStrength.value,
                (int)searchRange.Low, (int)searchRange.High, MaxNumberOfPeaks);
            CopyResult(data, ret);
            // The result records the threshold and minimum strength actually used, including the 3
            // dB fallback.
            data.threshold = threshold;
            data.minPeakHeight_dB = minStrength.value;
            data.TimeStamp = spectrumToAnalyze.TimeStamp;
            data.xAxisRange = valueRange;
            return data;
        }

        /// <summary>
        /// Maps the x-value range to sample indices with GetIndexAtX. The returned XAxisRange
        /// therefore carries indices and uses Unit.noUnit.
        /// </summary>
        private static XAxisRange CalculateStartAndStopIndex(ISpectrum spec, XAxisRange valueRange)
        {
            return new XAxisRange(spec.GetIndexAtX(valueRange.Low), spec.GetIndexAtX(valueRange.High), Unit.noUnit);
        }

        /// <summary>
        /// Determines the maximum Valley number to find.
        /// </summary>
        /// <param name="options">Analysis options of this run.</param>
        /// <returns>Maximum valley number to find.</returns>
        private static int GetMaxValleyNum(IAnalysisOptions options)
        {
            PhysicalValue value;
            // Clamps to the range 1 to MaxAllowedNumber before truncating. For example, 20 stays
            // 20, 0 or a negative value becomes 1, 5000 becomes 2048 and 2.7 becomes 2. With no
            // entry the cap itself, 2048, is used.
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.MaxNumber, out value))
            {
                return (int)Math.Max(1, Math.Min(value.value, ValleyTrackAnalysisOptions.MaxAllowedNumber));
            }
            else
            {
                return ValleyTrackAnalysisOptions.MaxAllowedNumber;
            }
        }

        /// <summary>
        /// Converts native result to ValleyTrackData.
        /// </summary>
        /// <param name="destination">Result converted from native result.</param>
        /// <param name="source">Native result from the algorithm of the dll.</param>
        private static void CopyResult(ValleyTrackData destination, ValleyTrackAnalysisResult source)
        {
            // Number is set before AllocateSize so the arrays match the native count, and with 0
            // valleys the loop does nothing. Width, LeftPt and RightPt are inherited arrays, not
            // among those that ValleyTrackData.AllocateSize resizes itself.
            destination.Number = source.Number;
            destination.AllocateSize(source.Number);

            for (int i = 0; i < source.Number; i++)
            {
                destination.minimumLocation[i] = source.data[i].minimumLocation;
                destination.minimumLevel[i] = source.data[i].minimumLevel;
                destination.centroidLocation[i] = source.data[i].centroidLocation;
                destination.centroidLevel[i] = source.data[i].centroidLevel;
                destination.baselineLevel[i] = source.data[i].baselineLevel;
                destination.leftBaselinePoint[i] = source.data[i].leftBaselinePoint;
                destination.rightBaselinePoint[i] = source.data[i].rightBaselinePoint;
                destination.leftBaselineLevel[i] = source.data[i].leftBaselineLevel;
                destination.rightBaselineLevel[i] = source.data[i].rightBaselineLevel;
                destination.Width[i] = source.data[i].Width;
                destination.depth[i] = source.data[i].depth;
                destination.depth_dB[i] = source.data[i].depth_dB;
                destination.halfWidth[i] = source.data[i].halfWidth;

                destination.LeftPt[i] = source.data[i].LeftPt;
                destination.RightPt[i] = source.data[i].RightPt;
                destination.LeftPt_3dB[i] = source.data[i].LeftPt_3dB;
                destination.RightPt_3dB[i] = source.data[i].RightPt_3dB;
            }
        }

        /// <summary>
        /// Applies the analysis to an <c>ITraceData</c> object.
        /// </summary>
        /// <param name="analyzedTrace">Trace to analyze</param>
        /// <param name="ValleyTrackOptions">Analysis options.</param>
        /// <returns>Result of the analysis.</returns>
        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions ValleyTrackOptions)
        {
            // Unlike Run, this casts the options directly, so another option type raises
            // InvalidCastException. The result keeps the prepared spectrum's units and has no
            // options, analyzer or trace data attached.
            ISpectrum spectrumToAnalyze = GetSpectrumToAnalyze(analyzedTrace);
            return DoAnalysis(spectrumToAnalyze, analyzedTrace.GetYAxisUnit(), (ValleyTrackAnalysisOptions)ValleyTrackOptions);
        }
    }
}
