using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using static RalleLin.FileIO.NativeMethods;

namespace RalleLin.FileIO
{
  /// <summary>
  /// Provides utilities for file system operations.
  /// </summary>
  public class FileSystem : IFileSystem
  {
    /// <summary>
    /// End of line windows.
    /// </summary>
    public static readonly string NewLineWindows = "\r\n";
    /// <summary>
    /// End of line Unix and OSX.
    /// </summary>
    public static readonly string NewLineUnixAndOSX = "\n";

    /// <summary>
    /// Common known folders. Known folder GUIDs are listed in knownFolders.h in the Windows SDK.
    /// These values are stored on Windows 7 (and presumably newer operating systems).
    /// Names in such cases are intended to be human-readable.
    /// </summary>
    public enum KnownFolder : int
    {
      /// <summary>       
      /// Contact list for user 
      /// </summary>
      Contacts,
      /// <summary>
      /// Desktop for user
      /// </summary>
      Desktop,
      /// <summary>
      /// Documents folder for user
      /// </summary>
      Documents,
      /// <summary>
      /// Downloads folder for user
      /// </summary>
      Downloads,
      /// <summary>
      /// Favorites folder for user
      /// </summary>
      Favorites,
      /// <summary>
      /// Links for user
      /// </summary>
      Links,
      /// <summary>
      /// Music library
      /// </summary>
      Music,
      /// <summary>
      /// Images library
      /// </summary>
      Pictures,
      /// <summary>
      /// Default saved games location for user
      /// </summary>
      SavedGames,
      /// <summary>
      /// Default saved searches location for user
      /// </summary>
      SavedSearches,
      /// <summary>
      /// Videos library
      /// </summary>
      Videos
    }

    /// <summary>
    /// As of XP/Vista they are the same internally. 
    /// KNOWN_FOLDER_FLAG constants from knownFolders.h.
    /// They control the behavior of various SHGetKnownFolderXxx API functions.
    /// </summary>
    [Flags]
    private enum KnownFolderFlags : uint
    {
      /// <summary>
      /// make sure it is a real file system folder
      /// </summary>
      SimpleIDList = 0x00000100,
      /// <summary>
      /// make sure it is a friendly shell path.
      /// </summary>
      NotParentRelative = 0x00000200,
      /// <summary>
      /// return default path, which need not exist.
      /// </summary>
      DefaultPath = 0x00000400,
      /// <summary>
      /// don't fail or try UI to get path.
      /// </summary>
      Init = 0x00000800,
      /// <summary>
      /// don't map to the app specific path.
      /// </summary>
      NoAlias = 0x00001000,
      /// <summary>
      /// K-12 redirect support.
      /// </summary>
      DontUnexpand = 0x00002000,
      /// <summary>
      /// disable existence check.
      /// </summary>
      DontVerify = 0x00004000,
      /// <summary>
      /// create the folder if it need to.
      /// </summary>
      Create = 0x00008000,
      /// <summary>
      /// don't apply app container redirection for folders explicitly marked as appcontainer accessible.  Not applied during SHGetKnownFolderIDList which uses KNOWN_FOLDER_PATH_ONLY.
      /// </summary>
      NoAppcontainerRedirection = 0x00010000,

      /// <summary>
      /// flag to get to defaultuser's version of a path.
      /// </summary>
      AliasOnly = 0x80000000
    }

    /// <summary>
    /// GUID values used by Windows 7
    /// </summary>
    private static string[] _knownFolderGuids = new string[]
    {
      "{56784854-C6CB-462B-8169-88E350ACB882}",     // Contacts
      "{B4BFCC3A-DB2C-424C-B029-7FE99A87C641}",     // Desktop
      "{FDD39AD0-238F-46AF-ADB4-6C85480369C7}",     // Documents
      "{374DE290-123F-4565-9164-39C4925E467B}",     // Downloads
      "{1777F761-68AD-4D8A-87BD-30B759FA33DD}",     // Favorites
      "{BFB9D5E0-C6A9-404C-B2B2-AE6DB6AF4968}",     // Links
      "{4BD8D571-6D19-48D3-BE97-422220080E43}",     // Music
      "{33E28130-4E1E-4676-835A-98395C3BC3BB}",     // Pictures
      "{4C5C32FF-BB9D-43B0-B5B4-2D72E54EAAA4}",     // SavedGames
      "{7D1D3A04-DEBB-4115-95CF-2F29DA2920DA}",     // SavedSearches
      "{18989B1D-99B5-455B-841C-AB7C74E4DDFC}"      // Videos
    };

    /// <summary>
    /// Determine whether the file exists.
    /// </summary>
    /// <param name="fileName">The name of the file to check.</param>
    /// <param name="searchEnvironmentPaths">if set to <c>true</c> [search environment paths].</param>
    /// <returns>
    /// Returns true if the file exists.
    /// </returns>
    public bool DoesFileExist(string fileName, bool searchEnvironmentPaths = false)
    {
      if (File.Exists(fileName))
        return true;

      if (!searchEnvironmentPaths)
        return false;

      var pathVars = Environment.GetEnvironmentVariable("PATH");
      // Throws NullReferenceException if PATH is not set.
      foreach (var path in pathVars.Split(Path.PathSeparator))
      {
        if (File.Exists(Path.Combine(path, fileName)))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Determines whether a directory exists.
    /// </summary>
    /// <param name="directoryName">Name of the directory.</param>
    /// <returns>
    ///   <c>true</c> if the directory exists; otherwise, <c>false</c>.
    /// </returns>
    public bool DoesDirectoryExist(string directoryName)
    {
      return Directory.Exists(directoryName);
    }

    /// <summary>
    /// Get all the fine names in the given folder.
    /// </summary>
    /// <param name="folder">The folder.</param>
    /// <returns>A collection of all the files in a given folder.</returns>
    public IList<string> GetFiles(string folder)
    {
      return Directory.GetFiles(folder);
    }

    /// <summary>
    /// Gets all the file names in a given folder that match
    /// the given search pattern.
    /// </summary>
    /// <returns>A collection of the files that match the given search pattern.</returns>
    /// <param name="folder">The folder.</param>
    /// <param name="searchPattern">The search pattern.</param>
    public IList<string> GetFiles(string folder, string searchPattern)
    {
      try
      {
        // Any failure, such as a missing folder, yields an empty list, which the loaders read as
        // "no files".
        return Directory.GetFiles(folder, searchPattern);
      }
      catch // Swalow any errors that result from lack of existence
      {
        return new string[] { };
      }
    }

    /// <summary>
    /// Deletes the specified file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <exception cref="System.ArgumentException">Argument is an empty string (""), contains one or more invalid characters,
    /// or refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.</exception>
    /// <exception cref="System.ArgumentNullException">Argument is null.</exception>
    /// <exception cref="System.IO.IOException">An I/O error occurred, such as specifying File as the path or
    /// the target file is open.</exception>
    /// <exception cref="System.PlatformNotSupportedException">Platform is Windows 98 or Windows Millennium Edition</exception>
    /// <exception cref="System.Security.SecurityException">The caller does not have the required permissions.</exception>
    /// <exception cref="System.IO.DirectoryNotFoundException">File path specified in fileName was invalid.</exception>
    public void DeleteFile(string fileName)
    {
      File.Delete(fileName);
    }

    /// <summary>
    /// Gets a file stream at the given path with the given mode.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="mode">The mode.</param>
    /// <returns>Returns an instance of the <see cref="IFileStream"/> class.</returns>
    /// <exception cref="System.ArgumentException">Files are read-only</exception>
    /// <exception cref="System.ArgumentNullException">Argument is null</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">If mode does not choose a read-only file</exception>
    /// <exception cref="System.IO.FileNotFoundException">File from path was not found</exception>
    /// <exception cref="System.IO.IOException">An I/O error occurred, such as specifying File as the path</exception>
    /// <exception cref="System.IO.DirectoryNotFoundException">Path was not found</exception>
    /// <exception cref="System.Security.SecurityException">The current path does not have the required permissions</exception>
    /// <exception cref="NotSupportedException">For exceptions like "con:" file names</exception>
    public IFileStream CreateFileStream(string path, FileMode mode)
    {
      return new LocalFileStream(path, mode);
    }

    /// <summary>
    /// Gets the full path to a known folder.
    /// </summary>
    /// <param name="knownFolder">The known folder.</param>
    /// <returns>A string containing the path to the folder.</returns>
    public static string GetPath(KnownFolder knownFolder)
    {
      return GetPath(knownFolder, false);
    }

    /// <summary>
    /// Gets the full path to a known folder.
    /// </summary>
    /// <param name="knownFolder">The known folder.</param>
    /// <param name="defaultUser">Default user.</param>
    /// <returns>A string containing the path to the folder.</returns>
    public static string GetPath(KnownFolder knownFolder, bool defaultUser)
    {
      return GetPath(knownFolder, KnownFolderFlags.DontVerify, defaultUser);
    }

    /// <summary>
    /// Implements IO.FileSystem.GetPath.
    /// </summary>
    /// <param name="knownFolder">The known folder.</param>
    /// <param name="flags">Flags.</param>
    /// <param name="defaultUser">Default user.</param>
    /// <returns>Path of known folder.</returns>
    private static string GetPath(KnownFolder knownFolder, KnownFolderFlags flags, bool defaultUser)
    {
      // The enum value indexes the GUID table, so the order of KnownFolder must match
      // _knownFolderGuids.
      int result = SHGetKnownFolderPath(new Guid(_knownFolderGuids[(int)knownFolder]), (uint)flags,
        new IntPtr(defaultUser ? -1 : 0), out IntPtr outPath);

      // Non-negative HRESULTs are success codes.
      if (result >= 0)
      {
        // The native buffer is not freed after copying.
        return Marshal.PtrToStringUni(outPath);
      }
      else
      {
        throw new ExternalException("Unable to retrieve the known folder path. It may not be available on this system.", result);
      }
    }

    /// <summary>
    /// Gets the file name
    /// </summary>
    /// <param name="fileNameAndPath">The full path file name to be parsed to get only the file name</param>
    /// <returns></returns>
    public static string GetFileName(string fileNameAndPath)
    {
      int lastDirectorySeparatorChar = GetIndexOfLastDirectorySeparatorChar(fileNameAndPath);
      if (lastDirectorySeparatorChar < 0)
      {
        return fileNameAndPath;
      }

      return fileNameAndPath.Substring(lastDirectorySeparatorChar + 1);
    }

    /// <summary>
    /// Get the directory of the file
    /// </summary>
    /// <param name="fileNameAndPath">The full path file name to be parsed to get only the directory</param>
    /// <returns></returns>
    public static string GetDirectory(string fileNameAndPath)
    {
      int lastDirectorySeparatorChar = GetIndexOfLastDirectorySeparatorChar(fileNameAndPath);
      if (lastDirectorySeparatorChar < 0)
      {
        return string.Empty;
      }

      // The directory part keeps its trailing separator; a name with no separator has an empty
      // directory part.
      return fileNameAndPath.Substring(0, lastDirectorySeparatorChar + 1);
    }

    /// <summary>
    /// Check if the given fileNameAndPath contains path inforamtion
    /// </summary>
    /// <param name="fileNameAndPath">The file and path information</param>
    /// <returns>True if the given fileNameAndPath contains path information</returns>
    public static bool ContainsPath(string fileNameAndPath)
    {
      // A separator at index 0 is not counted, so "\file" is reported as having no path.
      return GetIndexOfLastDirectorySeparatorChar(fileNameAndPath) > 0;
    }

    /// <summary>
    /// Used to determine the appropriate capitalized and lowercase forms of a file
    /// name extension for a particular spectrum file format. This method will
    /// append the extension to the file name if it is not already present.
    /// </summary>
    /// <param name="fileName">The file name to format.</param>
    /// <param name="format">The format to specify the proper file type extension.</param>
    /// <returns>The well-formed filename with the correct suffix.</returns>
    public static string FormatFileName(string fileName, SpectrumFileFormat format)
    {
      if (fileName == null)
      {
        throw new ArgumentNullException("fileName", "Null FileName passed to FormatFileName.");
      }

      string wellFormattedSuffix = GetFileEnding(format);

      // The comparison ignores case, so "a.SPC" is kept as is rather than getting a second ".spc".
      if (!fileName.EndsWith(wellFormattedSuffix, StringComparison.InvariantCultureIgnoreCase))
      {
        return fileName + wellFormattedSuffix;
      }

      return fileName;
    }

    /// <summary>
    /// Gets a comment describing what a spectrum file format contains in terms of a human readable string.
    /// </summary>
    /// <param name="format">The format to get a comment for.</param>
    /// <returns>A comment describing the spectrum format.</returns>
    public static string GetFileFormatComment(SpectrumFileFormat format)
    {
      switch (format)
      {
        case SpectrumFileFormat.SPC:
          return "Grams SPC.";
        case SpectrumFileFormat.CSV:
          return "ASCII Spectrum File With Header.";
        case SpectrumFileFormat.ThorlabsSPF2:
          return "Thorlabs SPF2 Spectrum File.";
        case SpectrumFileFormat.Text:
          return "ASCII Spectrum File Without Header.";
        case SpectrumFileFormat.MatlabVersion5:
          return "Matlab Version 5 Binary File.";
        case SpectrumFileFormat.ZippedCSV:
          return "Compressed ASCII Spectrum File With Header.";
        case SpectrumFileFormat.ZippedText:
          return "Compressed ASCII Spectrum File Without Header.";
        case SpectrumFileFormat.JCampDX:
          return "JCAMP-DX ASCII Spectrum File.";
        case SpectrumFileFormat.HitranXSC:
          return "HITRAN Cross Section File.";
        case SpectrumFileFormat.XML:
          return "XML File Format.";
        case SpectrumFileFormat.ThorlabsSPF2X:
          return "Thorlabs SPF2X Spectrum File.";
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Gets the well-formatted file suffix for a file.
    /// </summary>
    /// <param name="format">The file format specifying the type of suffix to return.</param>
    /// <returns>The well-formed file ending for the corresponding file type.</returns>
    public static string GetFileEnding(SpectrumFileFormat format)
    {
      switch (format)
      {
        case SpectrumFileFormat.SPC:
          return ".spc";
        case SpectrumFileFormat.CSV:
          return Resources.FileEnding_CSV;
        case SpectrumFileFormat.ThorlabsSPF2:
          return Resources.FileEnding_SPF2;
        case SpectrumFileFormat.Text:
          return ".txt";
        case SpectrumFileFormat.MatlabVersion5:
          return ".mat";
        case SpectrumFileFormat.ZippedCSV:
          return ".csv.zip";
        case SpectrumFileFormat.ZippedText:
          return ".txt.zip";
        case SpectrumFileFormat.JCampDX:
          return ".jdx";
        case SpectrumFileFormat.HitranXSC:
          return ".xsc";
        case SpectrumFileFormat.XML:
          return ".xml";
        case SpectrumFileFormat.ThorlabsSPF2X:
          return Resources.FileEnding_SPF2x;
        default:
          // Formats without an ending give an empty string; every name then matches, so
          // FormatFileName returns it unchanged.
          return string.Empty;
      }
    }

    /// <summary>
    /// Gets the well-formatted file suffix for a file.
    /// </summary>
    /// <param name="format">The file format specifying the type of suffix to return.</param>
    /// <returns>The well-formed file ending for the corresponding file type.</returns>
    public static string GetFileEnding(ImageFileFormat format)
    {
      switch (format)
      {
        case ImageFileFormat.BMP:
          return ".bmp";
        case ImageFileFormat.JPG:
          return ".jpg";
        case ImageFileFormat.PNG:
          return ".png";
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Gets the last index of directory separator character.
    /// </summary>
    /// <param name="fileNameAndPath">The file name and path.</param>
    /// <returns>Last index at which the directory separator character occurred.</returns>
    private static int GetIndexOfLastDirectorySeparatorChar(string fileNameAndPath)
    {
      if (fileNameAndPath == null)
      {
        throw new ArgumentNullException("fileNameAndPath", "Attempted to get the file name of a null file name.");
      }

      return fileNameAndPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
    }
  }
}
