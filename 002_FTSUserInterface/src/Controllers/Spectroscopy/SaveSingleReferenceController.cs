/*
 * Saves one reference spectrum in a format picked through a save-file dialog. The filter list
 * pairs each format with its dialog filter, and the position of the filter the user chose is
 * mapped back to a format. Before writing, the reference is loaded if needed. For text-like
 * formats, the user is asked for a column separator and newline, which are copied into the system
 * settings; cancelling that dialog aborts the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using RalleLin;
using FTSUserInterface.Dialogs;

namespace FTSUserInterface.Controllers.Spectroscopy
{
    using Spectroscopy = RalleLin.Spectroscopy;

    /// <summary>
    /// Links a spectrum file format to the description and pattern shown in the save dialog's
    /// filter.
    /// </summary>
    internal struct FileFormatEntry
    {
        public FileFormatEntry(SpectrumFileFormat format, string filter)
        {
            // Assigning a default value first meets the struct rule that all fields be assigned
            // before the auto-property setters use this.
            this = new FileFormatEntry();
            FileFilter = filter;
            Format = format;
        }

        public string FileFilter { get; set; }
        public SpectrumFileFormat Format { get; set; }
    }

    internal sealed class SaveSingleReferenceController
    {
        public SaveSingleReferenceController(Spectroscopy.ReferenceSpectrum referenceToSave)
        {
            if (null == referenceToSave)
            {
                throw new ArgumentNullException("referenceToSave", "Cannot save a null reference to file");
            }

            _reference = referenceToSave;
        }

        private static IList<FileFormatEntry> GetFileFilter()
        {
            // The order of this list must match the filter order, because Save indexes it by the
            // filter position the dialog returns.
            return new List<FileFormatEntry>
            {
                new FileFormatEntry(SpectrumFileFormat.ThorlabsSPF2, "ThorSpectra spectrum file|*.spf2"),
                new FileFormatEntry(SpectrumFileFormat.CSV, "Comma Separated Values|*.csv"),
                new FileFormatEntry(SpectrumFileFormat.SPC, "Galactic SPC file|*.spc"),
                new FileFormatEntry(SpectrumFileFormat.JCampDX, "JCamp-DX file|*.jdx"),
                new FileFormatEntry(SpectrumFileFormat.MatlabVersion5, "Matlab v5 binary file|*.mat"),
                new FileFormatEntry(SpectrumFileFormat.Text, "Text File|*.txt"),
                new FileFormatEntry(SpectrumFileFormat.ZippedText, "Zipped Text File|*.txt.zip"),
                new FileFormatEntry(SpectrumFileFormat.ZippedCSV, "Zipped Comma Separated Values|*.csv.zip"),
            };
        }

        private static string JoinFilters(IList<FileFormatEntry> filters)
        {
            string[] strings = new string[filters.Count];
            int index = 0;

            foreach (FileFormatEntry entry in filters)
            {
                strings[index++] = entry.FileFilter;
            }

            // Each entry already holds "description|pattern", so joining with "|" gives the
            // alternating form that the Filter property expects.
            return String.Join("|", strings);
        }

        public void Save()
        {
            var dialog = new SaveFileDialog();
            var fileFilters = GetFileFilter();
            dialog.Filter = JoinFilters(fileFilters);

            if (true == dialog.ShowDialog())
            {
                // FilterIndex counts from 1: choosing "Comma Separated Values" gives 2, which
                // selects entry 1, CSV.
                SpectrumFileFormat fileFormat = fileFilters[dialog.FilterIndex - 1].Format;

                if(false == _reference.IsLoaded)
                {
                    _reference.Load();
                }

                // Comparing false with the nullable result aborts only on an explicit false; the
                // reference stays loaded either way.
                if (false == SetAsciiFileFormatOptions(fileFormat))
                {
                    return;
                }

                _reference.Save(dialog.FileName, fileFormat);
            }
        }

        private static bool? SetAsciiFileFormatOptions(SpectrumFileFormat fileFormat)
        {
            // Formats that are not CSV-compatible need no options, so the save continues at once.
            if (false == RalleLin.FileIO.SpectrumFileFormatUtil.IsCSVCompatibleFileFormat(fileFormat))
            {
                return true;
            }

            var settings = new SystemSettings();
            var dialog = new QueryCSVExportOptionsDialog();
            dialog.SelectedColumnSeparator = settings.TextFileColumnSeparator;
            dialog.SelectedNewlineCharacter = settings.TextFileNewLine;

            if (false == dialog.ShowDialog())
            {
                return false;
            }

            // The settings change only after the dialog was accepted, so a cancel leaves the
            // stored separator and newline untouched.
            settings.TextFileColumnSeparator = dialog.SelectedColumnSeparator;
            settings.TextFileNewLine = dialog.SelectedNewlineCharacter;
            return true;
        }

        private Spectroscopy.ReferenceSpectrum _reference;
    }
}
