using System;
using System.Threading;
using System.Threading.Tasks;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Base for the analysis tool controllers. It keeps the input data and the view and forwards
    /// view events. It also runs Update on a worker task, with at most one run in flight at a time.
    /// </summary>
    public abstract class AnalysisController : IAnalysisController
    {
        /// <summary>The analysis controller's input data.</summary>
        protected IAnalysisInputDataSet _data;

        /// <summary>
        /// Only assigned through the View setter, so that view event handlers are never left
        /// attached to a replaced view.
        /// </summary>
        IAnalysisView _view;

        /// <summary>An indication whether the calculation is already running.</summary>
        protected int _ThreadIsRunning;

        /// <summary>Analysis mode, provided by factory.</summary>
        private IAnalysisMode _ourMode;

        #region IAnalysisController members

        /// <summary>Create a copy of this controller.</summary>
        public abstract IAnalysisController Clone();

        /// <summary>Analysis options have been changed.</summary>
        public abstract IAnalysisOptions Options { get; set; }

        /// <summary>The analysis result.</summary>
        public abstract IAnalysisResult LastResult { get; }

        /// <summary>Check if a provided spectrum is valid for the analysis.</summary>
        public abstract bool IsValidInput(IAnalysisInputDataSet inputData);

        /// <summary>Update the result calculation synchronously.</summary>
        public abstract IAnalysisResult Update();

        /// <summary>Update the display units.</summary>
        public abstract void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength);

        #endregion

        #region protected methods

        /// <summary>Called when the tool is about to be switched on.</summary>
        /// <param name="setupOptions">The automatic setup parameters, e.g. the displayed wavelength range.</param>
        protected abstract void RunAutoSetup(AutoSetupParameters setupOptions);

        /// <summary>A trace has been updated.</summary>
        protected abstract void OnTraceUpdated(object sender, RalleLin.Data.TraceUpdateEventArgs args);

        /// <summary>The active trace has changed.</summary>
        protected abstract void OnActiveTraceChanged(object sender, RalleLin.Data.TraceUpdateEventArgs args);

        /// <summary>Update the displayed result.</summary>
        protected abstract void UpdateView();

        #endregion

        /// <summary>Constructor: Create a new instance with given mode.</summary>
        protected AnalysisController(IAnalysisMode mode)
        {
            _ourMode = mode;
            // Counts every background update started since construction. It is never reset.
            NumberOfAsynchronousUpdates = 0;
            _ThreadIsRunning = 0;
        }

        /// <summary>The number of asynchronous updates that have been started.</summary>
        internal int NumberOfAsynchronousUpdates
        {
            get;
            private set;
        }

        #region Event members

        /// <summary>Fires when the analysis calculation has finished.</summary>
        public virtual event EventHandler<AnalysisControllerEventArgs> OnUpdate;

        /// <summary>Fires when the dialog has been closed.</summary>
        public virtual event EventHandler<AnalysisControllerEventArgs> OnQuit;

        /// <summary>Fires when the dialog requests to take measurements for long-term analysis.</summary>
        public virtual event EventHandler<AnalysisControllerEventArgs> OnStartLongTermAnalysis;

        /// <summary>Fires when message is send from the View to Form1.</summary>
        public virtual event EventHandler<AnalysisEventArgs> OnRequestToForm1;

        #endregion

        #region INotificationController members

        /// <summary>Notify controller of the active mode.</summary>
        public virtual IAnalysisMode Mode()
        {
            return _ourMode;
        }

        /// <summary>A link to the view that displays our results.</summary>
        public IAnalysisView View
        {
            get
            {
                return _view;
            }
            set
            {
                // Unsubscribe from the old view before replacing it. Otherwise a discarded view
                // would keep raising events into this controller.
                if (null != _view)
                {
                    _view.OnQuit -= OnQuitFromView;
                    _view.OnStartLongTermAnalysis -= OnStartLongTermAnalysisFromView;
                    _view.OnAutoSetup -= OnRunAutoSetupFromView;
                    _view.OnUpdate -= OnUpdateFromView;
                    _view.OnRequestToForm1 -= OnRequestToForm1View;
                }

                _view = value;

                // Assigning null only detaches the handlers and leaves no view subscribed.
                if (null != _view)
                {
                    _view.OnQuit += OnQuitFromView;
                    _view.OnStartLongTermAnalysis += OnStartLongTermAnalysisFromView;
                    _view.OnAutoSetup += OnRunAutoSetupFromView;
                    _view.OnUpdate += OnUpdateFromView;
                    _view.OnRequestToForm1 += OnRequestToForm1View;
                }
            }
        }

        /// <summary>ID parameter for Form1 to identify the Controller-View pair</summary>
        public object Tag  
        {
            get;
            set;
        }

        public virtual void InitializeSettings(DisplayRange? displayedRange)
        {
        }

        /// <summary>Provide input data with one spectrum and possibly other needed outputs.</summary>
        /// <param name="inputData">The input data.</param>
        public virtual void SetInputData(IAnalysisInputDataSet inputData)
        {
            // Detach from both trace collections. Which one was subscribed depends on the options
            // at the time, and those may have changed since.
            if (_data != null)
            {
                _data.SpectrumTraces.OnChangeTrace -= OnTraceUpdated;
                _data.SpectrumTraces.OnActiveTraceChange -= OnActiveTraceChanged;
                _data.InterferogramTraces.OnChangeTrace -= OnTraceUpdated;
                _data.InterferogramTraces.OnActiveTraceChange -= OnActiveTraceChanged;
            }
            _data = inputData;
            // A null input detaches the controller from all trace events and does nothing more.
            if (_data == null)
            {
                return;
            }
            // Only one collection is subscribed, so changes to the other trace kind do not trigger
            // a recalculation.
            if (DualViewAnalysisHelper.IsAnalyzingInterferogramView(Options))
            {
                _data.InterferogramTraces.OnChangeTrace += OnTraceUpdated;
                _data.InterferogramTraces.OnActiveTraceChange += OnActiveTraceChanged;
            }
            else
            {
                _data.SpectrumTraces.OnChangeTrace += OnTraceUpdated;
                _data.SpectrumTraces.OnActiveTraceChange += OnActiveTraceChanged;
            }
        }

        /// <summary>Update the result calculation.</summary>
        public void UpdateAsynchronously()
        {
            // The check and the set are two separate steps, not one atomic compare-and-set. Two
            // callers can both see 0 and both start a task.
            if (0 == _ThreadIsRunning)
            {
                // Cleared to 0 only in UpdateNoThrow's finally block. Trace changes that arrive
                // while a run is in flight are dropped, not queued.
                Interlocked.Exchange(ref _ThreadIsRunning, 1);
                NumberOfAsynchronousUpdates++;
                _ = Task.Factory.StartNew(UpdateNoThrow);
            }
        }

        /// <summary>Verify some properties of the static OverrideDisplayUnits are not null.</summary>
        /// <param name="xAxisUnit">The x axis unit.</param>
        /// <param name="yAxisUnits">The available y axis units.</param>
        /// <param name="yAxisUnitOfActiveTrace">The y axis unit of the active trace.</param>
        protected static void VerifyNoNullUnit(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace)
        {
            if (null == xAxisUnit)
            {
                throw new ArgumentNullException("xAxisUnit", "The x-axis unit must not be null.");
            }
            if (null == yAxisUnits)
            {
                throw new ArgumentNullException("yAxisUnits", "The y-axis unit must not be null.");
            }
            // Exactly two y-axis units are required, and both must be non-null.
            if (2 != yAxisUnits.Length)
            {
                throw new ArgumentException("There must be two y-axis units.", "yAxisUnits");
            }
            if (null == yAxisUnits[0])
            {
                throw new ArgumentNullException("yAxisUnits", "The y-axis unit must not be null.");
            }
            if (null == yAxisUnits[1])
            {
                throw new ArgumentNullException("yAxisUnits", "The y-axis unit must not be null.");
            }
            if (null == yAxisUnitOfActiveTrace)
            {
                throw new ArgumentNullException("yAxisUnitOfActiveTrace", "The y-axis unit must not be null.");
            }
        }

        /// <summary>Return display-friendly parameter name (used in logging).</summary>
        public virtual string GetParameterName(string parameterName)
        {
            return string.Empty;
        }

        #endregion

        private void OnQuitFromView(object sender, AnalysisEventArgs e)
        {
            // These handlers invoke the events without a null check. Raising one with no
            // subscribers throws NullReferenceException.
            OnQuit(this, new AnalysisControllerEventArgs(this));
        }

        private void OnRequestToForm1View(object sender, AnalysisEventArgs e)
        {
            OnRequestToForm1(this, e);
        }

        private void OnStartLongTermAnalysisFromView(object sender, AnalysisEventArgs e)
        {
            OnStartLongTermAnalysis(this, new AnalysisControllerEventArgs(this));
        }

        private void OnRunAutoSetupFromView(object sender, AnalysisViewEventArgs e)
        {
            AutoSetupParameters setup = new AutoSetupParameters(e.DisplayedRange);
            RunAutoSetup(setup);
        }
        
        private void OnUpdateFromView(object sender, AnalysisEventArgs e)
        {
            Update();
        }

        /// <summary>Inform the controller that the analysis calculation has finished.</summary>
        protected void NotifyOfUpdate()
        {
            if (OnUpdate != null)
            {
                OnUpdate(this, new AnalysisControllerEventArgs(this));
            }
        }

        /// <summary>Retrieve the excitation wavelength of the measurement from which the active trace originates.</summary>
        /// <returns>The excitation wavelength in nm of the measurement: 0nm if nonexistent.</returns>
        protected double GetRamanExcitationWavelengthFromActiveTrace()
        {
            // Returns 0 when there is no data, no active trace or no spectrum. Callers receive 0
            // rather than an exception.
            double excitationWL = 0.0f;
            if (_data != null && _data.SpectrumTraces != null && _data.SpectrumTraces.ActiveTrace() != null)
            {
                RalleLin.ISpectrum ourSpectrum = _data.SpectrumTraces.ActiveTrace().data.GetSpectrum();
                if (ourSpectrum != null)
                {
                    excitationWL = ourSpectrum.ExcitationWavelengthRaman;
                }
            }
            return excitationWL;
        }

        protected IAutomaticAnalysisSetup AutoSetup
        {
            get;
            set;
        }

        /// <summary>Make resulting data known to the display view.</summary>
        /// <param name="lastResult">The analysis result.</param>
        /// <param name="optionsUsed">The options used to calculate it.</param>
        protected void UpdateDataOfView(IAnalysisResult lastResult, IAnalysisOptions optionsUsed)
        {
            if (View != null)
            {
                View.Result = lastResult;
                View.Options = optionsUsed;
            }
        }

        /// <summary>Inform the View that the asynchronous calculation has started.</summary>
        protected virtual void NotifyViewOfCalculation()
        {
            if (View != null)
            {
                View.OnNewAnalysisStarted();
            }
        }

        /// <summary>Run the analysis asynchronously, logging any exceptions.</summary>
        private void UpdateNoThrow()
        {
            // Runs on a thread-pool task. Any exception is logged as a warning and not rethrown,
            // because nothing observes the task.
            try
            {
                _ = Update();
            }
            catch (Exception e)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, Resources.MSG_ExceptionNotification + e.ToString());
            }
            finally
            {
                // Always clears the running flag, so a failed update does not block later
                // background updates.
                _ = Interlocked.Exchange(ref _ThreadIsRunning, 0);
            }
        }
    }
}
