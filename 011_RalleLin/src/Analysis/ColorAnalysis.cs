using System.Drawing;
using System.Linq;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Calculated the Chromaticity Coordinates from a visible Spectrum
    /// </summary>
    public class ColorAnalysis : AnalysisModeBase, ISpectrumAnalysis
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorAnalysis"/> class.
        /// </summary>
        public ColorAnalysis()
            : base()
        {
        }

        #endregion Constructors

        #region ISpectrumAnalysis Member        

        /// <summary>
        /// Gets the name of the ColorAnalysis.
        /// </summary>
        /// <value>
        /// The name of the ColorAnalysis.
        /// </value>
        public override string Name
        {
            get
            {
                return "Color Analysis";
            }
        }

        public override System.Drawing.Image Icon
        {
            get
            {
                return Resources.ColorAnalysis2_24;
            }
        }

        public override string Description
        {
            get
            {
                return "Calculates the Chromaticity Coordinates from a Visible Spectrum";                
            }
        }
        
        /// <summary>
        /// Generates a new controller.
        /// </summary>
        /// <returns>
        /// The newly created IController.
        /// </returns>
        public override IAnalysisController NewController()
        {
            return new ColorAnalysisController(this);
        }



        /// <summary>
        /// Each call returns a new ColorData whose values are all -1, meaning "not yet computed".
        /// </summary>
        public override IAnalysisResult NewResult()
        {
            return new ColorData();
        }

        /// <summary>
        /// Options start with no white reference and an excitation wavelength of zero.
        /// </summary>
        public override IAnalysisOptions NewOptions()
        {
            return new ColorAnalysisOptions();
        }

        #endregion        
    }


}
