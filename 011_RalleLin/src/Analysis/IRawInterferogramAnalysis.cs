namespace RalleLin.Analysis
{
    /// <summary>
    /// Marks an analysis that runs on raw interferograms.
    /// </summary>
    public interface IRawInterferogramAnalysis
    {
    }
}
