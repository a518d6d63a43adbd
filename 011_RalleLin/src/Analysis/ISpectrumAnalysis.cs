namespace RalleLin.Analysis
{
    /// <summary>
    /// Marks an analysis that runs on spectra.
    /// </summary>
    public interface ISpectrumAnalysis
    {
    }
}
