/*
 * Builds the next autosave file path from options passed by reference and advances CurFileIndex on
 * each call, so callers must keep the updated options for the next file. The path is the
 * directory, an optional numbered subdirectory, the prefix, the index or timestamp and the suffix,
 * finished by FileSystem.FormatFileName for the file format.
 */
using System;
using System.IO;
using System.Text;
using RalleLin.FileIO;

namespace RalleLin.AutoSaveData
{
    public static class AutoSave_FileName
    {
        public static string GetFileName(ref AutoStoreOptions options, ISpectrum spectrumToSave)
        {
            // Operands are evaluated left to right, so the subdirectory number uses the index
            // before GetNumeration increments it: with 1000 files per subdirectory and index 2345,
            // the path gets 00002 and then 000002345, leaving the index at 2346.
            return FileSystem.FormatFileName(GetDirectoryName(ref options) + GetPrefix(ref options) + GetNumeration(ref options, spectrumToSave) + GetSuffix(ref options), options.FileFormat);
        }

        private static string GetNumeration(ref AutoStoreOptions options, ISpectrum spectrumToSave)
        {
            if (options.UseTimeStamp)
            {
                // The index still advances in timestamp mode, so subdirectory grouping keeps
                // counting.
                options.CurFileIndex++;
                return GetNumeration_DateTime(ref options, spectrumToSave);
            }
            return GetNumeration(ref options);
        }

        private static string GetNumeration(ref AutoStoreOptions options)
        {
            uint idx = options.CurFileIndex++;
            return String.Format("{0:D9}", idx);
        }

        private static string GetNumeration_DateTime(ref AutoStoreOptions options, ISpectrum spectrumToSave)
        {
            return spectrumToSave.TimeStamp.ToString("yyyyMMdd_HH_mm_ss_fff");
        }

        private static string GetDirectoryName(ref AutoStoreOptions options)
        {
            StringBuilder dirname = new StringBuilder(20);
            string sep = new string(Path.DirectorySeparatorChar, 1);
            if (!String.IsNullOrWhiteSpace(options.Directory))
            {
                dirname.Append(options.Directory);
                if (!options.Directory.EndsWith(sep))
                {
                    dirname.Append(sep);
                }
            }
            if (options.FilesPerSubDirectory > 0)
            {
                // Integer division groups consecutive indices into fixed-size subdirectories; a
                // value of zero turns grouping off.
                uint dirnumeration = options.CurFileIndex / options.FilesPerSubDirectory;
                dirname.AppendFormat("{0:D5}{1:S}", dirnumeration, sep);
            }
            return dirname.ToString();
        }

        private static string GetPrefix(ref AutoStoreOptions options)
        {
            return options.FilePrefix;
        }

        private static string GetSuffix(ref AutoStoreOptions options)
        {
            if (String.IsNullOrWhiteSpace(options.FileSuffix))
            {
                return string.Empty;
            }
            return options.FileSuffix;
        }
    }
}
