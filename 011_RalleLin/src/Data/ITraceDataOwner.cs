namespace RalleLin.Data
{
    /// <summary>
    /// Containing data comprises multiple traces
    /// </summary>
    public interface ITraceDataOwner
    {
        /// <summary>
        /// Each display view has its own trace collection.
        /// </summary>
        ITraceCollection GetTracesInView(DisplayView view);
    }
}
