namespace RalleLin.Analysis
{
    /// <summary>
    /// Automatically setup the analysis
    /// 
    /// This will parametrize an analysis automatically in such a way that it is applicable
    /// for the specific case.
    /// </summary>
    public interface IAutomaticAnalysisSetup
    {
        /// <summary>
        /// Analysis options setting
        /// </summary>
        IAnalysisOptions Options { get; set; }

        /// <summary>
        /// Runs the setup
        /// </summary>
        /// <param name="updateAnalysis">give an indication if analysis should be updated</param>
        bool Run(bool updateAnalysis);
    }
}
