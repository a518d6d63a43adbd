namespace RalleLin.TraceMath
{
    /// <summary>
    /// Settings used by the TraceMath library when performing math op.
    /// </summary>
    public abstract class TraceMathSettingsBase : ITraceMathSettings
    {
        private ITraceCollection traces;
        private DisplayView displayView;

        #region Constructors
        /// <summary>
        /// XAxisRangeOption keeps its default enum value unless it is set.
        /// </summary>
        protected TraceMathSettingsBase(ITraceCollection traces, DisplayView displayView)
        {
            this.traces = traces;
            this.displayView = displayView;

            // By default apply acquisition setting when calculating the input traces.
            this.IgnoreAcquisitionSettings = false;
        }
        #endregion Constructors

        #region Accessors
        public ITraceCollection Traces
        {
            get
            {
                return traces;
            }
        }

        public DisplayView View
        {
            get
            {
                return displayView;
            }
        }

        public TraceMathExtrapolation XAxisRangeOption { get; set; }
        public bool IgnoreAcquisitionSettings { get; set; }
        #endregion Accessors
    }
}
