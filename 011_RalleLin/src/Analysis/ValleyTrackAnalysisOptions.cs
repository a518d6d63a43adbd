/*
 * Holds the settings of a valley search: an x-axis range with drawable edges, a threshold, a
 * minimum strength and a cap on how many valleys are reported. The two constructors that build new
 * options seed MaxNumber with 20 and set the name. The dictionary constructor used by Clone takes
 * the parameters as given and only restores the name and colour. The analyzer later clamps
 * MaxNumber to MaxAllowedNumber.
 */
using System.Collections.Generic;
using System.Drawing;

namespace RalleLin.Analysis
{
    internal sealed class ValleyTrackAnalysisOptions : AnalysisOptionWithDrawableXAxisRangeAndThreshold
    {

        public ValleyTrackAnalysisOptions()
            : base(0)
        {
            SetupDefault();
            SetupDisplayProperties();
        }

        public ValleyTrackAnalysisOptions(IAnalysisController controller, double excitationWavelength) :
            base(controller, thresholdText, excitationWavelength)
        {
            SetupDefault();
            SetupDisplayProperties();
        }

        /// <summary>
        /// Skips SetupDefault, so MaxNumber comes only from p and is not added a second time.
        /// </summary>
        public ValleyTrackAnalysisOptions(Dictionary<string, PhysicalValue> p, double excitationWavelength) :
            base(p, excitationWavelength)
        {
            _name = "ValleyTrackAnalysis";
            SetupDisplayProperties();
        }

        private void SetupDefault()
        {
            _parameters.Add(FTSAnalysisOptions.MaxNumber, new PhysicalValue(20, null));
            _name = "ValleyTrackAnalysis";
        }

        private void SetupDisplayProperties()
        {
            DefaultColor = System.Drawing.Color.Orange;
        }

        #region Private fields

        /// <summary>
        /// Default text to be displayed on the graphical user interface
        /// </summary>
        private static string thresholdText = "Valleys above the threshold are ignored";

        /// <summary>
        /// Upper bound applied by ValleyTrackAnalyzer.GetMaxValleyNum. A stored 5000 is cut to
        /// 2048, and a missing MaxNumber also yields 2048.
        /// </summary>
        public static readonly int MaxAllowedNumber = 2048;

        #endregion

        #region IAnalysisOptions Members

        public override IAnalysisOptions Clone()
        {
            return new ValleyTrackAnalysisOptions(_parameters, _excitationWavelength);
        }

        /// <summary>
        /// Valley tracking is offered only in the Spectrum view.
        /// </summary>
        public override bool IsValidInDisplayView(DisplayView view)
        {
            return view == DisplayView.Spectrum;
        }

        protected override string LowerEdgeTooltipText { get { return "Valley Track From"; } }
        protected override string UpperEdgeTooltipText { get { return "Valley Track To"; } }

        /// <summary>
        /// These seven names are the parameters this options type reports, including the range
        /// edges, threshold, minimum strength and maximum count.
        /// </summary>
        public override HashSet<string> ListAllParameters()
        {
            return new HashSet<string>()
            {
                FTSAnalysisOptions.XMin,
                FTSAnalysisOptions.XMax,
                FTSAnalysisOptions.ExcitationWavelength,
                FTSAnalysisOptions.TraceIndex,
                FTSAnalysisOptions.Threshold,
                FTSAnalysisOptions.MinStrength,
                FTSAnalysisOptions.MaxNumber
            };
        }

        #endregion
    }
}
