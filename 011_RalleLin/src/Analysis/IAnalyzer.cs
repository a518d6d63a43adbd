namespace RalleLin.Analysis
{
    /// <summary>
    /// Interface for various kind of analysis.
    /// 
    /// Analysis is actually fairly independed from communication with instruments,
    /// from a user interface or from anything else.
    /// </summary>
    public interface IAnalyzer
    {
        /// <summary>
        /// Check that input data traces are valid for analysis.
        /// </summary>
        /// <param name="data">input trace data for analysis</param>
        /// <param name="options">options for the analysis</param>
        /// <returns>True if valid input trace is successfully fetched from input data and active.</returns>
        bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options);

        /// <summary>
        /// new input data to be analyzed.
        /// </summary>
        /// <param name="data">input trace data for analysis</param>
        void SetInputData(IAnalysisInputDataSet data);

        /// <summary>
        /// Runs the analysis and gets results.
        /// Executed on currently active trace.
        /// </summary>
        /// <param name="options">options for the analysis</param>
        /// <returns>analysis result of a currently active trace with options</returns>
        IAnalysisResult Run(IAnalysisOptions options);

        /// <summary>
        /// Analysis a specific trace data.
        /// </summary>
        /// <param name="analyzedTrace">specific trace data to be analyzed</param>
        /// <param name="options">options for the analysis</param>
        /// <returns>analysis result of a specific trace data with options</returns>
        IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options);
    }
}
