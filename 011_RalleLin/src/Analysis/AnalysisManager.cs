namespace RalleLin.Analysis
{
    using System;
    using System.Collections.Generic;
    using RalleLin.Data;
    using Trace = RalleLin.Data.Trace;

    /// <summary>
    /// Default implementation of <see cref="IAnalysisManager"/>.
    /// Most of the logic is performed in the controller. This class stores
    /// and aggregates controllers and provide some high-level controls and information
    /// about controllers.
    /// </summary>
    /// <see cref="IAnalysisManager"/>
    public class AnalysisManager : IAnalysisManager, System.Collections.IEnumerable, IDisposable
    {
        #region Fields
        /// <summary>
        /// true if this instance has been disposed
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Container of controllers ordered as specified by the client.
        /// </summary>
        private LinkedList<IAnalysisController> m_controllers;

        /// <summary>
        /// Analyzer factory given in argument. This allow user to have control
        /// over numerous analysis elements. Doesn't affect functional behaviour.
        /// </summary>
        private IAnalyzerFactory m_analyserFactory;

        /// <summary>
        /// Input shared by all controllers contained in the manager.
        /// </summary>
        private IAnalysisInputDataSet m_data;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor initializing an instance of this class.
        /// </summary>
        public AnalysisManager() : this(new AnalyzerFactory()) { }

        /// <summary>
        /// Constructor to use when dealing with unit tests.
        /// </summary>
        /// <param name="factory">The <see cref="IAnalyzerFactory">Factory</see> to use for the result.</param>
        internal AnalysisManager(IAnalyzerFactory factory)
        {
            if (factory == null)
            {
                // Checked here because the factory is used later without any null test.
                throw new ArgumentNullException("factory", "The analyzer factory must not be null.");
            }
            _isDisposed = false;
            m_analyserFactory = factory;
            InitializeObject();
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Release resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize stops the finalizer from running again after an explicit dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor. Finalizer.
        /// </summary>
        ~AnalysisManager()
        {
            // The finalizer never touches controllers, since they may already have been collected.
            Dispose(false);
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        /// <param name="disposing">true if disposing this instance.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return; // prevent dispose from being executed multiple time
            }

            // Controllers are detached from the shared input so they stop receiving trace events;
            // the controller list itself is kept.
            if (disposing)
            {
                // Dispose results from other thread
                foreach (IAnalysisController controller in m_controllers)
                {
                    controller.SetInputData(null);
                }
                m_data = null;
            }
            _isDisposed = true;
        }

        /// <summary>
        /// Returns the enumerator for this class.
        /// </summary>
        /// <returns></returns>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            // The enumerator runs over the live list, so Add or Remove while enumerating makes it
            // fail.
            return m_controllers.GetEnumerator();
        }

        #region Data registration

        /// <summary>
        /// Replaces the old instance of user settings with the new one.
        /// </summary>
        public virtual void RegisterUserSettings(SoftwareSettings settings)
        {
            // All controllers share this one input object, so a replacement is seen at once
            // without calling SetInputData again.
            m_data.settings = settings;
        }

        /// <summary>
        /// Register the objects used to query spectrometer information.
        /// </summary>
        /// <param name="deviceManager"></param>
        public virtual void RegisterDeviceManager(IDeviceManager deviceManager)
        {
            m_data.DeviceManager = deviceManager;
        }

        /// <summary>
        /// Replaces the old objects containing traces with the new one containing all the traces of the software.
        /// </summary>
        public virtual void RegisterTraceCollections(ITraceCollection interferogramTraces,
            ITraceCollection spectrumTraces,
            ITraceCollection rawInterferogramTraces,
            ITraceCollection rawSpectrumTraces,
            ITraceCollection oscilloscopeSamplingTraces)
        {
            m_data.SpectrumTraces = spectrumTraces;
            m_data.InterferogramTraces = interferogramTraces;
            m_data.RawInterferogramTraces = rawInterferogramTraces;
            m_data.OscilloscopeSamplingTraces = oscilloscopeSamplingTraces;
            m_data.RawSpectrumTraces = rawSpectrumTraces;
        }

        /// <summary>
        /// Determine if a given analysis controller belongs to this manager.
        /// Returns false if <paramref name="controller"/> is null.
        /// </summary>
        /// <param name="controller">The <see cref="IAnalysisController"/> the check for.</param>
        public virtual bool Contains(IAnalysisController controller)
        {
            if (controller == null)
            {
                return false;
            }

            return m_controllers.Contains(controller);
        }

        #endregion Data registration

        #region Analysis controller

        /// <summary>
        /// Adds a controller to the list of analysis controllers.
        /// This function provides all necessary data to the newly added controller.
        /// </summary>
        /// <param name="controller">An analysis controller to be managed by this manager.</param>
        /// <returns>true if the controller already belonged to this manager before this call.</returns>
        public virtual bool Add(IAnalysisController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller", "Cannot add a null analysis controller.");
            }
            // Contains is evaluated before adding, and nothing stops a second add, so the same
            // controller can appear twice.
            bool hasAlreadyBeenAdded = this.Contains(controller);
            // The controller is given the shared input before it joins the list.
            controller.SetInputData(GetInputData());
            m_controllers.AddLast(controller);
            return hasAlreadyBeenAdded;
        }

        /// <summary>
        /// Removes a controller from the list of analysis controllers if it was present in the list.
        /// </summary>
        /// <param name="controller">The analyzer to remove from this instance.</param>
        /// <returns>true if the controller was present and got removed.</returns>
        public virtual bool Remove(IAnalysisController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller", "Cannot remove a null analysis controller.");
            }

            bool wasPresent = this.Contains(controller);
            if (wasPresent)
            {
                // The controller is detached from the input so it no longer reacts to trace
                // changes after removal.
                controller.SetInputData(null);
                // LinkedList.Remove drops only the first occurrence, so a duplicate added twice
                // stays listed once.
                m_controllers.Remove(controller);
            }
            return wasPresent;
        }

        /// <summary>
        /// Counts the number of controller currently managed by this object.
        /// </summary>
        /// <returns>The number of analysis controller.</returns>
        public virtual int Count()
        {
            return m_controllers.Count;
        }

        /// <summary>
        /// Clone the Analysis manager settings and analyzers.
        /// </summary>
        /// <returns>A clone of this instance.</returns>
        public virtual IAnalysisManager Clone()
        {
            // The clone shares the same input data object but starts with no controllers.
            return new AnalysisManager(m_analyserFactory) { m_data = this.m_data };
        }

        #endregion Analysis controller

        /// <summary>
        /// Obtains information of all analysis modes known to this instance.
        /// The analysis modes determine which analyzers and analysis controllers are used
        /// by this class. You can query the analysis modes at runtime.
        /// </summary>
        /// <returns></returns>
        public virtual IAnalysisMode[] GetAllKnownAnalysisModes()
        {
            return m_analyserFactory.GetAllAnalysisModes();
        }

        /// <summary>
        /// Gets an instance of <see cref="IAnalysisInputDataSet"/> which holds all user settings.
        /// This instance can be registered in any <see cref="IAnalysisController"/>.
        /// This <see cref="IAnalysisManager"/> of this instance will call
        /// <see cref="IAnalysisController.SetInputData"/> to all controllers
        /// that haven't registered an instance of <see cref="IAnalysisInputDataSet"/> yet.
        /// </summary>
        /// <returns>A non null object.</returns>
        public virtual IAnalysisInputDataSet GetInputData()
        {
            return m_data;
        }

        #region Functional API

        /// <summary>
        /// Notifies the analysis manager that the displayed units of traces got changed.
        /// Is also called when a change also affect the unit without is required nor expected.
        /// </summary>
        public virtual void UpdateDisplayUnits()
        {
            ITraceData activeTrace = GetActiveTrace();
            // Without an active trace, NoUnit and an excitation of 0 are passed to every
            // controller.
            Unit yUnitOfAT = activeTrace == null ? new NoUnit() : activeTrace.GetYAxisUnit();
            double excitation = (activeTrace == null || activeTrace.GetSpectrum() == null) ? 0 : activeTrace.GetSpectrum().ExcitationWavelengthRaman; //We check if activeTrace is not null before interrogating if its spectrum is null.
            // The y units are always given in this order: primary first, then secondary.
            Unit[] yUnits = new Unit[] { m_data.settings.PrimaryYAxisUnit, m_data.settings.SecondaryYAxisUnit };
            foreach (IAnalysisController analysisController in m_controllers)
            {
                analysisController.UpdateDisplayUnits(m_data.settings.xAxisUnit, yUnits, yUnitOfAT, excitation);
            }
        }

        /// <summary>
        /// Retrieves the results of all <see cref="IAnalysisController"/> instances that associates
        /// to a given graph view if any.
        /// </summary>
        /// <param name="view">The input view (spectrum or interferogram).</param>
        /// <returns>Collection of all <see cref="IDrawableAnalysisResult"/>s in the input view if any.</returns>
        public virtual LinkedList<IDrawableAnalysisResult> GetResultsForGraph(DisplayView view)
        {
            // The list is created only when a match is found, so callers get null, not an empty
            // list, when nothing matches.
            LinkedList<IDrawableAnalysisResult> results = null;

            foreach (IAnalysisController analysisController in m_controllers)
            {   // Remove power analysis from the list as it derives from drawable analysis
                // but we don't want to represent it on the graph
                if (!(analysisController.GetType().Equals(typeof(PowerAnalysisController))))
                {
                    IDrawableAnalysisResult result = analysisController.LastResult as IDrawableAnalysisResult;
                    if (result != null && result.IsValidInDisplayView(view))
                    {
                        if (results == null)
                        {
                            results = new LinkedList<IDrawableAnalysisResult>();
                        }
                        results.AddLast(result);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Retrieves the Options of all <see cref="IAnalysisController"/> instances that associates
        /// to a given graph view if any.
        /// </summary>
        /// <param name="view">The input view (spectrum or interferogram).</param>
        /// <returns>Collection of all <see cref="IDrawableAnalysisOption"/>s in the input view if any.</returns>
        public virtual LinkedList<IDrawableAnalysisOption> GetOptionsForGraph(DisplayView view)
        {
            // As with results, null is returned when no option qualifies; hidden options are left
            // out.
            LinkedList<IDrawableAnalysisOption> results = null;

            foreach (IAnalysisController analysisController in m_controllers)
            {
                IDrawableAnalysisOption option = analysisController.Options as IDrawableAnalysisOption;
                if (option != null && option.IsValidInDisplayView(view) && option.Visible)
                {
                    if (results == null)
                    {
                        results = new LinkedList<IDrawableAnalysisOption>();
                    }
                    results.AddLast(option);
                }
            }
            return results;
        }

        #endregion Functional API

        #region Private

        /// <summary>
        /// Returns a reference to the currently active trace, regardless of which trace collection it belongs to.
        /// 
        /// </summary>
        /// <returns>A reference to the actively displayed trace</returns>
        private ITraceData GetActiveTrace()
        {
            // Only interferogram or spectrum is chosen here; raw and oscilloscope collections are
            // never the active one.
            ITraceCollection collection = m_data.settings.IsShowingInterferogram ?
                m_data.InterferogramTraces : m_data.SpectrumTraces;
            // ActiveTraceIdx is cast from uint to int for GetTrace.
            ITraceData TraceData = collection.GetTrace((int)collection.ActiveTraceIdx).data;
            return TraceData;
        }

        /// <summary>
        /// Initialize instance fields to the default value.
        /// </summary>
        private void InitializeObject()
        {
            // The input starts with every member unset; registration calls fill them in before
            // controllers use them.
            m_data = new AnalysisInputDataSet();
            m_controllers = new LinkedList<IAnalysisController>();
        }

        #endregion Private
        #endregion Methods
    }
}
