using System;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Provides the ability to fit a Model function to a Spectrum.
    /// </summary>
    public class CurveFitAnalysis : AnalysisModeBase, ISpectrumAnalysis
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CurveFitAnalysis"/> class.
        /// </summary>
        public CurveFitAnalysis()
            : base()
        {
        }

        #endregion Constructors

        /// <summary>
        /// Gets the name of the CurveFitAnalysis.
        /// </summary>
        /// <value>
        /// The name of the CurveFitAnalysis.
        /// </value>
        public override string Name
        {
            get
            {
                return "Curve Fit Analysis";
            }
        }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public override System.Drawing.Image Icon
        {
            get
            {
                return Resources.FitFunctiontoSpectrum_24;
            }
        }

        /// <summary>
        /// Gets the detailed description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public override string Description
        {
            get
            {
                return "Fits one or more functions to a spectrum in a Specified Wavelength Range.";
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
            return new CurveFitAnalysisController(this);
        }

        /// <summary>
        /// Generates a new output.
        /// </summary>
        /// <returns>
        /// The newly created IAnalysisOutput.
        /// </returns>
        public override IAnalysisResult NewResult()
        {
            // New results start in the default state of CurveFitData.
            return new CurveFitData();
        }

        /// <summary>
        /// Creates the AnalysisOptions for this analysismode.
        /// </summary>
        /// <returns>
        /// An instance of IAnalysisOptions.
        /// </returns>
        public override IAnalysisOptions NewOptions()
        {
            // Default options start with an excitation wavelength of 0 and no model function.
            return new CurveFitAnalysisOptions();
        }
    }
}
