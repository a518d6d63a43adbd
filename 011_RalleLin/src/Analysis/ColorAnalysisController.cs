/*
 * Runs color analysis on spectrum traces. The options keep the Raman excitation wavelength of the
 * active trace, refreshed before the analysis range is initialised and before every run. Trace
 * subscription comes from the base SetInputData. Trace events go through UpdateAsynchronously,
 * which ends in Update. InitializeSettings and RunAutoSetup both ask the analyzer to set the
 * analysis range from the displayed range, differing only in the final flag (false and true). Each
 * new result replaces the previous one with no averaging. Failures store an empty ColorData that
 * carries the exception message.
 */
using System;
using System.Xml.Serialization;
using SelteTia;
using RalleLin.Analysis.AutoSetup;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    public class ColorAnalysisController : AnalysisController
    {
        private ColorAnalysisOptions _options;
        private ColorAnalyzer _analyzer;
        ColorData _lastResult;

        /// <summary>Constructor.</summary>
        /// <param name="mode">Provides mode which the client should understand.</param>
        public ColorAnalysisController(IAnalysisMode mode) : base(mode)
        {
            // At construction _data is still null, so the options start with an excitation
            // wavelength of 0. InitializeSettings or Update refreshes it later.
            CreateOptions();
            _analyzer = new ColorAnalyzer(new LibraryAnalysis());
            _analyzer.AutoSetup = new ColorAnalysisAutoSetup();
        }

        internal ColorAnalysisController(IAnalysisMode mode, ColorAnalyzer analyzer) : base(mode)
        {
            _options = new ColorAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            _analyzer = analyzer;
            // Both constructors attach a new ColorAnalysisAutoSetup to the analyzer. Because Clone
            // passes the shared analyzer in, cloning also replaces the auto-setup on the
            // original's analyzer.
            _analyzer.AutoSetup = new ColorAnalysisAutoSetup();
        }

        #region AnalysisController overrides

        public override IAnalysisController Clone()
        {
            // The clone shares the analyzer. Its options are copied and pointed at the clone, and
            // the last result is copied only when present.
            ColorAnalysisController theClone = new ColorAnalysisController(Mode(), _analyzer);
            theClone._options = _options.Clone() as ColorAnalysisOptions;
            theClone._options.Controller = theClone;
            if (_lastResult != null)
            {
                theClone._lastResult = _lastResult.Clone() as ColorData;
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
                if (value is ColorAnalysisOptions analysisOptions)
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
            // Does nothing until both options and data exist. The excitation wavelength is
            // refreshed first, so the range is set with the current value.
            if (Options != null && _data != null)
            {
                _options.UpdateExcitationWavelength(GetRamanExcitationWavelengthFromActiveTrace());
                _analyzer.InitializeAnalysisRange(_data, Options, displayedRange, false);
            }
        }

        /// <summary>Update the result calculation.</summary>
        public override IAnalysisResult Update()
        {
            if (_data == null || _options == null)
            {
                return _lastResult;
            }

            try
            {
                _analyzer.SetInputData(_data);
                _options.UpdateExcitationWavelength(GetRamanExcitationWavelengthFromActiveTrace());
                Tuple<Unit, Unit> displayedUnits = _analyzer.GetDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options);
                // The previous result is overwritten directly. It is not merged or averaged.
                _lastResult = _analyzer.Run(_options) as ColorData;
                _lastResult.SetXAxisUnit(displayedUnits.Item1, GetRamanExcitationWavelengthFromActiveTrace());
                _lastResult.SetYAxisUnit(displayedUnits.Item2);
            }
            catch (NullReferenceException e)
            {
                // This path stores the message without analyzed-trace properties. It returns
                // without refreshing the view, so the view keeps its last result.
                _lastResult = new ColorData();
                _lastResult.ErrorMessage = e.Message;

                return _lastResult;
            }
            catch (ArgumentException e)
            {
                _lastResult = new ColorData();
                _lastResult.ErrorMessage = e.Message;
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                UpdateView();
                return _lastResult;
            }
            // Although we swallow exceptions and return _lastResult, update the view with the new (failed) update:
            catch (Exception e)
            {
                _lastResult = new ColorData();
                _lastResult.ErrorMessage = e.Message;
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                UpdateView();
                return _lastResult;
            }
            // OnUpdate is raised only on this successful path.
            UpdateView();
            NotifyOfUpdate();

            return _lastResult;
        }

        /// <summary>Update the display units.</summary>
        public override void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength)
        {
            // The unit arguments are not used. Without a result a full Update runs; otherwise only
            // the analyzer's threshold is recomputed and the view is redrawn.
            if (_lastResult == null)
            {
                _ = Update();
            }
            else
            {
                _analyzer.UpdateThresholdValue(_options);
                UpdateView();
            }
        }  

        /// <summary>A trace has been updated.</summary>
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            // Reruns only when the changed trace is the one the options select.
            uint ourIndex = _analyzer.InputData.GetIndexOfTraceToAnalyze(_data, _options);

            if (args.Index == ourIndex)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>The active trace has changed.</summary>
        protected override void OnActiveTraceChanged(object sender, TraceUpdateEventArgs args)
        {
            // An active-trace switch matters only when the options analyze the active trace.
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

        #endregion
        private void CreateOptions()
        {
            _options = new ColorAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
        }

        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // Passes true as the last argument, where InitializeSettings passes false.
            _analyzer.InitializeAnalysisRange(_data, _options, setupOptions.DisplayedRange, true);
        }
    }
}
