using System;
using System.Data;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Generic base class describing the result of analysis.
    /// </summary>
    public abstract class AnalysisResultBase : IAnalysisResult
    {
        /// <summary>
        /// Add additional data to a DataTable.
        /// </summary>
        /// <returns>A DataTable containing the data in this result</returns>
        public abstract DataTable GenerateTable();

        /// <summary>
        /// Creates one identical copy of the object
        /// </summary>
        /// <returns>The cloned object</returns>
        public abstract IAnalysisResult Clone();

        protected Unit _xAxisUnit;
        protected Unit _yAxisUnit;
        public abstract void Clear();

        /// <summary>
        /// Changes the x unit if the new unit is capable of displaying the measured data
        /// </summary>
        /// 
        /// <param name="newUnit">The new unit in the x axis</param>
        /// <param name="excitationWavelength">The excitation wavelength the unit corresponds to</param>
        public abstract void SetXAxisUnit(Unit newUnit, double excitationWavelength);

        /// <summary>
        /// Changes the y units if the new unit is capable of displaying the measured data
        /// </summary>
        /// 
        /// <param name="newUnit">The new unit in the y axis</param>
        public abstract void SetYAxisUnit(Unit newUnit);

        /// <summary>
        /// Creates a new AnalysisResultBase.
        /// </summary>
        protected AnalysisResultBase()
        {
            // A new result starts with wavenumber x and milliwatt y until SetXAxisUnit or
            // SetYAxisUnit change them.
            _xAxisUnit = new Wavenumbers();
            _yAxisUnit = new MilliWatt();
        }

        /// <summary>
        /// Copy constructor. Creates a new AnalysisResultBase equal to a call to this AnalysisResultBase's Clone()
        /// </summary>
        /// <param name="other">AnalysisResultBase to replicate</param>
        protected AnalysisResultBase(AnalysisResultBase other)
        {
            // The units are copied so the clone can change its units without affecting the
            // original.
            _xAxisUnit = other._xAxisUnit.Copy();
            _yAxisUnit = other._yAxisUnit.Copy();
            TimeStamp = other.TimeStamp;
            Description = other.Description;
        }

        /// <summary>
        /// The name of the analysis, this name will show up in the respective
        /// result panels
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The time this data was taken
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// The unit in the x axis
        /// </summary>
        public Unit xAxisUnit { get { return _xAxisUnit; } }

        /// <summary>
        /// The unit in the y axis
        /// </summary>
        public Unit yAxisUnit { get { return _yAxisUnit; } }

        /// <summary>
        /// The resolution the analysis result was measured at (in mm.)
        /// </summary>
        public double Resolution { get; set; }

        public IAnalyzer Analyzer { get; set; }

        public ITraceData AnalyzedTraceData { get; set; }

        public IAnalysisOptions Options { get; set; }

        /// <summary>
        /// Checks if a given Unit is a legal xaxis unit.
        /// </summary>
        public static bool IsXAxisUnit(Unit unit)
        {
            // Besides legal spectrum units, the unitless modes also count as x units.
            return (UnitProperties.IsLegalSpectrumXaxisUnit(unit)
                || unit == Unit.pixels
                || unit == Unit.noUnit
                || unit == Unit.index
                || unit == Unit.unknownX);
        }

        /// <summary>
        /// Sets the xaxis and yaxis units and re-analyzes the result
        /// with new displaytype.
        /// </summary>
        /// <param name="newX">The new xaxis unit</param>
        /// <param name="newY">The new yaxis unit</param>
        /// <returns>A new result object containing the re-analyzed result.</returns>
        public virtual IAnalysisResult SetNewUnitsAndAnalyze(Unit newX, Unit newY)
        {
            // Converts the stored trace data in place before the analysis is run again. Analyzer,
            // AnalyzedTraceData and Options must all be set.
            AnalyzedTraceData.ConvertXAxisDataTo(newX);
            AnalyzedTraceData.ConvertYAxisDataTo(newY);
            var result = Analyzer.AnalyzeTrace(AnalyzedTraceData, Options);
            // The new result's units are set after the analysis, converting its values with the
            // trace's Raman excitation wavelength.
            result.SetXAxisUnit(newX, AnalyzedTraceData.ExcitationWavelengthRaman);
            result.SetYAxisUnit(newY);
            return result;
        }
    }
}
