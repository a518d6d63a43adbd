using System.Windows.Forms;
using RalleLin;
using RalleLin.FileIO;

namespace FTSGUI
{
   internal partial class SaveTraceController
   {
      /// <summary>
      /// A file name set in advance is used as it is. Otherwise the user picks a file; its format
      /// comes from the file ending or, when that is not known, from the chosen filter. Formats
      /// written as text then ask for the CSV options, and cancelling either dialog saves nothing.
      /// </summary>
      /// <param name="exportFormat">true for the export formats, false for the native ones</param>
      /// <param name="traceToSave">The Trace to save. -2 is all visible Traces. -1 is all traces</param>
      /// <returns>true when a file name and format are known</returns>
      private bool GetUserInput(bool exportFormat, int traceToSave)
      {
         if (!string.IsNullOrEmpty(m_fileName))
         {
            return true;
         }

         using (SaveFileDialog saveSpecFileDialog = new SaveFileDialog())
         {
            saveSpecFileDialog.Title = GetTitleForSaveFileDialog(exportFormat, traceToSave);
            saveSpecFileDialog.Filter = exportFormat ? GetFileFormatFilter_Export(traceToSave) : GetFileFormatFilter_Save(traceToSave);
            if (DialogResult.OK != saveSpecFileDialog.ShowDialog(m_parent))
            {
               return false;
            }

            SpectrumFileFormat fileFormat = SpectrumFileFormatUtil.GetFileFormatFromFileName(saveSpecFileDialog.FileName);
            if (SpectrumFileFormat.Unknown == fileFormat)
            {
               // FilterIndex is 1-based and follows the order of the filter strings.
               if (exportFormat)
               {
                  switch (saveSpecFileDialog.FilterIndex)
                  {
                     case 1: fileFormat = SpectrumFileFormat.SPC; break;
                     case 2: fileFormat = SpectrumFileFormat.JCampDX; break;
                     case 3: fileFormat = SpectrumFileFormat.MatlabVersion5; break;
                     case 5: fileFormat = SpectrumFileFormat.ZippedText; break;
                     case 6: fileFormat = SpectrumFileFormat.ZippedCSV; break;
                     default: fileFormat = SpectrumFileFormat.Text; break;
                  }
               }
               else if (2 == saveSpecFileDialog.FilterIndex)
               {
                  fileFormat = (traceToSave < 0) ? SpectrumFileFormat.Text : SpectrumFileFormat.CSV;
               }
               else
               {
                  fileFormat = SpectrumFileFormat.ThorlabsSPF2;
               }
            }

            if (SpectrumFileFormatUtil.IsCSVCompatibleFileFormat(fileFormat))
            {
               using (QueryCSVExportOptionsDialog csvExportOptions = new QueryCSVExportOptionsDialog())
               {
                  if (DialogResult.OK != csvExportOptions.ShowDialog(m_parent))
                  {
                     return false;
                  }
               }
            }

            m_fileFormat = fileFormat;
            m_fileName = saveSpecFileDialog.FileName;
         }
         return true;
      }
   }
}
