using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;
using FTSUserInterface.Dialogs;
using RalleLin.FileIO;

namespace FTSUserInterface.Controls.DynamicDataTable
{
    /// <summary>
    /// Wraps a DataTable for a WPF DataGrid: generated columns, a DataView over the rows, and
    /// tab-separated text for pasting into spreadsheets. Owns and disposes the table passed in.
    /// </summary>
    internal sealed class Table : NotifyPropertyChangeBase, IDisposable
    {
        #region Construction

        public Table(DataTable contents)
        {
            if (contents == null)
            {
                throw new ArgumentNullException("contents", "Cannot construct a table from a null data table.");
            }
            // Columns are built before Data is set; they depend only on the table's column
            // definitions.
            GenerateColumns(contents);
            this.Data = contents;
            _rows = new DataView(this.Data);
            _isDisposed = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Table()
        {
            Dispose(false);
        }

        private bool _isDisposed;
        /// <summary>
        /// Safe to call more than once. The finaliser path touches no managed objects, only marks
        /// the instance disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }
            if (disposing)
            {
                if (this.Data != null)
                {
                    this.Data.Dispose();
                    this.Data = null;
                }
                if (_rows != null)
                {
                    _rows.Dispose();
                    _rows = null;
                }
            }
            _isDisposed = true;
        }

        #endregion

        #region Properties

        public IList<DataGridColumn> Columns { get { return _columns; } }
        public DataView Rows { get { return _rows; } }
        public DataTable Data { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Display the contents of the dynamic data table, and enable cut-n-paste with a spreadsheet.
        /// A simple override of the ToString function would mean that the table could not appear within the
        /// Graphical user interface correctly.
        /// </summary>
        /// <returns>Contents of the dynamic data table, including headers, rows, columns.</returns>
        public override string ToString()
        {
            return FormatString("\t");
        }

        /// <summary>
        /// Show the contents of the dynamic data table inside a string, entity of characters.
        /// </summary>
        /// <param name="columnSeparator">The separator characters, by default set to a tab character for cut-n-paste with spreadsheets.</param>
        /// <returns>Contents of the dynamic data table, including headers, rows, columns.</returns>
        public string FormatString(string columnSeparator)
        {
            if (columnSeparator == null)
            {
                throw new ArgumentNullException("columnSeparator", "The column separator character must not be null");
            }
            // Initial capacity only; the builder grows if a row is longer.
            StringBuilder output = new StringBuilder(8000); // At least higher than 660 * 12, very few industrial spectra need more than 8000 characters per row.
            int numberOfRows = Rows.Count;
            output.Append(FormatHeader(columnSeparator));
            // Every line, the last included, ends with a Windows newline, and every cell, the last
            // included, is followed by the separator.
            output.Append(FileSystem.NewLineWindows);
            for (int row = 0; row < numberOfRows; row++)
            {
                output.Append(FormatString(row, columnSeparator));
                output.Append(FileSystem.NewLineWindows);
            }
            return output.ToString();
        }

        /// <summary>
        /// Show the contents of the dynamic data table inside a string, entity of characters.
        /// </summary>
        /// <param name="rowIndex">Index of the row which must be converted into a string.</param>
        /// <param name="columnSeparator">The separator characters, by default set to a tab character for cut-n-paste with spreadsheets.</param>
        /// <returns>Contents of one row in the dynamic data table.</returns>
        public string FormatString(int rowIndex, string columnSeparator)
        {
            if (columnSeparator == null)
            {
                throw new ArgumentNullException("columnSeparator", "The column separator character must not be null");
            }
            StringBuilder output = new StringBuilder(8000); // At least higher than 660 * 12, very few industrial spectra need more than 8000 characters per row.
            int numberOfColumns = Columns.Count;
            for (int column = 0; column < numberOfColumns; column++)
            {
                // Reads through the DataView, so rowIndex follows the view's order and filter, not
                // the underlying table's.
                Object data = Rows[rowIndex][column];
                // Doubles get seven decimals, the same format the grid cells use, so copied text
                // matches what is shown.
                string format = FormatString(Data.Columns[column].DataType) + columnSeparator;
                output.Append(string.Format(format, data));
            }
            return output.ToString();
        }

        /// <summary>
        /// Show the contents of the dynamic data table, including the header, inside a string, entity of characters.
        /// </summary>
        /// <param name="columnSeparator">The separator characters, by default set to a tab character for cut-n-paste with spreadsheets.</param>
        /// <returns>Contents of the dynamic data table's header, with column captions.</returns>
        public string FormatHeader(string columnSeparator)
        {
            if (columnSeparator == null)
            {
                throw new ArgumentNullException("columnSeparator", "The column separator character must not be null");
            }
            int numberOfColumns = Columns.Count;
            StringBuilder output = new StringBuilder(8000);
            for (int column = 0; column < numberOfColumns; column++)
            {
                // Uses captions, not column names, matching the grid headers.
                output.Append(Data.Columns[column].Caption + columnSeparator);
            }
            return output.ToString();
        }

        /// <summary>
        /// From the contents of the row of a DataView object, get the index.
        /// </summary>
        /// <param name="needle">Must be a DataView, which is the DataSource of a previously defined DataGrid.</param>
        /// <returns>Index of a row according to its content; -1 if not found.</returns>
        public int IndexOfRow(DataRowView needle)
        {
            // A null row is reported as not found rather than throwing.
            if (needle == null)
            {
                return -1;
            }
            DataRow rowToFind = needle.Row;
            int indexer = 0;
            // Searches the underlying table, so the index is in table order even if the view is
            // sorted or filtered.
            foreach (object r in this.Data.Rows)
            {
                if (r.Equals(rowToFind))
                {
                    return indexer;
                }
                else
                {
                    indexer++;
                }
            }
            return -1; // haystack did not contain needle
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Format string shared by the grid cell binding and the text export.
        /// </summary>
        private static string FormatString(Type contentsType)
        {
            if (contentsType == typeof(double))
            {
                return "{0:F7}";
            }
            else
            {
                return "{0}";
            }
        }

        private IList<DataGridColumn> _columns;
        private void GenerateColumns(DataTable dataToDisplay)
        {
            _columns = new System.Collections.ObjectModel.ObservableCollection<DataGridColumn>();
            foreach (DataColumn d in dataToDisplay.Columns)
            {
                string cellFormat = FormatString(d.DataType);
                Binding bin = new Binding(d.ColumnName)
                {
                    StringFormat = cellFormat
                };
                _columns.Add(new DataGridTextColumn()
                {
                    Header = d.Caption,
                    Binding = bin,
                    IsReadOnly = d.ReadOnly,
                    ClipboardContentBinding = bin
                });
            }
        }

        #endregion

        #region Members
        private DataView _rows;
        #endregion
    }
}
