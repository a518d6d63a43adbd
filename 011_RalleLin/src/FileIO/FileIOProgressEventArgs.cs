using System;
using SelteTia;

namespace RalleLin.FileIO
{
  /// <summary>
  /// Provides data about the progress of a file IO operation to some consumer object.
  /// </summary>
  public class FileIOProgressEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FileIOProgressEventArgs"/> class.
    /// </summary>
    /// <param name="status">The status of the reading of the retrieved data.
    /// This value can be set to any of the values described by the <see cref="FileIOProgressStatus">FileIO Status Enumerations</see>.</param>
    /// <param name="progress">The progress as a percentage value, ranging from 0.0 to 100.0.</param>
    /// <param name="message">The message displayed for error, canceled, or when done reading the data.</param>
    /// <param name="fileName">The name of the file causing the event to be raised</param>
    public FileIOProgressEventArgs(FileIOProgressStatus status, double progress, string message, string fileName)
    {
      this.Status = status;
      // Progress is clamped to 0..100; 120 becomes 100 and -5 becomes 0.
      this.Progress = Math.Max(0, Math.Min(100, progress));
      // A null message is stored as an empty string, so consumers never see null.
      if (message == null)
      {
        this.Message = string.Empty;

      }
      else
      {
        this.Message = message;
      }
      this.FileName = fileName;
    }

    #region properties --------

    /// <summary>
    /// Gets or sets the status of the retrieved data.
    /// </summary>
    public FileIOProgressStatus Status { get; set; }

    /// <summary>
    /// Gets the error, cancellation, or completion message if the spectral 
    /// read operation has reached one of those terminal states.
    /// Otherwise, this is empty (<see cref="string.Empty"/>).
    /// </summary>
    public string Message { get; private set; }

    /// <summary>
    /// Gets the file name that triggered this event.
    /// </summary>
    public string FileName { get; private set; }

    /// <summary>
    /// Gets or sets the progress as a percentage value [0, 100].
    /// </summary>
    public double Progress { get; set; }

    #endregion --------
  }

  /// <summary>
  /// Handles translation of file IO status to <see cref="RalleLin.FileIO.FileIOProgressEventArgs"/>.
  /// </summary>
  internal static class FileIOProgressEventArgsFactory
  {
    #region public static methods --------
    /// <summary>
    /// Creates a new instance of class <see cref="RalleLin.FileIO.FileIOProgressEventArgs"/>.
    /// </summary>
    /// <param name="identifier">Unique identifier for the file IO operation.</param>
    /// <param name="status">The status of the retrieved data.
    /// This value can be set to any of the values described by the <see cref="RalleLin.FileIO.FileIOProgressStatus">FileIO Status Enumerations</see>.</param>
    /// <param name="percent_progress">The percent progress.</param>
    /// <param name="errorMessages">Error messages.</param>
    /// <param name="fileName">The file to be retrieved</param>
    /// <returns>Returns a new instance of class <see cref="FileIOProgressEventArgs"/>.</returns>
    public static FileIOProgressEventArgs CreateFileIOProgressEventArgs(uint identifier, FTSFlag status, double percent_progress, string errorMessages, string fileName)
    {
      FileIOProgressStatus fileIOStatus = FileIOProgressStatus.InProgress;

      switch (status)
      {
        case FTSFlag.CANCELLED:               // operation canceled
          fileIOStatus = FileIOProgressStatus.Canceled;
          break;

        case FTSFlag.FTS_ERROR:               // error occurred attempting to read from file
          fileIOStatus = FileIOProgressStatus.Error;
          break;

        // A missing file is reported as a general error; the original flag is not kept.
        case FTSFlag.FTS_FILE_NOT_FOUND:       // file specified in not found
          fileIOStatus = FileIOProgressStatus.Error;
          break;

        case FTSFlag.IO_IN_PROGRESS:          // operation in progress
          fileIOStatus = FileIOProgressStatus.InProgress;
          break;

        case FTSFlag.OK:                      // the operation has completed
          fileIOStatus = FileIOProgressStatus.Done;
          break;

        // Unknown flags are treated as still in progress, so they never end the operation.
        default:
          fileIOStatus = FileIOProgressStatus.InProgress;
          break;
      }

      return new FileIOProgressEventArgs(fileIOStatus, percent_progress, errorMessages, fileName);
    }

    #endregion --------
  }
}
