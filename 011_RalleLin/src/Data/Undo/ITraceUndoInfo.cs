namespace RalleLin.Data.Undo
{
    /// <summary>
    /// Interface for steps of undoing trace update
    /// </summary>
    public interface ITraceUndoInfo
    {
        /// <summary>
        /// trace index on undo list
        /// </summary>
        uint TraceIndex { get; set; }

        /// <summary>
        /// undo function that need to implement
        /// </summary>
        void Undo(ITrace trace);
    }
}
