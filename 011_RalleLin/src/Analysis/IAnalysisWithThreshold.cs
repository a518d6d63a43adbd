namespace RalleLin.Analysis
{
    /// <summary>
    /// Marker interface that tells us that a certain analysis possesses a threshold.
    /// This is here used to generically deal with such analysis in the user interface.
    /// </summary>
    internal interface IAnalysisWithThreshold
    {
        /// <summary>
        /// Settable so that a different threshold can be plugged in without changing the analysis
        /// itself.
        /// </summary>
        IAnalysisThreshold Threshold { get; set; }
    }
}
