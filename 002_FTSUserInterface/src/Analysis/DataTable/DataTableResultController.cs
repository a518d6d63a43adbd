using System;
using System.Data;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Formatting;

namespace FTSUserInterface.Analysis.DataTable
{
    /// <summary>
    /// Base for controllers that turn one analysis result into a DataTable. Subclasses fill
    /// _columns in their constructor; the base relies on it being non-null in every method that
    /// loops over it.
    /// </summary>
    abstract class DataTableResultController
    {
        protected DataTableColumn[] _columns;

        /// <summary>
        /// The description of the individual columns that can be generated. Only columns selected by
        /// UpdateColumnVisibility() will be generated in GenerateTable(result) below.
        /// </summary>
        public virtual DataTableColumn[] ListColumns() {
            return _columns;
        }

        /// <summary>
        /// The _columns array above decides which columns are visible. This function
        /// gets the column selection from the AnalysisOptions class.
        /// </summary>
        public virtual void RegisterAnalysisOptions(IAnalysisOptions options)
        {
            Options = options;
            // Column visibility is read from the options right away, so columns stored as hidden
            // are hidden before the first table is built.
            UpdateColumnVisibility();
        }

        /// <summary>
        /// Generates a data table with the selected columns from the given result.
        /// </summary>
        public virtual System.Data.DataTable GenerateTable(IAnalysisResult result)
        {
            // Only null is rejected here; a result of the wrong type is left to the subclass's
            // CreateDataTableFromResult.
            if (result == null) throw new ArgumentNullException("result", "Cannot generate a data table from a null result. ");

            return CreateDataTableFromResult(result);
        }

        /// <summary>
        /// The data table generator needs some input from the user, for instance for OSA result tables, how many
        /// and which columns should be shown. The AnalysisOptions class holds this information. registerAnalysisOptions
        /// has to be called before every new result can be generated.
        /// </summary>
        protected IAnalysisOptions Options
        {
            get; private set;
        }

        /// <summary>
        /// Write the current column visibility to the analysis options, to be stored for the next time.
        /// </summary>
        public void StoreColumnVisibility()
        {
            // With no options registered there is nowhere to store the selection, so the call does
            // nothing.
            if (Options == null) return;

            var newParameters = new System.Collections.Generic.Dictionary<string, PhysicalValue>();

            foreach (DataTableColumn col in _columns)
            {
                string optionString = @"ShowColumn_" + col.Name;
                // Visibility is stored as a number, 1 for shown and 0 for hidden, because option
                // parameters are PhysicalValue entries.
                double newValue = (col.Showing == true) ? 1 : 0;

                newParameters[optionString] = new PhysicalValue(newValue, Unit.noUnit);
            }

            // All columns are sent in one call, so every column gets an entry under its
            // "ShowColumn_" key.
            Options.UpdateParameters(newParameters);
        }

        abstract protected System.Data.DataTable CreateDataTableFromResult(IAnalysisResult result);

        abstract public int NrOfActiveColums
        {
            get;
        }

        /// <summary>
        /// Use the options class to update _columns for the currently active options. Should
        /// only be called by registerAnalysisOptions above.
        /// </summary>
        protected void UpdateColumnVisibility()
        {
            // Without options every column keeps its current Showing value.
            if (Options == null) return;

            foreach (DataTableColumn col in _columns)
            {
                PhysicalValue currentValue;
                string optionString = @"ShowColumn_" + col.Name;

                if (Options.Parameters.TryGetValue(optionString, out currentValue))
                {
                    // Values above 0.1 count as shown, so the stored 1 or 0 reads back cleanly. A
                    // column with no stored entry keeps its current state.
                    col.Showing = (currentValue.value > 0.1) ? true : false;
                }
            }
        }

        /// <summary>
        /// This function returns a suitable value for pretty printing of data contents, for instance the kind of shift that should
        /// be made to make the values in the array easier to read. SI prefixes are preferred. 
        /// </summary>
        protected static double GetBestPrefixFactorForPrettyPrinting(double[] dataArray, int arrayLength, Unit unit)
        {
            const double defaultFactor = 1;

            // An empty or null array gives factor 1, so values are shown unscaled.
            if (arrayLength <= 0 || dataArray == null) return defaultFactor;

            // Find first legal value to start with:
            int firstLegalIndex = FindFirstLegalValueInArray(dataArray, arrayLength);

            // If every value is NaN or infinite there is nothing to scale by, so values are shown
            // unscaled.
            if (firstLegalIndex < 0) return defaultFactor;

            // The first finite value seeds the maximum without Math.Abs, so a negative first value
            // stays below any later magnitude.
            double maxValue = dataArray[firstLegalIndex];

            for (int i = firstLegalIndex; i < arrayLength; i++)
            {
                if (!Double.IsInfinity(dataArray[i]) && !Double.IsNaN(dataArray[i]))
                    maxValue = Math.Max(Math.Abs(dataArray[i]), maxValue);
            }

            if (unit.CanUseSIPrefix())
            {
                // For units with SI prefixes the factor is the power-of-ten shift between the
                // unit's current prefix order and the order suited to the largest magnitude.
                double suitablePower = NumberFormat.GetSuitablePrefixOrder(maxValue, unit.PrefixOrder());
                return Math.Pow(10, unit.PrefixOrder() - suitablePower);
            }
            else
            {
                // Without SI prefixes values are scaled only above 100000 or below 0.001. Zero is
                // excluded by the Epsilon test, so Log10 never receives 0.
                if (Math.Abs(maxValue) > 100000 || (Math.Abs(maxValue) < 0.001 && maxValue > double.Epsilon))
                {
                    // This should allow us to avoid numbers exceeding the allowed exponent part of a string.
                    double digitCount = Math.Floor(Math.Log10(maxValue*0.5));
                    // Example: a maximum of 250000 gives floor(log10(125000)) = 5, so the factor
                    // is 1e-5 and 250000 is shown as 2.5.
                    return Math.Pow(10, -digitCount);
                }
            }

            return 1; // The default case
        }

        /// <summary>
        /// Helper function used above.
        /// </summary>
        private static int FindFirstLegalValueInArray(double[] dataArray, int arrayLength)
        {
            // Only the first arrayLength entries are checked, so the caller must keep arrayLength
            // within the array's length.
            for(int i = 0; i < arrayLength; i++)
            {
                if(!Double.IsInfinity(dataArray[i]) && !Double.IsNaN(dataArray[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// For column numbers.
        /// </summary>
        protected static object GetColumnContents_Number(int rowNumber)
        {
            // This must return a new value each time!
            return 1 + rowNumber;
        }

        /// <summary>
        /// Helper function for making a string describing the unit on the horizontal axis, with scaling.
        /// </summary>
        protected static string GetXAxisUnitString(Unit xAxisUnit, double prefixFactor)
        {
            // The x axis string is the y axis string with no normalizing unit, so default(Unit) is
            // passed for the unused x unit.
            return GetYAxisUnitString(default(Unit), xAxisUnit, prefixFactor);
        }

        /// <summary>
        /// Helper function for making a string describing the unit on the vertical axis, with scaling.
        /// </summary>
        protected static string GetYAxisUnitString(Unit xAxisUnit, Unit yAxisUnit, double prefixFactor)
        {
            // Generate unit strings:
            System.Text.StringBuilder yAxisUnitStr = new System.Text.StringBuilder(20);
            string unitStr;

            if (yAxisUnit.CanUseSIPrefix())
            {
                // The prefix factor is turned back into a power of ten. Example: a factor of 1e3
                // gives -3, which lowers the prefix order by three.
                double pw10 = -Math.Log10(prefixFactor);
                unitStr = yAxisUnit.ToStringWithoutPrefix();

                if (yAxisUnit.IsNormalized())
                {
                    // Normalized units are shown per x unit, for example a level per wavelength
                    // unit.
                    unitStr += @"/" + xAxisUnit;
                }

                return Unit.GetSIPrefix((int)pw10 + yAxisUnit.PrefixOrder()) + unitStr;
            } 
            else
            {
                // Units without SI prefixes show the scaling as an explicit power of ten ahead of
                // the unit, and only when a scaling is in use.
                if(prefixFactor != 1)
                {
                    double pw10 = -Math.Log10(prefixFactor);
                    // The exponent is written in TeX superscript notation and then converted to
                    // Unicode for display.
                    string factorPartStr = @"x 10^{" + string.Format("{0:D}", (int)pw10) + @"} ";
                    TexParser parser = new TexParser();
                    yAxisUnitStr.Append(parser.ToUnicodeString(factorPartStr));
                }

                if(yAxisUnit.IsNormalized())
                {
                    yAxisUnitStr.Append(yAxisUnit + @"/" + xAxisUnit);
                }
                else
                {
                    yAxisUnitStr.Append(yAxisUnit);
                }
            }

            return yAxisUnitStr.ToString();
        }

        /// <summary>
        /// Helper function for CreateDataTableFromResult above for adding all selected columns.
        /// </summary>
        protected static void AddColumn(ref System.Data.DataTable table, DataTableColumn newColumn)
        {
            // Hidden columns add nothing, so the table's column order is the order of the shown
            // entries in _columns.
            if(newColumn.Showing)
            {
                DataColumn col = new DataColumn();
                col.Caption = newColumn.Title;
                col.DataType = newColumn.ContentsType;
                col.ColumnName = newColumn.Name;
                col.ReadOnly = !newColumn.Editable; // ReadOnly must be invoked before editable content is set in the data column.

                table.Columns.Add(col);
            }
        }
    }
}
