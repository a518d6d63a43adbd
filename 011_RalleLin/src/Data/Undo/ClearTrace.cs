namespace RalleLin.Data.Undo
{
    /// <summary>
    /// This class describes an edit operation of deleting a given trace.
    /// </summary>
    public class ClearTrace : TraceUndoBase
    {
        /// <summary>
        /// This constructor initializes the edit operation with the index of the trace to be
        /// deleted.
        /// </summary>
        /// <param name="traceIndex">The index of the trace to be deleted as a positive integer.</param>
        public ClearTrace(uint traceIndex) : base(traceIndex)
        {

        }

        #region ITraceUndoInfo Members

        /// <summary>
        /// Undoing a clear leaves the trace empty and hidden.
        /// </summary>
        public override void Undo(ITrace trace)
        {
            trace.data.Clear();
            trace.Show = false;
        }

        #endregion ITraceUndoInfo Members
    }
}
