/*
 * Registers the pass/fail analysis: it supplies the display name and icon and creates the matching
 * controller, an empty PassFailTestData result and default options.
 */
using SelteTia;
using RalleLin.Analysis;
using System.Drawing;

namespace RalleLin.Analysis
{
    public class PassFailTestAnalysis : AnalysisModeBase, ISpectrumAnalysis
    {
        public PassFailTestAnalysis() : base() { }

        // Analysis properties: 
        public override string Name { get { return "Pass/Fail Test Analysis "; } }
        public override Image Icon
        {
            get { return Resources.PassFail; }
        }
        public override string Description { get { return ""; } }

        // Analysis objects: 
        public override IAnalysisController NewController()
        {
            return new AnalysisController_PassFailTest(this);
        }

        public override IAnalysisResult NewResult()
        {
            return new PassFailTestData();
        }

        public override IAnalysisOptions NewOptions()
        {
            // Index 0 gives level-1 options, which keep the analysis region hidden on the
            // spectrum.
            return new PassFailTestAnalysisOptions(0);
        }
    }
}
