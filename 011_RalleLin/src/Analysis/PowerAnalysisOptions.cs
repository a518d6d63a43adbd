/*
 * Options for the power analysis: an x-axis range drawn in IndianRed, accepted only in the
 * Spectrum display view, with its own edge tooltips and the four parameter keys it reports. Every
 * constructor sets the same name and colour, so options rebuilt from a parameter dictionary look
 * the same as the ones they came from.
 */
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

namespace RalleLin.Analysis
{
    /// <summary>
    /// AnalysisOption for Power Analysis.
    /// The user may enter a specific wavelength range to perform the power analysis on
    /// </summary>
    internal sealed class PowerAnalysisOptions : AnalysisOptionWithDrawableXAxisRange
    {
        private void SetupDisplayProperties()
        {
            DefaultColor = Color.IndianRed;
        }

        public PowerAnalysisOptions()
            : base(double.MaxValue)
        {
            _name = "PowerAnalysis";
            SetupDisplayProperties();
        }

        public PowerAnalysisOptions(IAnalysisController controller, double excitationWavelength)
            : base(controller, excitationWavelength)
        {
            _name = "PowerAnalysis";
            SetupDisplayProperties();
        }

        public PowerAnalysisOptions(System.Collections.Generic.Dictionary<string, PhysicalValue> p, double excitationWavelength)
            : base(p, excitationWavelength)
        {
            _name = "PowerAnalysis";
            SetupDisplayProperties();
        }

        /// <summary>
        /// Rebuilds the options from the current parameters and excitation wavelength through the
        /// dictionary constructor.
        /// </summary>
        public override IAnalysisOptions Clone()
        {
            return new PowerAnalysisOptions(_parameters, _excitationWavelength);
        }

        public override bool IsValidInDisplayView(DisplayView view)
        {
            return view == DisplayView.Spectrum;
        }

        protected override string LowerEdgeTooltipText { get { return "Power Analysis From"; } }

        protected override string UpperEdgeTooltipText { get { return "Power Analysis To"; } }

        /// <summary>
        /// A new set is built on each call, so a caller can change it without affecting these
        /// options.
        /// </summary>
        public override HashSet<string> ListAllParameters()
        {
            return new HashSet<string>()
            {
                FTSAnalysisOptions.XMin,
                FTSAnalysisOptions.XMax,
                FTSAnalysisOptions.ExcitationWavelength,
                FTSAnalysisOptions.TraceIndex
            };
        }
    }
}
