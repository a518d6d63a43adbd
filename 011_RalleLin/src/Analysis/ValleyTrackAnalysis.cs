using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalleLin.Analysis
{
    /// <summary>
    /// AnalysisMode to find valleys in a Raman spectrum
    /// </summary>
    public class ValleyTrackAnalysis : AnalysisModeBase, ISpectrumAnalysis
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ValleyTrackAnalysis()
            : base()
        {
        }

        /// <summary>
        /// Name of this analysis mode
        /// </summary>
        public override string Name { get { return "Valley Track Analysis"; } }

        /// <summary>
        /// Icon of this analysis mode shown in the GUI
        /// </summary>
        public override System.Drawing.Image Icon { get { return RalleLin.Resources.ValleyTrack_24; } }

        /// <summary>
        /// Description of the analysis mode (typically a sentence)
        /// </summary>
        public override string Description { get { return "Locates Spectral Valleys in a Specified Wavelength Range."; } }

        /// <summary>
        /// Creates and returns a new controller for this AnalysisMode.
        /// </summary>
        /// <returns>New controller for this AnalysisMode.</returns>
        public override IAnalysisController NewController()
        {
            // Every call returns a new controller bound to this mode, so callers must not expect
            // the same instance back.
            return new ValleyTrackAnalysisController(this);
        }

        /// <summary>
        /// Creates and returns a new result type for this AnalysisMode.
        /// </summary>
        /// <returns>New result type for this AnalysisMode.</returns>
        public override IAnalysisResult NewResult()
        {
            // A fresh, empty result is returned; it holds no valleys until an analyzer fills it.
            return new ValleyTrackData();
        }

        public override IAnalysisOptions NewOptions()
        {
            // The options returned here come with the default valley limit already set.
            return new ValleyTrackAnalysisOptions();
        }
    }
}
