/*
 * Holds the color analysis result for one trace: chromaticity values in the CIE1932, CIE1960 and
 * CIE1976 field sets, plus main wavelength, color purity and correlated color temperature.
 * ResetData sets every value to -1, both in the constructor and in Clear, so -1 marks a value not
 * yet computed. Clone goes through the copy constructor. GenerateTable writes one row, with the
 * coordinates as plain doubles and the last three values wrapped as PhysicalValue with their
 * units.
 */
using System;
using System.Data;

namespace RalleLin.Analysis
{
    [AnalysisOutputClass("Chromaticity Analysis")]
    public class ColorData : AnalysisDataOfSingleTrace
    {
        /// <summary>
        /// ColorAnalyzer.CreateResult fills these three directly from the library's x, y and z.
        /// </summary>
        [AnalysisResult("Chromaticity x", Unit.noUnit)]
        public double CIE1932_x;
        [AnalysisResult("Chromaticity y", Unit.noUnit)]
        public double CIE1932_y;
        [AnalysisResult("Chromaticity z", Unit.noUnit)]
        public double CIE1932_z;

        /// <summary>
        /// Derived from x and y in ColorAnalyzer.CreateResult; w is 1 minus u and v.
        /// </summary>
        [AnalysisResult("Chromaticity u", Unit.noUnit)]
        public double CIE1960_u;
        [AnalysisResult("Chromaticity v", Unit.noUnit)]
        public double CIE1960_v;
        [AnalysisResult("Chromaticity w", Unit.noUnit)]
        public double CIE1960_w;

        /// <summary>
        /// Derived from x, y and z in ColorAnalyzer.CreateResult; w´ is 1 minus u´ and v´.
        /// </summary>
        [AnalysisResult("Chromaticity u´", Unit.noUnit)]
        public double CIE1976_u;
        [AnalysisResult("Chromaticity v´", Unit.noUnit)]
        public double CIE1976_v;
        [AnalysisResult("Chromaticity w´", Unit.noUnit)]
        public double CIE1976_w;
        /// <summary>
        /// The units given to AnalysisResult vary per field; nmAir, percent and Kelvin are used as
        /// given.
        /// </summary>
        [AnalysisResult("Main Wavelength", Unit.nmAir)]
        public double mainWavelength_nm;
        [AnalysisResult("Color Purity", Unit.percent)]
        public double colorPurity;
        [AnalysisResult("Correlated Color Temperature", Unit.Kelvin)]
        public double correlatedColorTemperature;

        /// <summary>
        /// A new result is tied to the spectrum view and starts with every value at -1.
        /// </summary>
        public ColorData()
        {
            this.Description = "Chromaticity_Analysis_Result";
            this.analyzedView = DisplayView.Spectrum;
            this.ResetData();
        }

        /// <summary>
        /// Copies all twelve result values and the view; the remaining state is copied by the base
        /// constructor.
        /// </summary>
        public ColorData(ColorData other)
            : base(other)
        {
            this.CIE1932_x = other.CIE1932_x;
            this.CIE1932_y = other.CIE1932_y;
            this.CIE1932_z = other.CIE1932_z;

            this.CIE1960_u = other.CIE1960_u;
            this.CIE1960_v = other.CIE1960_v;
            this.CIE1960_w = other.CIE1960_w;

            this.CIE1976_u = other.CIE1976_u;
            this.CIE1976_v = other.CIE1976_v;
            this.CIE1976_w = other.CIE1976_w;

            this.mainWavelength_nm = other.mainWavelength_nm;
            this.colorPurity = other.colorPurity;
            this.correlatedColorTemperature = other.correlatedColorTemperature;
            this.analyzedView = other.analyzedView;
        }

        /// <summary>
        /// Only the twelve values return to -1; description and view stay as they are.
        /// </summary>
        public override void Clear()
        {
            this.ResetData();
        }

        public override IAnalysisResult Clone()
        {
            return new ColorData(this);
        }

        #region IAnalysisOutput Members

        /// <summary>
        /// No conversion happens, so mainWavelength_nm stays in nanometers in air whatever x unit
        /// the display uses.
        /// </summary>
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
            // empty. nothing.
        }

        #endregion

        #region IAnalysisOutput Members

        public override void SetYAxisUnit(Unit newUnit)
        {
            // empty. nothing.
        }

        #endregion

        /// <summary>
        /// Generates a table containing the results of the analysis
        /// </summary>
        /// <returns></returns>
        public override DataTable GenerateTable()
        {
            DataTable resultTable = new DataTable();

            resultTable.Columns.Add("CIE1932_x", typeof(double));
            resultTable.Columns.Add("CIE1932_y", typeof(double));
            resultTable.Columns.Add("CIE1932_z", typeof(double));

            resultTable.Columns.Add("CIE1960_u", typeof(double));
            resultTable.Columns.Add("CIE1960_v", typeof(double));
            resultTable.Columns.Add("CIE1960_w", typeof(double));

            resultTable.Columns.Add("CIE1976_u", typeof(double));
            resultTable.Columns.Add("CIE1976_v", typeof(double));
            resultTable.Columns.Add("CIE1976_w", typeof(double));

            // These three columns carry units, matching the units in their AnalysisResult
            // attributes; a reset value appears as, for example, -1 K.
            resultTable.Columns.Add("mainWavelength", typeof(PhysicalValue));
            resultTable.Columns.Add("colorPurity", typeof(PhysicalValue));
            resultTable.Columns.Add("correlatedColorTemperature", typeof(PhysicalValue));            
            resultTable.Columns.Add("IndexOfTraceAnalyzed", typeof(int));
            resultTable.Columns.Add("TimeStamp", typeof(DateTime));

            // Values follow the column order above, and the trace index comes from the base
            // class's analyzedTrace.
            resultTable.Rows.Add(   this.CIE1932_x,
                                    this.CIE1932_y,
                                    this.CIE1932_z,
                                    this.CIE1960_u,
                                    this.CIE1960_v,
                                    this.CIE1960_w,
                                    this.CIE1976_u,
                                    this.CIE1976_v,
                                    this.CIE1976_w,
                                    new PhysicalValue(this.mainWavelength_nm, Unit.nmAir),
                                    new PhysicalValue(this.colorPurity, Unit.percent),
                                    new PhysicalValue(this.correlatedColorTemperature, Unit.Kelvin),                                    
                                    analyzedTrace.index,
                                    this.TimeStamp);
            return resultTable;
        }

        /// <summary>
        /// -1 serves as the "not computed" marker because computed chromaticity coordinates are
        /// never negative.
        /// </summary>
        private void ResetData()
        {
            this.CIE1932_x = -1.0;
            this.CIE1932_y = -1.0;
            this.CIE1932_z = -1.0;

            this.CIE1960_u = -1.0;
            this.CIE1960_v = -1.0;
            this.CIE1960_w = -1.0;

            this.CIE1976_u = -1.0;
            this.CIE1976_v = -1.0;
            this.CIE1976_w = -1.0;

            this.mainWavelength_nm = -1.0;
            this.colorPurity = -1.0;
            this.correlatedColorTemperature = -1.0;
        }
    }
}
