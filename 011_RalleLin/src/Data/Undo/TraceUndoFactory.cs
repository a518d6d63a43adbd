namespace RalleLin.Data.Undo
{
    /// <summary>
    /// This class is a helper class to create the right type of Undo operation.
    /// </summary>
    public static class TraceUndoFactory
    {
        /// <summary>
        /// This method creates the proper ITraceUndoInfo instance for a given operation.
        /// </summary>
        /// <param name="traceIndex">The index of the trace, which was modified or deleted.</param>
        /// <param name="contents">A copy of the contents of the trace, which is to be restored in undo.</param>
        public static ITraceUndoInfo CreateUndoInfo(uint traceIndex, ITraceData contents)
        {
            // A null or empty previous state is undone by clearing the trace rather than by
            // restoring empty contents.
            if ((contents == null) || (contents.IsEmpty()))
            {
                return SetToClear(traceIndex);
            }
            return SetTraceInfo(traceIndex, contents);
        }

        private static ITraceUndoInfo SetTraceInfo(uint index, ITraceData trace)
        {
            return new RestoreTraceData(index, trace);
        }

        private static ITraceUndoInfo SetToClear(uint index)
        {
            return new ClearTrace(index);
        }
    }
}
