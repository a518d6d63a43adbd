/*
 * Options for peak tracking: an x range with a drawable threshold, plus the threshold value, a
 * minimum peak strength and a maximum peak count. The parameterless and controller constructors
 * add the defaults. The dictionary constructor, which Clone uses, keeps the given parameters and
 * only sets the name and colour. Only the spectrum view is accepted.
 */
using System.Collections.Generic;
using System.Drawing;
using RalleLin.Analysis;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    internal sealed class PeakTrackAnalysisOptions : AnalysisOptionWithDrawableXAxisRangeAndThreshold
    {
		/// <summary>
		/// Passed to the base as the threshold text by the controller constructor.
		/// </summary>
		static string thresholdText = "Peaks below the threshold are ignored";
        /// <summary>
        /// Static cap of 2048; the MaxNumber default of 20 lies well below it.
        /// </summary>
        public static readonly int MaxAllowedNumber = 2048;

        // Setup: 
        private void SetupDefault()
        {
            // The defaults are a threshold of -1 without a unit, a minimum strength of 3 dB and at
            // most 20 peaks. Add throws if a key already exists; the dictionary constructor does
            // not call this method, so its given values stand.
            _parameters.Add(FTSAnalysisOptions.Threshold, new PhysicalValue(-1.0d, new NoUnit()));
            _parameters.Add(FTSAnalysisOptions.MinStrength, new PhysicalValue(3, new dBUnit()));
            _parameters.Add(FTSAnalysisOptions.MaxNumber, new PhysicalValue(20, null));
            _name = "PeakTrackAnalysis";
        }

        private void SetupDisplayProperties()
        {
            DefaultColor = System.Drawing.Color.CadetBlue;
        }
        
        // Constructors: 
        public PeakTrackAnalysisOptions() : base(0.0d)
        {
            SetupDefault();
            SetupDisplayProperties();
        }

        public PeakTrackAnalysisOptions(IAnalysisController controller, double excitationWavelength) : base(controller, thresholdText, excitationWavelength)
        {
            SetupDefault();
            SetupDisplayProperties();
		}


        public PeakTrackAnalysisOptions(Dictionary<string, PhysicalValue> parameters, double excitationWavelength)
            : base(parameters, excitationWavelength)
        {
            // No defaults are added here, so parameters missing from the dictionary stay missing.
            _name = "PeakTrackAnalysis";
            SetupDisplayProperties();
        }

        // Overrides:
        public override IAnalysisOptions Clone()
        {
            return new PeakTrackAnalysisOptions(_parameters, _excitationWavelength);
        }

        public override bool IsValidInDisplayView(DisplayView view)
        { // not valid in timetrace view
            return view == DisplayView.Spectrum;
        }

        protected override string LowerEdgeTooltipText
        {
            get
            {
                return "Peak Track From";
            }
        }

        protected override string UpperEdgeTooltipText
        {
            get
            {
                return "Peak Track To";
            }
        }

        public override System.Collections.Generic.HashSet<string> ListAllParameters()
        {
            // Seven keys are listed, including MinStrength and MaxNumber, which SetupDefault adds.
            return new System.Collections.Generic.HashSet<string>() { FTSAnalysisOptions.XMin,
                                                                      FTSAnalysisOptions.XMax,
                                                                      FTSAnalysisOptions.ExcitationWavelength,
                                                                      FTSAnalysisOptions.Threshold,
                                                                      FTSAnalysisOptions.TraceIndex,
                                                                      FTSAnalysisOptions.MinStrength,
                                                                      FTSAnalysisOptions.MaxNumber} ;
        }
	}
}
