/*
 * Saves or exports one trace, or saves a whole trace collection, asking the user for a path and
 * format through a save dialog unless a file name is already set. Save and Export check their
 * input, then call GetUserInput, which fills FileName and FileFormat from the dialog's file
 * extension or filter index, and then write the file. A single trace is written by an
 * AsynchronousTraceWriter whose progress is shown in a dialog; the _writers map links each dialog
 * to its writer, so the dialog's Closed handler can unhook and dispose that writer. A collection
 * is written directly through SaveToFile. FileName is never cleared, so once it is set every later
 * call reuses it without a dialog.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalleLin;
using RalleLin.Data;
using RalleLin.FileIO;
using FTSUserInterface.Dialogs;

namespace FTSUserInterface.Controllers.FileIO
{
    internal sealed class SaveTraceController
    {
        /// <summary>
        /// The display view is used only to turn a trace index into its letter for the dialog
        /// title.
        /// </summary>
        public SaveTraceController(DisplayView displayView)
        {
            UsedDisplayView = displayView;
            // With no file name set, the first save or export shows a dialog.
            FileName = null;
            FileFormat = SpectrumFileFormat.Unknown;
        }


        #region Properties

        public DisplayView UsedDisplayView { get; set; }

        public string FileName { get; private set; }

        public SpectrumFileFormat FileFormat { get; private set; }

        #endregion


        #region Methods

        /// <summary>
        /// A name set here makes later Save and Export calls skip the dialog and write to this path
        /// in this format; saving a whole collection ignores the format.
        /// </summary>
        public void SetFileName(string fileNameAndPath, SpectrumFileFormat fileFormat)
        {
            FileName = fileNameAndPath;
            FileFormat = fileFormat;
        }

        /// <summary>
        /// Throws for a null or empty trace; returns without writing if the user cancels the file
        /// dialog or the CSV options query.
        /// </summary>
        public void Save(Trace traceToSave)
        {
            if (traceToSave == null)
            {
                throw new ArgumentNullException("traceToSave", "Cannot save a null trace to file.");
            }
            if (traceToSave.Empty)
            {
                throw new ArgumentException("Cannot save an empty trace to file.", "traceToSave");
            }

            // false selects the save filters (.spf2, plus .csv for traces that are not functions)
            // instead of the export filters.
            bool exportFormat = false;
            if (!GetUserInput(exportFormat, traceToSave))
            {
                return;
            }

            // The target folder is created first, so a path passed through SetFileName whose
            // folder does not exist yet can still be written.
            CreateDirectories();

            // Save the file now.
            SaveSingleTrace(traceToSave, FileFormat, FileName);
        }

        /// <summary>
        /// A collection in which every trace is empty returns without any dialog or message.
        /// </summary>
        public void Save(ITraceCollection tracesToSave)
        {
            if (tracesToSave == null)
            {
                throw new ArgumentNullException("tracesToSave", "Cannot save a null trace collection to file.");
            }
            if (CountNonEmptyTraces(tracesToSave) == 0)
            {
                return;
            }

            bool exportFormat = false;
            if (!GetUserInput(exportFormat))
            {
                return;
            }

            // The collection is always written in the Rallelin format, whatever format
            // the dialog or SetFileName chose.
            var exportOptions = default(TextFileOptions);
            CreateDirectories();
            tracesToSave.SaveToFile(FileName, SpectrumFileFormat.ThorlabsSPF2, exportOptions);
        }

        public void Export(Trace traceToSave)
        {
            if (traceToSave == null)
            {
                throw new ArgumentNullException("traceToSave", "Cannot save a null trace to file.");
            }
            if (traceToSave.Empty)
            {
                throw new ArgumentException("Cannot save an empty trace to file.", "traceToSave");
            }

            // true selects the export filters and the export mapping of filter indexes in
            // SetFileNameAndFileFormat.
            bool exportFormat = true;
            if (!GetUserInput(exportFormat, traceToSave))
            {
                return; 
            }

            SaveSingleTrace(traceToSave, FileFormat, FileName);
        }


        /// <summary>
        /// The writer reports progress to the dialog, and the dialog's Closed event later disposes
        /// the writer. Only IOException is caught: the error is shown and any dialog already
        /// created is closed.
        /// </summary>
        private void SaveSingleTrace(Trace traceToSave, SpectrumFileFormat fileFormat, string fileName)
        {
            FileIOProgressDialog progressDialog = null;
            try
            {
                _writer = new AsynchronousTraceWriter(fileName, traceToSave);
                _writer.FileFormat = fileFormat;
                progressDialog = new FileIOProgressDialog(_writer, "Writing Trace.   ");
                _writer.FileWriteProgress += progressDialog.OnFileProgress;
                // Keyed by dialog so that several writes can be open at once, each disposed
                // through its own dialog's Closed handler.
                _writers[progressDialog] = _writer;
                progressDialog.Closed += OnProgressDialogClosing;
                progressDialog.Show();
                _writer.Start();
            }
            catch (IOException ex)
            {
                System.Windows.MessageBox.Show("Failed to write file. Error given was: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                if (progressDialog != null)
                {
                    progressDialog.Close();
                }
            }
        }

        /// <summary>
        /// Dialog for whole collections: a single .spf2 entry when saving, and a single .txt entry
        /// when exporting.
        /// </summary>
        private static SaveFileDialog CreateSaveFileDialog(bool exportFormat)
        {
            var saveSpecFileDialog = new SaveFileDialog();

            saveSpecFileDialog.Title = GetTitleForSaveFileDialogAllTraces(exportFormat);
            if (exportFormat)
            {
                saveSpecFileDialog.Filter = GetFileFormatFilter_ExportTraceCollection();
            }
            else
            {
                saveSpecFileDialog.Filter = GetFileFormatFilter_SaveTraceCollection();
            }
            return saveSpecFileDialog;
        }

        private SaveFileDialog CreateSaveFileDialog(bool exportFormat, Trace traceToSave)
        {
            var saveSpecFileDialog = new SaveFileDialog();

            saveSpecFileDialog.Title = GetTitleForSaveFileDialog(exportFormat, traceToSave);
            if (exportFormat)
            {
                saveSpecFileDialog.Filter = GetFileFormatFilter_Export(traceToSave);
            }
            else
            {
                saveSpecFileDialog.Filter = GetFileFormatFilter_Save(traceToSave);
            }
            return saveSpecFileDialog;
        }

        /// <summary>
        /// A preset FileName skips the dialog and keeps the current FileFormat; ShowDialog returns
        /// a nullable bool, so only an explicit true counts as acceptance.
        /// </summary>
        private bool GetUserInput(bool exportFormat, Trace traceToSave)
        {
            if (!string.IsNullOrEmpty(FileName))
            { 
                return true;
            }
            var saveSpecFileDialog = CreateSaveFileDialog(exportFormat, traceToSave);
            var result = saveSpecFileDialog.ShowDialog();
            if (result != true)
            {
                return false;
            }
            return SetFileNameAndFileFormat(saveSpecFileDialog, exportFormat);
        }

        private bool GetUserInput(bool exportFormat)
        {
            if (!string.IsNullOrEmpty(FileName))
            {
                return true;
            }
            var saveSpecFileDialog = CreateSaveFileDialog(exportFormat);
            var result = saveSpecFileDialog.ShowDialog();
            if (result != true)
            {
                return false;
            }
            return SetFileNameAndFileFormat(saveSpecFileDialog, exportFormat);
        }

        private bool SetFileNameAndFileFormat(SaveFileDialog saveSpecFileDialog, bool exportFormat)
        {
            // The file extension takes priority; the filter index decides only when the name gives
            // Unknown.
            FileFormat = SpectrumFileFormatUtil.GetFileFormatFromFileName(saveSpecFileDialog.FileName);
            if (FileFormat == SpectrumFileFormat.Unknown)
            {
                if (exportFormat)
                {
                    // FilterIndex is 1-based and follows the entry order in
                    // GetFileFormatFilter_Export; e.g. choosing the second entry and typing a name
                    // with no recognised extension gives JCampDX, and any index outside 1 to 6
                    // falls back to Text.
                    switch (saveSpecFileDialog.FilterIndex)
                    {
                        case 1: FileFormat = SpectrumFileFormat.SPC; break;
                        case 2: FileFormat = SpectrumFileFormat.JCampDX; break;
                        case 3: FileFormat = SpectrumFileFormat.MatlabVersion5; break;
                        case 4: FileFormat = SpectrumFileFormat.Text; break;
                        case 5: FileFormat = SpectrumFileFormat.ZippedText; break;
                        case 6: FileFormat = SpectrumFileFormat.ZippedCSV; break;
                        default: FileFormat = SpectrumFileFormat.Text; break;
                    }
                }
                else
                {
                    // Index 2 is CSV in the two-entry single-trace save filter; index 1 is
                    // the spectrum file in every save filter.
                    if (saveSpecFileDialog.FilterIndex == 2)
                    {
                        FileFormat = SpectrumFileFormat.CSV;
                    }
                    else
                    {
                        FileFormat = SpectrumFileFormat.ThorlabsSPF2;
                    }
                }
            }

            // For CSV-compatible formats the options dialog must be accepted; declining returns
            // false and leaves FileName as it was, so the next call asks again, although
            // FileFormat keeps the new value.
            if (SpectrumFileFormatUtil.IsCSVCompatibleFileFormat(FileFormat))
            {
                var csvExportOptions = new QueryCSVExportOptionsDialog();
                if (csvExportOptions.ShowDialog() != true)
                {
                    return false; // User did not accept user query.
                }
            }
            FileName = saveSpecFileDialog.FileName;
            return true;
        }

        private static string GetFileFormatFilter_Function()
        {
            return "Lumetra Function Files|*.xml";
        }

        /// <summary>
        /// Filter strings are description and pattern pairs joined by '|'; reordering the entries
        /// changes the FilterIndex values that SetFileNameAndFileFormat maps to formats.
        /// </summary>
        private static string GetFileFormatFilter_Save(Trace traceToSave)
        {
            if (traceToSave.IsFunction)
            {
                return GetFileFormatFilter_Function();
            }
            else
            {
                return "ThorSpectra spectrum files|*.spf2"
                    + "|Comma Separated Values|*.csv";
            }
        }

        private static string GetFileFormatFilter_SaveTraceCollection()
        {
            return "ThorSpectra spectrum files|*.spf2";
        }

        /// <summary>
        /// The six entries must stay in the same order as cases 1 to 6 of the export switch in
        /// SetFileNameAndFileFormat.
        /// </summary>
        private static string GetFileFormatFilter_Export(Trace traceToSave)
        {
            if (traceToSave.IsFunction)
            {
                return GetFileFormatFilter_Function();
            }
            else
            {
                return "Galactic SPC files|*.spc"
                    + "|JCamp-DX files|*.jdx"
                    + "|Matlab v5 binary files|*.mat"
                    + "|Text File|*.txt"
                    + "|Zipped Text File|*.txt.zip"
                    + "|Zipped Comma Separated Values|*.csv.zip";
            }
        }

        private static string GetFileFormatFilter_ExportTraceCollection()
        {
            return "Text File|*.txt";
        }

        /// <summary>
        /// Each element is cast to Trace by the foreach, so a collection holding any other ITrace
        /// type throws InvalidCastException here.
        /// </summary>
        private static int CountNonEmptyTraces(ITraceCollection tracesToSave)
        {
            int numberOfNonEmptyTraces = 0;
            foreach (Trace trace in tracesToSave)
            {
                if (!trace.Empty)
                {
                    ++numberOfNonEmptyTraces;
                }
            }
            return numberOfNonEmptyTraces;
        }

        private void CreateDirectories()
        {
            // Directory.CreateDirectory does nothing when the folder already exists, so this can
            // run before every write.
            var directory = FileSystem.GetDirectory(FileName);
            Directory.CreateDirectory(directory);
        }

        /// <summary>
        /// Undoes what SaveSingleTrace set up for the dialog that closed: it removes the dialog's
        /// map entry, unhooks both handlers, disposes that dialog's writer and clears _writer.
        /// </summary>
        private void OnProgressDialogClosing(object sender, EventArgs e)
        {
            var dialog = (FileIOProgressDialog)sender;
            var writer = _writers[dialog];
            _writers.Remove(dialog);
            writer.FileWriteProgress -= dialog.OnFileProgress;
            dialog.Closed -= OnProgressDialogClosing;
            writer.Dispose();
            _writer = null;
        }

        private string GetTitleForSaveFileDialog(bool exportFormat, Trace traceToSave)
        {
            // The trace index is turned into its letter for the current display view, and the
            // title shows that letter after "Export Contents of Trace" or "Save Trace".
            var letterString = Trace.GetLetterStringFromIndex((uint)traceToSave.Index, UsedDisplayView);
            if (exportFormat)
            {
                return string.Format("Export Contents of Trace {0}", letterString);
            }
            else
            {
                return string.Format("Save Trace {0}", letterString);
            }
        }

        private static string GetTitleForSaveFileDialogAllTraces(bool exportFormat)
        {
            if (exportFormat)
            {
                return "Export All Traces";
            }
            else
            {
                return "Save All Traces";
            }
        }

        /// <summary>
        /// The most recently started single-trace writer; it is set to null whenever any progress
        /// dialog closes.
        /// </summary>
        private AsynchronousTraceWriter _writer;

        /// <summary>
        /// Keeps each writer reachable from its progress dialog until that dialog closes and the
        /// writer is disposed.
        /// </summary>
        private readonly Dictionary<FileIOProgressDialog, AsynchronousTraceWriter> _writers = new Dictionary<FileIOProgressDialog, AsynchronousTraceWriter>();

        #endregion
    }
}
