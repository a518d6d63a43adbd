namespace RalleLin.Analysis
{
    /// <summary>
    /// Marks an analysis that runs on raw spectra.
    /// </summary>
    public interface IRawSpectrumAnalysis
    {
    }
}
