using System;

namespace RalleLin.Data.Undo
{
    /// <summary>
    /// This class describes an edit operation of restoring the data in a trace to a
    /// state recorded in a previous instance.
    /// </summary>
    public class RestoreTraceData : TraceUndoBase
    {
        #region Constructor

        /// <summary>
        /// This constructor initializes the data and the index of the trace, to which
        /// the operation applies.
        /// </summary>
        /// <param name="traceIndex">The zero-based index of the trace to which this operation applies.</param>
        /// <param name="contents">A copy of the trace data, that is to be used during the undo operation.</param>
        public RestoreTraceData(uint traceIndex, ITraceData contents) : base(traceIndex)
        {
            if (contents == null)
            {
                throw new ArgumentNullException("contents", "Cannot create a restore point for a null trace data.");
            }
            // A clone is stored so that later edits to the live trace do not change this restore
            // point.
            Contents = contents.Clone();
        }
        #endregion Constructor
        
        #region Properties

        public ITraceData Contents { get; private set; }
        #endregion Properties

        #region Undo information method overrides
        public override void Undo(ITrace trace)
        {
            // The stored clone is handed over without copying, so undoing the same entry twice
            // would share one instance.
            trace.data = Contents;
        }

        #endregion Undo Information method overrides
    }
}
