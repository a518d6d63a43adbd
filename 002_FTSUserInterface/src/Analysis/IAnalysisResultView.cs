namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Marks a view that shows the results of an analysis.
    /// </summary>
    public interface IAnalysisResultView
    {
    }
}
