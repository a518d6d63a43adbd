namespace RalleLin.TraceMath
{
    /// <summary>
    /// Settings used by the TraceMath library when performing math op.
    /// </summary>
    public class TraceMathSettings : TraceMathSettingsBase
    {
        #region Constructors
        /// <summary>
        /// Adds nothing to the base settings.
        /// </summary>
        public TraceMathSettings(ITraceCollection traces, DisplayView displayView)
            : base(traces, displayView)
        {

        }
        #endregion Constructors
    }
}
