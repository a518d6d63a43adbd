using System;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Abstract class to represent a controller that supports the allModes acquisition mode.
    /// </summary>
    public abstract class AnalysisControllerForAllModes : AnalysisController
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        protected AnalysisControllerForAllModes(IAnalysisMode mode) : base(mode)
        {
        }
        #endregion //Constructor

        /// <summary>
        /// Assign a data set to the analyzer.
        /// </summary>
        /// <param name="inputData">The data set</param>
        public override void SetInputData(IAnalysisInputDataSet inputData)
        {
            // Handlers are detached from the previous data set first so a replaced set no longer
            // triggers analysis on this controller.
            if (_data != null)
            {
                //unsubscribe from events
                _data.SpectrumTraces.OnChangeTrace -= OnTraceUpdated;
                _data.InterferogramTraces.OnChangeTrace -= OnInterferogramTraceUpdated;
                _data.RawInterferogramTraces.OnChangeTrace -= OnRawInterferogramTraceUpdated;
                _data.OscilloscopeSamplingTraces.OnChangeTrace -= OnOscilloscopeSamplingTraceUpdated;
                _data.RawSpectrumTraces.OnChangeTrace -= OnRawSpectrumTraceUpdated;
                _data.SpectrumTraces.OnActiveTraceChange -= OnActiveTraceChanged;
                _data.InterferogramTraces.OnActiveTraceChange -= OnActiveInterferogramTraceChanged;
                // The raw interferogram, oscilloscope and raw spectrum lists route active-trace
                // changes to their change-trace handlers, so removal must name the same handlers
                // used when subscribing.
                _data.RawInterferogramTraces.OnActiveTraceChange -= OnRawInterferogramTraceUpdated;
                _data.OscilloscopeSamplingTraces.OnActiveTraceChange -= OnOscilloscopeSamplingTraceUpdated;
                _data.RawSpectrumTraces.OnActiveTraceChange -= OnRawSpectrumTraceUpdated;
            }
            // Passing null detaches from the old set and leaves the controller without input;
            // Update then returns the last result unchanged.
            _data = inputData;
            if (_data != null)
            {
                //start listening to events
                _data.SpectrumTraces.OnChangeTrace += OnTraceUpdated;
                _data.InterferogramTraces.OnChangeTrace += OnInterferogramTraceUpdated;
                _data.RawInterferogramTraces.OnChangeTrace += OnRawInterferogramTraceUpdated;
                _data.OscilloscopeSamplingTraces.OnChangeTrace += OnOscilloscopeSamplingTraceUpdated;
                _data.RawSpectrumTraces.OnChangeTrace += OnRawSpectrumTraceUpdated;
                // Active-trace changes of the spectrum and interferogram lists use dedicated
                // handlers that also check whether the active trace is the analyzed one.
                _data.SpectrumTraces.OnActiveTraceChange += OnActiveTraceChanged;
                _data.InterferogramTraces.OnActiveTraceChange += OnActiveInterferogramTraceChanged;
                _data.RawInterferogramTraces.OnActiveTraceChange += OnRawInterferogramTraceUpdated;
                _data.OscilloscopeSamplingTraces.OnActiveTraceChange += OnOscilloscopeSamplingTraceUpdated;
                _data.RawSpectrumTraces.OnActiveTraceChange += OnRawSpectrumTraceUpdated;
            }
        }

        /// <summary>
        /// Receives the callback when a new wavelength trace is acquired.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The index of the new trace in the Update() function</param>
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            //Only execute Update() when the input trace is affected
            if (Analyzer().InputData.AnalyzedView(Options) != DisplayView.Spectrum)
            {
                // Changes to a trace type other than the analyzed view are ignored, so one
                // controller reacts to only one of the five trace lists at a time.
                return;
            }

            // The index is looked up on every event because the analyzed trace can change with the
            // options between events.
            uint indexOfTraceToAnalyze = Analyzer().InputData.GetIndexOfTraceToAnalyze(_data, Options);

            // Only a change to the analyzed trace triggers a rerun; updates to other traces of the
            // same view are ignored.
            if ((uint)args.Index == indexOfTraceToAnalyze)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Receives the callback when a new interferogram trace is acquired
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The index of the new trace in the Update() function</param>
        protected virtual void OnInterferogramTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            //Only execute Update() when the input trace is affected
            if (Analyzer().InputData.AnalyzedView(Options) != DisplayView.Interferogram)
            {
                return;
            }

            uint indexOfTraceToAnalyze = Analyzer().InputData.GetIndexOfTraceToAnalyze(_data, Options);

            if ((uint)args.Index == indexOfTraceToAnalyze)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Receives the callback when a new raw interferogram is acquired
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The index of the new trace in the Update() function</param>
        protected virtual void OnRawInterferogramTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            //Only execute Update() when the input trace is affected
            if (Analyzer().InputData.AnalyzedView(Options) != DisplayView.RawInterferogram)
            {
                return;
            }

            uint indexOfTraceToAnalyze = Analyzer().InputData.GetIndexOfTraceToAnalyze(_data, Options);

            if ((uint)args.Index == indexOfTraceToAnalyze)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Receives the callback when a new oscilloscope sampling trace is acquired.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The index of the new trace in the Update() function</param>
        protected virtual void OnOscilloscopeSamplingTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            //Only execute Update() when the input trace is affected
            if (Analyzer().InputData.AnalyzedView(Options) != DisplayView.OscilloscopeSampling)
            {
                return;
            }

            uint indexOfTraceToAnalyze = Analyzer().InputData.GetIndexOfTraceToAnalyze(_data, Options);

            if ((uint)args.Index == indexOfTraceToAnalyze)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Receives the callback when a new raw spectrum trace is acquired.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The index of the new trace in the Update() function</param>
        protected virtual void OnRawSpectrumTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
            //Only execute Update() when the input trace is affected
            if (Analyzer().InputData.AnalyzedView(Options) != DisplayView.RawSpectrum)
            {
                return;
            }

            uint indexOfTraceToAnalyze = Analyzer().InputData.GetIndexOfTraceToAnalyze(_data, Options);

            if ((uint)args.Index == indexOfTraceToAnalyze)
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Reacts on a change of the active wavelength trace.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The event args; empty</param>
        protected override void OnActiveTraceChanged(object sender, TraceUpdateEventArgs args)
        {
            // A rerun is needed only when the spectrum view is analyzed and the options follow the
            // active trace; a fixed trace index is unaffected by which trace is active.
            if (Analyzer().InputData.AnalyzedView(Options) == DisplayView.Spectrum
                && Analyzer().InputData.IsAnalyzingActiveTrace(Options))
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Interferogram counterpart of OnActiveTraceChanged; reruns only when the interferogram
        /// view is analyzed and the options follow the active trace.
        /// </summary>
        protected virtual void OnActiveInterferogramTraceChanged(object sender, TraceUpdateEventArgs args)
        {
            if (Analyzer().InputData.AnalyzedView(Options) == DisplayView.Interferogram
                && Analyzer().InputData.IsAnalyzingActiveTrace(Options))
            {
                UpdateAsynchronously();
            }
        }

        /// <summary>
        /// Abstract getter for the TraceAnalyzerForAllModes.
        /// </summary>
        internal abstract TraceAnalyzerForAllModes Analyzer();
    }
}
