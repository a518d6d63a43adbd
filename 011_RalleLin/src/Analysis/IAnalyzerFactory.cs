namespace RalleLin.Analysis
{
    /// <summary>
    /// Analysis mode get factory.
    /// 
    /// Implemented by any object that has implemented functionality of IAnalyzer.
    /// </summary>
    internal interface IAnalyzerFactory
    {
        /// <summary>
        /// Get all known analysis modes
        /// </summary>
        IAnalysisMode[] GetAllAnalysisModes();
    }
}
