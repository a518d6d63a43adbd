/*
 * Holds the options of the detector signal analysis. Every constructor sets the name to
 * DetectorSignalAnalysis, and Clone builds a new instance from the current parameter dictionary.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.Analysis
{
    sealed class DetectorSignalAnalysisOptions : AnalysisOptions
    {
        public DetectorSignalAnalysisOptions()
            : base()
        {
            _name = "DetectorSignalAnalysis";
        }
        public DetectorSignalAnalysisOptions(IAnalysisController controller)
            : base(controller)
        {
            _name = "DetectorSignalAnalysis";
        }

        public DetectorSignalAnalysisOptions(Dictionary<String, PhysicalValue> p)
            : base(p)
        {
            _name = "DetectorSignalAnalysis";
        }

        public override IAnalysisOptions Clone()
        {
            return new DetectorSignalAnalysisOptions(this._parameters);
        }

        /// <summary>
        /// Always reports 0 as the excitation wavelength.
        /// </summary>
        public override double ExcitationWavelength
        {
            get { return 0; }
        }

        /// <summary>
        /// Declares no named parameters; a new empty set is returned on each call.
        /// </summary>
        public override HashSet<string> ListAllParameters()
        {
            return new HashSet<string>
            {
            };
        }

    }
}
