/*
 * Computes the total optical power of one trace over an x-axis range. Run and AnalyzeTrace both
 * clone the selected trace's spectrum and pass it to DoAnalysis. DoAnalysis resolves the range:
 * when the configured one is empty, it either stores the full spectrum range in the options or
 * throws. IntegrateSpectrum clips that range to the spectrum and passes the spectrum's view data
 * and float bounds to the library's OpticalPower. The returned code selects either a NaN power
 * with an error message or the integrated value, and the outcome fills a PowerData. PowerData
 * holds the power in its y unit with clipping and diagnostic fields, and can be copied, cleared,
 * converted to another power unit and exported as a one-row DataTable.
 */
using System;
using System.Linq;
using RalleLin.Data;
using SelteTia;
using System.Data;


namespace RalleLin.Analysis
{
    /// <summary>
    /// The owner must assign AutoSetup before calling InitializeAnalysisRange, which uses it
    /// without a null check. Run reads the data set stored by SetInputData.
    /// </summary>
    class PowerAnalyzer : TraceAnalyzer
    {
        /// <summary>
        /// Starts as a plain AnalysisRangeHelper. GetRangeForAnalysis reads it through RangeHelper,
        /// so a replacement assigned there changes how the range is read from the options.
        /// </summary>
        IAnalysisRangeHelper _rangeHelper;
        /// <summary>
        /// The constructor leaves this null, and only InitializeAnalysisRange reads it.
        /// </summary>
        IAutomaticTraceAnalysisSetup _autoSetup;

        public PowerAnalyzer(IAnalysisInterface libInterface)
            : base(libInterface)
        {
            _rangeHelper = new AnalysisRangeHelper();
        }

        /// <summary>
        /// Null arguments and the wrong options type throw. A spectrum that fails the content
        /// checks only returns false, and the message from IsValidInputSpectrum is dropped here.
        /// </summary>
        public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            if (data == null)
                throw new ArgumentNullException("data", "Null data passed to PowerAnalyzer.IsValidInput.");
            if (options == null)
                throw new ArgumentNullException("options", "Null options passed to PowerAnalyzer.IsValidInput.");
            // Any options type other than PowerAnalysisOptions is an argument error rather than a
            // false result.
            if (!(options is PowerAnalysisOptions))
                throw new ArgumentException("Illegal options passed to PowerAnalyzer.IsValidInput");


            // Validation runs on a clone of the selected trace's spectrum, the same object kind
            // that Run analyzes.
            ITraceData analyzedTrace = InputData.GetTraceToAnalyze( data, options );
            string tmp = string.Empty;
            return IsValidInputSpectrum( GetSpectrumToAnalyze( analyzedTrace ), out tmp );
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

        public override void SetInputData(IAnalysisInputDataSet data )
        {
            _inputData = data;
        }

        /// <summary>
        /// Passes the options, the selected trace and the displayed range to the automatic setup,
        /// then runs it with updateAnalysis unchanged.
        /// </summary>
        public override void InitializeAnalysisRange(IAnalysisInputDataSet inputData, IAnalysisOptions options, DisplayRange? displayedRange, bool updateAnalysis)
        {
            ITraceData analyzedTrace = InputData.GetTraceToAnalyze(inputData, options);
            var spectrum = GetSpectrumToAnalyze(analyzedTrace);

            _autoSetup.Options = options;
            _autoSetup.Data = analyzedTrace;
            _autoSetup.DisplayedRange = displayedRange;
            _autoSetup.Run(updateAnalysis);
        }

        /// <summary>
        /// Called only when the helper returned an empty range. If the full spectrum range does not
        /// contain that range, the full range is written into options.Parameters and returned. If
        /// it does contain it, the empty range is an ArgumentException. The Parameters writes go
        /// into the same options object the caller holds.
        /// </summary>
        private XAxisRange SetupValidAnalysisRange(ISpectrum spectrumToAnalyze, XAxisRange initialRange, ref IAnalysisOptions options)
        {
            XAxisRange newRange = new XAxisRange(spectrumToAnalyze);

            // do range check
            if (!newRange.Contains(initialRange, spectrumToAnalyze.ExcitationWavelengthRaman))
            {
                SaveRangeToOptions(ref options, newRange, spectrumToAnalyze.ExcitationWavelengthRaman);
            }
            else if ( initialRange.IsEmpty )
            {
                throw new ArgumentException("The analysis range is empty." );
            }

            return newRange;
        }

        /// <summary>
        /// Stores the range as XMin/XMax physical values and the Raman excitation wavelength in
        /// vacuum nanometres, so later reads of these options get the full range instead of an
        /// empty one.
        /// </summary>
        private void SaveRangeToOptions(ref IAnalysisOptions options, XAxisRange newRange, double excitationWavelength)
        {
            options.Parameters[FTSAnalysisOptions.XMin] = newRange.LowValue();
            options.Parameters[FTSAnalysisOptions.XMax] = newRange.HighValue();
            options.Parameters[FTSAnalysisOptions.ExcitationWavelength] = new PhysicalValue(excitationWavelength, new NanometersVacuum());
        }

        /// <summary>
        /// The clone is validated before analysis, so bad input raises ArgumentException with the
        /// first failed check's message. DoAnalysis sets units from the clone, and they are then
        /// set again from the analyzed trace. The result's trace data is built with
        /// CreateWithCopyOfSpectrum from the trace's spectrum.
        /// </summary>
        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            ITraceData analyzedTrace = InputData.GetTraceToAnalyze(_inputData, options);
            ISpectrum spectrumToAnalyze = GetSpectrumToAnalyze(analyzedTrace);

            CheckInputData(spectrumToAnalyze);

            PowerData result = DoAnalysis(spectrumToAnalyze, options);
            SetPropertiesOfAnalyzedTrace(result, _inputData, options);
            result.SetXAxisUnit(analyzedTrace.GetXAxisUnit(), analyzedTrace.ExcitationWavelengthRaman);
            result.SetYAxisUnit(analyzedTrace.GetYAxisUnit());
            result.Options = options;
            result.Analyzer = this;
            result.AnalyzedTraceData = TraceDataWithArray.CreateWithCopyOfSpectrum(analyzedTrace.GetSpectrum());
            return result;
        }

        /// <summary>
        /// Supplies the helper that the InputData property creates on first use for this analyzer.
        /// </summary>
        internal override AnalysisInputHelper CreateDataHelper()
        {
            return new SpectrumTraceAnalysisHelper();
        }

        /// <summary>
        /// Checks run in this order and the first failure wins: null, no samples, y axis not a
        /// power unit, not an emission spectrum, x values neither an array nor min/max.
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
            if (!UnitProperties.IsPowerUnit(testedSpectrum.yAxisUnit))
            {
                errorMessage = "Analyzed spectrum is not power calibrated.";
                return false;
            }
            if (testedSpectrum.Type != SpectrumType.EmissionSpectrum)
            {
                errorMessage = Error_Trace_not_measured;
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
        /// Returns a clone rather than the trace's own spectrum object.
        /// </summary>
        private ISpectrum GetSpectrumToAnalyze(ITraceData trace)
        {
            return trace.GetSpectrum().Clone();
        }

        /// <summary>
        /// An empty range from the helper is replaced by the full spectrum range, which is also
        /// stored in the options, or it raises ArgumentException.
        /// </summary>
        private XAxisRange GetRangeForAnalysis(ISpectrum spectrumToAnalyze, IAnalysisOptions options)
        {
            XAxisRange range = RangeHelper.GetAnalysisRange(spectrumToAnalyze, options);
            if (range.IsEmpty)
            {
                range = SetupValidAnalysisRange(spectrumToAnalyze, range, ref options);
            }

            return range;
        }

        /// <summary>
        /// Only two return codes count as failure, each giving a NaN power in the spectrum's y
        /// unit. Any other code is treated as success and its value is used.
        /// ResolutionLimitedSpectrum is set only on success; otherwise it keeps the constructor's
        /// false.
        /// </summary>
        private PowerData DoAnalysis(ISpectrum spectrumToAnalyze, IAnalysisOptions options)
        {
            XAxisRange range = GetRangeForAnalysis(spectrumToAnalyze, options);

            PowerData analysisResult = new PowerData();

            double data;
            bool isResolutionLimited;

            // IntegrateSpectrum may narrow the range to the spectrum, but the xAxisRange stored
            // below is the unclipped range from GetRangeForAnalysis.
            SelteTia.FTSFlag res = IntegrateSpectrum(spectrumToAnalyze, range, out data, out isResolutionLimited);
            if (FTSFlag.FTS_APODIZATION_FAILED == res)
            {
                analysisResult.Power = new PhysicalValue(double.NaN, spectrumToAnalyze.yAxisUnit);
                analysisResult.ErrorMessage = "Power Analysis Failed.";
            }
            else if (FTSFlag.FTS_NOT_CALIBRATED_FOR_POWER == res)
            {
                analysisResult.Power = new PhysicalValue(double.NaN, spectrumToAnalyze.yAxisUnit);
                analysisResult.ErrorMessage = "Power Analysis Failed, Error in Analysis Setup.";
            }
            else
            {
                analysisResult.Power = new PhysicalValue(data, spectrumToAnalyze.yAxisUnit);
                analysisResult.ResolutionLimitedSpectrum = isResolutionLimited;
                analysisResult.ErrorMessage = string.Empty;
            }
            analysisResult.xAxisRange = range;
            analysisResult.saturatedInterferogram = spectrumToAnalyze.IsSaturated;
            SetupOSASpecificData(spectrumToAnalyze, analysisResult);
            analysisResult.SetYAxisUnit(spectrumToAnalyze.yAxisUnit);
            analysisResult.SetXAxisUnit(spectrumToAnalyze.xAxisUnit, spectrumToAnalyze.ExcitationWavelengthRaman);
            analysisResult.TimeStamp = spectrumToAnalyze.TimeStamp;
            return analysisResult;
        }

        /// <summary>
        /// Only Fourier-transform spectra supply an apodization compensation and an interferogram
        /// offset; every other spectrum reports zero for both.
        /// </summary>
        private void SetupOSASpecificData(ISpectrum spectrumToAnalyze, PowerData result)
        {
            if (spectrumToAnalyze is IFourierTransformSpectrum)
            {
                result.ApodizationPowerCompensation = (spectrumToAnalyze as IFourierTransformSpectrum).ApodizationPowerCompensation;
                result.InterferogramOffset = (spectrumToAnalyze as IFourierTransformSpectrum).InterferogramOffset;
            }
            else
            {
                result.ApodizationPowerCompensation = 0;
                result.InterferogramOffset = 0;
            }
        }

        /// <summary>
        /// Example: for a spectrum spanning 1000 to 2000, a range of 1500 to 2500 is clipped to
        /// 1500 to 2000, and a range of 2100 to 2500 throws. If clipping leaves an empty range, the
        /// full spectrum range is used.
        /// </summary>
        private FTSFlag IntegrateSpectrum(ISpectrum spec, XAxisRange integrationRange, out double result, out bool isResolutionLimited)
        {

            if ( integrationRange.Low > spec.XMax || integrationRange.High < spec.XMin )
                throw new ArgumentException("Integration region passed to Power Analysis is outside of spectral range.");
            if (!new XAxisRange(spec).Contains(integrationRange, spec.ExcitationWavelengthRaman))
            {
                integrationRange = integrationRange.IntersectionWith(new XAxisRange(spec), spec.ExcitationWavelengthRaman);
                if (integrationRange.IsEmpty)
                    integrationRange = new XAxisRange(spec);
            }
            //we need to send the zero padded and saturation limited spectrum to libInterface
            SpectrumBase specBase = spec as SpectrumBase;
            // The bounds are narrowed to float for the library call. spec is cast with as, and
            // ViewData is reached through that SpectrumBase reference.
            PowerAnalysisResult res = _libInterface.OpticalPower(specBase.ViewData(), (float)integrationRange.Low, (float)integrationRange.High);
            result = res.powerValue;
            isResolutionLimited = res.isResolutionLimited;
            // The library's integer return code is cast directly to FTSFlag.
            return (FTSFlag)res.ReturnCode;
        }

        /// <summary>
        /// Unlike Run, this skips CheckInputData and the trace-property and unit updates, and
        /// returns DoAnalysis's result as it is.
        /// </summary>
        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
        {
            ISpectrum spectrumToAnalyze = GetSpectrumToAnalyze(analyzedTrace);
            return DoAnalysis(spectrumToAnalyze, options);
        }
    }

    /// <summary>
    /// Result of one power analysis. Each public field carries an AnalysisResultAttribute with a
    /// label and a unit kind, and three of them are flagged Debug.
    /// </summary>
    [AnalysisOutputClass("Power Analysis")]
    public class PowerData : AnalysisResultOfSpectrumXAxisRange
    {

        [AnalysisResultAttribute("Calculated Power", Unit.unknownY)]
        public PhysicalValue Power;
        [AnalysisResultAttribute("Is the Interferogram Clipped", Unit.noUnit)]
        public bool saturatedInterferogram;
        [AnalysisResultAttribute("Apodization Power Compensation Factor Applied", Unit.noUnit, Debug = true)]
        public double ApodizationPowerCompensation;
        [AnalysisResultAttribute("Interferogram Offset", Unit.noUnit, Debug = true)]
        public double InterferogramOffset;
        [AnalysisResultAttribute("Is the spectrum resolution limited", Unit.noUnit, Debug = true)]
        public bool ResolutionLimitedSpectrum;
        #region Constructors

        /// <summary>
        /// Resets only the power (to 0 mW), the range (to 0..0 wavenumbers) and the compensation
        /// factor. The two flags and the offset keep their values when Clear runs.
        /// </summary>
        private void ResetData()
        {
            Power = new PhysicalValue(0, new MilliWatt());
            xAxisRange = new XAxisRange( 0, 0, new Wavenumbers() );
            ApodizationPowerCompensation = 0;
        }

        /// <summary>
        /// ResetData runs last, so a new result starts at 0 mW with an empty wavenumber range.
        /// </summary>
        public PowerData()
        {
            Description = "Power_Analysis_Results";
            saturatedInterferogram = false;
            ResolutionLimitedSpectrum = false;
            ApodizationPowerCompensation = 0;
            analyzedView = DisplayView.Spectrum;

            ResetData();
        }

        /// <summary>
        /// The copy takes the saturation, resolution-limited and interferogram offset fields
        /// along with the other result values.
        /// </summary>
        public PowerData(PowerData other)
            : base(other)
        {
            Power = other.Power;
            xAxisRange = other.xAxisRange;
            ApodizationPowerCompensation = other.ApodizationPowerCompensation;
            saturatedInterferogram = other.saturatedInterferogram;
            ResolutionLimitedSpectrum = other.ResolutionLimitedSpectrum;
            InterferogramOffset = other.InterferogramOffset;
            // The copy gets its own TraceInformation, built from the source's, instead of sharing
            // that object.
            analyzedTrace = new TraceInformation(other.analyzedTrace);
            analyzedView = other.analyzedView;
        }

        /// <summary>
        /// An error result: the power is NaN in milliwatts and ErrorMessage holds the reason.
        /// </summary>
        public static PowerData InvalidValue(string errorReason)
        {
            return new PowerData { Power = new PhysicalValue(double.NaN, new MilliWatt()), ErrorMessage = errorReason };
        }
        #endregion

        public override void Clear()
        {
            ResetData();
        }

        public override IAnalysisResult Clone()
        {
            return new PowerData(this);
        }

        /// <summary>
        /// Only power units are accepted; any other unit, or the current one, leaves the result
        /// unchanged. A normalized unit is first replaced by its non-normalized equivalent. If
        /// conversion fails, the power becomes zero in the old unit, while the stored unit still
        /// changes to the new one.
        /// </summary>
        public override void SetYAxisUnit(Unit newUnit)
        {
            if (newUnit == yAxisUnit || !UnitProperties.IsPowerUnit(newUnit))
            {
                return;
            }
            newUnit = UnitConversions.GetNonNormalizedEquivalent(newUnit);
            try
            {
                Power = newUnit.ConvertValueTo(Power, double.MaxValue);
            }
            catch (ConversionException)
            {
                Power = new PhysicalValue(0, yAxisUnit);
            }
            _yAxisUnit = newUnit;
        }
        /// <summary>
        /// Builds one row holding the power, the two flags, the two diagnostic numbers, the
        /// analyzed trace index and the time stamp, in the declared column order.
        /// </summary>
        public override DataTable GenerateTable()
        {

            DataTable table = new DataTable();
            table.Columns.Add("Power", typeof(PhysicalValue));
            table.Columns.Add("saturatedInterferogram", typeof(bool));
            table.Columns.Add("ResolutionLimitedSpectrum", typeof(bool));
            table.Columns.Add("ApodizationPowerCompensation", typeof(double));
            table.Columns.Add("InterferogramOffset", typeof(double));

            table.Columns.Add("IndexOfTraceAnalyzed", typeof(int));
            table.Columns.Add("TimeStamp", typeof(DateTime));
            table.Rows.Add(Power, saturatedInterferogram, ResolutionLimitedSpectrum, ApodizationPowerCompensation, InterferogramOffset, analyzedTrace.index, TimeStamp);

            return table;
        }
    }
}
