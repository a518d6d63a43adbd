using System;
using System.Collections.Generic;
using System.Threading;
using RalleLin;
using RalleLin.Data;
using RalleLin.FileIO;
using RalleLin.Settings;

namespace FTSUserInterface.Controllers.FileIO
{
    /// <summary>
    /// Reads the traces of one spectrum or function file and hands each of them to the trace load
    /// interface. The first trace goes to PreferredOutputTrace when that is set (not negative).
    /// Failures are reported through the user interaction interface.
    /// </summary>
    public sealed class LoadTraceFromFileController : IDisposable
    {
        private readonly string _fileName;
        private readonly ITraceLoadInterface _traceLoadInterface;
        private readonly IUserInteractionInterface _userInteraction;
        private readonly SynchronizationContext _uiContext;
        private readonly ManualResetEvent _readFinished = new ManualResetEvent(false);
        private AsynchronousTraceReader _reader;
        private FileIOProgressStatus _readStatus;
        private string _readMessage;
        private bool _asynchronous;

        public LoadTraceFromFileController(string fileName, ITraceLoadInterface traceLoadInterface, IUserInteractionInterface userInteraction, SynchronizationContext uiContext)
            : this(fileName, traceLoadInterface, userInteraction, uiContext, UserExperienceLevel.Basic)
        {
        }

        /// <summary>
        /// The experience level is taken for the caller's setting; every level loads the same
        /// traces.
        /// </summary>
        public LoadTraceFromFileController(string fileName, ITraceLoadInterface traceLoadInterface, IUserInteractionInterface userInteraction, SynchronizationContext uiContext, UserExperienceLevel userExperienceLevel)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName", "Cannot load traces from a null file name.");
            }
            if (traceLoadInterface == null)
            {
                throw new ArgumentNullException("traceLoadInterface", "Cannot load traces without a trace load interface.");
            }
            _fileName = fileName;
            _traceLoadInterface = traceLoadInterface;
            _userInteraction = userInteraction;
            _uiContext = uiContext;
            PreferredOutputTrace = -1;
        }

        /// <summary>
        /// Index of the trace that receives the first trace of the file; -1 lets the trace load
        /// interface choose.
        /// </summary>
        public int PreferredOutputTrace { get; set; }

        /// <summary>
        /// True from the start of a read until its traces have been handed over or it failed.
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Starts the read and returns at once; the traces are handed over on the UI context when
        /// the read is done.
        /// </summary>
        public bool Run()
        {
            return Run(true);
        }

        /// <summary>
        /// With asynchronous false the call waits for the read and hands the traces over on the
        /// calling thread. Returns false when the file could not be read or held no trace.
        /// </summary>
        public bool Run(bool asynchronous)
        {
            _readFinished.Reset();
            _asynchronous = asynchronous;
            _reader = new AsynchronousTraceReader(_fileName);
            _reader.FileReadProgress += OnFileReadProgress;
            IsRunning = true;
            try
            {
                _reader.Start();
            }
            catch (Exception e) when (e is ArgumentException || e is System.IO.IOException || e is System.Xml.XmlException || e is UnauthorizedAccessException)
            {
                IsRunning = false;
                ReportError("Failed to read file " + _fileName + ": " + e.Message);
                return false;
            }
            if (asynchronous)
            {
                return true;
            }
            _readFinished.WaitOne();
            return HandOverReadTraces();
        }

        public void Dispose()
        {
            if (_reader != null)
            {
                _reader.FileReadProgress -= OnFileReadProgress;
                _reader.Dispose();
                _reader = null;
            }
            _readFinished.Dispose();
        }

        private void OnFileReadProgress(object sender, FileIOProgressEventArgs e)
        {
            if (e.Status == FileIOProgressStatus.InProgress)
            {
                return;
            }
            _readStatus = e.Status;
            _readMessage = e.Message;
            _readFinished.Set();
            if (!_asynchronous)
            {
                return;
            }
            // An asynchronous read hands its traces over on the UI context; a synchronous one
            // does that itself once the wait ends.
            if (_uiContext != null)
            {
                _uiContext.Post(state => HandOverReadTraces(), null);
            }
            else
            {
                HandOverReadTraces();
            }
        }

        private bool HandOverReadTraces()
        {
            if (!IsRunning)
            {
                return false;
            }
            IsRunning = false;
            if (_readStatus != FileIOProgressStatus.Done)
            {
                if (_readStatus == FileIOProgressStatus.Error)
                {
                    ReportError("Failed to read file " + _fileName + ": " + _readMessage);
                }
                return false;
            }

            var loadedIndices = new List<int>();
            uint numberOfTraces = _reader.GetNumberOfTracesRead();
            for (uint i = 0; i < numberOfTraces; ++i)
            {
                Trace trace = _reader.GetReadTrace(i);
                if (trace == null)
                {
                    continue;
                }
                int index = (loadedIndices.Count == 0 && PreferredOutputTrace >= 0) ?
                    _traceLoadInterface.LoadTrace(trace, (uint)PreferredOutputTrace) :
                    _traceLoadInterface.LoadTrace(trace);
                loadedIndices.Add(index);
            }
            if (loadedIndices.Count == 0)
            {
                ReportError("The file " + _fileName + " holds no trace.");
                return false;
            }
            _traceLoadInterface.RefreshGraph(true, true);
            if (_userInteraction != null)
            {
                _userInteraction.ShowStatusMessage("Loaded " + FileSystem.GetFileName(_fileName));
            }
            return true;
        }

        private void ReportError(string message)
        {
            TraceLogGUI.AddTrace(TraceLogLevel.Error, message);
            if (_userInteraction != null)
            {
                _userInteraction.ShowErrorMessage(message);
            }
        }
    }
}
