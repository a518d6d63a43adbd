namespace RalleLin.Analysis
{
    /// <summary>
    /// Automatically setup the analysis for given input data
    /// 
    /// This will parametrize an analysis automatically in such a way that it is applicable
    /// for the specific case.
    /// </summary>
    public interface IAutomaticTraceAnalysisSetup : IAutomaticAnalysisSetup
    {
        /// <summary>
        /// Trace data for analysis
        /// </summary>
        ITraceData Data { get; set; }

        /// <summary>
        /// Displayed range for analysis
        /// </summary>
        DisplayRange? DisplayedRange { get; set; }
    }
}
