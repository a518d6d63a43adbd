using System.Drawing;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Represents the OSA premium module OSNR analysis.
    /// Supposed to serve as basis for analyzation of WDM signals in an Array (list of peaks, OSNR, values etc.).
    /// </summary>
    public class OSNRAnalysis : AnalysisModeBase, ISpectrumAnalysis
    {
        #region Properties
        public override string Name { get { return "OSNR Analysis"; } }
        /// <summary>
        /// HMI may use it.
        /// </summary>
        public override System.Drawing.Image Icon
        {
            get
            {
                return Resources.OSNR_24;
            }
        }
        /// <summary>
        /// HMI may use it.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Performs OSNR (WDM) Spectrum Analysis";
            }
        }
        #endregion

        #region Generators functions
        /// <summary>
        /// Retrieves a new controller class for OSNR analysis.
        /// </summary>
        /// <returns>Returns a new osnrAnalysisController.</returns>
        public override IAnalysisController NewController()
        {
            // A fresh peak-track controller with a null argument is paired with the OSNR
            // controller, because OSNR depends on peak-track results.
            return new OSNRAnalysisController(this, new PeakTrackAnalysisController(null));
        }
        /// <summary>
        /// Retrieves a new result class for OSNR analysis.
        /// </summary>
        /// <returns>Returns a new osnrAnalysisData.</returns>
        public override IAnalysisResult NewResult()
        {
            // The result wraps an empty PeakTrackData so that it can hold peak positions.
            return new OSNRData(new PeakTrackData());
        }
        /// <summary>
        /// Retrieves the options class for OSNR analysis.
        /// </summary>
        /// <returns>Returns null.</returns>
        public override IAnalysisOptions NewOptions()
        {
            // OSNR analysis has no options of its own.
            return null;
        }
        #endregion
    }
}
