namespace RalleLin.Analysis
{
    /// <summary>
    /// Interface for helper class that determines the usable range of a spectrum.
    /// </summary>
    public interface IAnalysisRangeHelper
    {
        /// <summary>
        /// Returns the usable range of a spectrum.
        ///
        /// This is only relevant if automatic determination of the analysis range is enabled.
        /// </summary>
        /// <param name="spectrumToAnalyze">spectrum to analyze</param>
        /// <param name="options">options that contains analysis setting</param>
        /// <returns>Returns XAxisRange which contains minimum and maximum x-value.</returns>
        XAxisRange GetAnalysisRange(IDataWithUnitInfo spectrumToAnalyze, IAnalysisOptions options);
    }
}
