using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using RalleLin.Data;
using SelteTia;

namespace RalleLin.FileIO
{
    /// <summary>
    /// Class used to read a single spectrum or function file from disk in a threaded manner. 
    /// 
    /// The usage of this class is (pseduo code):
    /// Instatiate the class
    /// Start() the file reading process
    /// Wait until operation has completed (the FileReadProgress event reports the progress).
    /// Get the GetNumberOfTracesRead() from the file and the actual trace(s) with the GetReadTrace()/GetReadSpectrum() call(s). 
    /// Dispose of the object (and subsequently all data). 
    /// Note that it is only possible to read a single set of data once,  following a Start() call. 
    /// </summary>
    public class AsynchronousTraceReader
        : IDisposable,
         RalleLin.CancelableOperation
    {
        /// <summary>
        /// Initializes an instance of an AsynchronousTraceReader and determines the filename of the file to read.
        /// </summary>
        /// <param name="fullFileName">The full (relative or absolute) path to the file to read</param>
        public AsynchronousTraceReader(String fullFileName)
        {
            // Only null is rejected here; a missing or unreadable file is only found when Start
            // runs.
            if (null == fullFileName)
            {
                throw new ArgumentNullException("fullFileName", "Cannot read from a null file. ");
            }
            this.TraceFileName = fullFileName;
            this.isDisposed = false;
        }

        /// <summary>
        /// Releases the resources held by the reader.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Unregister class from finalizer queue, to indicate that we don't need to call the finalizer later on. 
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Class finalizer
        /// </summary>
        ~AsynchronousTraceReader()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Helper function, allows Dispose(true)  to clear unmanaged resources as well
        /// as managed resources and Dispose(false) to clear up unmanaged resources. 
        /// </summary>
        /// <param name="disposing">When disposing is set to true we should be clearing both 
        /// managed and unmanaged resources in the class, if it is set to false only the unmanaged resources are cleared.</param>
        protected virtual void Dispose(Boolean disposing)
        {
            if (false == isDisposed)
            {
                // The wrapper is only disposed on the explicit Dispose path, because in the
                // finalizer that managed object may already have been finalized.
                if ((true == disposing) && (null != readFileMetaDataWrapper))
                {
                    readFileMetaDataWrapper.Dispose();
                    readFileMetaDataWrapper = null;
                }
                this.isDisposed = true;
            }
        }

        /// <summary>
        /// Read-Only member that returns a ReadOnly string containing the full path and filename of the file to read
        /// (The string can later be split using the help of a utility function). 
        /// </summary>
        public String TraceFileName
        {
            get;
            private set;
        }
        /// <summary>
        /// A flag to determine if we are reading a spectrum or not. 
        /// </summary>
        public Boolean IsReadingSpectrum
        {
            get
            {
                return this.isReadingSpectrum;
            }
        }
        /// <summary>
        /// Method used to cancel the current file read operation.
        /// </summary>
        public void Cancel()
        {
            // Before Start there is no wrapper, so in that case Cancel does nothing.
            if (null != readFileMetaDataWrapper)
            {
                readFileMetaDataWrapper.CancelOperation();
            }
        }
        /// <summary>
        /// Starts the process of reading traces from the named file. 
        /// </summary>
        public void Start()
        {
            // Function files are checked first, so a name that both checks accept is read as a
            // function.
            if (SpectrumFileFormatUtil.IsReadableFunctionFile(this.TraceFileName))
            {
                this.ReadFunction();
            }
            else if (SpectrumFileFormatUtil.IsReadableSpectrumFile(this.TraceFileName))
            {
                this.ReadSpectrum();
            }
            else
            {
                throw new ArgumentException(
                                String.Concat("Unknown type of provided file name '", this.TraceFileName, "' Cannot parse file."));
            }
        }
        /// <summary>
        /// Requests the result of the file read operation. Only safe to call after the file 
        /// read operation has finished. 
        /// </summary>
        /// <returns>Returns the amount of traces read in a successful operation.</returns>
        public UInt32 GetNumberOfTracesRead()
        {
            if (false == fileReadComplete)
            {
                throw new System.InvalidOperationException("Attempted to retrieve the number of traces read before the file read operation has completed!");
            }
            // A function file always holds a single trace.
            if (readFunctionalDescription != null && !isReadingSpectrum)
            {
                return 1;
            }
            // For a spectrum read this assumes ReadSpectrum created the wrapper, which happens
            // whenever fileReadComplete is true.
            return readFileMetaDataWrapper.NumberOfTracesRead;
        }
        /// <summary>
        /// Returns a trace read by the given file read operation. 
        /// </summary>
        /// <param name="index">The index into the traces that were read [0..-GetNumberOfTracesRead()-1].</param>
        /// <returns>Returns a newly created Trace object containing the requested trace. 
        /// The caller has to take responsibility for the destruction of the returned trace.</returns>
        public Trace GetReadTrace(UInt32 index)
        {
            if (false == fileReadComplete)
            {
                throw new System.InvalidOperationException("Cannot get the read trace before the file read operation has completed!");
            }
            if (index >= GetNumberOfTracesRead())
            {
                throw new ArgumentException("Illegal index passed to AsynchronousTraceReader.GetReadTrace. ");
            }

            Trace returnedTrace = null;
            // Check if we are reading a spectrum currently (i.e. not single values or functions)
            if (isReadingSpectrum)
            {
                TraceSpectrumStruct retrievedTrace = LibraryTrace.GetTrace(index);
                // An empty or missing buffer gives null instead of an exception, so callers must
                // check the result.
                if (retrievedTrace == null || retrievedTrace.Length == 0)
                {
                    return null;
                }
                returnedTrace = Trace.LoadFromFTSLib(index);
                // The library buffer is cleared after it has been copied, so a second call with
                // the same index finds it empty and returns null.
                LibraryTrace.Clear(index);
            }
            else
            {
                if (null == readFunctionalDescription)
                {
                    throw new System.IO.FileLoadException("File reading failed, no trace description was read.");
                }
                // Each call builds a new Trace from the same parsed XML, so repeated calls give
                // independent traces.
                returnedTrace = new Trace(TraceDataFunction.Create(readFunctionalDescription));
                returnedTrace.Show = true;
            }
            // With several traces a two-digit index is added to the name, e.g. "file-03", so
            // traces from one file can be told apart.
            if (this.GetNumberOfTracesRead() > 1)
            {
                // Preserve the file data read from the file, even if we read the same file multiple times. 
                returnedTrace.data.FileName = FileSystem.GetFileName(this.TraceFileName) + "-" + String.Format("{0:D2}", index);
            }
            else
            {
                // Preserve the file data read from the file (assuming we open the same file a second time).
                returnedTrace.data.FileName = FileSystem.GetFileName(this.TraceFileName);
            }
            return returnedTrace;
        }
        /// <summary>
        /// Returns a spectrum read by the given file read operation. 
        /// </summary>
        /// <param name="index">The index into the traces that were read [0..-GetNumberOfTracesRead()-1].</param>
        /// <returns>Returns a newly created spectrum object. The caller has to take the 
        /// responsibility for the destruction of the returned trace.</returns>
        public ISpectrum GetReadSpectrum(UInt32 index)
        {
            if (false == fileReadComplete)
            {
                throw new System.InvalidOperationException("Attempted to get the read spectrum before file read operation has completed!");
            }
            if (index >= GetNumberOfTracesRead())
            {
                throw new ArgumentException("Illegal index of spectrum trace.");
            }
            if (isReadingSpectrum)
            {
                // This reads the library buffer directly; after GetReadTrace has cleared that
                // index, the spectrum is built from an empty buffer.
                return SpectrumFactory.CreateSpectrum(LibraryTrace.GetTrace(index));
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the type of the spectrum in the trace with the given index. 
        /// </summary>
        /// <param name="index">The index of the trace</param>
        /// <returns>Returns the type of the spectrum in the trace with the given index. </returns>
        public SpectrumType TypeOfSpectrum(UInt32 index)
        {
            // This does not check fileReadComplete, so it only gives meaningful results once the
            // read has finished.
            TraceSpectrumStruct retrievedTrace = LibraryTrace.GetTrace(index);
            if (retrievedTrace != null)
            {
                return (SpectrumType)retrievedTrace.type;
            }
            else
            {
                throw new System.InvalidOperationException(
                        "Error while reading traces, the requested spectrum does not exist. ");
            }
        }
        #region Private functions
        /// <summary>
        /// Initialize reading spectra files.
        /// </summary>
        protected virtual void ReadSpectrum()
        {
            this.fileReadComplete = false; // Reset any previously ongoing read operations.
            this.isReadingSpectrum = true;
            // The delegate is kept in a field so the garbage collector does not collect it while
            // the native reader may still call it.
            AsyncFileReadCallback = new DotNetFileIOProgressCallback(AsyncFileReadProgressCB);
            readFileMetaDataWrapper = new AsynchronousFileReadData(0, AsyncFileReadCallback);
            // The call only starts the read; completion is reported later through
            // AsyncFileReadProgressCB.
            OperationResult openResult = (new FileIOInterface()).ReadSpectraUsingTracesAynchronously(
                      LibraryTrace.NumberOfTraceBuffers(),
                      this.TraceFileName, readFileMetaDataWrapper);
            if (openResult.Success)
            {
                return; // Success!
            }
            else
            {
                // ParameterError is reported as an argument error; every other failure code
                // becomes a FileLoadException.
                if ((int)FTSFlag.ParameterError == openResult.ReturnCode)
                {
                    throw new ArgumentException("Failed to start reading traces from file, error in input parameters.");
                }
                else
                {
                    throw new System.IO.FileLoadException("Failed to start reading traces from file, " +
                        "error code given was: " + openResult);
                }
            }
        }

        /// <summary>
        /// Initialize reading single value function files (.func)
        /// </summary>
        protected virtual void ReadFunction()
        {
            // Initialize system wide file reading status
            AsyncFileReadCallback = new DotNetFileIOProgressCallback(AsyncFileReadProgressCB);
            readFileMetaDataWrapper = new AsynchronousFileReadData(0, AsyncFileReadCallback);

            try
            {
                // FileShare.None locks the file against other readers and writers while it is
                // parsed.
                using (FileStream stream = new FileStream(TraceFileName, FileMode.Open, FileAccess.Read, FileShare.None))
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    // The whole function file is parsed here on the calling thread, so unlike
                    // spectra it is already complete when Start returns.
                    readFunctionalDescription = XElement.Load(reader);
                    // Reporting Reading at 100% is what sets fileReadComplete for a function file.
                    AsyncFileReadProgressCB(0, FTSFlag.Reading, 100, null);
                }
            }
            catch (Exception)
            {
                // Subscribers are told about the failure before the exception is rethrown to the
                // caller of Start.
                AsyncFileReadProgressCB(0, FTSFlag.ErrorFileIO, 100, null);
                throw;
            }
        }

        /// <summary>
        /// Callback function called when the progress of a file read operation has made progress.
        /// </summary>
        /// <param name="identifier">Identifies the object that originally requested the file read operation, 
        /// should be 0 when requested using this object (AsyncFileReadProgressCB(uint):void). </param>
        /// <param name="status">The status of the read operation, as native C# type FTSFlag</param>
        /// <param name="percentProgress">The progress from 0-100% of the file read operation.</param>
        /// <param name="errorMessages">A string containing errors generated by the file read function.</param>
        private void AsyncFileReadProgressCB(uint identifier, FTSFlag status, double percentProgress,
                                                                            string errorMessages)
        {
            // The read operation is complete once neither an idle, abort nor error status is reported.
            if (FTSFlag.Idle != status && // Flag.Idle should never be generated by file input
                FTSFlag.AbortingOperation != status &&
                FTSFlag.ErrorFileIO != status &&
                status == FTSFlag.Reading)
            {
                // Only the Reading status marks the read complete, and the flag is never reset
                // here, so later statuses cannot undo it.
                this.fileReadComplete = true;
            }
            if (null != FileReadProgress)
            {
                /* Notify all subscribers of the progress. */
                FileIOProgressEventArgs eventArgs =
                    FileIOProgressEventArgsFactory.CreateFileIOProgressEventArgs(
                            identifier, status, percentProgress, errorMessages,
                            this.TraceFileName);
                // This is raised on the thread that made the callback, which for spectra may not
                // be the UI thread.
                FileReadProgress(this, eventArgs);
            }
        }
        private void ConvertToLinearYAxisUnits(ISpectrum spectrumWrapper)
        {
            // Convert log10() values to plain unit values in case it has been initialized to a log10 unit.
            if (UnitProperties.IsLogUnit(spectrumWrapper.yAxisUnit))
            {
                // Note: this assumes that non log units have already been linear
                UnitConversions.GetLinearEquivalent(spectrumWrapper.yAxisUnit).ConvertSpectrumTo(spectrumWrapper);
            }
        }
        #endregion //Private Methods
        #region Private fields
        private bool isDisposed;
        private bool isReadingSpectrum;
        private bool fileReadComplete; // Set to true when an file read operation has completed its work. 
        private AsynchronousFileReadData readFileMetaDataWrapper;
        private System.Xml.Linq.XElement readFunctionalDescription;
        #endregion // Private fields
        /// <summary>
        /// Event emitted every time the progress changes of the file io operation. 
        /// </summary>
        public EventHandler<FileIOProgressEventArgs> FileReadProgress;
        private DotNetFileIOProgressCallback AsyncFileReadCallback;
    }
}
