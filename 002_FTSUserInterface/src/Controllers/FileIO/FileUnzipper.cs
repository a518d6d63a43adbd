/*
 * Extracts the first executable found in a zip archive into the archive's own folder and returns
 * the extracted path. Entries whose combined path would resolve outside that folder are skipped. A
 * name without the .zip ending, or an archive with no usable .exe entry, ends in an
 * InvalidOperationException.
 */
using System;
using System.IO;
using RalleLin.FileIO;
using System.IO.Compression;

namespace FTSUserInterface.Controllers.FileIO
{
    internal sealed class FileUnzipper : IFileUnzip
    {
        /// <summary>
        /// Judges only by the name's ending; the file itself is not opened.
        /// </summary>
        public bool IsZipArchive(string fullPathAndFileNameOfArchive)
        {
            return fullPathAndFileNameOfArchive.EndsWith(".zip");
        }

        public string ExtractExecutableFromArchive(string fullPathAndFileNameOfArchive)
        {
            if (IsZipArchive(fullPathAndFileNameOfArchive))
            {
                using (ZipArchive zip = ZipFile.Open(fullPathAndFileNameOfArchive, ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith(".exe"))
                        {
                            string path = FileSystem.GetDirectory(fullPathAndFileNameOfArchive);
                            string unzipPath = Path.Combine(path, entry.FullName);

                            // An entry named "..\tool.exe" combines to a path one level above the
                            // folder, fails this check, and the search moves on to the next entry.
                            if (false == IsInsideFolder(path, unzipPath))
                            {
                                continue;
                            }

                            Directory.CreateDirectory(Path.GetDirectoryName(unzipPath));
                            // An existing file of the same name is replaced.
                            entry.ExtractToFile(unzipPath, overwrite: true);
                            return unzipPath;
                        }
                    }
                }
            }

            throw new InvalidOperationException("No executable file found in the file.");
        }

        private static bool IsInsideFolder(string folder, string candidate)
        {
            string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);

            // Without the trailing separator, a folder "C:\data" would also match
            // "C:\data2\x.exe"; with it, only paths below the folder pass. An empty folder stands
            // for the current directory, and the comparison ignores case.
            if (false == baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(candidate).StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }
   }
}
