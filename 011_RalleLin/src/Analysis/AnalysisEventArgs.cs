namespace RalleLin.Analysis
{
    using System;

    /// <summary>
    /// Generic event arguments for all analyzer events.
    /// </summary>
    public class AnalysisEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor with default values.
        /// </summary>
        public AnalysisEventArgs() : base() { }
    }

    /// <summary>
    /// Event arguments for analyzer events applicable to an analysis which
    /// will be drawn on the graph.
    /// </summary>
    public class AnalysisViewEventArgs : AnalysisEventArgs
    {
        /// <summary>
        /// Constructor with a nullable displayed range.
        /// </summary>
        public AnalysisViewEventArgs(DisplayRange? displayedRange) : base()
        {
            // A null range is allowed and means no displayed range was given.
            this.DisplayedRange = displayedRange;
        }

        /// <summary>
        /// Displayed range in which to perform the analysis.
        /// </summary>
        public DisplayRange? DisplayedRange { get; private set; }
    }

    /// <summary>
    /// Event arguments for events requiring <see cref="Form1"/> to perform something on the behalf of we should force
    /// the analysis to perform. This is used in situations when the GUI only knows about a setting error, but it does not
    /// know how to setup the Software to require what should be done in Form1.
    /// This was originally the case with the Evaluate calls that reside in the Form1 object.
    /// </summary>
    public class AnalysisNeedsForm1EventArgs : AnalysisEventArgs
    {
        /// <summary>
        /// Constructor with the action that needs to be performed.
        /// </summary>
        public AnalysisNeedsForm1EventArgs(string neededAction) : base()
        {
            // The action is passed as free text; the handler must know the strings that are used.
            this.NeededAction = neededAction;
        }

        /// <summary>
        /// Action that needs to be performed.
        /// </summary>
        public string NeededAction { get; private set; }
    }
}
