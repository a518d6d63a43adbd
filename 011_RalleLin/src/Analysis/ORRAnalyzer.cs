/*
 * Runs ORR analysis on one trace. It picks the trace from the input data set, turns it into a
 * spectrum, checks that spectrum, hands its data to the library's ORR call and wraps the outcome
 * in an ORRData result. Run reads the input set stored by SetInputData, so that call must come
 * first; IsValidInput and AnalyzeTrace take their data as arguments. Run validates, analyzes, sets
 * axis units and trace properties, then checks acquisition settings last. AnalyzeTrace only
 * converts and analyzes.
 */
using System;
using System.Linq;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    class ORRAnalyzer : TraceAnalyzer
    {
        private IAutomaticTraceAnalysisSetup _autoSetup;

        public ORRAnalyzer(IAnalysisInterface libInterface) : base(libInterface)
        {
        }

        /// <summary>
        /// Throws on null data, null options, or options that are not ORRAnalysisOptions. Otherwise
        /// it builds the same spectrum Run would and reports whether it passes
        /// IsValidInputSpectrum, discarding the error text.
        /// </summary>
        public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            if (data == null)
                throw new ArgumentNullException("data", "Null data passed to ORRAnalyzer.IsValidInput.");
            if (options == null)
                throw new ArgumentNullException("options", "Null options passed to ORRAnalyzer.IsValidInput.");
            if (!(options is ORRAnalysisOptions))
                throw new ArgumentException("Illegal argument passed to ORRAnalyzer.IsValidInput");
            string errorMessage = string.Empty;
            var trace = InputData.GetTraceToAnalyze(data, options);
            var spec = GetSpectrumToAnalyze(trace);
            return IsValidInputSpectrum(spec, out errorMessage);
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
        /// CheckAcquistionSettings runs after DoAnalysis, so a message it sets replaces whatever
        /// error text the analysis left in the result.
        /// </summary>
        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            ORRAnalysisOptions ORROptions = options as ORRAnalysisOptions;
            if (ORROptions == null)
                throw new ArgumentException("Illegal argument passed to ORRAnalyzer.Run");

            ITraceData trace = InputData.GetTraceToAnalyze(_inputData, ORROptions);
            ISpectrum spec = GetSpectrumToAnalyze(trace);

            CheckInputData(spec);

            ORRData result = DoAnalysis(spec, trace.GetYAxisUnit(), ORROptions);
            result.SetXAxisUnit(trace.GetXAxisUnit(), trace.ExcitationWavelengthRaman);

            SetPropertiesOfAnalyzedTrace(result, _inputData, ORROptions);

            CheckAcquistionSettings(spec, result);
            return result;
        }

        /// <summary>
        /// Applies only to FTSpectrum inputs; other spectra leave the result untouched. The general
        /// checks do not return, so each failing one overwrites ErrorMessage and the last failing
        /// check wins: with 4 averages and zero fill 1 the message ends as "Not Zero Fill 2".
        /// Inside the series branches a failed resolution check sets its message and returns before
        /// sensitivity is checked, and these messages replace any general one.
        /// </summary>
        private static void CheckAcquistionSettings(ISpectrum spectrumToAnalyze, ORRData result)
        {
            var spec = spectrumToAnalyze as FTSpectrum;
            if (spec == null) return;
            if (spec.AverageNum != 5U) result.ErrorMessage = "Not 5 Averages";
            if (spec.Apodization != ApodizationType.Hann) result.ErrorMessage = "Not Hann Apodization";
            if (spec.ZeroFillFactor != 2) result.ErrorMessage = "Not Zero Fill 2";
            if (spec.InstrumentSeries == "OSA20X")
            {
                if ((int)spec.ResolutionMode != 1) { result.ErrorMessage = "Not High Resolution"; return; }
                if ((int)spec.SensitivityMode != 1) { result.ErrorMessage = "Not Low Sensitivity"; return; }
            }
            else if (spec.InstrumentSeries == "OSA30X")
            {
                if ((int)spec.ResolutionMode != 3) { result.ErrorMessage = "Not High Resolution"; return; }
                if ((int)spec.SensitivityMode != 2) result.ErrorMessage = "Not Low Sensitivity";
            }
        }

        /// <summary>
        /// The raw spectrum view gets the raw helper. The spectrum view, any other view and a
        /// missing input set all get the spectrum helper.
        /// </summary>
        internal override AnalysisInputHelper CreateDataHelper()
        {
            if (_inputData != null)
            {
                if (_inputData.settings.DisplayView == DisplayView.Spectrum)
                    return new SpectrumTraceAnalysisHelper();
                else if (_inputData.settings.DisplayView == DisplayView.RawSpectrum)
                    return new RawSpectrumTraceAnalysisHelper();
            }
            return new SpectrumTraceAnalysisHelper();
        }

        /// <summary>
        /// Checks run in order and the first failure sets errorMessage and returns false: null,
        /// zero length, an x-axis neither Array nor MinMax, a non-emission spectrum, an
        /// uncalibrated y unit, then a normalized one. Passing all of them yields true with an
        /// empty message.
        /// </summary>
        protected override bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage)
        {
            //Source-Spectrum null or empty?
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

            //Source-Spectrum have sampled xAxis?
            if (testedSpectrum.xValueFormat != ValueFormat.Array && testedSpectrum.xValueFormat != ValueFormat.MinMax)
            {
                errorMessage = Error_Trace_has_unknown_xAxisFormat;
                return false;
            }

            if (testedSpectrum.Type != SpectrumType.EmissionSpectrum)
            {
                errorMessage = Error_Trace_not_measured;
                return false;
            }

            //For ORR, the yAxisUnit must be calibrated
            if (!UnitProperties.IsCalibratedUnit(testedSpectrum.yAxisUnit))
            {
                errorMessage = "Analyzed spectrum does not have a calibrated y-axis unit.";
                return false;
            }

            if (UnitProperties.IsNormalizedUnit(testedSpectrum.yAxisUnit))
            {
                errorMessage = "Absolute y-axis unit is needed for ORR";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }
        /// <summary>
        /// Returns a spectrum the caller may change. A trace without a sample array is treated as a
        /// function trace and sampled at LengthOfGeneratedSpectrum points. For array traces the
        /// stored spectrum is cloned. When the displayed y unit is normalized, the clone is
        /// converted to the displayed x unit and to the normalized equivalent of the stored y unit,
        /// matching the trace's displayed scale.
        /// </summary>
        private ISpectrum GetSpectrumToAnalyze(ITraceData trace)
        {
            var traceWithArray = trace as TraceDataWithArray;
            if (traceWithArray == null)
            {
                TraceDataFunction traceWithFunction = trace as TraceDataFunction;
                return traceWithFunction.GenerateSpectrum(LengthOfGeneratedSpectrum);
            }

            if (traceWithArray.GetDisplayedSpectrum().yAxisUnit.IsNormalized())
            {
                ISpectrum spec = traceWithArray.GetSpectrum().Clone(); // Copy, otherwise we'd modify the UnitProvider spectrum
                traceWithArray.GetDisplayedSpectrum().xAxisUnit.ConvertSpectrumTo(spec); // spec has x-unit of stored data
                Unit newYUnit =  UnitConversions.GetNormalizedEquivalent(traceWithArray.GetSpectrum().yAxisUnit);
                // Set the unit to display (but which is not a calibrated unit yAxisUnit)
                // So the spectrum preserves the information about its x-axis unit, but will be displayed in the same unit as the trace (e.g. dB instead of dBm)
                newYUnit.ConvertSpectrumTo(spec);
                return spec;
            }
            else
                return traceWithArray.GetSpectrum().Clone();

        }

        /// <summary>
        /// Uses the minimum strength option when present and falls back to 3 dB otherwise.
        /// </summary>
        private static PhysicalValue GetMinStrength(ORRAnalysisOptions options)
        {
            PhysicalValue minStrength;
            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.MinStrength, out minStrength))
            {
                minStrength.value = 3;
                minStrength.unit = new dBUnit();
            }
            return minStrength;
        }

        /// <summary>
        /// Any return code other than the three error flags counts as success and is copied. On an
        /// error the result's lists stay empty. TimeStamp, Distances and StartDistance are filled
        /// in every case, so the result always records the inputs sent to the library.
        /// </summary>
        private ORRData DoAnalysis(ISpectrum spectrumToAnalyze, Unit displayedYAxisUnitOfSpectrum, IAnalysisOptions options)
        {
            var result = new ORRData();
            SpectrumBase spec = spectrumToAnalyze as SpectrumBase;
            
            float startDistance = 2;  //Start searching at 2 m
            // Passed unchanged to the library and later copied into the result as doubles.
            float[] Distances = new float[] { 2.5e-2f, 100e-3f, 800e-3f, 1f};


            var analysisResult = _libInterface.ORR(spec.ViewData(), startDistance, Distances);

            //SelteTia.OperationError
            if (analysisResult.ReturnCode == (int)FTSFlag.ParameterError)
            {
                result.ErrorMessage = "Error in Analysis Setup.";
            }
            else if (analysisResult.ReturnCode == (int)FTSFlag.Failure)
            {
                result.ErrorMessage = "ORR Analysis Failed.";
            }
            else if (analysisResult.ReturnCode == (int)FTSFlag.DataError)
            {
                result.ErrorMessage = "ORR Analysis Failed, Error in Data.";
            }
            else
            {
                result.ErrorMessage = string.Empty;
                CopyResult(result, analysisResult);
            }

            result.TimeStamp = spec.TimeStamp;

            result.Distances = Distances.Select(d => (double)d).ToList();
            result.StartDistance = startDistance;

            return result;
        }
        /// <summary>
        /// Levels is cleared before copying, but plot lines and points are appended to what the
        /// destination already holds; a fresh ORRData from DoAnalysis starts with all three empty.
        /// </summary>
        private static void CopyResult(ORRData destination, ORRAnalysisResult source)
        {
            destination.Levels.Clear();
            for (int i = 0; i < source.Levels.Length; ++i)
            {
                destination.Levels.Add((double)source.Levels[i]);
            }
            foreach (var plotline in source.Plotlines)
            {
                destination.Plotlines.Add(
                    new ORRData.ORRLine { Start = plotline.start, Stop = plotline.stop, Intensity = plotline.intensity }

                    );
            }
            foreach (var plotpoint in source.Plotpoints)
            {
                destination.Plotpoints.Add(new ORRData.ORRPoint { x = plotpoint.x, y = plotpoint.y });
            }
        }
        #region TraceAnalyzer member functions
        /// <summary>
        /// Unlike Run, this skips input validation, axis unit setup, trace properties and the
        /// acquisition checks.
        /// </summary>
        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions ORROptions)
        {
            var spectrumToAnalyze = GetSpectrumToAnalyze(analyzedTrace);
            var result = DoAnalysis(spectrumToAnalyze, analyzedTrace.GetYAxisUnit(), ORROptions);
            return result;
        }
        #endregion TraceAnalyzer member functions
    }
}
