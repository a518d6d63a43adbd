/*
 * Registers the power analysis mode with its name, icon and description, and acts as a factory for
 * a PowerAnalysisController bound to this mode, an empty PowerData result and default
 * PowerAnalysisOptions.
 */
using System;
using System.Drawing;

namespace RalleLin.Analysis
{
	public class PowerAnalysis : AnalysisModeBase, ISpectrumAnalysis
	{
		public PowerAnalysis()
		{
		}

        public override string Name { get { return "Power Analysis"; } }
		public override Image Icon { get { return Resources.PowerAnalysis_24; } }
        public override string Description { get { return "Calculates the Total Optical Power in a Specified Wavelength Range."; } }

		public override IAnalysisController NewController()
		{
			return new PowerAnalysisController(this);
		}

        public override IAnalysisResult NewResult()
		{
			return new PowerData();
		}

        public override IAnalysisOptions NewOptions ()
        {
            return new PowerAnalysisOptions();
        }
	}
}
