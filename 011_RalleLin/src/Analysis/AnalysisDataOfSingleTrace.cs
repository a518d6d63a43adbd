namespace RalleLin.Analysis
{
    using RalleLin.Data;

    /// <summary>
    /// This class is the result for the results of analysis on a single trace.
    /// </summary>
    public abstract class AnalysisDataOfSingleTrace : AnalysisResultBase
    {
        #region Fields

        /// <summary>
        /// Message to store any analysis error that occured.
        /// </summary>
        private string m_errorMessage;

        /// <summary>
        /// Trace that is analyzed.
        /// </summary>
        public TraceInformation analyzedTrace;

        /// <summary>
        /// View in which the trace is analyzed.
        /// </summary>
        public DisplayView analyzedView;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initialize everything to the default value.
        /// </summary>
        protected AnalysisDataOfSingleTrace() : base()
        {
            // Every result defaults to the spectrum view until the analyzer sets another.
            analyzedView = DisplayView.Spectrum;
        }

        /// <summary>
        /// Makes a new instance that has the same value as the instance that is passed
        /// as an argument.
        /// Warning, there are no deep copies.
        /// </summary>
        /// <param name="other">The other instance to copy from.</param>
        protected AnalysisDataOfSingleTrace(AnalysisDataOfSingleTrace other) : base(other)
        {
            // The trace information is assigned, not deep copied, so a reference type here would
            // be shared with the source.
            this.analyzedTrace = other.analyzedTrace;
            this.m_errorMessage = other.m_errorMessage;
            this.analyzedView = other.analyzedView;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets an error message that may be returned when the result wasn't successfully
        /// analyzed.
        /// </summary>
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }

        /// <summary>
        /// Determines the trace name (according to conventions on how to display the trace) for the
        /// trace this result is associated to.
        /// </summary>
        public string TraceName
        {
            get
            {
                // The displayed letter depends on both the index and the view; the same index can
                // show as different letters in different views.
                return Trace.GetLetterStringFromIndex(analyzedTrace.index, analyzedView);
            }
        }

        #endregion Properties
    }
}
