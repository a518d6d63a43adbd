/*
 * Runs ORR analysis on spectrum traces and shows the results through the base UpdateDataOfView.
 * Trace subscription comes from the base SetInputData. Trace events reach Update through
 * UpdateAsynchronously. Each run replaces the previous result, and any exception leaves an empty
 * ORRData carrying its message. UpdateDisplayUnits checks the units it is given and converts the
 * x-axis of the stored result in place when only that unit changed; a y-axis change leads to a
 * full rerun.
 */
using System;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    public class ORRAnalysisController : AnalysisController
    {
        private ORRAnalysisOptions _options;
        private ORRAnalyzer _analyzer;
        private ORRData _lastResult;

        /// <summary>Constructor.</summary>
        /// <param name="mode">Provides mode which the client should understand.</param>
        public ORRAnalysisController(IAnalysisMode mode) : base(mode)
        {
            _options = new ORRAnalysisOptions(this);
            _analyzer = new ORRAnalyzer(new LibraryAnalysis());
        }

        internal ORRAnalysisController(IAnalysisMode mode, ORRAnalyzer analyzer) : base(mode)
        {
            // These options take only the controller, with no excitation wavelength.
            _options = new ORRAnalysisOptions(this);
            _analyzer = analyzer;
        }

        #region AnalysisController overrides

        public override IAnalysisController Clone()
        {
            // The clone shares the analyzer. Its options are copied and pointed at the clone, and
            // the last result is copied only when one exists.
            ORRAnalysisController theClone = new ORRAnalysisController(Mode(), _analyzer);
            theClone._options = _options.Clone() as ORRAnalysisOptions;
            theClone._options.Controller = theClone;
            if (_lastResult != null)
            {
                theClone._lastResult = _lastResult.Clone() as ORRData;
            }
            return theClone;
        }

        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                if (value is ORRAnalysisOptions analysisOptions)
                {
                    _options = analysisOptions;
                }
            }
        }

        public override IAnalysisResult LastResult
        {
            get
            {
                return _lastResult;
            }
        }

        public override bool IsValidInput(IAnalysisInputDataSet inputData)
        {
            return _analyzer.IsValidInput(inputData, _options);
        }

        /// <summary>Called when the tool is about to be switched on.</summary>
        /// <param name="displayedRange">If provided, the displayed wavelength range.</param>
        public override void InitializeSettings(DisplayRange? displayedRange)
        {
            // Range setup runs only when both options and data are present. The final argument is
            // false, where RunAutoSetup passes true.
            if (Options != null && _data != null)
            {
                _analyzer.InitializeAnalysisRange(_data, Options, displayedRange, false);
            }
        }

        /// <summary>Update the result calculation.</summary>
        public override IAnalysisResult Update()
        {
            // With no data or options, the stored result is returned unchanged, which is null
            // before the first run.
            if (_data == null || _options == null)
            {
                return _lastResult;
            }

            try
            {
                _analyzer.SetInputData(_data);
                var displayedUnits = _analyzer.GetDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options);
                _lastResult = _analyzer.Run(_options) as ORRData;
                // The active trace's Raman excitation wavelength is passed along with the x-axis
                // unit. It is 0 when there is no data, no active trace or no spectrum.
                _lastResult.SetXAxisUnit(displayedUnits.Item1, GetRamanExcitationWavelengthFromActiveTrace());
                _lastResult.SetYAxisUnit(displayedUnits.Item2);

                UpdateView();
                NotifyOfUpdate();
            }
            catch (ArgumentException e)
            {
                // ArgumentException and every other exception are handled the same way: an error
                // result with the analyzed-trace properties filled in and a view refresh. OnUpdate
                // is not raised.
                _lastResult = new ORRData();
                _lastResult.ErrorMessage = e.Message;
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);

                UpdateView();
            }
            catch (Exception e)
            {
                _lastResult = new ORRData();
                _lastResult.ErrorMessage = e.Message;
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);

                UpdateView();
            }
            return _lastResult;
        }

        /// <summary>Update the display units.</summary>
        public override void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength)
        {
            // Throws before any work if the x unit is null, if the y unit array is null, if it
            // does not hold exactly two entries, if either entry is null, or if the active y unit
            // is null.
            VerifyNoNullUnit(xAxisUnit, yAxisUnits, yAxisUnitOfActiveTrace);
            if (_lastResult == null)
            {
                _ = Update();
                return;
            }
            // Same y unit with a different x unit: only the x-axis of the stored result is
            // converted, using the excitation wavelength argument, and redrawn. Same x and y
            // units: nothing happens. A different y unit: the analysis runs again.
            if (yAxisUnitOfActiveTrace.Equals(_lastResult.yAxisUnit))
            {
                if (!xAxisUnit.Equals(_lastResult.xAxisUnit))
                {
                    _lastResult.SetXAxisUnit(xAxisUnit, excitationWavelength);
                    UpdateView();
                }
            }
            else
            {
                _ = Update();
            }
        }

        /// <summary>Return display-friendly parameter name (used in logging).</summary>
        public override string GetParameterName(string parameterName)
        {
            // Gives "Max Number" for the MaxNumber parameter. Any other name gets an empty string,
            // as in the base class.
            string displayName;
            if (FTSAnalysisOptions.MaxNumber.Equals(parameterName))
            {
                displayName = "Max Number";
            }
            else
            {
                displayName = string.Empty;
            }

            return displayName;
        }

        /// <summary>A trace has been updated.</summary>
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            // Updates to traces other than the one selected for analysis are ignored.
            uint ourIndex = _analyzer.InputData.GetIndexOfTraceToAnalyze(_data, _options);

            if (args.Index == ourIndex)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>The active trace has changed.</summary>
        protected override void OnActiveTraceChanged(object sender, TraceUpdateEventArgs args)
        {
            // An active-trace switch triggers a rerun only when the options analyze the active
            // trace.
            if (_analyzer.InputData.IsAnalyzingActiveTrace(_options))
            {
                UpdateAsynchronously();
            }
        }

        protected override void UpdateView()
        {
            if (View != null)
            {
                // Sets the view's result and options before asking it to redraw.
                UpdateDataOfView(_lastResult, _options);
                View.UpdateResult();
            }
        }

        #endregion

        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // Auto-setup recomputes the analysis range from the view's displayed range, passing
            // true where InitializeSettings passes false.
            _analyzer.InitializeAnalysisRange(_data, _options, setupOptions.DisplayedRange, true);
        }
    }
}
