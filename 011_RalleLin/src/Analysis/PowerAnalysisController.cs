using System;
using RalleLin.Analysis.AutoSetup;
using RalleLin.Data;
using RalleLin.MathFunctions;
using SelteTia;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Controls the power analysis functionality.
    /// </summary>
    public class PowerAnalysisController : AnalysisController
    {
        #region Member Data
        private PowerAnalysisOptions _options;
        private PowerAnalyzer _analyzer;
        private PowerData _lastResult;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        public PowerAnalysisController(IAnalysisMode mode) : base(mode)
        {
            // The first constructor seeds the excitation wavelength with double.MaxValue instead
            // of reading the active trace; Update overwrites it before each run.
            _options = new PowerAnalysisOptions(this, double.MaxValue);
            _analyzer = new PowerAnalyzer(new LibraryAnalysis());
            _analyzer.AutoSetup = new PowerAnalysisAutoSetup();
        }

        /// <summary>
        /// Constructor, for cloning.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        /// <param name="analyzer">The real analysis algorithm, shared between clones</param>
        internal PowerAnalysisController(IAnalysisMode mode, PowerAnalyzer analyzer) : base(mode)
        {
            // The cloning constructor reads the excitation wavelength from the active trace.
            _options = new PowerAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            _analyzer = analyzer;
            _analyzer.AutoSetup = new PowerAnalysisAutoSetup();
        }
        #endregion //Constructors

        #region Properties
        /// <summary>
        /// The options of the power analysis. Values of another options type are ignored.
        /// </summary>
        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                // Only power options are accepted; other types and null are silently ignored.
                PowerAnalysisOptions options = value as PowerAnalysisOptions;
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
            PowerAnalysisController newController = new PowerAnalysisController(Mode(), _analyzer);
            // Deep copy of the options, relinked to the clone on the next line.
            newController._options = (PowerAnalysisOptions)_options.Clone();
            newController._options.Controller = newController; //new controller link
            if (_lastResult != null)
            {
                // The clone gets its own copy of the last result; a null result stays null.
                newController._lastResult = (PowerData)_lastResult.Clone();
            }
            return newController;
        }

        /// <summary>
        /// Checks if the inputData is a valid data set to run a power analysis.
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
            if (Options == null || _data == null)
            {
                System.Diagnostics.Debug.WriteLine("No option or data initialized.");
                return;
            }

            _analyzer.InitializeAnalysisRange(_data, Options, displayedRange, false);
        }

        /// <summary>
        /// Recalculates the power analysis data
        /// </summary>
        /// <returns>Result of analysis</returns>
        public override IAnalysisResult Update()
        {
            if (_data == null || _options == null)
            {
                return _lastResult;
            }

            try
            {
                // Input data is set first; the displayed units below are derived from it.
                _analyzer.SetInputData(_data);
                _options.UpdateExcitationWavelength(GetRamanExcitationWavelengthFromActiveTrace());
                // Must run before Run replaces the last result, because it reads the previous
                // result's units.
                Tuple<Unit, Unit> nextUnitXY = _analyzer.GetDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options);
                _lastResult = _analyzer.Run(_options) as PowerData;
                // Requires SetInputData to have run, since the unit conversion depends on the
                // analyzed trace.
                _lastResult.SetXAxisUnit(nextUnitXY.Item1, GetRamanExcitationWavelengthFromActiveTrace()); //should called after SetInputData()
                _lastResult.SetYAxisUnit(nextUnitXY.Item2);                
                UpdateView();
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (NullReferenceException ne)
            {
                // A null reference yields an invalid result without updating the view or setting
                // trace properties.
                _lastResult = PowerData.InvalidValue(ne.Message);
                return _lastResult;
            }
            catch (ArgumentException ae)
            {
                _lastResult = PowerData.InvalidValue(ae.Message);
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                UpdateView();
                return _lastResult;
            }
            catch (Exception e)
            {
                // Only unexpected errors are logged as warnings; the more specific ones above are
                // not.
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, Resources.MSG_PowerAnalysisFailed + e.Message);
                _lastResult = PowerData.InvalidValue(e.Message);
                // The invalid result still gets the analyzed trace's properties so the view can
                // label it.
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                UpdateView();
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
            //Only the units of the existing result are converted and the view is updated.
            if (_lastResult == null)
            {
                Update();
                return;
            }
            
            // The x-axis unit of the stored result follows the displayed x-axis unit; a y-unit
            // change converts the stored result as well.
            _lastResult.SetXAxisUnit(xAxisUnit, excitationWavelength);
            if(!yAxisUnitOfActiveTrace.Equals(_lastResult.yAxisUnit))
            {
                // The existing result is converted in place instead of rerunning the analysis.
                SetUnitOfResult();
                UpdateView();
            }
            else
            {
                UpdateView();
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
            // args is not checked for null here, unlike the peak controller.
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
            if (_analyzer.InputData.IsAnalyzingActiveTrace(_options))
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Updates the view with the power results.
        /// </summary>
        protected override void UpdateView()
        {
            if (View != null)
            {
                // The result and options are assigned to the view directly instead of through
                // UpdateDataOfView.
                View.Result = _lastResult;
                View.Options = _options;
                View.UpdateResult();
            }
        }

        /// <summary>
        /// Sets the unit of power result to the desired unit.
        /// </summary>
        private void SetUnitOfResult()
        {
            // Converts the stored result to the units currently displayed for the analyzed trace.
            _analyzer.SetToDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options);
        }

        /// <summary>
        /// Runs the power specific auto setup function.
        /// </summary>
        /// <param name="setupOptions">The chosen options from the auto setup configuration dialog.</param>
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // True marks an auto setup run, as opposed to InitializeSettings.
            _analyzer.InitializeAnalysisRange(_data, _options, setupOptions.DisplayedRange, true);
        }
        #endregion
    }
}
