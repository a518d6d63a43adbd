namespace RalleLin.Analysis
{
    /// <summary>
    /// Implements an <see cref="IAnalysisMode"/> for coherence length of interferogram.
    /// </summary>
    public class CoherenceLengthAnalysis : AnalysisModeBase, IInterferogramAnalysis, IRawInterferogramAnalysis
    {

        #region Constructors
        /// <summary>
        /// Constructs a new CoherenceLengthAnalysis.
        /// </summary>
        public CoherenceLengthAnalysis()
            : base()
        {
        }
        #endregion

        #region IAnalysisMode implementation
        /// <summary>
        /// Name of the algorithm
        /// </summary>
        public override string Name
        {
            get { return "Coherence Length Analysis"; }
        }

        /// <summary>
        /// Icon for the algorithm
        /// </summary>
        public override System.Drawing.Image Icon
        {
            get { return Resources.CoherenceLengthAnalysis_24; }
        }

        /// <summary>
        /// Description
        /// </summary>
        public override string Description
        {
            get { return "Estimates the Coherence Length of a Source by Analyzing the Interferogram"; }
        }

        /// <summary>
        /// Create a new <see cref="IAnalysisController"/> for this algorithm.
        /// </summary>
        /// <returns>Controller</returns>
        public override IAnalysisController NewController()
        {
            // The analysis mode is the factory for its matching controller, result and options
            // types.
            return new CoherenceLengthAnalysisController(this);
        }

        /// <summary>
        /// Create a new <see cref="IAnalysisResult"/> for this algorithm.
        /// </summary>
        /// <returns>Output</returns>
        public override IAnalysisResult NewResult()
        {
            return new CoherenceLengthData();
        }

        /// <summary>
        /// Create new set of options for this algorithm.
        /// </summary>
        /// <returns>Options</returns>
        public override IAnalysisOptions NewOptions()
        {
            return new CoherenceLengthAnalysisOptions();
        }
        #endregion
    }
}
