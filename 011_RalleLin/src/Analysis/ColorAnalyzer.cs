/*
 * Computes chromaticity coordinates and related color values from a visible emission spectrum. Run
 * validates the options, takes the trace from the input set stored by SetInputData, gets its
 * spectrum, and either divides the trace by a white standard first or analyzes it directly.
 * DoAnalysis converts spectra whose x axis is not in nanometers to nanometers in air, then passes
 * the data and a threshold to the library interface's GetColor. CreateResult derives the 1960 and
 * 1976 coordinates from the library's x, y, z, and the return code decides the error message.
 * AnalyzeTrace follows the same path for a given trace; InitializeAnalysisRange hands the work to
 * the AutoSetup object.
 */
using System;
using System.Linq;
using SelteTia;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Calculates Chromaticity Coordinates from a visible spectrum
    /// </summary>
    class ColorAnalyzer : TraceAnalyzerWithThreshold
    {
        #region Private Data Members
        /// <summary>
        /// Stays null until AutoSetup is assigned; InitializeAnalysisRange uses it without a check,
        /// so it must be set before that call.
        /// </summary>
        private IAutomaticTraceAnalysisSetup _autoSetup = null;
        
        #endregion Private Data Members

        #region Constructors

        public ColorAnalyzer(IAnalysisInterface libInterface)
            : base(libInterface)
        {
        }

        #endregion Constructors

        #region IAnalyzer Members

        /// <summary>
        /// Determines whether [is valid input] [the specified input].
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="options">The options.</param>
        /// <returns>
        ///   <c>true</c> if [is valid input] [the specified input]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            // Null data, null options or options of another type throw exceptions; only problems
            // with the spectrum itself lead to a false result.
            if (data == null)
            {
                throw new ArgumentNullException("data", "Null data passed to ColorAnalyzer.IsValidInput.");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options", "Null options passed to ColorAnalyzer.IsValidInput.");
            }
            if (options as ColorAnalysisOptions == null)
            {
                throw new ArgumentException("Illegal argument passed to ColorAnalyzer.IsValidInput");
            }

            // The message filled in by IsValidInputSpectrum is discarded; callers only receive the
            // boolean.
            string errorMessage = string.Empty;
            ITraceData tracedataToAnalyze = InputData.GetTraceToAnalyze(data, options);
            return IsValidInputSpectrum(GetSpectrumToAnalyze(tracedataToAnalyze), out errorMessage);
        }

        /// <summary>
        /// Sets the input data.
        /// </summary>
        /// <param name="input">The input.</param>
        public override void SetInputData(IAnalysisInputDataSet data)
        {
            // Run and UpdateThresholdValue read their trace from this stored set, so it has to be
            // set before either of them is called.
            _inputData = data;
        }
        /// <summary>
        /// Initializes Analytics the Range.
        /// </summary>
        /// <param name="inputData">The input Data.</param>
        /// <param name="options">The options.</param>
        /// <param name="i_displayedRange">The ranged displayed in the current Application.</param>
        /// <param name="updateAnalysis">if set to <c>true</c> [update analysis].</param>
        public override void InitializeAnalysisRange(IAnalysisInputDataSet inputData, IAnalysisOptions options, DisplayRange? displayedRange, bool updateAnalysis)
        {
            ITraceData tracedata = InputData.GetTraceToAnalyze(inputData, options);
            ISpectrum spectrumToAnalyze = this.GetSpectrumToAnalyze(tracedata);
            // All three properties of the shared setup object are assigned before its Run, so
            // values left from an earlier call are replaced.
            _autoSetup.Options = options;
            _autoSetup.Data = tracedata;
            _autoSetup.DisplayedRange = displayedRange;
            _autoSetup.Run(updateAnalysis);
        }
        
        /// <summary>
        /// Gets or sets the automatic setup.
        /// </summary>
        /// <value>
        /// The automatic setup.
        /// </value>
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
        
        /// <summary>
        /// Runs the analysis with specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns>
        /// An analysis result.
        /// </returns>
        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            ColorAnalysisOptions colorOptions = options as ColorAnalysisOptions;
            if (colorOptions == null)
            {
                throw new ArgumentException("Illegal argument passed to ColorAnalyzer.Run", "options");
            }
            ValidateOptions(colorOptions);

            ITraceData tracedataToAnalyze = InputData.GetTraceToAnalyze(_inputData, options);

            ISpectrum spectrumToAnalyze = GetSpectrumToAnalyze(tracedataToAnalyze);
            CheckInputData(spectrumToAnalyze);

            ColorData result = null;

            ITraceData whiteStandardSpectrum = colorOptions.WhiteStandardSpectrum;
           
            // A white standard that is null or empty is treated as absent. When one is present,
            // the whole trace rather than the extracted spectrum is passed on, because the
            // division works on trace data.
            if (whiteStandardSpectrum != null
                && !whiteStandardSpectrum.IsEmpty())
            {
                        result = DoAnalysis(tracedataToAnalyze, whiteStandardSpectrum, 
                                            tracedataToAnalyze.GetYAxisUnit(),
                                            colorOptions);
            }
            else
            {
                result = DoAnalysis(spectrumToAnalyze, tracedataToAnalyze.GetYAxisUnit(), colorOptions);
            }

            // The result is linked back to the options and to this analyzer, and receives a trace
            // built from the analyzed spectrum.
            SetPropertiesOfAnalyzedTrace(result, this._inputData, colorOptions);
            result.Options = options;
            result.Analyzer = this;
            result.AnalyzedTraceData = Data.TraceDataWithArray.CreateWithCopyOfSpectrum(tracedataToAnalyze.GetSpectrum());

            return result;
        }

        /// <summary>
        /// Do the color analysis with the displayed range of the user interface
        /// </summary>
        /// <param name="spectrumToAnalyze">The spectrum to analyze.</param>        
        private ColorData DoAnalysis(ISpectrum spectrumToAnalyze, Unit yAxisUnit, ColorAnalysisOptions colorOptions)
        {
            ColorData result = null;
            if (XAxisUnitInNanoMeters(spectrumToAnalyze))
            {
                result = DoAnalysis_SpectrumInNanoMeters(spectrumToAnalyze, yAxisUnit, colorOptions);
            }
            else
            {
                result = DoAnalysis_SpectrumInFrequencySpace(spectrumToAnalyze, yAxisUnit, colorOptions);
            }
            return result;
        }

        /// <summary>
        /// The trace is divided by the white standard through TraceMath, with the x range cut to
        /// where both traces overlap and acquisition settings ignored. The quotient then takes the
        /// y-axis unit of the analyzed trace before the nanometer/frequency dispatch runs on it.
        /// </summary>
        private ColorData DoAnalysis(ITraceData spectrumToAnalyze, ITraceData whiteStandardSpectrum, Unit yAxisUnit, ColorAnalysisOptions colorOptions)
        {
            var division = new TraceMath.Division(spectrumToAnalyze, whiteStandardSpectrum);
            var settings = new TraceMath.TraceMathSettings(null, DisplayView.Spectrum);
            settings.XAxisRangeOption = TraceMath.TraceMathExtrapolation.CutToIntersection;
            settings.IgnoreAcquisitionSettings = true;
            ITrace TraceWhiteReferenced = division.DoOperation(settings) as ITrace;
            ISpectrum refSpectrum = TraceWhiteReferenced.Spectrum;
            refSpectrum.yAxisUnit = spectrumToAnalyze.yAxisUnit;
            return DoAnalysis(refSpectrum, yAxisUnit, colorOptions);
        }

        /// <summary>
        /// Updates the threshold value.
        /// </summary>
        /// <param name="options">The options.</param>
        public void UpdateThresholdValue(IAnalysisOptions options)
        {
            var tracedataToAnalyze = InputData.GetTraceToAnalyze(_inputData, options);
            var spectrumToAnalyze = GetSpectrumToAnalyze(tracedataToAnalyze);

            Threshold.GetValue(spectrumToAnalyze, tracedataToAnalyze.GetYAxisUnit(), options);            
        }
        #endregion IAnalyzer Members

        internal override AnalysisInputHelper CreateDataHelper()
        {
            return new SpectrumTraceAnalysisHelper();
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure sets the message: null, not an
        /// emission spectrum, no points, uncalibrated y unit, illegal x unit, x format other than
        /// Array or MinMax, and finally the visible range.
        /// </summary>
        protected override bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage)
        {
            if (testedSpectrum == null)
            {
                errorMessage = Error_Trace_is_null;
                return false;
            }
            if (testedSpectrum.Type != SpectrumType.EmissionSpectrum)
            {
                errorMessage = Error_Trace_not_measured;
                return false;
            }

            if (testedSpectrum.Length <= 0)
            {
                errorMessage = Error_Trace_is_empty;
                return false;
            }

            if (!UnitProperties.IsCalibratedUnit(testedSpectrum.yAxisUnit))
            {
                errorMessage = "Analyzed spectrum does not have a calibrated y-axis unit.";
                return false;
            }

            if(!UnitProperties.IsLegalSpectrumXaxisUnit(testedSpectrum.xAxisUnit))
            {
                errorMessage = "Analyzed spectrum does not have a legal x-axis unit";
                return false;
            }

            if (testedSpectrum.xValueFormat != ValueFormat.Array && testedSpectrum.xValueFormat != ValueFormat.MinMax)
            {
                errorMessage = Error_Trace_has_unknown_xAxisFormat;
                return false;
            }
            // The x range is converted to nanometers in air, using the Raman excitation wavelength
            // for units that depend on it. This lets the coverage test below work for any legal x
            // unit.
            var xAxisRange = new XAxisRange(testedSpectrum);
            var xAxisRangeNanometer = new NanometersAir().ConvertValueTo(xAxisRange, testedSpectrum.ExcitationWavelengthRaman);
            // The limits use strict comparisons with 381 and 699 nm to accept spectra reaching 380
            // and 700 nm despite rounding. Example: a spectrum from 380 to 700 nm passes, one from
            // 385 to 700 nm fails.
            if (!(xAxisRangeNanometer.Low < 381.0) || !(xAxisRangeNanometer.High > 699.0)) // Spectrum should cover the range from 380nm ... 700 nm
            {
                errorMessage = "Analyzed spectrum does not cover the entire visible range.";
                return false;
            }

            // A spectrum that passes every check gets an empty message.
            errorMessage = string.Empty;
            return true;
        }

        private ISpectrum GetSpectrumToAnalyze(ITraceData trace)
        {
            return trace.GetSpectrum().Clone();            
        }

        private static bool XAxisUnitInNanoMeters(ISpectrum spec)
        {

            // Only these two units count. A spectrum in vacuum nanometers is passed to the library
            // without conversion to air.
            return (spec.xAxisUnit == Unit.nmVac) || (spec.xAxisUnit == Unit.nmAir);
        }

        private ColorData DoAnalysis_SpectrumInNanoMeters(ISpectrum spectrumToAnalyze, Unit displayedYAxisUnitOfSpectrum, ColorAnalysisOptions options)
        {
            // The threshold is derived from the spectrum and the displayed y-axis unit, and the
            // library ignores points below it.
            double threshold = Threshold.GetValue(spectrumToAnalyze, displayedYAxisUnitOfSpectrum, options);
            
            // The library needs a Data.SpectrumBase; the as cast yields null for any other
            // ISpectrum type.
            Data.SpectrumBase dataSpectrum = spectrumToAnalyze as Data.SpectrumBase;
            
            var ftsLibResult = _libInterface.GetColor(dataSpectrum.ViewData(), threshold);
                        
            ColorData result = CreateResult(ftsLibResult);            
            result.TimeStamp = spectrumToAnalyze.TimeStamp;

            CheckLibraryReturnCode(ftsLibResult, result);

            return result;
        }

        private ColorData DoAnalysis_SpectrumInFrequencySpace(ISpectrum spectrumToAnalyze, Unit displayedYAxisUnitOfSpectrum, ColorAnalysisOptions options)
        {
            // The threshold is still computed from the original spectrum in its own x unit, while
            // the library receives the converted spectrum.
            var TraceConvertedToNanoMeter = CreateTempSpectrumInWavelengthSpace(spectrumToAnalyze);
            double threshold = Threshold.GetValue(spectrumToAnalyze, displayedYAxisUnitOfSpectrum, options);

            Data.SpectrumBase dataSpectrum = TraceConvertedToNanoMeter;
            var ftsLibResult = _libInterface.GetColor(dataSpectrum.ViewData(), threshold);

            ColorData result = CreateResult(ftsLibResult);
            result.TimeStamp = spectrumToAnalyze.TimeStamp;
            CheckLibraryReturnCode(ftsLibResult, result);

            return result;
        }

        /// <summary>
        /// Return code 0 clears the message. A nonzero code copies the library's message only when
        /// it is non-empty, and otherwise leaves ErrorMessage as it was.
        /// </summary>
        private static void CheckLibraryReturnCode(ColorAnalysisResult ftsLibResult, ColorData result)
        {
            if (ftsLibResult.ReturnCode == 0)
            {
                result.ErrorMessage = string.Empty;
            }
            else if (!string.IsNullOrEmpty(ftsLibResult.ErrorMessage))
            {
                result.ErrorMessage = ftsLibResult.ErrorMessage;
            }
        }

        /// <summary>
        /// ConvertTo is applied to the clone, so spec itself is never passed to it.
        /// </summary>
        private static Data.SpectrumBase CreateTempSpectrumInWavelengthSpace(ISpectrum spec)
        {
            Data.SpectrumBase tempSpectrum = spec.Clone() as Data.SpectrumBase;
            tempSpectrum.ConvertTo(Unit.nmAir);            
            return tempSpectrum;
        }

        /// <summary>
        /// Only the threshold parameter is looked at; options without a threshold pass unchanged.
        /// </summary>
        private static void ValidateOptions(ColorAnalysisOptions options)
        {
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.Threshold, out PhysicalValue th))
            {
                if (Double.IsInfinity(th.value) || Double.IsNaN(th.value))
                {
                    th.value = -1;
                }
            }
        }

        /// <summary>
        /// Converts the library's x, y, z into the other coordinate sets, each w being 1 minus u
        /// and v. Example with x = y = z = 1/3: the 1960 denominator -2x+12y+3 is 6.333, giving u =
        /// 0.2105, v = 0.3158, w = 0.4737. The 1976 denominator 3z+15y+x is also 6.333, giving u´ =
        /// 0.2105, v´ = 0.4737, w´ = 0.3158. Main wavelength, purity and color temperature are
        /// copied unchanged.
        /// </summary>
        private static ColorData CreateResult(ColorAnalysisResult wrapperResult)
        {
            ColorData colResult = new ColorData();
            colResult.CIE1932_x = wrapperResult.x;
            colResult.CIE1932_y = wrapperResult.y;
            colResult.CIE1932_z = wrapperResult.z;

            colResult.CIE1960_u = 4.0 * wrapperResult.x / ((-2.0) * wrapperResult.x + 12.0 * wrapperResult.y + 3.0);
            colResult.CIE1960_v = 6.0 * wrapperResult.y / ((-2.0) * wrapperResult.x + 12.0 * wrapperResult.y + 3.0);
            colResult.CIE1960_w = 1.0 - (colResult.CIE1960_v + colResult.CIE1960_u);

            colResult.CIE1976_u = 4.0 * wrapperResult.x / (3.0 * wrapperResult.z + 15.0 * wrapperResult.y + wrapperResult.x);
            colResult.CIE1976_v = 9.0 * wrapperResult.y / (3.0 * wrapperResult.z + 15.0 * wrapperResult.y + wrapperResult.x);
            colResult.CIE1976_w = 1.0 - (colResult.CIE1976_v + colResult.CIE1976_u);

            colResult.mainWavelength_nm = wrapperResult.mainWavelength;
            colResult.colorPurity = wrapperResult.colorPurity;
            colResult.correlatedColorTemperature = wrapperResult.correlatedColorTemperature;            

            return colResult;
        }

        #region IAnalyzer Members


        /// <summary>
        /// Follows the same white-standard branching as Run, but skips option validation, the input
        /// check and the assignment of options, analyzer and trace properties to the result.
        /// colorOptions is null when options is of another type.
        /// </summary>
        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
        {
            ISpectrum specToAnalyze = GetSpectrumToAnalyze(analyzedTrace);
            
            ColorAnalysisOptions colorOptions = options as ColorAnalysisOptions;
            ITraceData whiteStandardSpectrum = colorOptions.WhiteStandardSpectrum;

            if (whiteStandardSpectrum == null || whiteStandardSpectrum.IsEmpty())
            {
                return DoAnalysis(specToAnalyze, analyzedTrace.GetYAxisUnit(), colorOptions);
            }
            else
            {
                return DoAnalysis(analyzedTrace, whiteStandardSpectrum, analyzedTrace.GetYAxisUnit(), colorOptions);
            }            
        }

        #endregion
    }

}
