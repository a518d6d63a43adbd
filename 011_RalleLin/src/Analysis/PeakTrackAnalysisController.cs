using System;
using RalleLin.Analysis.AutoSetup;
using RalleLin.Data;
using SelteTia;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Controller to coordinate the analysis of peaks
    /// </summary>
    public class PeakTrackAnalysisController : AnalysisController
    {
        #region Member Data
        /// <summary>
        /// Options, analyzer and last result are typed to the peak analysis; the Options setter
        /// keeps this field typed.
        /// </summary>
        private PeakTrackAnalysisOptions _options;
        private PeakTrackAnalyzer _analyzer;
        private PeakTrackData _lastResult;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        public PeakTrackAnalysisController(IAnalysisMode mode) : base(mode)
        {
            _options = new PeakTrackAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            // Each new controller owns a fresh analyzer; clones share it instead.
            _analyzer = new PeakTrackAnalyzer(new LibraryAnalysis());
            _analyzer.AutoSetup = new PeakTrackAnalysisAutoSetup();
        }

        /// <summary>
        /// Constructor, for cloning.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        /// <param name="analyzer">The real analysis algorithm, shared between clones</param>
        internal PeakTrackAnalysisController(IAnalysisMode mode, PeakTrackAnalyzer analyzer) : base(mode)
        {
            // The options start bound to this controller; Clone replaces them right after with a
            // copy of the source's options.
            _options = new PeakTrackAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            // The analyzer is shared with the source controller, so its input data and auto setup
            // are common to both.
            _analyzer = analyzer;
            // The shared analyzer's auto setup is replaced with a new instance each time a clone
            // is made.
            _analyzer.AutoSetup = new PeakTrackAnalysisAutoSetup();
        }

        #endregion //Constructors

        #region Properties
        /// <summary>
        /// The options of the peak analysis. Values of another options type are ignored.
        /// </summary>
        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                PeakTrackAnalysisOptions options = value as PeakTrackAnalysisOptions;
                // A null value or an options object of another analysis type leaves the current
                // options in place.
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
            PeakTrackAnalysisController newController = new PeakTrackAnalysisController(Mode(), _analyzer);
            // Options are deep-copied so editing the clone's settings does not change the source;
            // the copy must be relinked to the clone.
            newController._options = (PeakTrackAnalysisOptions)_options.Clone();
            newController._options.Controller = newController; //new controller link
            if (_lastResult != null)
            {
                // The last result is copied so the clone keeps showing it without sharing state; a
                // null result stays null.
                newController._lastResult = (PeakTrackData)_lastResult.Clone();
            }
            return newController;
        }

        /// <summary>
        /// Checks if the inputData is a valid data set to run a peak analysis.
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
            // Without options or data there is no range to derive; the call returns without
            // changes.
            if (Options == null || _data == null)
            {
                System.Diagnostics.Debug.WriteLine("No option or data initialized.");
                return;
            }

            // False lets the analyzer initialize the range as a normal setting change; auto setup
            // passes true.
            _analyzer.InitializeAnalysisRange(_data, Options, displayedRange, false);
        }

        /// <summary>
        /// Recalculates the peak analysis data
        /// </summary>
        /// <returns>Result of analysis</returns>
        public override IAnalysisResult Update()
        {
            // Without data or options no analysis runs and the previous result, possibly null, is
            // returned.
            if (_data == null || _options == null)
            {
                return _lastResult;
            }

            try
            {
                // Peak track reads the displayed units before SetInputData, using the previous
                // result; power, valley and curve fit read them afterwards.
                Tuple<Unit, Unit> nextUnitXY = _analyzer.GetDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options);
                _analyzer.SetInputData(_data);
                _options.UpdateExcitationWavelength(GetRamanExcitationWavelengthFromActiveTrace());
                // The excitation wavelength is refreshed before Run so Raman-based units use the
                // active trace's value.
                _lastResult = _analyzer.Run(_options) as PeakTrackData;
                // The x-axis unit needs the excitation wavelength for Raman conversion and must
                // follow SetInputData.
                _lastResult.SetXAxisUnit(nextUnitXY.Item1, GetRamanExcitationWavelengthFromActiveTrace()); // should be called after SetInputData()
                _lastResult.SetYAxisUnit(nextUnitXY.Item2);                
                UpdateView();
                // Listeners are notified only on success; the error paths update the view but do
                // not notify.
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (ArgumentException ae)
            {
                // An argument error still fills in the analyzed trace's properties so the view can
                // show which trace failed.
                _lastResult = new PeakTrackData();
                _lastResult.ErrorMessage = ae.Message;
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                UpdateView(); //display error message in View
                return _lastResult;
            }
            catch (Exception ae)
            {
                // Any other error produces an empty result with only the message; trace properties
                // are not set here.
                _lastResult = new PeakTrackData();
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
            // Rejects null units before any unit is compared.
            AnalysisController.VerifyNoNullUnit(xAxisUnit, yAxisUnits, yAxisUnitOfActiveTrace);
            //Update() calls GetDisplayedUnitsOfAnalyzedTrace(), which is a heavy operation.
            //Only the view is updated if just the x-axis unit changed, otherwise Update() is called.
            if (_lastResult == null)
            {
                // With no previous result there is nothing to convert, so a full analysis runs.
                Update();
                return;
            }
            
            // A normalized y unit always triggers a full rerun even when the unit is unchanged,
            // since normalized values depend on the data.
            if(yAxisUnitOfActiveTrace.Equals(_lastResult.yAxisUnit) && !yAxisUnitOfActiveTrace.IsNormalized())
            {
                // Same y unit and same x unit means nothing changes, and the view is not
                // refreshed.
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
                // Parameters not named here return an empty string and are hidden in the results
                // view.
                return "Min Peak Height";
            }
            else if (FTSAnalysisOptions.MaxNumber.Equals(parameterName))
            {
                return "Max Number of Peaks";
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
            // Events without arguments are ignored; the power and valley controllers do not check
            // this.
            if (args == null)
            {
                return;
            }

            // Unlike the all-modes controllers, only the wavelength trace list is watched, so no
            // view check is made.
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
        /// Updates the view with the peak results.
        /// </summary>
        protected override void UpdateView()
        {
            if (View != null)
            {
                // The shared base helper pushes result and options into the view before it
                // redraws.
                UpdateDataOfView(_lastResult, _options);
                View.UpdateResult();
            }
        }

        /// <summary>
        /// Runs the peak track specific auto setup function.
        /// </summary>
        /// <param name="setupOptions">The chosen options from the auto setup configuration dialog.</param>
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // True marks this as an auto setup run, as opposed to InitializeSettings.
            _analyzer.InitializeAnalysisRange(_data, _options, setupOptions.DisplayedRange, true);
        }
        #endregion
    }
}
