using System;
using System.Data;

namespace RalleLin.Analysis
{
    /// <summary>
    /// result of the analysis
    /// </summary>
    public interface IAnalysisResult
    {
        /// <summary>
        /// Free text shown with the result; the interface sets no format or length for it.
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// Moment the result was produced, so results of the same trace can be ordered or logged.
        /// </summary>
        DateTime TimeStamp { get; set; }

        /// <summary>
        /// Changes the units of this results.
        /// </summary>
        /// <param name="newUnit"> new spectral unit </param>
        /// <param name="excitationWavelength"> excitation wavelength </param>
        void SetXAxisUnit(Unit newUnit, double excitationWavelength);

        /// <summary>
        /// Changes the units of this results.
        /// </summary>
        /// <param name="newUnit"> new physical unit </param>
        void SetYAxisUnit(Unit newUnit);

        /// <summary>
        /// Returns a DataTable to fill a DataGridView.
        /// </summary>
        DataTable GenerateTable();

        /// <summary>
        /// Units the result's numbers are currently expressed in; SetXAxisUnit and SetYAxisUnit
        /// change them.
        /// </summary>
        Unit xAxisUnit { get; }
        Unit yAxisUnit { get; }

        /// <summary>
        /// Resolution that goes with the analyzed data, read only, so a result carries it along
        /// with its numbers.
        /// </summary>
        double Resolution { get; }

        /// <summary>
        /// Analyzer that produced this result.
        /// 
        /// This is quite handy for re-running an analysis on the same spectrum with
        /// slightly different settings.
        /// </summary>
        IAnalyzer Analyzer { get; }

        /// <summary>
        /// The trace upon which this result is based.
        /// 
        /// Or to be more precise, this can be the trace data of the trace upon which
        /// this result is based.
        /// </summary>
        ITraceData AnalyzedTraceData { get; }

        /// <summary>
        /// Options that were used in analysis and generated this result.
        /// 
        /// Useful for rerunning an analysis on the same trace with some slightly different
        /// settings.
        /// </summary>
        IAnalysisOptions Options { get; set; }

        /// <summary>
        /// Calculate result of the analysis in new units.
        /// </summary>
        /// <param name="newX">new x axis unit</param>
        /// <param name="newY">new y axis unit</param>
        IAnalysisResult SetNewUnitsAndAnalyze(Unit newX, Unit newY);

        /// <summary>
        /// Clone analysis result.
        /// 
        /// This will clone all information so the result can be conveniently stored.
        /// 
        /// It goes without saying that you can extend this structure if your type of analyzer
        /// has additional desirable results.
        /// </summary>
        IAnalysisResult Clone();
    }
}
