namespace RalleLin.FileIO
{
    /// <summary>
    /// This enum provides a set of file-IO job status.
    /// </summary>
    public enum FileIOProgressStatus
    {
        /// <summary>
        /// Canceled, Done and Error end a job; InProgress is the only state that is not final.
        /// </summary>
        InProgress = 0,
        Canceled = 1,
        Done = 2,
        Error = 3
    }
}
