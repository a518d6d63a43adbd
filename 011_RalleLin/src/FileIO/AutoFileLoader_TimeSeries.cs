using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace RalleLin.FileIO
{
  /// <summary>
  /// Automatic file loader for OSA time series data
  /// </summary>
  public class AutoFileLoader_TimeSeries : AutoLoader
  {
    /// <summary>
    /// The prefix of the file names
    /// </summary>
    private string _filePrefix;

    /// <summary>
    /// The suffix of the file names
    /// </summary>
    private string _fileSuffix;

    /// <summary>
    /// Number of files per subdirectory series
    /// </summary>
    private uint _filesPerSubDir;

    /// <summary>
    /// The number of matching files
    /// </summary>
    private uint _nMatchingFileNum;

    /// <summary>
    /// Whether the next file requested is the first one
    /// </summary>
    private bool _firstTime;

    /// <summary>
    /// Initializes a new instance of the <see cref="AutoFileLoader_TimeSeries"/> class.
    /// </summary>
    public AutoFileLoader_TimeSeries()
    {
      // The injected file system replaces the FileSystem the base constructor already created.
      Setup(new FileSystem());
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AutoFileLoader_TimeSeries"/> class.
    /// </summary>
    /// <param name="finder">The file finder to use in all future file system access.</param>
    public AutoFileLoader_TimeSeries(IFileSystem finder)
    {
      Setup(finder);
    }

    /// <summary>
    /// Instead of calling the base class implementation which automatically
    /// determines the file prefix and suffix, this class calls the defaut
    /// interface method and then includes some sanity checking. The OSA
    /// takes care of naming the time series which makes it difficult to 
    /// provide a class which can load the files if the naming convention
    /// is changed between saving accidentally.
    ///
    /// <para>
    /// The only legal file prefix values are none (string.Empty), or a string containing 
    /// "SCNyyyyMMdd_xxx_", where yyyyMMdd is the date of the file, and xxx is a unique sequence number
    /// for files capturing in the same 24 hour period. The suffix can be either none (string.Empty) or
    /// "__TR1_TRxx", where xx is similar to the series number above, usually unique for all files 
    /// capturing the same time point during the series.
    /// </para>
    /// <para>
    /// In addition, the file loader cannot auto determine file IO parameters unless the directory listing
    /// contains a subfolder with the same name as the first series. This class will not go looking for such
    /// a file (this may change in future versions).
    /// </para>
    /// </summary>
    /// <param name="dir">Directory containing spectrum files.</param>
    /// <returns><c>true</c> if the file loader was successfully initialized, otherwise <c>false</c></returns>
    public override bool Initialize(string dir)
    {
      // Returns false when no supported extension is found or the first file name lacks a run of
      // nine digits.
      return AutoDeterminePatternFromFileList(dir);
      
    }

    /// <summary>
    /// Set the directory of the OSA time series files
    /// </summary>
    /// <param name="dir">The directory</param>
    public void SetDirectory(string dir)
    {
      if (dir.EndsWith("\\"))
      {
        _directory = dir;
      }
      else
      {
        _directory = dir + "\\";
      }

      // Every setter that changes the name pattern rewinds to index 0 and marks the first request,
      // so GetNextFileName returns index 0 itself.
      _nextIndex = 0;
      _firstTime = true;
    }

    /// <summary>
    /// Set the prefix of a file
    /// </summary>
    /// <param name="prefix">The prefix to be set</param>
    public override void SetFilePrefix(string prefix)
    {
      _filePrefix = prefix;

      _nextIndex = 0;
      _firstTime = true;
    }

    /// <summary>
    /// Get the prefix of a file
    /// </summary>
    /// <returns>The prefix of a file</returns>
    public override string GetFilePrefix()
    {
      return _filePrefix;
    }

    /// <summary>
    /// Set the suffix of a file
    /// </summary>
    /// <param name="suffix">The suffix to be set</param>
    public override void SetFileSuffix(string suffix)
    {
      _fileSuffix = suffix;

      _nextIndex = 0;
      _firstTime = true;
    }

    /// <summary>
    /// Get the suffix of a file
    /// </summary>
    /// <returns>The suffix of a file</returns>
    public override string GetFileSuffix()
    {
      return _fileSuffix;
    }

    /// <summary>
    /// Set the format of a file
    /// </summary>
    /// <param name="format">The format of the file to be set</param>
    public void SetFileFormat(SpectrumFileFormat format)
    {
      // Only the four formats that GetFileEnding can map are accepted, so BuildFileName never hits
      // its exception.
      if ((format != SpectrumFileFormat.ThorlabsSPF2) &&
          (format != SpectrumFileFormat.ThorlabsSPF2X) &&
          (format != SpectrumFileFormat.SPC) &&
          (format != SpectrumFileFormat.CSV))
      {
        throw new ArgumentException("Illegal file format, cannot use!");
      }

      _fileFormat = format;

      _nextIndex = 0;
      _firstTime = true;
    }

    /// <summary>
    /// Set number of files per subdirectory series
    /// </summary>
    /// <param name="number">Number of files per subdirectory series</param>
    public void SetFilesPerSubDir(uint number)
    {
      _filesPerSubDir = number;

      _nextIndex = 0;
      _firstTime = true;
    }

    /// <summary>
    /// Set the index of the next file in the directory
    /// </summary>
    /// <param name="index">The next file index</param>
    public override void GotoFileIndex(uint index)
    {
      //fills in the number of matching files; 
      if (_nextIndex == 0)
      {
        // The count is refreshed only while at index 0, so a jump from another index is checked
        // against the count cached earlier.
        _nMatchingFileNum = TotalNumberOfMatchingFiles;
      }

      //Sanity Check
      if ((index >= 0) && (index < _nMatchingFileNum))
      {
         _nextIndex = index;
      }

      // Going to 0 makes the next GetNextFileName return file 0 rather than skip to 1.
      if (index == 0)
      {
        _firstTime = true;
      }

    }

    /// <summary>
    /// Get the file name of the previous file in the directory
    /// </summary>
    /// <returns>The name of the previous file in the directory</returns>
    public override string GetPreviousFileName()
    {
      if (!IsInitialized())
      {
        throw new InvalidOperationException("An attempt was made to get the previous file before the directory or file type was set");
      }

      // At index 0 the cached count is refreshed and an empty string signals that there is no
      // earlier file.
      if (_nextIndex == 0)
      {
        _nMatchingFileNum = TotalNumberOfMatchingFiles;
        return string.Empty;
      }

      string fileName = BuildFileName(--_nextIndex);

      // If the adjacent file is missing, the search keeps stepping back and stops at index 0,
      // returning that name even if it does not exist.
      if (_fileFinder.DoesFileExist(fileName))
      {
        return fileName;
      }

      fileName = BuildFileName(_nextIndex > 0 ? --_nextIndex : 0);
      while (_nextIndex > 0 && !_fileFinder.DoesFileExist(fileName))
      {
        fileName = BuildFileName(--_nextIndex);
      }

      return fileName;
    }

    /// <summary>
    /// Looks at the current directory and determines the file name of the file at the current index. This can be used when
    /// updating an plot window initially after choosing a directory. Once the window updates initially, then all future
    /// updates should use GetNextFileName, but if that fails then this function can be used to go back to the same 
    /// index once it is determined that the next file is not present in the directory. The motivation behind this 
    /// separation is that GetNextFileName is faster presumably because it doesn't have to recompute the current file name on every call.
    /// </summary>
    /// <returns>The name of the current file</returns>
    public string GetThisFileName()
    {
      if (!IsInitialized())
      {
        throw new InvalidOperationException("An attempt was made to get the file before the directory or file type was set");
      }

      if (_nextIndex == 0)
      {
        _nMatchingFileNum = TotalNumberOfMatchingFiles;
      }

      // The index is not advanced; only a found file clears _firstTime, so a missing first file
      // leaves the next call here again.
      string fileName = BuildFileName(_nextIndex);
      if (_fileFinder.DoesFileExist(fileName))
      {
        _firstTime = false;
        return fileName;
      }
      else
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Get the file name of the next file in the directory
    /// </summary>
    /// <returns>The name of the next file in the directory</returns>
    public override string GetNextFileName()
    {
      if (!IsInitialized())
      {
        throw new InvalidOperationException("An attempt was made to get the next file before the directory or file type was set");
      }

      // The first request returns the file at the current index instead of advancing past it.
      if (_firstTime)
      {
        return GetThisFileName();
      }

      if (_nextIndex == 0)
      {
        _nMatchingFileNum = TotalNumberOfMatchingFiles;
      }

      uint startIndex = _nextIndex;
      // Pre-increment moves to the following index before building the name.
      string fileName = BuildFileName(++_nextIndex);

      if (_fileFinder.DoesFileExist(fileName))
      {
        return fileName;
      }

      fileName = BuildFileName(++_nextIndex);
      // Gaps in numbering are skipped up to the cached count; if no file is found, the index stays
      // and the following name is returned even though it does not exist.
      while (_nextIndex < _nMatchingFileNum && !_fileFinder.DoesFileExist(fileName))
      {
        fileName = BuildFileName(++_nextIndex);
      }

      if (!_fileFinder.DoesFileExist(fileName))
      {
        _nextIndex = startIndex;
        fileName = BuildFileName(startIndex + 1);
      }

      return fileName;

    }

    /// <summary>
    /// Determine if the previous file exists in the directory
    /// </summary>
    /// <returns><c>true</c> if the previous file exists in the directory</returns>
    public override bool ExistsPreviousFile()
    {
      if (!IsInitialized())
      {
        return false;
      }

      if (_nextIndex == 0)
      {
        _nMatchingFileNum = TotalNumberOfMatchingFiles;
        return false;
      }

      // Searches backwards from the preceding index without moving the current index.
      return ExistsAnotherFile(_nextIndex - 1, -1);
    }

    /// <summary>
    /// Determines if this file exists in the directory. As a companion to GetThisFileName,
    /// ExistsThisFile should be used prior to calling download to prevent the above
    /// failover condition where the file doesn't exist. This function differs from
    /// the other "Exists" functions as it does not change the file index.
    /// </summary>
    /// <returns><c>true</c> if this file exists in the directory, <c>false</c> otherwise</returns>
    public bool ExistsThisFile()
    {
      if (!IsInitialized())
      {
        return false;
      }

      if (_nextIndex == 0)
      {
        _nMatchingFileNum = TotalNumberOfMatchingFiles;
      }

      // Starts at the current index and, if that file is missing, also reports true for any later
      // file.
      return ExistsAnotherFile(_nextIndex, 1);
    }

    /// <summary>
    /// Determine if the next file exists in the directory
    /// </summary>
    /// <returns><c>true</c> if the next file exists in the directory, <c>false</c> otherwise</returns>
    public override bool ExistsNextFile()
    {
      if (!IsInitialized())
      {
        return false;
      }

      if (_nextIndex == 0)
      {
        _nMatchingFileNum = TotalNumberOfMatchingFiles;
      }

      // Looks from the following index forward, bounded by the count cached at index 0.
      return ExistsAnotherFile(_nextIndex + 1, 1);
    }

    /// <summary>
    /// Gets the total number of matching files.
    /// </summary>
    /// <value>
    /// The total number of matching files.
    /// </value>
    public override uint TotalNumberOfMatchingFiles
    {
      get
      {
        if (!IsInitialized())
          return 0;

        // Zero files per subdirectory means a flat directory of numbered files; otherwise numbered
        // subfolders are counted.
        if (_filesPerSubDir == 0)
        {
          IList<string> filesInDir = ListFilesInDirectory();

          int goodFiles = 0;

          string fileEnding = GetFileEnding();

          foreach (string str in filesInDir)
          {
            bool bad = false;

            char[] str_array = str.ToCharArray();

            string testFilePrefix = _directory + _filePrefix;
            string testFileSuffix = _fileSuffix + fileEnding;

            // IndexOf returns -1 when the suffix is absent, so positionSuffix becomes -2 and the
            // digit check below throws.
            int positionSuffix = str.IndexOf(testFileSuffix);
            positionSuffix -= 1;

            // With an empty prefix the character right after the directory must be a digit; names
            // shorter than that throw IndexOutOfRangeException.
            if (_filePrefix.Equals(string.Empty) && !char.IsNumber(str_array[testFilePrefix.Length]))
            {
              bad = true;
            }
            else if (!(_filePrefix.Equals(string.Empty)) && !str.StartsWith(testFilePrefix))
            {
              bad = true;
            }

            // With an empty suffix the character just before the extension must be a digit, as in
            // a name ending "000000012.spf2".
            if (_fileSuffix.Equals(string.Empty) && !char.IsNumber(str_array[positionSuffix]))
            {
              bad = true;
            }
            else if (!(_fileSuffix.Equals(string.Empty)) && !str.EndsWith(testFileSuffix))
            {
              bad = true;
            }

            if (!bad)
            {
              goodFiles++;
            }
          }
          int totalFiles = _fileFinder.GetFiles(_directory, "*" + GetFileEnding()).Count;

          // The smaller of the matching and total counts is returned.
          if (totalFiles > goodFiles)
          {
            return (uint)goodFiles;
          }
          else
          {
            return (uint)totalFiles;
          }
        }
        else
        {
          uint fileNumber = 0;

          // Subfolders are numbered from 00000 upwards; counting stops at the first folder with no
          // matching files, so a gap ends the series.
          for (uint directoryNumber = 0; true; ++directoryNumber)
          {
            string directory = _directory + string.Format("{0:D5}", directoryNumber);

            uint count = (uint)_fileFinder.GetFiles(directory + "\\", "*" + GetFileEnding()).Count;
            if (count == 0)
              return fileNumber;

            fileNumber += count;
          }
        }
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
        return _nextIndex;
      }
    }

    /// <summary>
    /// Auto determines the pattern of the file names so that, if set of legal file names has been 
    /// provided, it doesn't have to be reset the same way.
    /// </summary>
    /// <param name="dir"> The directory to listen to </param>
    /// <returns><c> True </c> if the file pattern was auto-detected</returns>
    private bool AutoDeterminePatternFromFileList(string dir)
    {
      SetDirectoryName(dir);

      if (DetermineFileType() == SpectrumFileFormat.Unknown)
        return false;

      string fileName = GetSampleFileName(ListFilesInDirectory());

      char[] fileName_array = fileName.ToCharArray();

      // The numeric block is taken to start at the first run of nine digits in the name.
      Match digitRun = Regex.Match(fileName, "[0-9]{9}");
      int positionPrefix = digitRun.Success ? digitRun.Index : fileName.IndexOf('0');

      int singleCharHolder = positionPrefix + 1;

      // Scans at most nine digits, the width BuildFileName pads to; for "SCN000000012.spf2" the
      // run starts at 3 and ends at 11.
      while ((singleCharHolder - positionPrefix < 9) && (char.IsDigit(fileName_array[singleCharHolder])))
      {
        singleCharHolder++;
      }

      singleCharHolder--;

      // Fewer than nine consecutive digits means the name does not follow the numbered pattern.
      if (singleCharHolder - positionPrefix < 8)
      {
        return false;
      }

      string FilePrefix;

      if (positionPrefix == 0)
      {
        FilePrefix = string.Empty;
      }
      else
      {
        FilePrefix = fileName.Substring(0, positionPrefix);
      }

      string FileSuffix;

      // If the digits are followed directly by the extension there is no suffix; otherwise the
      // suffix is the text up to the last dot.
      if (fileName_array[singleCharHolder + 1] == '.')
      {
        FileSuffix = string.Empty;
      }
      else
      {
        int lastDot = fileName.LastIndexOf('.');
        FileSuffix = fileName.Substring(singleCharHolder + 1, lastDot - (singleCharHolder + 1));
      }

      _filePrefix = FilePrefix;
      _fileSuffix = FileSuffix;

      _nextIndex = 0;
      _firstTime = true;
      return true;
    }

    /// <summary>
    /// Detemine the file type by probing the file extensions in the directory
    /// </summary>
    /// <returns>The detected file type</returns>
    protected override SpectrumFileFormat DetermineFileType()
    {
      SpectrumFileFormat determinedFileFormat = base.DetermineFileType();
      if (determinedFileFormat != SpectrumFileFormat.Unknown)
      {
        return determinedFileFormat;
      }

      // When the directory itself holds no spectrum files, the first numbered subfolder 00000 is
      // probed instead.
      string subDirPath = _directory + "00000\\";
      if (!_fileFinder.DoesDirectoryExist(subDirPath))
      {        
        return SpectrumFileFormat.Unknown;
      }

      IList<string> files = _fileFinder.GetFiles(_directory + "00000\\", "*.spf2x");
      if (files.Count > 0)
      {
        _fileFormat = SpectrumFileFormat.ThorlabsSPF2X;
        // The number of files in subfolder 00000 becomes the split size used to map an index to a
        // subfolder.
        _filesPerSubDir = (uint)files.Count;
        return _fileFormat;
      }

      files = _fileFinder.GetFiles(_directory + "00000\\", "*.spf2");
      if (files.Count > 0)
      {
        _fileFormat = SpectrumFileFormat.ThorlabsSPF2;
        _filesPerSubDir = (uint)files.Count;
        return _fileFormat;
      }

      files = _fileFinder.GetFiles(_directory + "00000\\", "*.spc");
      if (files.Count > 0)
      {
        _fileFormat = SpectrumFileFormat.SPC;
        _filesPerSubDir = (uint)files.Count;
        return _fileFormat;
      }

      files = _fileFinder.GetFiles(_directory + "00000\\", "*.csv");
      if (files.Count > 0)
      {
        _fileFormat = SpectrumFileFormat.CSV;
        _filesPerSubDir = (uint)files.Count;
        return _fileFormat;
      }

      return SpectrumFileFormat.Unknown;
    }

    /// <summary>
    /// Creates a file name, using <paramref name="index" />; to match the pattern.
    /// </summary>
    /// <param name="index">The file index to be used.</param>
    private string BuildFileName(uint index)
    {
      StringBuilder absoluteFileName = new StringBuilder(_directory);

      if (_filesPerSubDir > 0)
      {
        // With 100 files per folder, index 250 maps to subfolder 00002; the file number runs on
        // across the folders, as auto-save numbers the files, so the name is 000000250.
        uint subDirectory = index / _filesPerSubDir;
        absoluteFileName.AppendFormat("{0:D5}\\", subDirectory);
      }

      // AppendFormat treats prefix and suffix as format strings, so a brace in either would throw
      // FormatException.
      absoluteFileName.AppendFormat(_filePrefix);
      // Nine-digit zero padding must match the digit run that AutoDeterminePatternFromFileList
      // requires.
      absoluteFileName.AppendFormat("{0:D9}", index);
      absoluteFileName.AppendFormat(_fileSuffix);

      string fileEnding = GetFileEnding();

      if (!(_fileSuffix.EndsWith(fileEnding)))
      {
        absoluteFileName.AppendFormat(fileEnding);
      }

      return absoluteFileName.ToString();
    }

    /// <summary>
    /// Determine if the file loader has been initialized
    /// </summary>
    /// <returns><c>true</c> if pattern is matched, <c>false</c> otherwise</returns>
    private bool IsInitialized()
    {
      // An unset directory or format counts as uninitialized.
      if (_directory.Length == 0 ||
          GetFileEnding().Length == 0)
      {
        return false;
      }


      return true;
    } 
        
    /// <summary>
    /// Gets the sample name of the file
    /// </summary>
    /// <param name="files">The files</param>
    /// <returns>The sample name of the file</returns>
    private static string GetSampleFileName(IList<string> files)
    {
      // Throws if the list is empty; callers reach this only after DetermineFileType found at
      // least one file.
      int lastDirectoryCharacter = files[0].LastIndexOf('\\');
      if (lastDirectoryCharacter < 0)
      {
        return files[0];
      }

      // preserve case for files found in a case-preserving file system
      return files[0].Substring(lastDirectoryCharacter + 1);
    }

    /// <summary>
    /// Gets the list files in directory, or in the first subdirectory
    /// if the series is split into subdirectories.
    /// </summary>
    /// <returns> Entries of the list of list files </returns>
    protected override IList<string> ListFilesInDirectory()
    {
      if (_filesPerSubDir == 0)
      {
        return _fileFinder.GetFiles(_directory, "*" + GetFileEnding());
      }

      return _fileFinder.GetFiles(_directory + "00000\\", "*" + GetFileEnding());
    }

    /// <summary>
    /// Set up the file name
    /// </summary>
    private void Setup(IFileSystem finder)
    {
      _directory = string.Empty;
      _filePrefix = string.Empty;
      _fileSuffix = string.Empty;
      _filesPerSubDir = 0;
      _nextIndex = 0;
      _fileFormat = SpectrumFileFormat.ThorlabsSPF2;
      _fileFinder = finder;
    }

    /// <summary>
    /// Determines whether [exists another file] [the specified next to try].
    /// </summary>
    /// <param name="nextToTry">The next file in direction <paramref name="direction" /> to try.</param>
    /// <param name="direction">The direction to go searching for the specified next file to try.</param>
    /// <returns><c>true</c> if next new file exists, <c>false</c> otherwise.</returns>
    private bool ExistsAnotherFile(uint nextToTry, int direction)
    {
      string fileName = BuildFileName(nextToTry);
      if (_fileFinder.DoesFileExist(fileName))
      {
        return true;
      }

      // The uint bounds check stops a backward search because stepping below 0 wraps to a huge
      // value that fails the upper limit.
      for (nextToTry = (uint)(nextToTry + direction); (0 <= nextToTry) && (nextToTry < _nMatchingFileNum); nextToTry = (uint)(nextToTry + direction))
      {
        fileName = BuildFileName(nextToTry);
        if (_fileFinder.DoesFileExist(fileName))
        {
          return true;
        }
      }

      return false;
    }
  }
}
