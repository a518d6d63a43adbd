/*
 * Options for the wavelength meter analysis, which uses only the trace index, averaging and the
 * number of displayed decimals. Every constructor sets the same name, and Clone builds a new
 * instance from the current parameter dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleLin.Analysis
{
    internal sealed class WavelengthMeterAnalysisOptions : AnalysisOptions
    {
        public WavelengthMeterAnalysisOptions()
            : base()
        {
            _name = "WavelengthMeterAnalysis";
        }

        public WavelengthMeterAnalysisOptions(IAnalysisController controller)
            : base(controller)
        {
            _name = "WavelengthMeterAnalysis";
        }

        /// <summary>
        /// Always reports Double.MaxValue; no stored parameter affects it.
        /// </summary>
        public override double ExcitationWavelength
        {
            get
            {
                return Double.MaxValue;
            }
        }

        public WavelengthMeterAnalysisOptions(Dictionary<string, PhysicalValue> p)
            : base(p)
        {
            _name = "WavelengthMeterAnalysis";
        }

        #region IAnalysisOptions Members

        public override IAnalysisOptions Clone()
        {
            return new WavelengthMeterAnalysisOptions(_parameters);
        }

        /// <summary>
        /// Lists only three parameter names, with no x range, threshold or excitation wavelength
        /// among them.
        /// </summary>
        public override HashSet<string> ListAllParameters()
        {
            return new HashSet<string>()
            {
                FTSAnalysisOptions.TraceIndex,
                FTSAnalysisOptions.Average,
                FTSAnalysisOptions.DecimalsDisplayed
            };
        }

        #endregion

        public ushort[] ChannelIndices { get; }
    }
}
