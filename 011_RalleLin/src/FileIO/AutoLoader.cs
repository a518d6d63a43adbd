using System;
using System.Collections.Generic;

namespace RalleLin.FileIO
{
  /// <summary>
  /// Abstract class which implements file loader utility
  /// </summary>
  public abstract class AutoLoader : IAutoFileLoader
  {
    /// <summary>
    /// Directory where the files are stored
    /// </summary>
    protected string _directory;

    /// <summary>
    /// File format which is chosen
    /// </summary>
    protected SpectrumFileFormat _fileFormat;

    /// <summary>
    /// The next file in the directory
    /// </summary>
    protected uint _nextIndex;

    /// <summary>
    /// Local file system service, which is used in order to mock file IO in unit tests
    /// It can either be set at by child class or set by default with FileSystem
    /// </summary>
    protected IFileSystem _fileFinder;

    /// <summary>
    /// Initializes a new instance of the <see cref="AutoLoader"/> class.
    /// Currently instantiates an instance of a FileSystem object, but
    /// this constructor could be changed to accept an object implementing the
    /// IFileSystem interface.
    /// </summary>
    protected AutoLoader()
    {
      // Derived classes may replace this with their own IFileSystem.
      _fileFinder = new FileSystem();
    }

    #region IAutoFileLoader members ----

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <param name="dir">The directory containing file to be loaded.</param>
    public abstract bool Initialize(string dir);

    /// <summary>
    /// Move to the specified file name's index
    /// </summary>
    /// <param name="index">The index of the file to be loaded.</param>
    public abstract void GotoFileIndex(uint index);

    /// <summary>
    /// Gets the name of the next file.
    /// </summary>
    /// <returns>The next file name</returns>
    public abstract string GetNextFileName();

    /// <summary>
    /// Gets the name of the previous file.
    /// </summary>
    /// <returns> The previous file name </returns>
    public abstract string GetPreviousFileName();

    /// <summary>
    /// Determines if the previous file exist.
    /// </summary>
    /// <returns><c>true</c> if previous file exist</returns>
    public abstract bool ExistsPreviousFile();

    /// <summary>
    /// Determines if there exists the next file
    /// </summary>
    /// <returns><c>true</c> if exists the next file</returns>
    public abstract bool ExistsNextFile();

    /// <summary>
    /// Sets the file prefix.
    /// </summary>
    /// <param name="s">The file prefix to be applied</param>
    public abstract void SetFilePrefix(string s);

    /// <summary>
    /// Gets the file prefix.
    /// </summary>
    /// <returns>The string with the file prefix</returns>
    public abstract string GetFilePrefix();

    /// <summary>
    /// Sets the file suffix.
    /// </summary>
    /// <param name="s">The file suffix to be applied</param>
    public abstract void SetFileSuffix(string s);

    /// <summary>
    /// Gets the file suffix.
    /// </summary>
    /// <returns> The string with the file suffix</returns>
    public abstract string GetFileSuffix();

    /// <summary>
    /// Gets the total number of matching files.
    /// </summary>
    /// <value>
    /// The total number of matching files.
    /// </value>
    public abstract uint TotalNumberOfMatchingFiles { get; }

    /// <summary>
    /// Gets the index of the current file.
    /// </summary>
    /// <value>
    /// The index of the current file.
    /// </value>
    public abstract uint CurrentFileIndex { get; }

    #endregion

    #region utilities ----

    /// <summary>
    /// Gets the directory containing files to load.
    /// </summary>
    /// <value>
    /// The directory contain file to load.
    /// </value>
    public string Directory
    {
      get
      {
        return _directory;
      }
    }

    /// <summary>
    /// Sets the name of the directory containing files to load.
    /// </summary>
    /// <param name="dir">The directory.</param>
    protected void SetDirectoryName(string dir)
    {
      // Paths are joined by string concatenation, so the trailing backslash is required.
      if (dir.EndsWith("\\"))
      {
        _directory = dir;
      }
      else
      {
        _directory = dir + "\\";
      }
    }

    #endregion ---- utilities

    #region helper functions ----

    /// <summary>
    /// Detemine the file type by probing the file extensions in the directory
    /// </summary>
    /// <returns>The detected file type</returns>
    protected virtual SpectrumFileFormat DetermineFileType()
    {
      // Probing order decides the format when several kinds coexist; spf2x is checked first.
      if (_fileFinder.GetFiles(_directory, "*.spf2x").Count > 0)
      {
        _fileFormat = SpectrumFileFormat.ThorlabsSPF2X;
        return _fileFormat;
      }

      if (_fileFinder.GetFiles(_directory, "*.spf2").Count > 0)
      {
        _fileFormat = SpectrumFileFormat.ThorlabsSPF2;
        return _fileFormat;
      }

      if (_fileFinder.GetFiles(_directory, "*.csv").Count > 0)
      {
        _fileFormat = SpectrumFileFormat.CSV;
        return _fileFormat;
      }

      if (_fileFinder.GetFiles(_directory, "*.spc").Count > 0)
      {
        _fileFormat = SpectrumFileFormat.SPC;
        return _fileFormat;
      }

      return SpectrumFileFormat.Unknown;
    }

    /// <summary>
    /// Get the file extension
    /// </summary>
    /// <returns>The file extension</returns>
    protected virtual string GetFileEnding()
    {
      if (_fileFormat == SpectrumFileFormat.ThorlabsSPF2)
      {
        return ".spf2";
      }

      if (_fileFormat == SpectrumFileFormat.ThorlabsSPF2X)
      {
        return ".spf2x";
      }

      if (_fileFormat == SpectrumFileFormat.SPC)
      {
        return ".spc";
      }

      if (_fileFormat == SpectrumFileFormat.CSV)
      {
        return ".csv";
      }

      // Only four formats map to an extension here; any other _fileFormat value throws.
      throw new ArgumentException("Cannot determine the file ending in AutoFileLoader");
    }

    /// <summary>
    /// Gets the list files in directory.
    /// </summary>
    /// <returns> Entries of the list of list files </returns>
    protected virtual IList<string> ListFilesInDirectory()
    {
      return _fileFinder.GetFiles(_directory, "*" + GetFileEnding());
    }
    #endregion
  }
}
