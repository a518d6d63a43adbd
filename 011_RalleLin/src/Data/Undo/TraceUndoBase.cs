namespace RalleLin.Data.Undo
{
    /// <summary>
    /// The class describes a base information set for any trace modifying operation.
    /// </summary>
    public abstract class TraceUndoBase : ITraceUndoInfo
    {
        #region Data fields 
        
        /// <summary>
        /// Index of the trace the operation refers to. The undo stack shifts it when traces before
        /// it are removed.
        /// </summary>
        private uint _traceIndex;
        #endregion Data fields
        
        /// <summary>
        /// This virtual method is overridden in derived classes to implement the restore operation.
        /// </summary>
        /// <param name="trace"> The trace to restore.</param>
        public abstract void Undo(ITrace trace);

        /// <summary>
        /// This constructor initializes the operations index of the trace to be deleted.
        /// </summary>
        /// <param name="traceIndex">The index of the trace to be deleted as a positive integer.</param>
        protected TraceUndoBase(uint traceIndex)
        {
            _traceIndex = traceIndex;
        }

        #region ITraceUndoInfo Members
        /// <summary>
        /// Writable so that UndoStack can renumber entries after a trace is removed.
        /// </summary>
        public uint TraceIndex
        {
            get
            {
                return _traceIndex;
            }
            set
            {
                _traceIndex = value;
            }
        }
        #endregion ITraceUndoInfo Members

    }
}
