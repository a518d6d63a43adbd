namespace RalleLin.Analysis
{
    /// <summary>
    /// Some analyzers have a threshold that determines which part of the spectrum is taken into consideration.
    /// A threshold should be a separate class so it is quickly pluggable.
    /// </summary>
    public interface IAnalysisThreshold
    {
        /// <summary>
        /// Returns the threshold value, given the current analysis options.
        /// </summary>
        double GetValue(ISpectrum spectrumToAnalyze, Unit displayedYAxisUnitOfSpectrumToAnalyze, IAnalysisOptions options);
    }
}
