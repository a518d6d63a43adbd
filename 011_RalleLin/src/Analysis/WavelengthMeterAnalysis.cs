using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RalleLin.Analysis
{
    /// <summary>
    /// A class for analysis of a wavelength meter data
    /// </summary>
    public class WavelengthMeterAnalysis : AnalysisModeBase, IInterferogramAnalysis, IRawInterferogramAnalysis
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public WavelengthMeterAnalysis()
            : base()
        {
        }

        /// <summary>
        /// Name of this analysis mode
        /// </summary>
        public override string Name { get { return "Wavelength Meter Analysis"; } }

        /// <summary>
        /// Icon of this analysis mode shown in the GUI
        /// </summary>
        public override System.Drawing.Image Icon { get { return RalleLin.Resources.WavelengthAnalysis_24; } }

        /// <summary>
        /// Description of the analysis mode (typically a sentence)
        /// </summary>
        public override string Description { get { return "Analyzes the Interferogram from a Narrowband Source for Accurate Determination of Center Wavelength"; } }

        /// <summary>
        /// Creates and returns a new controller for this AnalysisMode.
        /// </summary>
        /// <returns>New controller for this AnalysisMode.</returns>
        public override IAnalysisController NewController()
        {
            // Every call returns a new controller bound to this mode instance.
            return new WavelengthMeterAnalysisController(this);
        }

        /// <summary>
        /// Creates and returns a new result type for this AnalysisMode.
        /// </summary>
        /// <returns>New result type for this AnalysisMode.</returns>
        public override IAnalysisResult NewResult()
        {
            // A fresh, empty wavelength-meter result is returned for each call.
            return new WavelengthMeterData();
        }

        public override IAnalysisOptions NewOptions()
        {
            // The new options contain only the name and no parameters, unlike the valley options.
            return new WavelengthMeterAnalysisOptions();
        }
    }
}
