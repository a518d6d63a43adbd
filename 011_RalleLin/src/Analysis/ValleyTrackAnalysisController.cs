using System;
using RalleLin.Analysis.AutoSetup;
using RalleLin.Data;
using SelteTia;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Controller to coordinate the analysis of valleys
    /// </summary>
    public class ValleyTrackAnalysisController : AnalysisController
    {
        #region Member Data
        /// <summary>
        /// Options, analyzer and last result are typed to the valley analysis.
        /// </summary>
        private ValleyTrackAnalysisOptions _options;
        private ValleyTrackAnalyzer _analyzer;
        private ValleyTrackData _lastResult;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        public ValleyTrackAnalysisController(IAnalysisMode mode) : base(mode)
        {
            _options = new ValleyTrackAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            // Each new controller owns a fresh analyzer; clones share it.
            _analyzer = new ValleyTrackAnalyzer(new LibraryAnalysis());
            _analyzer.AutoSetup = new ValleyTrackAnalysisAutoSetup();
        }

        /// <summary>
        /// Constructor, for cloning.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        /// <param name="analyzer">The real analysis algorithm, shared between clones</param>
        internal ValleyTrackAnalysisController(IAnalysisMode mode, ValleyTrackAnalyzer analyzer) : base(mode)
        {
            _options = new ValleyTrackAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            // The analyzer is shared with the source controller, whose auto setup is replaced on
            // the next line.
            _analyzer = analyzer;
            _analyzer.AutoSetup = new ValleyTrackAnalysisAutoSetup();
        }
        #endregion //Constructors

        #region Properties
        /// <summary>
        /// The options of the valley analysis. Values of another options type are ignored.
        /// </summary>
        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                // A null or foreign options type leaves the current options untouched.
                ValleyTrackAnalysisOptions options = value as ValleyTrackAnalysisOptions;
                if (options != null)
                {
                    _options = options;
                }
            }
        }

        /// <summary>
        /// The result of the last analysis.
        /// </summary>
        public override IAnalysisResult LastResult
        {
            get
            {
                return _lastResult;
            }
        }
        #endregion //Properties

        #region Functions
        /// <summary>
        /// Clone a new analysis controller with the same parameters but without event handlers
        /// </summary>
        /// <returns>The clone</returns>
        public override IAnalysisController Clone()
        {
            ValleyTrackAnalysisController newController = new ValleyTrackAnalysisController(Mode(), _analyzer);
            // Options are deep-copied and relinked so the clone's edits stay separate.
            newController._options = (ValleyTrackAnalysisOptions)_options.Clone();
            newController._options.Controller = newController; //new controller link
            if (_lastResult != null)
            {
                // A null last result stays null in the clone.
                newController._lastResult = (ValleyTrackData)_lastResult.Clone();
            }
            return newController;
        }

        /// <summary>
        /// Checks if the inputData is a valid data set to run a valley analysis.
        /// </summary>
        /// <param name="inputData">The data set that should be checked</param>
        /// <returns>True if this is a valid data set</returns>
        public override bool IsValidInput(IAnalysisInputDataSet inputData)
        {
            return _analyzer.IsValidInput(inputData, _options);
        }

        /// <summary>
        /// Adjust analysis settings to support new input data
        /// </summary>
        /// <param name="displayedRange">The wavelength range, which is shown in the active trace display.</param>
        public override void InitializeSettings(DisplayRange? displayedRange)
        {
            // Without options or data the range cannot be initialized; only a debug message is
            // written.
            if (Options == null || _data == null)
            {
                System.Diagnostics.Debug.WriteLine("No option or data initialized.");
                return;
            }

            // False distinguishes a normal settings change from auto setup.
            _analyzer.InitializeAnalysisRange(_data, Options, displayedRange, false);
        }

        /// <summary>
        /// Recalculates the valley analysis data
        /// </summary>
        /// <returns>Result of analysis</returns>
        public override IAnalysisResult Update()
        {
            // No data or options: the previous result, possibly null, is returned without running.
            if (_data == null || _options == null)
            {
                return _lastResult;
            }

            try
            {
                // Input is set before the units are read, unlike the peak controller which reads
                // them first.
                _analyzer.SetInputData(_data); 
                _options.UpdateExcitationWavelength(GetRamanExcitationWavelengthFromActiveTrace());

                // Must precede Run, which replaces the previous result read here.
                Tuple <Unit, Unit> nextUnitXY = _analyzer.GetDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options);
                _lastResult = _analyzer.Run(_options) as ValleyTrackData;
                // Depends on SetInputData having run for the Raman conversion.
                _lastResult.SetXAxisUnit(nextUnitXY.Item1, GetRamanExcitationWavelengthFromActiveTrace()); //should called after SetInputData()
                _lastResult.SetYAxisUnit(nextUnitXY.Item2);
                UpdateView();
                // Listeners are notified only after a successful run.
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (ArgumentException ae)
            {
                // Argument errors keep the analyzed trace's properties for the view.
                _lastResult = new ValleyTrackData();
                _lastResult.ErrorMessage = ae.Message;
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                UpdateView(); //display error message in View
                return _lastResult;
            }
            catch (Exception ae)
            {
                // Other errors leave the empty result without trace properties.
                _lastResult = new ValleyTrackData();
                _lastResult.ErrorMessage = ae.Message;
                UpdateView(); //display error message in View
                return _lastResult;
            }
        }

        /// <summary>
        /// Set a new display unit to an active analysis
        /// </summary>
        /// <param name="xAxisUnit">The unit of the x-axis</param>
        /// <param name="yAxisUnits">The units of the y-axis for the displayed trace and all calculation traces</param>
        /// <param name="yAxisUnitOfActiveTrace">The unit of the active trace</param>
        /// <param name="excitationWavelength">The excitation wavelength for Raman</param>
        public override void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength)
        {
            AnalysisController.VerifyNoNullUnit(xAxisUnit, yAxisUnits, yAxisUnitOfActiveTrace);
            //Update() calls GetDisplayedUnitsOfAnalyzedTrace(), which is a heavy operation.
            //Only the view is updated if just the x-axis unit changed, otherwise Update() is called.
            if (_lastResult == null)
            {
                Update();
                return;
            }
            
            // Unlike peak track, a normalized y unit does not force a rerun here.
            if(yAxisUnitOfActiveTrace.Equals(_lastResult.yAxisUnit))
            {
                // An unchanged x unit skips the view refresh entirely.
                if(!xAxisUnit.Equals(_lastResult.xAxisUnit))
                {
                    _lastResult.SetXAxisUnit(xAxisUnit, excitationWavelength);
                    UpdateView();
                }
            }
            else
            {
                Update();
            }
        }

        /// <summary>
        /// Gets the displayed name of the given parameter name in the results view.
        /// </summary>
        /// <param name="parameterName">The parameter which name should be displayed.</param>
        /// <returns>The displayed parameter name or empty string if the parameter is not to be shown.</returns>
        public override string GetParameterName(string parameterName)
        {
            //Should return string.Empty for parameters that should not show up.
            if (FTSAnalysisOptions.MinStrength.Equals(parameterName))
            {
                // Parameters other than the two handled here return an empty string and are
                // hidden.
                return "Min Valley Depth";
            }
            else if (FTSAnalysisOptions.MaxNumber.Equals(parameterName))
            {
                return "Max Number of Valleys";
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion //Functions

        #region Event callbacks
        /// <summary>
        /// Receives the callback when a new wavelength trace is acquired
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">The index of the new trace in the Update() function</param>
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            // args is dereferenced without a null check.
            uint indexOfTraceToAnalyze = _analyzer.InputData.GetIndexOfTraceToAnalyze(_data, _options);

            if ((uint)args.Index == indexOfTraceToAnalyze)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Reacts on a change of the active wavelength trace
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">The event args; empty</param>
        protected override void OnActiveTraceChanged(object sender, TraceUpdateEventArgs args)
        {
            // Reruns only when the options follow the active trace.
            if (_analyzer.InputData.IsAnalyzingActiveTrace(_options))
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Updates the view with the valley results.
        /// </summary>
        protected override void UpdateView()
        {
            if (View != null)
            {
                UpdateDataOfView(_lastResult, _options);
                View.UpdateResult();
            }
        }

        /// <summary>
        /// Runs the valley track specific auto setup function.
        /// </summary>
        /// <param name="setupOptions">The chosen options from the auto setup configuration dialog.</param>
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // True marks an auto setup run.
            _analyzer.InitializeAnalysisRange(_data, _options, setupOptions.DisplayedRange, true);
        }
        #endregion
    }
}
