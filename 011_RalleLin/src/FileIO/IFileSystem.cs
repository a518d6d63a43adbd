/*
 * File system operations behind an interface: existence checks for files and directories, file
 * listing with an optional search pattern, deletion, and stream creation using System.IO.FileMode.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.FileIO
{
    /// <summary>
    /// Interface that defines API of a file system
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// searchEnvironmentPaths defaults to false when the caller omits it.
        /// </summary>
        Boolean DoesFileExist(String fileName, Boolean searchEnvironmentPaths = false);

        Boolean DoesDirectoryExist(String directoryName);

        IList<String> GetFiles(String folder);

        IList<String> GetFiles(String folder, String searchPattern);

        void DeleteFile(String fileName);

        IFileStream CreateFileStream(String path, System.IO.FileMode mode);
    }
}
