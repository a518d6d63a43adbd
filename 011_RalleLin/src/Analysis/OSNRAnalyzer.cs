using System;
using RalleLin.Data;
using SelteTia;

namespace RalleLin.Analysis
{
    class OSNRAnalyzer : TraceAnalyzerWithThreshold
    {
        private PeakTrackData _peakTrackData;

        public OSNRAnalyzer( IAnalysisInterface libInterface) : base(libInterface)
        {
        }
        #region TraceAnalyzer member functions
        /// <summary>
        /// Checks whether the data is valid for the functionality of this class.
        /// From the given data the spectrum that is supposed to be analyzed is just cloned.
        /// </summary>
        /// <param name="data">The data which is tried to check</param>
        /// <param name="options">The options to use</param>
        /// <returns>Returns true is the given data is valid, false otherwise.</returns>
        public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            if (data == null)
                throw new ArgumentNullException("data", "Null data passed to OSNRAnalyzer.IsValidInput.");
            if (options == null)
                throw new ArgumentNullException("options", "Null options passed to OSNRAnalyzer.IsValidInput.");
            PeakTrackAnalysisOptions OSNROptions = options as PeakTrackAnalysisOptions;
            if (OSNROptions == null)
                throw new ArgumentException("Illegal argument passed to OSNRAnalyzer.IsValidInput");
            string errorMessage = string.Empty;
            var trace = InputData.GetTraceToAnalyze(data, OSNROptions);
            var spec =  GetSpectrumToAnalyze(trace);
            return IsValidInputSpectrum(spec, out errorMessage);
        }

        public override void SetInputData(IAnalysisInputDataSet data)
        {
            _inputData = data;
        }

        /// <summary>
        /// Cares about all the necessary steps to actually run the analysis. Takes all the given data an carriers out all the needed actions in the order they need to be carried out.
        /// </summary>
        /// <param name="options">The options to use</param>
        /// <returns>Returns the ananlysis results.</returns>
        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            PeakTrackAnalysisOptions OSNROptions = options as PeakTrackAnalysisOptions;
            if (OSNROptions == null)
                throw new ArgumentException("Illegal argument passed to OSNRAnalyzer.Run");
            // SetPeakTrackResult must be called before Run; the peak positions come from that
            // data.
            if (_peakTrackData == null)
                throw new ArgumentException("Illegal set up of OSNR analyzer, no peak-track data has been specified.");

            ITraceData trace = InputData.GetTraceToAnalyze(_inputData, OSNROptions);
            ISpectrum spec = GetSpectrumToAnalyze(trace);
            CheckInputData(spec);

            OSNRData result = DoAnalysis(spec, OSNROptions);
            result.SetXAxisUnit(trace.GetXAxisUnit(), trace.ExcitationWavelengthRaman);
            result.Options = options;
            result.Analyzer = this;
            // The analysed trace is stored as a copy of its spectrum, so later changes to the live
            // trace do not alter the result.
            result.AnalyzedTraceData = Data.TraceDataWithArray.CreateWithCopyOfSpectrum(trace.GetSpectrum());
            SetPropertiesOfAnalyzedTrace(result, _inputData, OSNROptions);
            return result;
        }

        /// <summary>
        /// Takes the results of the PeakTrackAnalysis as data for further OSNR analysis.
        /// </summary>
        /// <param name="data"></param>
        public void SetPeakTrackResult(PeakTrackData data)
        {
            _peakTrackData = data;
        }

        /// <summary>
        /// Converts the specified analysis result into the displayed y-axis unit of the analyzed trace.
        /// Does not do any work (for safety)
        /// </summary>
        /// <param name="result"></param>
        /// <param name="data"></param>
        /// <param name="analysisOptions"></param>
        public override void SetToDisplayedUnitsOfAnalyzedTrace(IAnalysisResult result, IAnalysisInputDataSet data, IAnalysisOptions analysisOptions)
        {
        }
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
            if(testedSpectrum.xValueFormat != ValueFormat.Array && testedSpectrum.xValueFormat != ValueFormat.MinMax)
            {
                errorMessage = Error_Trace_has_unknown_xAxisFormat;
                return false;
            }

            if (testedSpectrum.Type != SpectrumType.EmissionSpectrum)
            {
                errorMessage = Error_Trace_not_measured;
                return false;
            }

            //For OSNR, the yAxisUnit must be calibrated
            if (!UnitProperties.IsCalibratedUnit(testedSpectrum.yAxisUnit))
            {
                errorMessage = "Analyzed spectrum does not have a calibrated y-axis unit.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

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
                Unit newYUnit = UnitConversions.GetNormalizedEquivalent(traceWithArray.GetSpectrum().yAxisUnit);
                // Set the unit to display (but which is not a calibrated unit yAxisUnit)
                // So the spectrum preserves the information about its x-axis unit, but will be displayed in the same unit as the trace (e.g. dB instead of dBm)
                newYUnit.ConvertSpectrumTo(spec);
                return spec;
            }
            else
                return traceWithArray.GetSpectrum().Clone();

        }

        private OSNRData DoAnalysis(ISpectrum spec, IAnalysisOptions options)
        {
            var helper = new AnalysisRangeHelper();
            // The range only fills xAxisRange on the result; it does not limit what the library
            // analyses.
            var range = helper.GetAnalysisRange(spec, options);

            OSNRData result = new OSNRData(_peakTrackData);
            result.SetXAxisUnit(spec.xAxisUnit, spec.ExcitationWavelengthRaman);
            // The value 0.10 is passed to the library together with the peak positions from the
            // peak-track data.
            result.Br = 0.10;

            SpectrumBase sb = spec as SpectrumBase;
            var analysisResult = _libInterface.OSNR(sb.ViewData(), result.Position, result.Br);

            //SelteTia.OperationError
            if (analysisResult.ReturnCode == (int)FTSFlag.ParameterError)
            {
                result.Number = 0;
                result.ErrorMessage = "Error in Analysis Setup.";
            }
            else if (analysisResult.ReturnCode == (int)FTSFlag.Failure)
            {
                result.Number = 0;
                result.ErrorMessage = "OSNR Analysis Failed.";
            }
            else if (analysisResult.ReturnCode == (int)FTSFlag.DataError)
            {
                result.Number = 0;
                result.ErrorMessage = "OSNR Analysis Failed, Error in Data.";
            }
            else
            {
                result.ErrorMessage = string.Empty;
                CopyResult(result, analysisResult);
            }

            result.TimeStamp = spec.TimeStamp;
            result.xAxisRange = range;

            return result;
        }

        private static XAxisRange GetXAxisRange(ISpectrum spec, IAnalysisOptions options)
        {
            PhysicalValue valueStart;
            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.XMin, out valueStart))
                valueStart = new PhysicalValue(spec.XMin, spec.xAxisUnit);

            PhysicalValue valueEnd;
            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.XMax, out valueEnd))
                valueEnd = new PhysicalValue(spec.XMax, spec.xAxisUnit);

            // Limits in a different unit are converted to the spectrum's x unit. If a conversion
            // fails, the spectrum's own edge is used instead.
            if (!valueStart.unit.Equals(spec.xAxisUnit))
            {
                try
                {
                    valueStart = spec.xAxisUnit.ConvertValueTo(valueStart, spec.ExcitationWavelengthRaman);
                }
                catch (Exception) { valueStart = new PhysicalValue(spec.XMin, spec.xAxisUnit); };
            }

            if (!valueEnd.unit.Equals(spec.xAxisUnit))
            {
                try
                {
                    valueEnd = spec.xAxisUnit.ConvertValueTo(valueEnd, spec.ExcitationWavelengthRaman);
                }
                catch (Exception) { valueEnd = new PhysicalValue(spec.XMax, spec.xAxisUnit); };
            }

            return new XAxisRange(valueStart.value, valueEnd.value, spec.xAxisUnit);
        }

        private static XAxisRange CalculateStartAndStopIndex(ISpectrum spec, XAxisRange valueRange)
        {
            // Indices are returned as a range with a dimensionless unit, so they should not be
            // read as x values.
            double Start = spec.GetIndexAtX(valueRange.Low);
            double Stop = spec.GetIndexAtX(valueRange.High);
            return new XAxisRange(Start, Stop, Unit.noUnit);
        }

        private static void CopyResult(OSNRData destination, OSNRAnalysisResult source)
        {
            // The loop count is the destination's Number, taken from the peak-track data, not the
            // library's result length. Noise positions and levels are stored in pairs, left at 2i
            // and right at 2i+1; channel 3 fills slots 6 and 7.
            for (int i = 0; i < destination.Number; ++i)
            {
                destination.Noise_dBm[i] = source.data[i].Noise;
                destination.Power_dBm[i] = source.data[i].Power;
                destination.OSNR_dB[i] = source.data[i].OSNR;

                destination.NA_Pos[2 * i] = source.data[i].NoisePositionLeft;
                destination.NA_Pos[2 * i + 1] = source.data[i].NoisePositionRight;
                destination.NA_Level[2 * i] = source.data[i].NoiseLevelLeft;
                destination.NA_Level[2 * i + 1] = source.data[i].NoiseLevelRight;
            }
        }
        #endregion TraceAnalyzer member functions

        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
        {
            var spectrum = GetSpectrumToAnalyze(analyzedTrace);
            var result = DoAnalysis(spectrum, options);
            return result;
        }
    }
}
