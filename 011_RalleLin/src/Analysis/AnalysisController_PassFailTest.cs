namespace RalleLin.Analysis
{
    using System;
    using RalleLin.Analysis.AutoSetup;
    using RalleLin.Data;
    using RalleLin.XML;

    /// <summary>
    /// This class offers a pass/fail test analysis of a trace, using two sets of options.
    /// </summary>
    public class AnalysisController_PassFailTest : AnalysisController
    {
        private PassFailTestAnalysisOptions _options1;
        private PassFailTestAnalysisOptions _options2;
        private PassFailTestAnalyzer _analyzer;
        private PassFailTestData _lastResult;

        /// <summary>
        /// Constructor initializing the base class Analysis controller with the provided <see cref="IAnalysisMode"/>.
        /// </summary>
        /// <param name="mode">The <see cref="IAnalysisMode"/> of the analysis.</param>
        public AnalysisController_PassFailTest(IAnalysisMode mode) : base(mode)
        {
            // Both option sets read the excitation wavelength at construction, and Update
            // refreshes it before every run because the active trace may change in between.
            _options1 = new PassFailTestAnalysisOptions(this, 1, GetRamanExcitationWavelengthFromActiveTrace());
            _options2 = new PassFailTestAnalysisOptions(this, 2, GetRamanExcitationWavelengthFromActiveTrace());
            // The default analyzer wraps the library analysis; the internal constructor takes an
            // analyzer from outside instead.
            _analyzer = new PassFailTestAnalyzer(new SelteTia.LibraryAnalysis());
            // The auto setup is attached to whatever analyzer is used, so an injected analyzer has
            // its own AutoSetup replaced here.
            _analyzer.AutoSetup = new PassFailTestRangeAutoSetup();
        }

        /// <summary>
        /// Constructor initializing the base class AnalysisController with an <see cref="IAnalysisMode"/> and a 
        /// <see cref="PassFailTestAnalyzer"/>.
        /// </summary>
        /// <param name="mode">The <see cref="IAnalysisMode"/> of the analysis.</param>
        /// <param name="analyzer">The <see cref="PassFailTestAnalyzer"/> to use for the analysis.</param>
        internal AnalysisController_PassFailTest(IAnalysisMode mode, PassFailTestAnalyzer analyzer) : base(mode)
        {
            _options1 = new PassFailTestAnalysisOptions(this, 1, GetRamanExcitationWavelengthFromActiveTrace());
            _options2 = new PassFailTestAnalysisOptions(this, 2, GetRamanExcitationWavelengthFromActiveTrace());
            _analyzer = analyzer;
            _analyzer.AutoSetup = new PassFailTestRangeAutoSetup();
        }


        /// <summary>
        /// Creates a new instance of this analysis controller.
        /// Nether the last result nor the options will be the same reference.
        /// But they will have the same values.
        /// </summary>
        /// <returns></returns>
        public override IAnalysisController Clone()
        {
            // The clone shares the same analyzer instance, including the AutoSetup set again by
            // the constructor; only options and result are copied.
            AnalysisController_PassFailTest newController = new AnalysisController_PassFailTest(Mode(), _analyzer);
            newController._options1 = (PassFailTestAnalysisOptions)_options1.Clone();
            // Options clones come back with no controller, so each must be pointed at the new
            // controller or its parameter changes would update the old one.
            newController._options1.Controller = newController;
            newController._options2 = (PassFailTestAnalysisOptions)_options2.Clone();
            newController._options2.Controller = newController;

            if (_lastResult != null)
            {
                newController._lastResult = (PassFailTestData)_lastResult.Clone();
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
                // Only the first option set is exposed here; the second is reachable only inside
                // this class and through the view.
                return _options1;
            }
            set
            {
                // A value of any other options type is silently ignored rather than rejected.
                var newOptions = value as PassFailTestAnalysisOptions;
                if (newOptions != null)
                {
                    _options1 = newOptions;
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

        #endregion

        #region Methods

        /// <summary>
        /// Query the analysis engine about the validity of the input data and options.
        /// </summary>
        /// <param name="inputData">The input data. Should have been set prior to calling <see cref="Update"/>.</param>
        /// <returns></returns>
        public override bool IsValidInput(IAnalysisInputDataSet inputData)
        {
            // Validity is judged with the first option set only.
            return _analyzer.IsValidInput(inputData, _options1);
        }

        /// <summary>
        /// Initialize and sets the analysis range of the options from the analyzer.
        /// </summary>
        public override void InitializeSettings(DisplayRange? displayedRange)
        {
            // Before input data is set this does nothing; the range is initialised for the first
            // option set only and with the last argument false, unlike auto setup.
            if (_options1 != null && _data != null)
            {
                _analyzer.InitializeAnalysisRange(_data, _options1, displayedRange, false);
            }
        }

        /// <summary>
        /// Runs the analysis. <see cref="SetInputData"/> must have been called prior to calling this method.
        /// If the options have not been set yet, their default value will be used for the run and initialized
        /// from the loaded trace.
        /// </summary>
        public override IAnalysisResult Update()
        {
            // Without input data or options the previous result, possibly null, is returned and no
            // view update or notification happens.
            if (_data == null || _options1 == null)
            {
                return _lastResult;
            }
            try
            {
                // Input data must be set on the analyzer before running because the analyzer is
                // shared with clones and may hold another controller's data.
                _analyzer.SetInputData(_data);

                // apply raman excitation wavelength to analysis parameters
                _options1.UpdateExcitationWavelength(GetRamanExcitationWavelengthFromActiveTrace());
                _options2.UpdateExcitationWavelength(GetRamanExcitationWavelengthFromActiveTrace());

                // A result of a different type leaves null here, and SetUnitOfResult then receives
                // null.
                _lastResult = _analyzer.Run(_options1, _options2) as PassFailTestData;

                // Units are converted before the view is refreshed and listeners are notified, so
                // both see display units.
                SetUnitOfResult();
                UpdateView();
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (NullReferenceException ex)
            {
                // The software did not "Prg_Setup" prior the analysis.
                // This looks like a software bug. Missing "Prg_Setup" might produce errors.
                _lastResult = PassFailTestData.InvalidValue(ex.Message);
                // This path neither updates the view nor notifies listeners, so the view keeps
                // showing the previous result.
                return _lastResult;
            }
            catch (ArgumentException ex)
            {
                // We don't want to throw because it would block the auto setup methods.
                // We still want to notify the user of the error given by the analysis core.
                _lastResult = PassFailTestData.InvalidValue(ex.Message);
                // Trace properties are attached so the invalid result still names the analyzed
                // trace; listeners are not notified in error paths.
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options1);
                UpdateView();
                return _lastResult;
            }
            catch (Exception ex)
            {
                // Undocumented exception - report the error
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, Resources.MSG_PowerAnalysisFailed + ex.Message);
                _lastResult = PassFailTestData.InvalidValue(ex.Message);
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options1);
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

            if (_lastResult == null)
            {
                // With no result yet a full run is done instead of a conversion; Update already
                // converts to display units.
                Update();
                return;
            }

            // Interparameter dependence: this trace//Result conversion uses the result "displayedTrace" property
            if (!yAxisUnitOfActiveTrace.Equals(_lastResult.yAxisUnit))
            {
                SetUnitOfResult();
                UpdateView();
                return;
            }
            // no conversion, simply update the view.
            UpdateView();
        }

        #region Internal Updates

        /// <summary>
        /// Updates this instance upon the modification of a trace in its trace collection.
        /// If the trace that changed is not the one analyzed by this instance, does nothing.
        /// </summary>
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            // A collection change for any other trace index is ignored, so unrelated traces do not
            // cause a rerun.
            uint indexAnalyzedTrace = _analyzer.InputData.GetIndexOfTraceToAnalyze(_data, _options1);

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
            // Only an analysis that follows the active trace reruns; one pinned to a fixed index
            // ignores active trace changes.
            if (_analyzer.InputData.IsAnalyzingActiveTrace(_options1))
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Sets the result and the options on the view and refreshes it.
        /// </summary>
        protected override void UpdateView()
        {
            if (View != null)
            {
                View.Result = _lastResult;
                // Options is set once for each option set; the view files each by its
                // OptionsIndex, so it holds both.
                View.Options = _options1;
                View.Options = _options2;
                View.UpdateResult();
            }
        }

        private void SetUnitOfResult()
        {
            _analyzer.SetToDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options1);
        }

        #endregion Internal Updates
        #region Auto setups

        /// <summary>
        /// Initilizes the min and max ranges of the analysis.
        /// Afterwards, it sets active the range of the anlaysis to be the entire ranges
        /// of the analysis.
        /// </summary>
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // Both option sets get their range set from the displayed range, with the last
            // argument true, unlike InitializeSettings.
            _analyzer.InitializeAnalysisRange(_data, _options1, setupOptions.DisplayedRange, true);
            _analyzer.InitializeAnalysisRange(_data, _options2, setupOptions.DisplayedRange, true);
        }

        #endregion

        #endregion
    }
}
