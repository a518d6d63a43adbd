/*
 * Each call builds a new array holding a new instance of each of the eleven analysis modes, in the
 * order listed. Callers therefore never share mode objects between calls.
 */
namespace RalleLin.Analysis
{
    /// <summary>Create analyzers for the supported modes.</summary>
    sealed class AnalyzerFactory : IAnalyzerFactory
    {
        public IAnalysisMode[] GetAllAnalysisModes()
        {
            return new IAnalysisMode[]
                {
                    new CoherenceLengthAnalysis(),
                    new ColorAnalysis(),
                    new DetectorSignalAnalysis(),
                    new FreeSpaceDetectorSignalAnalysis(),
                    new OSNRAnalysis(),
                    new ORRAnalysis(),
                    new PeakTrackAnalysis(),
                    new ValleyTrackAnalysis(),
                    new PowerAnalysis(),
                    new StatisticsAnalysis(),
                    new WavelengthMeterAnalysis(),
                };
        }
    }
}
