/*
 * Result of the pass/fail test: four flags for the minimum and maximum against the lower and upper
 * limits, plus the analyzed x range. A new or cleared result has all flags false and a zero-width
 * range in wavenumbers. The copy constructor copies the flags, range and view, and builds a new
 * TraceInformation from the other's. GenerateTable exports one row with the four flags, the trace
 * index and the time stamp.
 */
using System;
using System.Data;
using RalleLin.Analysis;

namespace RalleLin.Analysis
{
    // Definition: 
    public  class PassFailTestData : AnalysisResultOfSpectrumXAxisRange    {
        // Members: 
        public bool MinMinYTestPassed;
        /// <summary>
        /// As set by PassFailTestAnalyzer, MinMin means the minimum is above YMin, this flag that
        /// the minimum is below YMax, MinMax that the maximum is above YMin, and MaxMax that the
        /// maximum is below YMax.
        /// </summary>
        public bool MaxMinYTestPassed;       
        public bool MinMaxYTestPassed;
        public bool MaxMaxYTestPassed;

        // Methods:
        private void ResetData()
        {
            MinMinYTestPassed = false;
            MaxMinYTestPassed = false;
            MinMaxYTestPassed = false;
            MaxMaxYTestPassed = false;
            xAxisRange = new XAxisRange(0, 0, new Wavenumbers());
        }
        public PassFailTestData() : base()
        {
            this.Description = "PassFailTest_Analysis_Results";
            analyzedView = DisplayView.Spectrum;

            ResetData();
        }

        // Copy Constructor:
        public PassFailTestData(PassFailTestData other)
            : base(other)
        {
            MinMinYTestPassed = other.MinMinYTestPassed;
            MaxMinYTestPassed = other.MaxMinYTestPassed;
            MinMaxYTestPassed = other.MinMaxYTestPassed;
            MaxMaxYTestPassed = other.MaxMaxYTestPassed;
            xAxisRange = other.xAxisRange;
            analyzedTrace = new TraceInformation(other.analyzedTrace);
            analyzedView = other.analyzedView;



        }


        // Static:
        public static PassFailTestData InvalidValue(string errorReason)
        {
            // Same as a reset result but carrying an error message; with all flags false, every
            // test reads as failed.
            return new PassFailTestData() { MinMinYTestPassed = false, MaxMinYTestPassed = false, MinMaxYTestPassed = false, MaxMaxYTestPassed = false, ErrorMessage = errorReason };
        }

        // Overrides:
        public override void Clear()
        {
            this.ResetData();
        }

        public override IAnalysisResult Clone()
        {
            return new PassFailTestData(this);
        }

        // The PassFailAnalysis should analyze the data as-is, even if it is in a weird y-axis unit. 
        // The weird unit will simply result in there being no points that are in range. 
        public override void SetYAxisUnit(Unit newUnit)
        {
            this._yAxisUnit = newUnit;            
        }

        public override DataTable GenerateTable()
        {  
            DataTable result = new DataTable();
            result.Columns.Add("MinMinYTestPassed", typeof(Boolean));
            result.Columns.Add("MaxMinYTestPassed", typeof(Boolean));
            result.Columns.Add("MinMaxYTestPassed", typeof(Boolean));
            result.Columns.Add("MaxMaxYTestPassed", typeof(Boolean));
            result.Columns.Add("IndexOfTraceAnalyzed", typeof(int));
            result.Columns.Add("TimeStamp", typeof(DateTime));
            // The table always has exactly one row.
            result.Rows.Add(MinMinYTestPassed, MaxMinYTestPassed, MinMaxYTestPassed, MaxMaxYTestPassed, analyzedTrace.index, TimeStamp);
            return result;
        }
    }
}
