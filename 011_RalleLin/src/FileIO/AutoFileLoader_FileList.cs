using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleLin.FileIO
{
  /// <summary>
  /// Class to automatically load files, based purely on the contents of the directory
  /// </summary>
  public class AutoFileLoader_FileList : AutoLoader
  {
    /// <summary>
    /// The files of the matching file type in the directory
    /// </summary>
    private IList<string> _fileList;

    /// <summary>
    /// Initializes a new instance of the <see cref="AutoFileLoader_FileList"/> class.
    /// </summary>
    public AutoFileLoader_FileList()
    {
      return;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AutoFileLoader_FileList" /> class. 
    /// </summary>
    /// <param name="dir">Directory containing spectrum files.</param>
    /// <returns><c>true</c> if the file loader was successfully initialized, otherwise <c>false</c></returns>
    public override bool Initialize(string dir)
    {

      SetDirectoryName(dir);

      // DetermineFileType sets _fileFormat as a side effect, and ListFilesInDirectory depends on
      // it for the search pattern.
      if (DetermineFileType() == SpectrumFileFormat.Unknown)
        return false;

      // Sorted by name, which for time-stamped names is the order they were saved in; not every
      // file system lists a folder sorted.
      _fileList = base.ListFilesInDirectory().OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToList();

      // An empty directory fails initialization, so the other members can assume _fileList is
      // non-empty after a true return.
      if (_fileList == null || _fileList.Count == 0)
        return false;

      _nextIndex = 0;

      return true;
    }

    /// <summary>
    /// Set the next index to be <paramref name="index" />
    /// </summary>
    /// <param name="index">The index.</param>
    public override void GotoFileIndex(uint index)
    {
      // The next GetNextFileName returns the file at index, as Replay's rewind to 0 expects.
      _nextIndex = index;
    }

    /// <summary>
    /// Dummy Function
    /// </summary>
    /// <param name="prefix">The prefix to be applied.</param>
    public override void SetFilePrefix(string prefix)
    {
      return;
    }

    /// <summary>
    /// Dummy Function
    /// </summary>
    /// <returns>The file prefix.</returns>
    public override string GetFilePrefix()
    {
      return string.Empty;
    }

    /// <summary>
    /// Dummy Function
    /// </summary>
    /// <param name="suffix">The suffix to be applied.</param>
    public override void SetFileSuffix(string suffix)
    {
      return;
    }

    /// <summary>
    /// Dummy Function
    /// </summary>
    /// <returns> The file suffix. </returns>
    public override string GetFileSuffix()
    {
      return string.Empty;
    }

    /// <summary>
    /// Get the file name of the next file in the directory
    /// </summary>
    /// <returns> The name of the next file in the directory</returns>
    public override string GetNextFileName()
    {
      if (ExistsNextFile())
      {
        // Post-increment returns the file at the next index, then advances, so the index
        // stays one past the file shown.
        return _fileList[(int)_nextIndex++];
      }

      throw new ArgumentException("AutoFileLoader_FileList.GetNextFileName called passed the end of the array.");

    }

    /// <summary>
    /// Get the file name of the previous file in the directory
    /// </summary>
    /// <returns>The name of the previous file in the directory</returns>
    public override string GetPreviousFileName()
    {
      if (ExistsPreviousFile())
      {
        // The index is one past the file shown; stepping back by one leaves it one past the
        // file before, which is returned.
        return _fileList[(int)--_nextIndex - 1];
      }

      throw new ArgumentException("AutoFileLoader_FileList.GetPreviousFileName called passed the end of the array.");
    }

    /// <summary>
    /// Determine if the previous file exists in the directory
    /// </summary>
    /// <returns>True if the previous file exists in the directory</returns>
    public override bool ExistsPreviousFile()
    {
      return (_nextIndex > 1);
    }

    /// <summary>
    /// Determine if the next file exists in the directory
    /// </summary>
    /// <returns>
    /// True if the next file exists in the directory
    /// </returns>
    public override bool ExistsNextFile()
    {
      // Throws if Initialize was not called or failed.
      return ((int)_nextIndex < _fileList.Count);
    }
    
    /// <summary>
    /// Get the total number of files of the matching file type in the directory
    /// </summary>
    /// <value>
    /// The total number of files of the matching file type in the directory
    /// </value>
    public override uint TotalNumberOfMatchingFiles
    {
      get
      {
        // Throws NullReferenceException if Initialize was never called.
        return (uint)_fileList.Count;
      }
    }
    
    /// <summary>
    /// Gets the index of the current file.
    /// </summary>
    /// <value>
    /// The index of the current file.
    /// </value>
    public override uint CurrentFileIndex
    {
      get
      {
        // The file shown is the one before the index.
        return 0 == _nextIndex ? 0 : _nextIndex - 1;
      }
    }
  }
}
