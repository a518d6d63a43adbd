/*
 * Turns the latest curve-fit result into a System.Data table with one row per parameter of the
 * fitted model function. The constructor defines six columns, all set to showing. GenerateColumns
 * adds only the columns whose Showing flag is set, and AddParametersToTable fills each row in the
 * same order under the same checks, so the two stay aligned. CreateDataTableFromResult first
 * stores the result, throwing for anything that is not CurveFitData. It then returns only the
 * empty columns if no function was fitted. A composite function is split into its parts, and each
 * part is labelled with its type name and position.
 */
using System;
using System.Data;
using System.Globalization;
using RalleLin.Analysis;
using RalleLin.Formatting;
using RalleLin.MathFunctions;
using DataTable1D = System.Data.DataTable;

namespace FTSUserInterface.Analysis.DataTable
{
    sealed class CurveFitResultPanelController : DataTableResultController
    {
        /// <summary>
        /// These indices into _columns set both the column order of the table and the order in
        /// which values are written into each row.
        /// </summary>
        const int COLUMN_FUNCTION_NAME = 0;
        const int COLUMN_PARAMETER_NAME = 1;
        const int COLUMN_PARAMETER_MEANING = 2;
        const int COLUMN_PARAMETER_FIX = 3;
        const int COLUMN_PARAMETER_VALUE = 4;
        const int COLUMN_PARAMETER_ERROR = 5;

        const int NUMBER_OF_COLUMNS = 6;
        /// <summary>
        /// Replaced at the start of every CreateDataTableFromResult call, before the table is
        /// built.
        /// </summary>
        private CurveFitData _lastResult;

        public CurveFitResultPanelController()
        {
            _columns = new DataTableColumn[NUMBER_OF_COLUMNS];
            _columns[COLUMN_FUNCTION_NAME] = new DataTableColumn("Function", "Function", "The associated function", typeof(string));
            _columns[COLUMN_FUNCTION_NAME].Showing = true;
            _columns[COLUMN_PARAMETER_NAME] = new DataTableColumn("Parameter", "Parameter", "The name of the parameter", typeof(string));
            _columns[COLUMN_PARAMETER_NAME].Showing = true;
            _columns[COLUMN_PARAMETER_MEANING] = new DataTableColumn("Meaning", "Meaning", "What the parameter corresponds to", typeof(string));
            _columns[COLUMN_PARAMETER_MEANING].Showing = true;
            // This is the only column typed bool; the other five hold strings.
            _columns[COLUMN_PARAMETER_FIX] = new DataTableColumn("Fixed", "Fixed", "Only non-fixed parameters are fitted.", typeof(bool));
            _columns[COLUMN_PARAMETER_FIX].Showing = true;
            _columns[COLUMN_PARAMETER_VALUE] = new DataTableColumn("Value", "Value", "The fitted, or fixed, value of the parameter.", typeof(string));
            _columns[COLUMN_PARAMETER_VALUE].Showing = true;
            _columns[COLUMN_PARAMETER_ERROR] = new DataTableColumn("Error", "Standard Error", "The estimated error in the fitted value.", typeof(string));
            _columns[COLUMN_PARAMETER_ERROR].Showing = true;
        }

        protected override DataTable1D CreateDataTableFromResult(IAnalysisResult result)
        {
            UpdateLastResult(result);
            DataTable1D data = GenerateColumns();
            if (_lastResult.Function == null)
            {
                return data; //No Fit performed, so no data to display.
            }
            // Each part of a composite gets its own block of rows, so parameters that share a name
            // stay apart by their function label.
            if (_lastResult.Function is ModelFunction_Composite composite)
            {
                int composite_index = 0;
                foreach (var model_function in composite.ListParts())
                {
                    // The label is the part's TypeName followed by its zero-based position. For
                    // example, two parts of the same type end in 0 and 1.
                    string functionName = model_function.TypeName() + composite_index.ToString();
                    AddParametersToTable(model_function, functionName, data);
                    composite_index++;
                }
            }
            else
            {
                // A single function gets suffix 0, the same label the first part of a composite
                // would get.
                AddParametersToTable(_lastResult.Function, _lastResult.Function.TypeName() + "0", data);
            }
            return data;
        }

        private DataTable1D GenerateColumns()
        {
            DataTable1D data_table = new DataTable1D();
            foreach (DataTableColumn column in _columns)
            {
                if (column.Showing)
                {
                    // A hidden column is left out of the table entirely, and only its title and
                    // content type are used.
                    data_table.Columns.Add(column.Title, column.ContentsType);
                }
            }
            return data_table;
        }

        private void UpdateLastResult(IAnalysisResult result)
        {
            // The pattern both checks the type and binds newResult. A null result also fails the
            // match and throws.
            if (!(result is CurveFitData newResult))
            {
                throw new ArgumentException("Illegal type of data passed to CurveFitResultPanelController.");
            }
            _lastResult = newResult;
        }

        void AddParametersToTable(IModelFunction function, string functionName, DataTable1D table)
        {
            foreach (FunctionParameter parameter in function.ListParameters())
            {
                // The row length follows the number of shown columns, and column_index advances
                // only for shown ones, so values land under the right titles whatever subset is
                // shown.
                object[] row_data = new object[table.Columns.Count];
                int column_index = 0;
                if (_columns[COLUMN_FUNCTION_NAME].Showing) { row_data[column_index++] = functionName; }
                if (_columns[COLUMN_PARAMETER_NAME].Showing) { row_data[column_index++] = parameter.Name; }
                if (_columns[COLUMN_PARAMETER_MEANING].Showing) { row_data[column_index++] = parameter.Meaning; }
                if (_columns[COLUMN_PARAMETER_FIX].Showing) { row_data[column_index++] = parameter.Fix; }
                if (_columns[COLUMN_PARAMETER_VALUE].Showing)
                {
                    // The Value cell is text that combines the value with its error through
                    // NumberFormat.
                    row_data[column_index++] = NumberFormat.FormatValueWithoutUnitWithError(parameter.Value, parameter.Error);
                }
                if (_columns[COLUMN_PARAMETER_ERROR].Showing)
                {
                    // The error is written on its own with up to nine significant digits in the
                    // invariant culture. For example, 0.00012345678901 becomes 0.000123456789.
                    row_data[column_index++] = parameter.Error.ToString("G9", CultureInfo.InvariantCulture);
                }
                table.Rows.Add(row_data);
            }
        }

        public override int NrOfActiveColums
        {
            get
            {
                return 0;
            }
        }
    }
}
