namespace RalleLin.Analysis
{
    using System;
    using RalleLin.Data;
    using RalleLin.XML;

    /// <summary>
    /// This class offers an analysis of a trace, determining wavelength center of a peak.
    /// </summary>
    public class WavelengthMeterAnalysisController : AnalysisControllerWithHistory
    {
        #region Fields

        private WavelengthMeterAnalysisOptions _options;
        private WavelengthMeterAnalyzer _analyzer;
        private WavelengthMeterData _lastResult;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor initializing the base class AnalysisController with the provided <see cref="IAnalysisMode"/>.
        /// </summary>
        /// <param name="mode">The <see cref="IAnalysisMode"/> of the analysis.</param>
        public WavelengthMeterAnalysisController(IAnalysisMode mode) : base(mode)
        {
            // Options are created before the analyzer so they exist even when an injected analyzer
            // is used.
            SetupOptions();
            _analyzer = new WavelengthMeterAnalyzer(new SelteTia.LibraryAnalysis());
        }

        /// <summary>
        /// Constructor initializing the base class AnalysisController with an <see cref="IAnalysisMode"/> and a 
        /// <see cref="WavelengthMeterAnalyzer"/>.
        /// </summary>
        /// <param name="mode">The <see cref="IAnalysisMode"/> of the analysis.</param>
        /// <param name="analyzer">Mostly used for unit tests where the <see cref="WavelengthMeterAnalyzer"/> can be
        /// mocked.</param>
        internal WavelengthMeterAnalysisController(IAnalysisMode mode, WavelengthMeterAnalyzer analyzer) : base(mode)
        {
            SetupOptions();
            _analyzer = analyzer;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Creates a new instance of this analysis controller.
        /// Nether the last result nor the options will be the same reference.
        /// But they will have the same values.
        /// </summary>
        /// <returns></returns>
        public override IAnalysisController Clone()
        {
            // The clone shares the analyzer and gets copies of options and last result; any
            // averaging state kept by the base class is not copied here.
            WavelengthMeterAnalysisController newController = new WavelengthMeterAnalysisController(Mode(), _analyzer);
            newController._options = (WavelengthMeterAnalysisOptions)_options.Clone();
            // A cloned options object has no controller until this assignment.
            newController._options.Controller = newController;

            if (_lastResult != null)
            {
                newController._lastResult = (WavelengthMeterData)_lastResult.Clone();
            }
            return newController;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the analysis options associated to this <see cref="IAnalysisController"/> instance.
        /// </summary>
        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                var newOptions = value as WavelengthMeterAnalysisOptions;
                if (newOptions != null)
                {
                    _options = newOptions;
                }
            }
        }

        /// <summary>
        /// Gets the result of the analysis from its last run if it exists.
        /// Can be null if the analyzer did not run yet.
        /// </summary>
        public override IAnalysisResult LastResult
        {
            get
            {
                return _lastResult;
            }
        }

        #endregion Properties

        /// <summary>
        /// Query the analysis engine about the validity of the input data and options.
        /// </summary>
        /// <param name="inputData">The input data. Should have been set prior to calling <see cref="Update"/>.</param>
        /// <returns></returns>
        public override bool IsValidInput(IAnalysisInputDataSet inputData)
        {
            return _analyzer.IsValidInput(inputData, _options);
        }

        /// <summary>
        /// Overriden to keep track of user settings changes.
        /// </summary>
        /// <param name="inputData">Whatever piece of data the controller deemed useful to register.</param>
        public override void SetInputData(IAnalysisInputDataSet inputData)
        {
            // Handlers are removed from the previous collection first so an old data set no longer
            // triggers updates on this controller.
            if (_data != null)
            {
                // Only the interferogram collection is watched, so changes to spectrum traces
                // never trigger an update here.
                _data.InterferogramTraces.OnChangeTrace -= OnTraceUpdated;
                _data.InterferogramTraces.OnActiveTraceChange -= OnActiveTraceChanged;
            }

            _data = inputData;

            // Passing null, as the manager does on removal and disposal, only unsubscribes.
            if (_data != null)
            {
                _data.InterferogramTraces.OnChangeTrace += OnTraceUpdated;
                _data.InterferogramTraces.OnActiveTraceChange += OnActiveTraceChanged;
            }
        }

        /// <summary>
        /// Runs the analysis. <see cref="SetInputData"/> must have been called prior to calling this method.
        /// If the options have not been set yet, their default value will be used for the run and initialized
        /// from the loaded trace.
        /// </summary>
        public override IAnalysisResult Update()
        {
            if (_data == null || _options == null)
            {
                return _lastResult;
            }
            try
            {
                _analyzer.SetInputData(_data);
                // A result of another type gives null, and UpdateAveragedResult would then fail
                // and fall into the general catch.
                WavelengthMeterData newResult = _analyzer.Run(_options) as WavelengthMeterData;
                // Averaging may keep the previous result object, so units are set on _lastResult
                // after averaging rather than on newResult.
                UpdateAveragedResult(newResult);

                // The x unit is always taken from the spectrum view, whatever view is analyzed.
                _lastResult.SetXAxisUnit(_data.settings.XAxisUnitIn(DisplayView.Spectrum), double.MaxValue);
                _lastResult.SetYAxisUnit(_data.settings.PrimaryYAxisUnit);
                UpdateView();
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (ArgumentException ex)
            {
                // NaN marks the result as invalid; UpdateAveragedResult relies on this to skip it
                // in the average.
                PhysicalValue nan = new PhysicalValue(double.NaN, new Wavenumbers());
                _lastResult = new WavelengthMeterData();
                _lastResult.wavelengthMeterValue = nan;
                _lastResult.ErrorMessage = ex.Message;

                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                UpdateView();

                return _lastResult;
            }
            catch (Exception ex)
            {
                PhysicalValue nan = new PhysicalValue(double.NaN, new Wavenumbers());
                _lastResult = new WavelengthMeterData();
                _lastResult.wavelengthMeterValue = nan;
                _lastResult.ErrorMessage = ex.Message;

                // Unlike the argument error path, only the trace index is filled in here, with no
                // other analyzed trace properties.
                _lastResult.analyzedTrace.index = _analyzer.InputData.GetIndexOfTraceToAnalyze(_data, _options);

                UpdateView();

                return _lastResult;
            }
        }

        /// <summary>
        /// Takes the new units in which we should display the result and convert all values so
        /// that we see a correct result.
        /// </summary>
        /// <remarks>Also updates what should be displayed on the viewform accordingly.</remarks>
        /// <param name="xAxisUnit">The unit of measurement of the x-axis.</param>
        /// <param name="yAxisUnits">The units of measurement of the y-axis.</param>
        /// <param name="yAxisUnitOfActiveTrace">The unit of the y-axis of the active trace.</param>
        public override void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits,
            Unit yAxisUnitOfActiveTrace, double excitationWavelength)
        {
            VerifyNoNullUnit(xAxisUnit, yAxisUnits, yAxisUnitOfActiveTrace);

            // With no result yet a full run is done instead of a unit conversion.
            if (_lastResult == null)
            {
                Update();
                return;
            }

            // Result was computed with the same X unit --- no need to do anything.
            if (xAxisUnit == _lastResult.xAxisUnit)
            {
                return;
            }

            // Result and trace have no dependence on the active trace.
            _lastResult.SetXAxisUnit(xAxisUnit, double.MaxValue);

            UpdateView();
        }

        #region Internal Updates

        /// <summary>
        /// Updates this instance upon the modification of a trace in its trace collection.
        /// If the trace that changed is not the one analyzed by this instance, does nothing.
        /// </summary>
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            uint indexAnalyzedTrace = _analyzer.InputData.GetIndexOfTraceToAnalyze(_data, _options);
            if (args.Index == indexAnalyzedTrace)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Updates this instance upon the modification of the active trace of this instance's trace collection.
        /// </summary>
        protected override void OnActiveTraceChanged(object sender, TraceUpdateEventArgs args)
        {
            if (_analyzer.InputData.IsAnalyzingActiveTrace(_options))
            {
                UpdateAsynchronously();
            }
        }

        protected override void UpdateView()
        {
            if (View != null)
            {
                View.Result = _lastResult;
                View.Options = _options;
                View.UpdateResult();
            }
        }

        #endregion Internal Updates
        #region Private

        /// <summary>
        /// Computes the average of the measured wavelength, if this instance was set to average the results,
        /// using <see cref="AnalysisControllerWithHistory.GetAveragesToMake"/>.
        /// </summary>
        /// <param name="newResult"></param>
        private void UpdateAveragedResult(WavelengthMeterData newResult)
        {
            // A count of 0 or 1 means no averaging: each run replaces the result and the count is
            // 1.
            uint averagesToMake = GetAveragesToMake();
            if (averagesToMake <= 1u)
            {   // No average to do, just set the result
                _lastResult = newResult;
                _lastResult.averageNum = 1u;
                return;
            }
            // An invalid reading is never added to the average; it is shown only when there is no
            // valid average to keep.
            if (Double.IsNaN(newResult.wavelengthMeterValue.value))
            {   // Invalid result, no average possible
                if (_lastResult == null || Double.IsNaN(_lastResult.wavelengthMeterValue.value))
                {   // Last result is null or invalid, display the new but invalid one.
                    _lastResult = newResult;
                    return;
                }
                // Last result is valid, we keep the average and we don't count the invalid result
                _lastResult.ErrorMessage = newResult.ErrorMessage;
                return;
            }
            // From this point on new result contain a valid wavelength value
            if (_lastResult != null && Double.IsNaN(_lastResult.wavelengthMeterValue.value))
            {   // Last result is invalid, display the new valid result and average from it.
                // The new result becomes the base of the average, but its averageNum is not set
                // here.
                _lastResult = newResult;
                return;
            }
            if (_lastResult == null)
            {   // either this is the first trace to be sent or it is the first time after an invalid input.
                // A fresh accumulator with a count of 0, so the first valid reading enters with
                // full weight.
                _lastResult = new WavelengthMeterData();
                _lastResult.averageNum = 0;
            }

            // The base class combines the value into _lastResult up to averagesToMake readings;
            // only the time stamp is taken from the newest reading.
            UpdateAveragedData(_lastResult, newResult.wavelengthMeterValue, averagesToMake);
            _lastResult.TimeStamp = newResult.TimeStamp;
        }

        /// <summary>
        /// Creates the options of this instance.
        /// </summary>
        private void SetupOptions()
        {
            _options = new WavelengthMeterAnalysisOptions(this);
        }

        #endregion Private
        #region Auto setups
        /// <summary>
        /// Not available for the wavelength meter analysis.
        /// Not used in <see cref="WavelengthMeterAnalysisController"/>.
        /// </summary>
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // Callers must not ask for auto setup on this analysis because it always throws.
            throw new NotImplementedException("No automatic setup implemented for wavelength meter analysis.");
        }

        #endregion Auto setups
        #endregion Methods
    }
}
