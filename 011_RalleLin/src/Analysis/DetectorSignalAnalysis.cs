/*
 * Defines the detector signal analysis mode. It supplies the mode's name, icon and description,
 * and creates a controller, an empty DetectorSignalData result and a fresh
 * DetectorSignalAnalysisOptions on request. The controller receives this mode instance.
 */
using System.Drawing;

namespace RalleLin.Analysis
{
    public class DetectorSignalAnalysis : AnalysisModeBase
    {
		public DetectorSignalAnalysis()
		{
		}

		public override IAnalysisController NewController()
        {
            return new DetectorSignalAnalysisController(this);
        }

        public override string Name
        {
            get
            {
                return "Signal Analysis";
            }
        }

        public override Image Icon
        {
            get
            {
                return Resources.SignalAnalysis_24;
            }
        }

        public override string Description
        {
            get
            {
                return "Analyzes the Amount of Incoming Light onto the Detectors";
            }
        }

        public override IAnalysisResult NewResult()
        {
            return new DetectorSignalData();
        }

        public override IAnalysisOptions NewOptions()
        {
            return new DetectorSignalAnalysisOptions();
        }

    }
}
