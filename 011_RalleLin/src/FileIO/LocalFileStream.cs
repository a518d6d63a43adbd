using System;
using System.IO;

namespace RalleLin.FileIO
{
  /// <summary>
  /// Provides a utility to stand in between file IO and a class which would otherwise have
  /// these utilities internal to it. This allows using a dummy class to set up interfaces
  /// for MOQ testing those interfaces.
  /// </summary>
  public class LocalFileStream : IFileStream, IDisposable
  {
    /// <summary>
    /// Stores the path of the file associated with the stream.
    /// </summary>
    private string _path;

    /// <summary>
    /// Track whether Dispose has been called.
    /// </summary>
    private bool _isDisposed;

    /// <summary>
    /// The local file stream used to retrieve the file data
    /// </summary>
    private FileStream _stream;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalFileStream"/> class.
    /// Uses the given parameters to initialize this stream.
    /// </summary>
    public LocalFileStream(string path, FileMode mode)
    {
      _path = path;
      // The stream is opened in the constructor, so a bad path or mode throws before an object
      // exists.
      _stream = new FileStream(path, mode);
      _isDisposed = false;
    }

    #region IDisposable Members --------

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or
    /// resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);

      // This object will be cleaned up by the Dispose method.
      // Therefore, you should call GC.SupressFinalize to
      // take this object off the finalization queue 
      // and prevent finalization code for this object
      // from executing a second time.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// <see cref="Dispose()"/> for similar behavior as a CRT or a managed class
    /// </summary>
    /// <remarks>
    /// Use C# destructor syntax for finalization code.
    /// This destructor will run only if the Dispose method 
    /// does not get called.
    /// It gives your base class the opportunity to finalize.
    /// Do not provide destructors in types derived from this class.
    /// </remarks>
    ~LocalFileStream()
    {
      // Do not re-create Dispose clean-up code here.
      // Calling Dispose(false) is optimal in terms of
      // readability and maintainability.
      Dispose(false);
    }
    #endregion -------- IDisposable Members

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
      // Check to see if Dispose has already been called.
      if (_isDisposed)
        return;

      // If disposing equals true, dispose all managed 
      // and unmanaged resources.
      if (disposing)
      {
        // Dispose managed resources.
        if (_stream != null)
        {
          _stream.Dispose();
          _stream = null;
        }
      }

      // Note disposing has been done
      _isDisposed = true;
    }

    #region public methods ----
    /// <summary> Writes the buffer containing the byte array starting from the byte index offset
    /// characters to the file
    ///</summary>
    /// <param name="data">The byte array containing the data to write to the file</param>
    /// <param name="offset">The byte index from which to start writing to the file</param>
    /// <param name="count">The number of bytes in <paramref name="data"/> to write to the file</param>
    /// <exception cref="System.ArgumentOutOfRangeException">If the offset or the count exceed the size of the byte array</exception>
    public void Write(byte[] data, int offset, int count)
    {
      // Throws NullReferenceException after Dispose, since the stream is released and set to null.
      _stream.Write(data, offset, count);
    }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public void Close()
    {
      // Closing does not mark this object disposed; a later Dispose disposes the closed stream
      // again.
      _stream.Close();
    }
    #endregion --- public methods
  }
}
