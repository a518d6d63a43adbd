using System;
using SelteTia;

namespace RalleLin.FileIO
{
  /// <summary>
  /// Asynchronous Trace Writer.
  /// </summary>
  public class AsynchronousTraceWriter : IDisposable, CancelableOperation
  {
    #region fields ----

    // Track whether Dispose has been called.
    private bool _isDisposed;

    // Wrapped C++ object to write file metadata (format, file name, etc.)
    private AsynchronousFileIOData _writeFileMetaDataWrapper;

    // Trace to write
    private Data.Trace _traceToWrite;
    // Trace collection to write
    private Data.TraceCollection _traceCollectionToWrite;

    /// <summary>
    /// A handle to subscribe to notifications of the progress of writing the file
    /// </summary>
    public EventHandler<FileIOProgressEventArgs> FileWriteProgress = delegate
    {
      // The empty default delegate means the field is never null unless a caller assigns null, so
      // raising it needs no subscriber check.
      return;
    };

    #endregion ---- fields

    #region private Methods ----

    /// <summary>
    /// Initializes the instance of the <see cref="AsynchronousTraceWriter"/> class.
    /// </summary>
    /// <remarks>
    /// This is private, because users of this class only can use this class when
    /// they have a collection or individual trace to save, and also the file name
    /// to save, so it should always be constructed with a name, and at least an
    /// index, or better still, a trace object.
    /// </remarks>
    private AsynchronousTraceWriter()
    {
      // Defaults apply to every public constructor through the this() chain; callers may override
      // FileFormat and TextOptions before Start.
      _isDisposed = false;
      this.FileFormat = SpectrumFileFormat.ThorlabsSPF2;
      this.TextOptions = TextFileOptions.Default();
    }

    /// <summary>
    /// De-registers the progress event handler
    /// </summary>
    private void DeregisterFromFileWriteProgress()
    {
      // Only one of the two targets is set by any constructor, so at most one of these removals
      // does work.
      if (_traceToWrite != null)
      {
        // Removing a new delegate instance works because delegate equality compares the target
        // object and method, not the instance.
        _traceToWrite.FileWriteProgress -= new EventHandler<FileIOProgressEventArgs>(AsyncFileWriteProgress);
      }
      if (_traceCollectionToWrite != null)
      {
        _traceCollectionToWrite.FileWriteProgress -= new EventHandler<FileIOProgressEventArgs>(AsyncFileWriteProgress);
      }
    }

    #region private File IO progress handler ----
    /// <summary>
    /// Handles the progress events asynchronously from saving the data to file 
    /// and repackages it for the consumer of the asynchronously saved file.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="RalleLin.FileIO.FileIOProgressEventArgs"/> instance containing the event data.</param>
    private void AsyncFileWriteProgress(object sender, FileIOProgressEventArgs args)
    {
      // Any terminal status (Canceled, Error or Done) detaches this writer so the trace or
      // collection no longer holds a reference to it.
      if (FileIOProgressStatus.InProgress != args.Status)
      {
        if (FileIOProgressStatus.Canceled == args.Status ||
            FileIOProgressStatus.Error == args.Status)
        {
          DeregisterFromFileWriteProgress();
        }
        else if (FileIOProgressStatus.Done == args.Status)
        {
          DeregisterFromFileWriteProgress();
        }
      }

      // The consumer is notified after deregistration, so a handler that disposes the writer on a
      // terminal status sees it already detached.
      if (FileWriteProgress != null)
      {
        FileWriteProgress(sender, args);
      }
    }
    #endregion

    #endregion ---- private Methods ----

    #region public Methods ----

    /// <summary>
    /// Initializes a new instance of the <see cref="AsynchronousTraceWriter"/> class.
    /// </summary>
    /// <param name="fullFileName">The full file name, and path to write the data to.</param>
    /// <param name="traces">The trace collection which contains <paramref name="indexOfTraceToWrite"/>.</param>
    /// <param name="indexOfTraceToWrite">The index of the trace to write.</param>
    ///
    public AsynchronousTraceWriter(string fullFileName, ITraceCollection traces, int indexOfTraceToWrite) : this()
    {
      // Only the file name is checked here; a null traces argument throws NullReferenceException
      // on the next line.
      this.TraceFileName = fullFileName ?? throw new ArgumentNullException("fullFileName", "Cannot write to a null file. ");

      // The cast yields null if the trace is not a Data.Trace, and Start then throws
      // InvalidOperationException.
      _traceToWrite = traces.GetTrace(indexOfTraceToWrite) as Data.Trace;
      _traceCollectionToWrite = null;

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AsynchronousTraceWriter"/> class.
    /// </summary>
    /// <param name="fullFileName">The full file name, and path to write the trace collection to.</param>
    /// <param name="traces">The trace collection to write to file.</param>
    /// <param name="onlyVisible">If set to <c>true</c> write out only visible traces.</param>
    public AsynchronousTraceWriter(string fullFileName, Data.TraceCollection traces, bool onlyVisible) : this()
    {
      this.TraceFileName = fullFileName ?? throw new ArgumentNullException("fullFileName", "Cannot write to a null file. ");

      _traceToWrite = null;
      // A null collection is accepted here and reported only when Start runs.
      _traceCollectionToWrite = traces;
      this.OnlyVisible = onlyVisible;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AsynchronousTraceWriter"/> class.
    /// </summary>
    /// <param name="fullFileName">The full file name, and path to write the data to.</param>
    /// <param name="trace">The trace to write to the file.</param>
    public AsynchronousTraceWriter(string fullFileName, ITrace trace) : this()
    {
      this.TraceFileName = fullFileName ?? throw new ArgumentNullException("fullFileName", "Cannot write to a null file. ");

      // A trace that is not a Data.Trace becomes null and makes Start throw.
      _traceToWrite = trace as Data.Trace;
      _traceCollectionToWrite = null;
    }

    #region IDisposable members ----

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

    // Use C# destructor syntax for finalization code.
    // This destructor will run only if the Dispose method 
    // does not get called.
    // It gives your base class the opportunity to finalize.
    // Do not provide destructors in types derived from this class.
    ~AsynchronousTraceWriter()
    {
      // Do not re-create Dispose clean-up code here.
      // Calling Dispose(false) is optimal in terms of
      // readability and maintainability.
      Dispose(false);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (_isDisposed)
        return;

      // The wrapper is disposed only on the explicit Dispose path; the finalizer path skips it,
      // since it may already have been finalized.
      if (disposing)
      {
        // Free any other managed objects here.
        _traceToWrite = null;
        if (_writeFileMetaDataWrapper != null)
        {
          _writeFileMetaDataWrapper.Dispose();
          _writeFileMetaDataWrapper = null;
        }
        
      }

      _isDisposed = true;
    }

    #endregion ---- IDisposable members ----

    #region properties ----
    /// <summary>
    /// Gets the name of the trace file to write.
    /// </summary>
    public string TraceFileName { get; private set; }

    /// <summary>
    /// Gets or sets the format of the file to write.
    /// </summary>
    public SpectrumFileFormat FileFormat { get; set; }

    /// <summary>
    /// Gets or sets the data text options.
    /// </summary>
    public TextFileOptions TextOptions { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [only visible], for trace collections.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [only visible]; otherwise, <c>false</c>.
    /// </value>
    public bool OnlyVisible { get; set; }
    #endregion ---- properties ----

    #region CancelableOperation members ----
    /// <summary>
    /// Cancels an ongoing operation
    /// </summary>
    public void Cancel()
    {
      // The wrapper is created in Start, so calling Cancel before Start, or after Dispose, throws
      // NullReferenceException.
      _writeFileMetaDataWrapper.CancelOperation();
    }

    #endregion ---- CancelableOperation members ----

    #region IAsynchronous IO members ----
    /// <summary>
    /// Starts this operation
    /// </summary>
    public void Start()
    {
      // Each constructor sets exactly one target, so this only fails when a cast or collection
      // argument gave null.
      if ((_traceToWrite == null) && (_traceCollectionToWrite == null))
      {
        throw new InvalidOperationException("Cannot save traces to file if neither a trace nor a trace collection is set.");
      }

      // The handler is attached before the save begins so the first progress event cannot be
      // missed.
      if (_traceToWrite != null)
      {
        // add the progress event handler of this trace writer
        // to the trace to be written
        _traceToWrite.FileWriteProgress += new EventHandler<FileIOProgressEventArgs>(AsyncFileWriteProgress);

        // instantiate and initialize the asynchronous file IO metadata
        _writeFileMetaDataWrapper = new AsynchronousFileIOData(0);

        // write the trace to the file
        _traceToWrite.SaveToFileAsynchronously(this.TraceFileName, this.FileFormat, _writeFileMetaDataWrapper);
      }
      else
      {
        // add the progress event handler of this trace writer
        // to the trace collection to be written
        _traceCollectionToWrite.FileWriteProgress += new EventHandler<FileIOProgressEventArgs>(AsyncFileWriteProgress);

        // instantiate and initialize the asynchronous file IO metadata
        _writeFileMetaDataWrapper = new AsynchronousFileIOData(0);

        // write the trace collection to the file
        _traceCollectionToWrite.SaveToFileAsynchronously(this.TraceFileName, this.FileFormat, this.TextOptions, 
                                                        _writeFileMetaDataWrapper, this.OnlyVisible); 
      }

    }

    #endregion --- IAsynchronous IO members ----

    #endregion ---- public Methods ----
  }
}
