using System.Collections.Generic;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Class for storing all the parameters for coherence length analysis.
    /// </summary>
    sealed class CoherenceLengthAnalysisOptions : AnalysisOptions
    {
        #region Constructors
        /// <summary>
        /// Constructs options for Coherence Length Analysis without any settings.
        /// </summary>
        public CoherenceLengthAnalysisOptions()
        {
            _name = "CoherenceLengthAnalysis";
        }

        /// <summary>
        /// Constructs options from options
        /// </summary>
        /// <param name="controller">the controller</param>
        public CoherenceLengthAnalysisOptions(IAnalysisController controller)
            : base(controller)
        {
            _name = "CoherenceLengthAnalysis";
        }

        /// <summary>
        /// The excitation wavelength
        /// </summary>
        public override double ExcitationWavelength { get { return 0; } }

        /// <summary>
        /// Constructor callable from deserializer
        /// </summary>
        /// <param name="parameters"></param>
        public CoherenceLengthAnalysisOptions(Dictionary<string, PhysicalValue> parameters)
            : base(parameters)
        {
            _name = "CoherenceLengthAnalysis";
        }
        #endregion

        #region AnalysisOptions implementation
        /// <summary>
        /// Clone this parameter set
        /// </summary>
        /// <returns>a copy of this parameter set</returns>
        public override IAnalysisOptions Clone()
        {
            // The clone is built from this object's own dictionary; whether it is copied or shared
            // depends on the base constructor.
            return new CoherenceLengthAnalysisOptions(_parameters);
        }

        /// <summary>
        /// List every parameter supported by coherence length analysis
        /// </summary>
        /// <returns></returns>
        public override HashSet<string> ListAllParameters()
        {
            // The parameter set has no XMin, XMax or Threshold, so range and threshold drawing
            // play no part here.
            return new HashSet<string>()
                         {
                             FTSAnalysisOptions.TraceIndex,
                             FTSAnalysisOptions.Average,
                             FTSAnalysisOptions.DecimalsDisplayed
                         };
        }
        #endregion
    }
}
