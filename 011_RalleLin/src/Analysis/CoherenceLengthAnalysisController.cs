/*
 * Runs coherence length analysis on interferogram traces and can average successive results before
 * showing them. SetInputData subscribes to interferogram trace events. Changes to the analyzed
 * trace, or to the active trace, start UpdateAsynchronously in the base class, which calls Update
 * on a worker task. Update feeds the data to the analyzer, reads the display units, runs it, and
 * stamps those units on the new result. It then merges the result into the running average and
 * refreshes the view. Any failure is turned into a result with a NaN coherence length in
 * centimeters that carries the exception message.
 */
using System;
using SelteTia;
using RalleLin.Analysis.AutoSetup;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    public class CoherenceLengthAnalysisController : AnalysisControllerWithHistory
    {
        private CoherenceLengthAnalysisOptions _options;
        private CoherenceLengthAnalyzer _analyzer;
        private CoherenceLengthData _lastResult;

        public CoherenceLengthAnalysisController(IAnalysisMode mode) : base(mode)
        {
            SetupOptions();
            // The public constructor creates its own analyzer on a new LibraryAnalysis. The
            // internal constructor takes an analyzer from the caller, and Clone uses it for that.
            _analyzer = new CoherenceLengthAnalyzer(new LibraryAnalysis());            
        }

        internal CoherenceLengthAnalysisController(IAnalysisMode mode, CoherenceLengthAnalyzer analyzer) : base(mode)
        {
            SetupOptions();
            _analyzer = analyzer;
        }

        #region AnalysisController overrides

        public override IAnalysisController Clone()
        {
            // The clone shares this controller's analyzer instance. Its options are copied and
            // pointed at the clone as their controller. The last result is copied only when one
            // exists.
            CoherenceLengthAnalysisController theClone = new CoherenceLengthAnalysisController(Mode(), _analyzer);
            theClone._options = _options.Clone() as CoherenceLengthAnalysisOptions;
            theClone._options.Controller = theClone;
            if (_lastResult != null)
            {
                theClone._lastResult = _lastResult.Clone() as CoherenceLengthData;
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
                if (value is CoherenceLengthAnalysisOptions analysisOptions)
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

        /// <summary>Provide input data with one spectrum and possibly other needed outputs.</summary>
        /// <param name="inputData">The input data.</param>
        public override void SetInputData(IAnalysisInputDataSet inputData)
        {
            // Replaces the base behaviour and always uses the interferogram traces, whatever the
            // options say. Handlers are removed from the old data set before the new one is
            // stored, so the old set stops calling this controller.
            if (_data != null)
            {
                _data.InterferogramTraces.OnChangeTrace -= OnTraceUpdated;
                _data.InterferogramTraces.OnActiveTraceChange -= OnActiveTraceChanged;
            }
            _data = inputData;
            if (_data != null)
            {
                _data.InterferogramTraces.OnChangeTrace += OnTraceUpdated;
                _data.InterferogramTraces.OnActiveTraceChange += OnActiveTraceChanged;
            }
        }

        /// <summary>Update the result calculation.</summary>
        public override IAnalysisResult Update()
        {
            // With no data or no options, the previous result is returned unchanged, which is null
            // before the first run. The view is not touched.
            if (_data == null || _options == null)
            {
                return _lastResult;
            }

            try
            {
                _analyzer.SetInputData(_data);
                var displayedUnits = _analyzer.GetDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options);
                CoherenceLengthData newResult = _analyzer.Run(_options) as CoherenceLengthData;
                // Double.MaxValue goes where the other controllers pass the active trace's Raman
                // excitation wavelength.
                newResult.SetXAxisUnit(displayedUnits.Item1, Double.MaxValue);
                newResult.SetYAxisUnit(displayedUnits.Item2);
                
                // The new result is not shown directly. It goes through the averaging rules first,
                // and the view is then given _lastResult.
                UpdateAveragedResult(newResult);

                UpdateView();
                NotifyOfUpdate();
            }
            catch (ArgumentException e)
            {
                // Replacing _lastResult with a NaN result restarts the average: at the next valid
                // run the NaN check in UpdateAveragedResult simply keeps the new result. View is
                // refreshed, but OnUpdate is not raised.
                _lastResult = new CoherenceLengthData();
                _lastResult.coherenceLength = new PhysicalValue(Double.NaN, new Centimeter());
                _lastResult.ErrorMessage = e.Message;
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                UpdateView();
            }
            catch (Exception e)
            {
                _lastResult = new CoherenceLengthData();
                _lastResult.coherenceLength = new PhysicalValue(Double.NaN, new Centimeter());
                _lastResult.ErrorMessage = e.Message;
                // The general handler fills in only the analyzed trace index from the analyzer.
                // The ArgumentException path calls SetPropertiesOfAnalyzedTrace instead.
                _lastResult.analyzedTrace.index = _analyzer.InputData.GetIndexOfTraceToAnalyze(_data, _options);

                UpdateView();
            }

            return _lastResult;
        }

        /// <summary>Update the display units.</summary>
        public override void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength)
        {
            // All arguments are ignored. A synchronous Update runs only when no result exists yet.
            if (_lastResult == null)
            {
                _ = Update();
            }
        }

        /// <summary>A trace has been updated.</summary>
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            // Updates to any trace other than the one the options select for analysis are ignored.
            uint ourIndex = _analyzer.InputData.GetIndexOfTraceToAnalyze(_data, _options);

            if (args.Index == ourIndex)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>The active trace has changed.</summary>
        protected override void OnActiveTraceChanged(object sender, TraceUpdateEventArgs args)
        {
            // Switching the active trace triggers a rerun only when the options analyze the active
            // trace.
            if (_analyzer.InputData.IsAnalyzingActiveTrace(_options))
            {
                UpdateAsynchronously();
            }
        }

        #region continuous averaging

        private void UpdateAveragedResult(CoherenceLengthData newResult)
        {
            // GetAveragesToMake comes from AnalysisControllerWithHistory. A value of 0 or 1 turns
            // averaging off: each new result replaces the last one and gets averageNum 1.
            uint averagesToMake = GetAveragesToMake();
            if (averagesToMake <= 1)
            {
                _lastResult = newResult;
                _lastResult.averageNum = 1;
                return;
            }

            // New result is NaN: Don't overwrite good result, except if we don't have a result.
            if (Double.IsNaN(newResult.coherenceLength.value))
            {
                // Example: averaging over 5 with a stored 3.2 cm and a new NaN result. The 3.2 cm
                // value and its averageNum stay, and only the error message of the failed run is
                // copied over.
                if (_lastResult == null || Double.IsNaN(_lastResult.coherenceLength.value))
                {
                    _lastResult = newResult;
                    return;
                }
                else
                {
                    _lastResult.ErrorMessage = newResult.ErrorMessage;
                    return;
                }
            }

            // (old) result is NaN (and new result is not): Just keep new result
            if (_lastResult != null && Double.IsNaN(_lastResult.coherenceLength.value))
            {
                _lastResult = newResult;
                return;
            }
            // The first valid result with averaging on starts from an empty result whose
            // averageNum is 0. UpdateAveragedData then merges the new value into it.
            if (_lastResult == null)
            {
                _lastResult = new CoherenceLengthData();
                _lastResult.averageNum = 0;
            }

            UpdateAveragedData(_lastResult, newResult.coherenceLength, averagesToMake);
            // The averaged result takes the timestamp of the newest run.
            _lastResult.TimeStamp = newResult.TimeStamp;
        }

        #endregion

        /// <summary>
        /// The view is given the current result and options before it is asked to redraw.
        /// </summary>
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

        private void SetupOptions()
        {
            _options = new CoherenceLengthAnalysisOptions(this);
        }

        /// <summary>
        /// The base handler for the view's auto-setup request calls this method, so for this
        /// controller that request ends in this exception.
        /// </summary>
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            throw new NotImplementedException("No automatic setup implemented for coherence length analysis.");
        }
    }
}
