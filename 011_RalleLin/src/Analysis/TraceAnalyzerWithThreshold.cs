/*
 * Adds to TraceAnalyzer a threshold object that subclasses read during analysis. The getter
 * creates a default AnalysisThreshold the first time it is read while none is set.
 */
namespace RalleLin.Analysis
{
    //#####################...
    // TraceAnalyzerWithThreshold is not visible outside this DLL

    internal abstract class TraceAnalyzerWithThreshold : TraceAnalyzer, IAnalysisWithThreshold
    {

        //#####################...
        // Constructor and fields

        public TraceAnalyzerWithThreshold(SelteTia.IAnalysisInterface libInterface) : base(libInterface) { }


        public IAnalysisThreshold Threshold {
            get {
                if (_threshold == null) {
                    _threshold = new AnalysisThreshold();
                }
                return _threshold;
            }
            set {
                // Assigning null clears the threshold, so the next get builds a fresh default
                // again.
                _threshold = value;
            }
        }
        #region Private fields
        private IAnalysisThreshold _threshold = null;
        #endregion
    }
}
