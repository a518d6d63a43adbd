/*
 * Options for the pass/fail test: an x range plus YMin and YMax limits, with defaults of -1000 and
 * 1000 without a unit. Each constructor runs its base setup, then fills in any missing defaults,
 * then applies the display level from the index. An index of 1 shows the analysis region and makes
 * the options visible, and any other value hides both. Cloning passes the parameters and index
 * back through a constructor, so the copy keeps the same limits and level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using RalleLin.Analysis;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    internal sealed class PassFailTestAnalysisOptions : AnalysisOptionWithDrawableXAxisRangeAndYAxisRange
    {
        /// <summary>
        /// Display level given at construction; only the value 1 shows the region.
        /// </summary>
        private int _optionsIndex; 

        // Setup Methods: 
        private void SetupDefault()
        {
            // Limits are added only when absent, so values coming from a passed dictionary or from
            // the base setup are kept.
            if (!_parameters.ContainsKey(FTSAnalysisOptions.YMin))
                _parameters.Add(FTSAnalysisOptions.YMin, new PhysicalValue(-1000.0d, new NoUnit()));
            if (!_parameters.ContainsKey(FTSAnalysisOptions.YMax))
                _parameters.Add(FTSAnalysisOptions.YMax, new PhysicalValue(1000.0d, new NoUnit()));
            _name = "Pass/Fail Test Analysis";
        }

        private void SetupDisplayProperties(int index)
        {
            // The index is stored first so that Clone can pass it on to the copy.
            OptionsIndex = index;
            DefaultColor = Color.Gray;
            // 0 = Level 1 AnalysisOptions; 1 = Level 2 AnalysisOptions : 
            // Index passed in from controller creating AnalysisOptions is used to reduce heavy duplication of code
            // The index is used to determine the properties of Drawable Options.
            // For example this index is used to control which TestOptions shows DrawableAnalysisOptions on Spectrum
            // This avoids having to create another level of inheritance.  
            if (index == 1)
            {
                this.UpdateParameter(FTSAnalysisOptions.DisplayAnalysisRegion, true, false);
                Visible = true;
            } 
            else
            {
                this.UpdateParameter(FTSAnalysisOptions.DisplayAnalysisRegion, false, false);
                Visible = false;
            }
        }

        // Constructors:
        public PassFailTestAnalysisOptions(int index) : base(0.0d)
        {
                SetupDefault();
                SetupDisplayProperties(index);
        }

        public PassFailTestAnalysisOptions(IAnalysisController controller, int index, double excitationWavelength) : base (controller, excitationWavelength)
        {
                SetupDefault();
                SetupDisplayProperties(index);
        }
        public PassFailTestAnalysisOptions(Dictionary<string, PhysicalValue> p, int index, double excitationWavelength) : base(p, excitationWavelength)
        {
                SetupDefault();
                SetupDisplayProperties(index);
        }

        // Cloning:
        public override IAnalysisOptions Clone()
        {
            return new PassFailTestAnalysisOptions(_parameters, OptionsIndex, _excitationWavelength);
        }

        // Overrides:
        public override bool IsValidInDisplayView(DisplayView view)
        { // not valid in timetrace view
            return view == DisplayView.Spectrum;
        }

        protected override string LowerEdgeTooltipText
        {
            get
            {
                return "X Min Value";
            }
        }

        protected override string UpperEdgeTooltipText
        {
            get
            {
                return "X Max Value";
            }
        }

        public override System.Collections.Generic.HashSet<string> ListAllParameters()
        {
            // Six keys are listed: the Y limits sit next to the x range, the excitation wavelength
            // and the trace index.
            return new System.Collections.Generic.HashSet<string>() { FTSAnalysisOptions.XMin,
                                                                      FTSAnalysisOptions.XMax,
                                                                      FTSAnalysisOptions.ExcitationWavelength,
                                                                      FTSAnalysisOptions.YMin,
                                                                      FTSAnalysisOptions.YMax,
                                                                      FTSAnalysisOptions.TraceIndex};
        }

        // Properties: 
        public int OptionsIndex {
            get { return _optionsIndex; }
            set { _optionsIndex = value; }
        }
    }
}
