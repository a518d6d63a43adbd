using System;
using RalleLin.Analysis.AutoSetup;
using RalleLin.Data;
using RalleLin.MathFunctions;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Controller to coordinate the Curve Fit analysis
    /// </summary>
    public class CurveFitAnalysisController : AnalysisControllerForAllModes
    {
        #region Member Data
        /// <summary>
        /// Options, analyzer and last result are typed to the curve fit analysis.
        /// </summary>
        private CurveFitAnalysisOptions _options;
        private CurveFitAnalyzer _analyzer;
        private CurveFitData _lastResult;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        public CurveFitAnalysisController(IAnalysisMode mode) : base(mode)
        {
            _options = new CurveFitAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            // Curve fit uses a function-fit backend instead of the library analysis of the other
            // controllers.
            _analyzer = new CurveFitAnalyzer(new FunctionFit());
            _analyzer.AutoSetup = new CurveFitAnalysisAutoSetup();
        }

        /// <summary>
        /// Constructor, for cloning.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        /// <param name="analyzer">The real analysis algorithm, shared between clones</param>
        internal CurveFitAnalysisController(IAnalysisMode mode, CurveFitAnalyzer analyzer) : base(mode)
        {
            _options = new CurveFitAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            // The analyzer is shared with the source controller, whose auto setup is replaced on
            // the next line.
            _analyzer = analyzer;
            _analyzer.AutoSetup = new CurveFitAnalysisAutoSetup();
        }
        #endregion //Constructors

        #region Properties
        /// <summary>
        /// The options of the curve fit analysis. Values of another options type are ignored.
        /// </summary>
        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                // Options of another type or null are ignored.
                CurveFitAnalysisOptions options = value as CurveFitAnalysisOptions;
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
            CurveFitAnalysisController newController = new CurveFitAnalysisController(Mode(), _analyzer);
            // Deep copy of the options, relinked so the clone owns its settings.
            newController._options = (CurveFitAnalysisOptions)_options.Clone();
            newController._options.Controller = newController; //new controller link
            if (_lastResult != null)
            {
                newController._lastResult = (CurveFitData)_lastResult.Clone();
            }
            return newController;
        }

        /// <summary>
        /// Checks if the inputData is a valid data set to run a curve fit analysis.
        /// </summary>
        /// <param name="inputData">The data set that should be checked</param>
        /// <returns>True if this is a valid data set</returns>
        public override bool IsValidInput(IAnalysisInputDataSet inputData)
        {
            return _analyzer.IsValidInput(inputData, _options);
        }

        /// <summary>
        /// Recalculates the analysis data
        /// </summary>
        /// <returns>Result of analysis</returns>
        public override IAnalysisResult Update()
        {
            // No data or options: the previous result is returned without running.
            if (_data == null || _options == null)
            {
                return _lastResult;
            }

            try
            {
                _analyzer.SetInputData(_data);
                _options.UpdateExcitationWavelength(GetRamanExcitationWavelengthFromActiveTrace());
                // The view is told a calculation is starting before the possibly slow fit runs.
                NotifyViewOfCalculation();
                //Call a getter function to ensure next unit changes are saved. Velocity differs from other functions.
                Tuple<Unit, Unit> nextUnitXY = _analyzer.GetDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options);
                // Run replaces the previous result, so the units must have been read above first.
                _lastResult = _analyzer.Run(_options) as CurveFitData;
                _lastResult.SetXAxisUnit(nextUnitXY.Item1, GetRamanExcitationWavelengthFromActiveTrace()); //has to be called after SetInputData()
                _lastResult.SetYAxisUnit(nextUnitXY.Item2);

                UpdateView();
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (NullReferenceException ne)
            {
                // A null reference yields an empty result without updating the view or trace
                // properties.
                _lastResult = CurveFitAnalyzer.EmptyResult(_options);
                _lastResult.ErrorMessage = ne.Message;
                return _lastResult;
            }
            catch (ArgumentException ae)
            {
                _lastResult = CurveFitAnalyzer.EmptyResult(_options);
                _lastResult.ErrorMessage = ae.Message;
                // The empty result keeps the analyzed trace's properties so the view can label the
                // error.
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                UpdateView();
                return _lastResult;
            }
            catch (Exception e)
            {
                _lastResult = CurveFitAnalyzer.EmptyResult(_options);
                _lastResult.ErrorMessage = e.Message;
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
            // Any unit change reruns the full fit, since curve fit results are not converted in
            // place.
            Update();
        }
        #endregion //Functions

        #region Event callbacks

        /// <summary>
        /// Updates the view with the curve fit results.
        /// </summary>
        protected override void UpdateView()
        {
            if (View != null)
            {
                // The result and options are handed to the view directly before it redraws.
                View.Result = _lastResult;
                View.Options = _options;
                View.UpdateResult();
            }
        }

        /// <summary>
        /// Runs the curve fit specific auto setup function.
        /// </summary>
        /// <param name="setupOptions">The chosen options from the auto setup configuration dialog.</param>
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // True marks an auto setup run.
            _analyzer.InitializeAnalysisRange(_data, _options, setupOptions.DisplayedRange, true);
        }

        /// <summary>
        /// Getter for the curve fit analyzer.
        /// </summary>
        /// <returns>The CurveFitAnalyzer</returns>
        internal override TraceAnalyzerForAllModes Analyzer()
        {
            // Exposes the analyzer to the base class for view and trace-index checks.
            return _analyzer;
        }
        #endregion
    }
}
