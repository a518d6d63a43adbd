using System;
using System.Linq;
using RalleLin;
using RalleLin.Analysis;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Analysis;
using FTSUserInterface.Analysis.DataTable;
using System.Windows.Input;
using System.Data;
using FTSUserInterface.Controllers.FileIO;
using System.Windows;
using RalleLin.Threading;
using FTSUserInterface.Controls.DynamicDataTable;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// A base class for analyses that can (optionally) monitor the results
    /// of an ongoing analysis, alongside some more basic tabular analysis
    /// data. (e.g. for calibration).
    /// 
    /// This base class is for analysis classes that produce
    /// tabular data only.
    /// </summary>
    internal abstract class DataTableAnalysisViewModelBase : DisplayedAnalysisViewModelBase, IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Set by derived analyses; the Options setter forwards to it, so it must be assigned
        /// before Options is set.
        /// </summary>
        protected DataTableResultController _resultController;
        bool _isDisposed;
        #endregion

        #region Initialization
        protected internal DataTableAnalysisViewModelBase(IAnalysisTitleBar titleBar, SoftwareSettings settings, bool allowTimeSeriesTracking, bool allowSetupPanel)
            : base(titleBar, settings, allowTimeSeriesTracking, allowSetupPanel)
        {
            // Guards Dispose so the table is released at most once even if Dispose is called again
            // or the finalizer runs.
            _isDisposed = false;
        }

        #region | Dispose |

        /// <summary>
        /// Implementison of the <see cref="IDisposable.Dispose"/> interface.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DataTableAnalysisViewModelBase()
        {
            // From the finalizer only the flag is set; the table is a managed object and may
            // already have been finalized, so it is not touched here.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            // The table is disposed only on an explicit Dispose call, never from the finalizer.
            if (disposing && _table != null)
            {
                _table.Dispose();
                _table = null;
            }

            _isDisposed = true;
        }
        #endregion

        #endregion

        #region Properties
        #region Commands
        public ICommand CopyFullTableDataToClipboard
        {
            // Each read builds a new command; the bound control keeps whichever instance it read.
            get { return new RelayCommand(CopyDisplaydDataToClipboard); }
        }

        public ICommand CopySingleTableLineToClipboard
        {
            get { return new RelayCommand(CopySingleRowToClipboard); }
        }

        /// <summary>
        /// Exposes a command to write the analysis data displayed in the analysis
        /// table to file.
        /// </summary>
        public ICommand SaveTableToFile
        {
            get { return new RelayCommand(SaveDisplaydDataToFile); }
        }
        #endregion

        private IAnalysisOptions _options;
        public override IAnalysisOptions Options
        {
            get { return _options; }
            set
            {
                _options = value;
                // Registration happens on every assignment, including null, and throws if no
                // result controller has been assigned yet.
                _resultController.RegisterAnalysisOptions(value);
            }
        }

        /// <summary>
        /// The currently displayed table.
        /// </summary>
        Table _table;
        public Table DataTable
        {
            get { return _table; }
            protected set
            {
                // The swap and disposal of the old table happen under one lock so no reader on the
                // same lock sees a disposed table as current.
                lock (this)
                {
                    Table disposeTable = _table;
                    _table = value;

                    // The previous table is disposed after the field is replaced, so the view is
                    // never left pointing at a released table.
                    if (disposeTable != null)
                        disposeTable.Dispose();
                }
                // Raised outside the lock so bound handlers cannot run while the lock is held.
                NotifyPropertyChanged("DataTable");
            }
        }

        public object SelectedItemInTable { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Puts the new analysis result display on-screen as a dynamic table.
        /// </summary>
        /// <param name="dataToDisplay"></param>
        protected void UpdateResult(System.Data.DataTable dataToDisplay)
        {
            // check if we need to invoke on the UI thread.
            if (!ThreadUtils.IsUiThread && ThreadDispatcher != null)
            {
                // Invoke blocks the calling analysis thread until the UI thread has built and
                // shown the table, then the recursive call runs the UI-thread branch.
                ThreadDispatcher.Invoke((Action)delegate()
                {
                    UpdateResult(dataToDisplay);
                });
                return;
            }

            // Building the Table here on the UI thread also disposes the previously displayed one
            // through the setter.
            DataTable = new Table(dataToDisplay);

        }

        private void CopyDisplaydDataToClipboard()
        {
            // Tab separators let the text paste into spreadsheet columns.
            Table table = DataTable;
            if (table == null)
                return;
            Clipboard.SetText(table.FormatString("\t"));
        }

        private void CopySingleRowToClipboard()
        {
            int rowIndex = IndexOfCurrentlySelectedRow();
            // The range check also covers a stale selection from a table that has since been
            // replaced, which yields an index outside the current rows.
            if (rowIndex < 0 || rowIndex >= DataTable.Rows.Count)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, "Could not find the selected data row in the analysis data table.");
                return;
            }

            Clipboard.SetText(DataTable.FormatString(rowIndex, "\t"));
        }

        protected int IndexOfCurrentlySelectedRow()
        {
            // Returns -1 when nothing is selected or no table exists; callers treat any negative
            // value as no row.
            if (SelectedItemInTable == null || _table == null)
                return -1;

            // selected item can keep a reference to this data table.
            DataRowView dataView = SelectedItemInTable as DataRowView;

            // A selection that is not a DataRowView arrives here as null.
            return DataTable.IndexOfRow(dataView);
        }

        private void SaveDisplaydDataToFile()
        {
            // Throws if no table has been displayed yet, since DataTable is then null.
            FileDataController.Save(this.DataTable.FormatString("\t"));
        }
        #endregion
    }
}
