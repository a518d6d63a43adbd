namespace RalleLin.Analysis
{
    /// <summary>
    /// Marks an analysis that runs on oscilloscope sampling data.
    /// </summary>
    public interface IOscilloscopeSamplingAnalysis
    {
    }
}
