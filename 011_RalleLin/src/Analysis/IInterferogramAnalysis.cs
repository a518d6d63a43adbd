namespace RalleLin.Analysis
{
    /// <summary>
    /// Marks an analysis that runs on interferograms.
    /// </summary>
    public interface IInterferogramAnalysis
    {
    }
}
