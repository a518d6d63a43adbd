/*
 * Saves one trace or a set of traces to disk in the background, with a progress window. Save and
 * Export first call GetUserInput, and go on only if it returns true. They then pass the path and
 * format held in m_fileName and m_fileFormat to a helper. Each helper builds an
 * AsynchronousTraceWriter and keeps it in m_writer. It hooks a FileIOProgressDialog to the
 * writer's progress event and starts the writer. When the dialog closes, OnProgressDialogClosing
 * unhooks both handlers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FTSUserInterface.Dialogs;
using RalleLin;
using RalleLin.Data;
using RalleLin.FileIO;

namespace FTSGUI
{
   internal partial class SaveTraceController
   {
      #region Constructors
      /// <summary>
      /// Constructor for SaveAs Controller
      /// </summary>
      /// <param name="owner">The parent window</param>
      /// <param name="traces">The trace Collection</param>
      public SaveTraceController(Form owner, ITraceCollection traces) 
      {
         // Until a file name is set, the file name is null, the format is Text and traces are
         // named as in Spectrum view.
         m_parent = owner;
         m_traces = traces;
         m_display = DisplayView.Spectrum;
         m_fileName = null;
         m_fileFormat = SpectrumFileFormat.Text;
      }
      #endregion // Constructors

      #region Public Members
      /// <summary>
      /// The display view used to name the Traces
      /// </summary>
      public DisplayView UsedDisplayView
      {
         set
         {
            m_display = value;
         }
         get
         {
            return m_display;
         }
      }

      /// <summary>
      /// The path and format stored here are the ones the next Save or Export call writes with.
      /// </summary>
      public void SetFileName(string fileNameAndPath, SpectrumFileFormat fileFormat)
      {
         m_fileName = fileNameAndPath;
         m_fileFormat = fileFormat;
      }

      /// <summary>
      /// Saves a single Trace, or all visible Traces
      /// </summary>
      /// <param name="traceToSave">The Trace to save. -2 is all visible Traces. -1 is all traces</param>
      public void Save(int traceToSave)
      {
         // A real index always goes ahead, but the codes -1 and -2 need at least one non-empty
         // trace. For example, with three empty traces and -2, CountNonEmptyTraces returns 0 and
         // the method returns without showing any dialog.
         if ((traceToSave >= 0) || (0 != CountNonEmptyTraces()))
         {
            if(GetUserInput(false, traceToSave))
            {
               // The target folder is created before the writer opens the file. Only Save does
               // this; Export goes straight to the write.
               CreateDirectories();
                  
               if (-2 == traceToSave)
               {
                  SaveAllTraces(m_fileFormat, m_fileName, true);
               }
               else if (-1 == traceToSave)
               {
                     SaveAllTraces(m_fileFormat, m_fileName, false);
               }
               else
               {
                  SaveSingleTrace(traceToSave, m_fileFormat, m_fileName);
               }
               // The path is added to the recent files once writing has started, not when the
               // background write finishes.
               GlobalData.ApplicationHistory().RecentSpectrumFiles.Add(m_fileName);

            }
         }
      }

      /// <summary>
      /// Saves a single Trace
      /// </summary>
      /// <param name="traceToSave">The Trace to save. cannot be less than zero</param>
      public void Export(int traceToSave)
      {
         // Throw out a bad index
         if (!((traceToSave >= 0) && ((uint)traceToSave < m_traces.Number)))
         {
            // Negative values, including the -1 and -2 codes that Save accepts, are refused here,
            // as are indexes from m_traces.Number upward. With three traces, an index of 3 throws.
            throw new ArgumentException(string.Format("Illegal trace index {0:D} passed to SaveTraceController.Export. ", traceToSave));
         }
         else 
         {
            if (GetUserInput(true, traceToSave))
            {
                  SaveSingleTrace(traceToSave, m_fileFormat, m_fileName);
            }
         }
      }

      protected virtual void SaveSingleTrace(int traceToSave, SpectrumFileFormat fileFormat, string fileName)
      {
         try
         {
            // m_writer keeps the writer so that OnProgressDialogClosing can unhook the dialog from
            // this same writer later.
            AsynchronousTraceWriter writer = new AsynchronousTraceWriter(fileName, m_traces, traceToSave);
            m_writer = writer;
            writer.FileFormat = fileFormat;
            FileIOProgressDialog progressDialog = new FileIOProgressDialog(m_writer, "Writing Trace.   ");
            // The progress handler is attached before Start, so the dialog receives progress from
            // the start of the write. Show opens the dialog without blocking.
            m_writer.FileWriteProgress += new EventHandler<FileIOProgressEventArgs>(progressDialog.OnFileProgress);
            progressDialog.Closed += new EventHandler(OnProgressDialogClosing);
            progressDialog.Show();
            m_writer.Start();
         }
         catch (Exception ex)
         {
            // Errors thrown while setting up or starting the write are shown in a message box and
            // not passed on to the caller.
            MessageBox.Show("Failed to write file. Error given was: " + ex.Message, 
               "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
         }
      }

      protected virtual void SaveAllTraces(SpectrumFileFormat fileFormat, string fileName, bool onlyVisible)
      {
         try
         {
            // The flag is true for the -2 code, so only visible traces are written; for -1 every
            // trace is written.
            AsynchronousTraceWriter writer = new AsynchronousTraceWriter(fileName, m_traces as TraceCollection, onlyVisible);
            m_writer = writer;
            writer.FileFormat = fileFormat;
            // The column separator and newline from the system settings are applied only on this
            // path. SaveSingleTrace does not set TextOptions.
            TextFileOptions options = new TextFileOptions(GlobalData.SystemSettings().TextFileColumnSeparator, 
               GlobalData.SystemSettings().TextFileNewLine);
            m_writer.TextOptions = options;
            FileIOProgressDialog progressDialog = new FileIOProgressDialog(m_writer, "Writing Traces.   ");
            m_writer.FileWriteProgress += new EventHandler<FileIOProgressEventArgs>(progressDialog.OnFileProgress);
            progressDialog.Closed += new EventHandler(OnProgressDialogClosing);
            progressDialog.Show();
            m_writer.Start();
         }
         catch (Exception ex)
         {
            MessageBox.Show("Failed to write file. Error given was: " + ex.Message, 
               "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
         }
      }

      protected string GetFileFormatFilter_Function(int traceToSave)
      {
         // The index is not used; the filter is always instrument function files.
         return "Instrument Function Files|*.xml";
      }

      protected string GetFileFormatFilter_Save(int traceToSave)
      {
         // The negative codes get the multi-trace formats. A function trace can only be saved as
         // XML, and any other trace as spf2 or CSV.
         if (traceToSave < 0)
         {
            return "DortaLia spectrum files|*.spf2|Text File|*.txt";
         }
         else if (m_traces.GetTrace(traceToSave).IsFunction)
         {
            return "Instrument Function Files|*.xml";
         }
         return "DortaLia spectrum files|*.spf2|Comma Separated Values|*.csv";
      }

      protected string GetFileFormatFilter_Export(int traceToSave)
      {
         // Function traces are again limited to XML; other traces get the six export formats.
         if (m_traces.GetTrace(traceToSave).IsFunction)
         {
            return "Instrument Function Files|*.xml";
         }
         return "Galactic SPC files|*.spc|JCamp-DX files|*.jdx|Matlab v5 binary files|*.mat|Text File|*.txt|Zipped Text File|*.txt.zip|Zipped Comma Separated Values|*.csv.zip";
      }
      #endregion // Public Members

      #region Private Members
      /// <summary>
      /// Counts the Traces with data
      /// </summary>
      /// <returns>the number of non-empty Traces</returns>
      private int CountNonEmptyTraces()
      {
         int result = 0;
         foreach (Trace trace in m_traces)
         {
            // A trace counts when Empty is false. Four traces, two of them empty, give 2.
            result += (trace.Empty ? 0 : 1);
         }
         return result;
      }

      private void CreateDirectories()
      {
         // Directory.CreateDirectory builds every missing level of the path and does nothing if
         // the folder already exists.
         Directory.CreateDirectory(FileSystem.GetDirectory(m_fileName));
      }

      private void OnProgressDialogClosing(object sender, EventArgs e)
      {
         FileIOProgressDialog winProgress = (FileIOProgressDialog)sender;
         // A newly built delegate still removes the earlier subscription, because delegates
         // compare equal when their target and method match.
         m_writer.FileWriteProgress -= new EventHandler<FileIOProgressEventArgs>(winProgress.OnFileProgress);
         winProgress.Closed -= new EventHandler(OnProgressDialogClosing);
      }
      #endregion // Private Members

      #region Private Helper Functions
      private string GetTitleForSaveFileDialog(bool exportFormat, int traceToSave)
      {
         if (-2 == traceToSave)
         {
            return "Save All Visible Traces";
         }
         else if (-1 == traceToSave)
         {
            return "Save All Traces";
         }
         else if (exportFormat)
         {
            // The letter for the trace depends on m_display, so UsedDisplayView should be set
            // before Save or Export if the view is not Spectrum.
            return string.Format("Export Contents of Trace " + Trace.GetLetterStringFromIndex((uint)traceToSave, m_display));
         }
         else
         {
            return string.Format("Save Trace " + Trace.GetLetterStringFromIndex((uint)traceToSave, m_display));
         }
      }
      #endregion // Private Helper Functions

      #region Fields
      private DisplayView m_display;
      // The parent window
      private Form m_parent;
      private ITraceCollection m_traces;
      /// <summary>
      /// Holds only the writer from the latest save.
      /// </summary>
      private AsynchronousTraceWriter m_writer;
      private string m_fileName;
      private SpectrumFileFormat m_fileFormat;
      #endregion // Fields
   }
}
