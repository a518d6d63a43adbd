/*
 * Base class for analysis views that work on traces shown in a graph display. It holds the display
 * and five trace collections, one for each display view, handed in through the Register methods.
 * Each collection's visibility event is wired to an abstract handler the subclass supplies.
 * TraceAnalysisResult names the analyzed view and trace index, and GetAnalyzedTrace resolves that
 * through GetTraces to the actual trace. That trace's visibility and color feed the warning and
 * trace label in UpdateTitleBar.
 */
namespace FTSUserInterface.Analysis
{
    using System;
    using System.Drawing;
    using System.Windows;

    using RalleLin;
    using RalleLin.Analysis;
    using RalleLin.Data;
    using RalleLin.Threading;

    internal abstract class DisplayedAnalysisViewModelBase : AnalysisViewModelBase, IDisplayAwareController, ITraceAwareController
    {
        #region Private Fields

        /// <summary>
        /// Stays null until RegisterDisplay is called; UpdateDisplay does nothing while it is null.
        /// </summary>
        private IDisplay _display;

        private ITraceCollection _spectrumTraces;
        private ITraceCollection _interferogramTraces;
        private ITraceCollection _rawInterferogramTraces;
        private ITraceCollection _oscilloscopeSamplingTraces;
        private ITraceCollection _rawSpectrumTraces;

        #endregion

        #region Abstract Methods
        /// <summary>
        /// Each handler is subscribed to one of the trace collections by the matching Register
        /// method below.
        /// </summary>
        protected abstract void OnSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e);
        protected abstract void OnInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e);
        protected abstract void OnRawInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e);
        protected abstract void OnOscilloscopeSamplingTraceVisibilityChanged(object sender, TraceUpdateEventArgs e);
        protected abstract void OnRawSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e);

        public abstract string AnalysisTitle { get; }
        #endregion

        #region Constructor

        protected DisplayedAnalysisViewModelBase(IAnalysisTitleBar titleBar, SoftwareSettings settings,
                                                 bool allowTimeSeriesTracking, bool allowSetupPanel)
            : base(titleBar, allowTimeSeriesTracking, allowSetupPanel)
        {
            // Settings are required, since UpdateTitleBar reads the user experience level from
            // them without a null check.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings), "The settings must not be null when creating a new power analysis view.");
            }

            _display = null;
            Settings = settings;
        }
        #endregion

        #region Protected Properties

        protected virtual Visibility TraceLabelLetterVisibility => Visibility.Visible;

        public virtual void RegisterDisplay(IDisplay display)
        {
            _display = display;
        }

        /// <summary>
        /// The handler is unsubscribed from the old collection before the swap, so a replaced
        /// collection no longer calls into this view; passing null just detaches. The other
        /// Register methods follow the same pattern.
        /// </summary>
        public virtual void RegisterSpectrumTraces(ITraceCollection spectrumTraces)
        {
            if (_spectrumTraces != null)
            {
                _spectrumTraces.OnTraceVisibilityChanged -= OnSpectrumTraceVisibilityChanged;
            }

            _spectrumTraces = spectrumTraces;
            if (_spectrumTraces != null)
            {
                _spectrumTraces.OnTraceVisibilityChanged += OnSpectrumTraceVisibilityChanged;
            }
        }

        public void RegisterInterferogramTraces(ITraceCollection interferogramTraces)
        {
            if (_interferogramTraces != null)
            {
                _interferogramTraces.OnTraceVisibilityChanged -= OnInterferogramTraceVisibilityChanged;
            }

            _interferogramTraces = interferogramTraces;
            if (_interferogramTraces != null)
            {
                _interferogramTraces.OnTraceVisibilityChanged += OnInterferogramTraceVisibilityChanged;
            }
        }

        public void RegisterOscilloscopeSamplingTraces(ITraceCollection oscilloscopeSamplingTraces)
        {
            if (_oscilloscopeSamplingTraces != null)
            {
                _oscilloscopeSamplingTraces.OnTraceVisibilityChanged -= OnOscilloscopeSamplingTraceVisibilityChanged;
            }

            _oscilloscopeSamplingTraces = oscilloscopeSamplingTraces;
            if (_oscilloscopeSamplingTraces != null)
            {
                _oscilloscopeSamplingTraces.OnTraceVisibilityChanged += OnOscilloscopeSamplingTraceVisibilityChanged;
            }
        }

        public void RegisterRawInterferogramTraces(ITraceCollection rawInterferogramTraces)
        {
            if (_rawInterferogramTraces != null)
            {
                _rawInterferogramTraces.OnTraceVisibilityChanged -= OnRawInterferogramTraceVisibilityChanged;
            }

            _rawInterferogramTraces = rawInterferogramTraces;
            if (_rawInterferogramTraces != null)
            {
                _rawInterferogramTraces.OnTraceVisibilityChanged += OnRawInterferogramTraceVisibilityChanged;
            }
        }
        public void RegisterRawSpectrumTraces(ITraceCollection rawSpectrumTraces)
        {
            if (_rawSpectrumTraces != null)
            {
                _rawSpectrumTraces.OnTraceVisibilityChanged -= OnRawSpectrumTraceVisibilityChanged;
            }

            _rawSpectrumTraces = rawSpectrumTraces;
            if (_rawSpectrumTraces != null)
            {
                _rawSpectrumTraces.OnTraceVisibilityChanged += OnRawSpectrumTraceVisibilityChanged;
            }
        }

        protected IDisplay MainDisplay => _display;

        public SoftwareSettings Settings { get; private set; }

        protected void UpdateDisplay()
        {
            if (_display == null)
            {
                return;
            }

            // Calls made off the UI thread are sent back through the dispatcher and re-enter this
            // method on the UI thread. With no dispatcher, the graph is updated from the calling
            // thread.
            if (!ThreadUtils.IsUiThread && ThreadDispatcher != null)
            {
                ThreadDispatcher.Invoke((System.Action)(() =>
                {
                    UpdateDisplay();
                }));
                return;
            }

            _display.UpdateGraph(false, false);
        }
        #endregion

        #region Trace Support

        public AnalysisDataOfSingleTrace TraceAnalysisResult { get; protected set; }

        /// <summary>
        /// Returns null for a view whose collection was never registered; views other than these
        /// five throw.
        /// </summary>
        protected ITraceCollection GetTraces(DisplayView view)
        {
            switch (view)
            {
                case DisplayView.Spectrum:
                    return _spectrumTraces;
                case DisplayView.Interferogram:
                    return _interferogramTraces;
                case DisplayView.RawInterferogram:
                    return _rawInterferogramTraces;
                case DisplayView.OscilloscopeSampling:
                    return _oscilloscopeSamplingTraces;
                case DisplayView.RawSpectrum:
                    return _rawSpectrumTraces;
                default:
                    throw new NotImplementedException("Only spectrum and interferogram traces are implemented");
            }
        }

        /// <summary>
        /// Falls back to DefaultView, which is Spectrum unless overridden, until a trace result
        /// exists.
        /// </summary>
        public virtual DisplayView AnalyzedView => TraceAnalysisResult == null ? DefaultView : TraceAnalysisResult.analyzedView;

        protected virtual DisplayView DefaultView => DisplayView.Spectrum;

        protected virtual string GetWarningForUser()
        {
            // With no trace result, GetAnalyzedTrace is null, so the warning shows whenever a
            // collection for the view is registered.
            if ((GetTraces(AnalyzedView) != null) && (!AnalyzedTraceIsShown()))
            {
                return "Analyzed trace is not shown.";
            }
            return string.Empty;
        }

        protected ITrace GetAnalyzedTrace()
        {
            if (TraceAnalysisResult == null || GetTraces(AnalyzedView) == null)
            {
                return null;
            }

            // The result's trace index is looked up in the collection of the analyzed view.
            return GetTraces(AnalyzedView).GetTrace(TraceAnalysisResult.analyzedTrace.index);
        }

        protected bool AnalyzedTraceIsShown()
        {
            ITrace analyzedTrace = GetAnalyzedTrace();
            if (analyzedTrace == null)
            {
                return false;
            }

            return analyzedTrace.Show;
        }

        protected Color ColorOfAnalyzedTrace()
        {
            ITrace analyzedTrace = GetAnalyzedTrace();
            if (analyzedTrace == null)
            {
                // Black is the color used when no analyzed trace can be resolved.
                return Color.Black;
            }

            return analyzedTrace.Color;
        }

        public void UpdateTitleBar()
        {
            if (TitleBar == null)
            {
                return;
            }

            // The warning text from GetWarningForUser goes next to the title.
            TitleBar.UpdateTitle(AnalysisTitle, GetWarningForUser());
            if (TraceAnalysisResult == null)
            {
                // Without a trace result the label is empty, but visibility still follows
                // TraceLabelLetterVisibility.
                TitleBar.UpdateTraceInformation(string.Empty, TraceLabelLetterVisibility, ColorOfAnalyzedTrace(), AnalyzedTraceIsShown());
                return;
            }

            // Basic users analyzing an interferogram get a hidden placeholder label instead of the
            // trace letter.
            if (AnalyzedView == DisplayView.Interferogram && this.Settings.UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.Basic)
            {
                TitleBar.UpdateTraceInformation(" ", Visibility.Hidden, ColorOfAnalyzedTrace(), AnalyzedTraceIsShown());
            }
            else
            {
                // The letter comes from the trace index together with the view, so the same index
                // can give a different letter in each view.
                TitleBar.UpdateTraceInformation(Trace.GetLetterStringFromIndex(TraceAnalysisResult.analyzedTrace.index, AnalyzedView), TraceLabelLetterVisibility, ColorOfAnalyzedTrace(), AnalyzedTraceIsShown());
            }
        }

        /// <summary>
        /// Force to display analysis title in floating layout
        /// even if the title bar is visible
        /// </summary>
        public void SetTitleForFloatingWindow()
        {
            if (TitleBar == null)
            {
                return;
            }

            // This overload is given only the title, so no warning text is passed, unlike
            // UpdateTitleBar.
            TitleBar.UpdateTitle(AnalysisTitle);
        }

        #endregion

        #region AnalysisViewModelBase

        protected override void DoRunAutoSetup(object sender, EventArgs e)
        {
            // Relies on a registered display and a non-null TraceAnalysisResult; the range of the
            // analyzed trace's axis is passed on as the auto-setup range.
            DisplayRange range = _display.GetDisplayRange(TraceAnalysisResult.analyzedTrace.axis);
            FireAutoSetup(new AnalysisViewEventArgs(range));
        }
        #endregion
    }
}
