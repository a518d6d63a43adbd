/*
 * Registers the peak-tracking analysis: it supplies the name, icon and description and creates its
 * controller, an empty PeakTrackData result and default options.
 */
using SelteTia;
using RalleLin.Analysis;
using System.Drawing;

namespace RalleLin.Analysis
{
    public class PeakTrackAnalysis : AnalysisModeBase, ISpectrumAnalysis
    {
        public PeakTrackAnalysis() : base() { }

        // Analysis properties: 
        public override string Name { get { return "PeakTrack Analysis"; } }
        public override Image Icon  { get { return Resources.PeakTrack_24 ; } }
        public override string Description { get { return "Locates Spectral Peaks in a Specified Wavelength Range."; } }

        // Analysis objects: 
        public override IAnalysisController NewController()
        {
            return new PeakTrackAnalysisController(this);
        }

        public override IAnalysisResult NewResult()
        {
            return new PeakTrackData();
        }


        public override IAnalysisOptions NewOptions()
        {
            return new PeakTrackAnalysisOptions();
        }
    }
}
