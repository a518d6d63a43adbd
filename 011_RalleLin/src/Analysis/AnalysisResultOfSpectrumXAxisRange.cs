using System;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Describes the result of analysis performed on data that has a single-number range in the x axis
    /// </summary>
    public abstract class AnalysisResultOfSpectrumXAxisRange : AnalysisDataOfSingleTrace
    {
        protected AnalysisResultOfSpectrumXAxisRange() : base()
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other">Object to copy</param>
        protected AnalysisResultOfSpectrumXAxisRange(AnalysisResultOfSpectrumXAxisRange other) : base(other)
        {
            xAxisRange = other.xAxisRange;
        }

        /// <summary>
        /// The x axis range of the spectrum
        /// </summary>
        public XAxisRange xAxisRange { get; set; }

        /// <summary>
        /// Changes the x axis unit
        /// </summary>
        /// <param name="newUnit">The new unit</param>
        /// <param name="excitationWavelength">The excitation wavelength the unit corresponds to</param>
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
            // Illegal units and the unit already in use are ignored without error.
            if (UnitProperties.IsLegalSpectrumXaxisUnit(newUnit) && !xAxisUnit.Equals(newUnit))
            {
                // The wavelength is stored on the trace first so the range conversion uses it.
                analyzedTrace.excitationWavelength = excitationWavelength;
                xAxisRange = newUnit.ConvertValueTo(xAxisRange, analyzedTrace.excitationWavelength);
                _xAxisUnit = newUnit;
            }
        }
    }
}
