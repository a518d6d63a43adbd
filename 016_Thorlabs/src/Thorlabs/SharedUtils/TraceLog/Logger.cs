using System;
using System.IO;
using System.Security;
using System.Diagnostics;
using System.Threading;
using System.Text;

namespace Thorlabs.SharedUtils.TraceLog
{
    /// <summary>
    /// Log object for Thorlabs System
    /// </summary>
    public class Logger : ILogger
    {
        #region Const

        /// <summary>
        /// Address for Windows System
        /// </summary>
        public const string SystemName = "ThorlabsSharedLogger";

        /// <summary>
        /// Message queue Litency in msecond
        /// </summary>
        public const uint DefaultMaxLatency_ms = 1000;

        /// <summary>
        /// File extension
        /// </summary>
        public const string LogExtension = ".log";

        /// <summary>
        /// Format used in the file name when no GUID-style name is requested; it has no separators
        /// that are invalid in Windows file names, e.g. "Run_20240101-093000.log" shape.
        /// </summary>
        public const string TimestampSuffix = "yyyyMMdd-HHmmss";
        /// <summary>
        /// Format of the timestamp written at the start of each entry, with millisecond resolution
        /// so entries queued close together can still be ordered by reading.
        /// </summary>
        public const string TimestampFormat = "yyyy-MM-dd HH:mm:ss.fff";

        #endregion
       
        // usually 1 sec latency is given for storing in mssec latency
        public readonly uint _maxLatency_ms;

        /// <summary>
        /// True if the source is initialized correctly
        /// </summary>
        public bool IsInitialized { get; private set; } = false;

        /// <summary>
        /// Current Log Path
        /// </summary>
        public string LogPath { get; private set; } = string.Empty;

        /// <summary>
        /// Current Log Filename
        /// </summary>
        public string LogFilename { get; private set; } = string.Empty;

        /// <summary>
        /// Full file path used by the background writer; empty until Initialize succeeds, so no
        /// write is attempted against a half-set path.
        /// </summary>
        public string LogPathTarget
        {
            get
            {
                if (!IsInitialized) { return string.Empty; }

                return Path.Combine(LogPath, LogFilename);
            }
        }

        #region From ILogger

        /// <summary>
        /// Constructor for Log without getting Tracing events
        /// </summary>
        /// <param name="path">Path in Syste ("%AppData%/"System.name)</param>
        /// <param name="name">Name of Log file to use</param>
        public Logger(string path, string name) : this(path, name, false, false) { }

        /// <summary>
        /// Constructor for Log without getting Tracing events
        /// </summary>
        /// <param name="path">Path in Syste ("%AppData%/"System.name)</param>
        /// <param name="name">Name of Log file to use</param>
        /// <param name="withGuid">Use the path as given and a filename without timestamp</param>
        public Logger(string path, string name, bool withGuid) : this(path, name, false, withGuid) { }

        #endregion

        /// <summary>
        /// Standard EventLog Entry Types
        /// </summary>
        private enum LocalEventLogEntryType
        {
            Error = 1,
            Warning = 2,
            Information = 4,
            SuccessAudit = 8,
            FailureAudit = 16
        }

        #region Construction

        /// <summary>
        /// Constructor for Log
        /// </summary>
        /// <param name="path">Path in Syste ("%AppData%/"System.name)</param>
        /// <param name="name">Name of Log file to use</param>
        /// <param name="toInitialize">Intitialize with full access</param>
        public Logger(string path, string name, bool toInitialize, bool withGuid, uint maxLatency_ms = DefaultMaxLatency_ms)
        {
            // Stored before the path is set; it bounds how long each background write waits for
            // the shared lock before the entry is dropped.
            _maxLatency_ms = maxLatency_ms;
            SetOutputPath(path, name, withGuid);

            if (toInitialize) { Initialize(); }
        }

        /// <summary>
        /// Set the Path for Log File output
        /// </summary>
        /// <param name="path">Path for Log (without file name)</param>
        /// <param name="name">Name for The log file</param>
        public void SetOutputPath(string path, string name, bool withGuid)
        {
            // Any path change invalidates the logger until Initialize is called again, so writes
            // stop rather than go to the previous file.
            IsInitialized = false;
            // Null or empty path or name leaves both values empty, which makes Initialize return
            // false and the logger stay off.
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(name))
            {
                LogPath = string.Empty;
                LogFilename = string.Empty;
                return;
            }

            DateTime timestamp = DateTime.Now;
            if (withGuid)
            {
                // The given path is used as is and the file name carries no timestamp, so repeated
                // runs append to the same file.
                LogPath = Path.Combine(path);
                LogFilename = name + LogExtension;
            }
            else
            {
                // A subfolder named after the log is added and each construction gets its own
                // timestamped file, e.g. path\Trace\Trace_20240101-093000.log.
                LogPath = Path.Combine(path, name);
                LogFilename = $"{name}_{timestamp:yyyyMMdd-HHmmss}{LogExtension}";
            }
        }

        /// <summary>
        /// Initialize Log for writting
        /// </summary>
        /// <returns>TRUE if source is Created</returns>
        public bool Initialize()
        {
            //Try to create
            bool initialized = !string.IsNullOrEmpty(LogPath) && !string.IsNullOrEmpty(LogFilename);
            // Directory creation is the only check here; a path that exists but cannot be written
            // is only found on the first failed write.
            if (initialized)
            {
                try
                {
                    //Create subdirectory structure if it does not exist
                    Directory.CreateDirectory(LogPath);
                }
                catch (Exception ex)
                {
                    //Error happened - debug
                    Trace.WriteLine("Logger cannot write into file:\n" + ex.ToString());
                    initialized = false;
                }
            }
            // Set in one place so that a failed directory creation leaves the logger off and every
            // later write returns early.
            IsInitialized = initialized;
            return initialized;
        }

        #endregion

        #region ILogger implementation
        /// <summary>
        /// Single-argument overloads pass the message through; a null message becomes "Empty
        /// Message" in WriteLog.
        /// </summary>
        public void WriteInfoLog(string message) { WriteLog(message, LocalEventLogEntryType.Information); }
        public void WriteWarningLog(string message) { WriteLog(message, LocalEventLogEntryType.Warning); }
        public void WriteErrorLog(string message) { WriteLog(message, LocalEventLogEntryType.Error); }

        /// <summary>
        /// Write a Header-Message pair of info log. Empty value will be replaced with "Empty {0}"
        /// </summary>
        /// <param name="header">Header of the message. If null then "Empty Header"</param>
        /// <param name="message">Body of a message. If null then "Empty Message"</param>
        public void WriteInfoLog(string header, string message)
        {
            // Header and body are split by CRLF so the body starts on its own line under the
            // timestamped header.
            string msg = $"{header ?? "Empty Header"}:\r\n{message ?? "Empty Message"}";
            WriteLog(msg, LocalEventLogEntryType.Information);
        }

        /// <summary>
        /// Write a Header-Message pair of warning log. Empty value will be replaced with "Empty {0}"
        /// </summary>
        /// <param name="header">Header of the message. If null then "Empty Header"</param>
        /// <param name="message">Body of a message. If null then "Empty Message"</param>
        public void WriteWarningLog(string header, string message)
        {
            string msg = $"{header ?? "Empty Header"}:\r\n{message ?? "Empty Message"}";
            WriteLog(msg, LocalEventLogEntryType.Warning);
        }

        /// <summary>
        /// Write a Header-Message pair of error log. Empty value will be replaced with "Empty {0}"
        /// </summary>
        /// <param name="header">Header of the message. If null then "Empty Header"</param>
        /// <param name="message">Body of a message. If null then "Empty Message"</param>
        public void WriteErrorLog(string header, string message)
        {
            string msg = $"{header ?? "Empty Header"}:\r\n{message ?? "Empty Message"}";
            WriteLog(msg, LocalEventLogEntryType.Error);
        }

        #endregion

        #region Internal coding

        /// <summary>
        /// Written before each entry, so every entry starts on a new line even if the previous
        /// write left no trailing newline.
        /// </summary>
        static readonly string s_separator = Environment.NewLine;
        /// <summary>
        /// Static, so all Logger instances in the process share one lock and their file writes
        /// never interleave, even to different files.
        /// </summary>
        static readonly SemaphoreSlim s_logGlobalLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Write to log data in separate thread
        /// </summary>
        /// <param name="message">message to store</param>
        /// <param name="logEntryType">level of storing data</param>
        private void WriteLog(string message, LocalEventLogEntryType logEntryType)
        {
            // Disabled loggers drop messages silently instead of queuing work that would be
            // discarded anyway.
            if (!IsInitialized) { return; }

            try
            {
                // we want to start new block so we start with empty space and add new lie
                string level = logEntryType.ToString();
                // The timestamp is taken here on the caller's thread, so it reflects when the
                // entry was logged, not when the pool thread writes it.
                message = $"{s_separator}{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}; {level}; {message ?? "Empty Message"}";
                // Entries go to the thread pool, so the order they reach the file is not
                // guaranteed to match call order.
                ThreadPool.QueueUserWorkItem(WriteLogQueue, message);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Logger cannot queue a message:\n{0}", ex.ToString());
            }
        }

        /// <summary>
        /// Write message to Queue
        /// </summary>
        /// <param name="threadContext">content</param>
        private void WriteLogQueue(object threadContext)
        {
            // Re-checked on the pool thread because an earlier write failure may have turned the
            // logger off after this item was queued.
            if (threadContext is null || !IsInitialized)
            {
                return;
            }

            string error = string.Empty;
            // If the lock is not obtained within the latency limit the entry is dropped without an
            // error and the logger stays on.
            if (threadContext is string word && !string.IsNullOrEmpty(word) && s_logGlobalLock.Wait((int)_maxLatency_ms))
            {
                try
                {
                    // OpenOrCreate with ReadWrite sharing lets other readers and writers keep the
                    // file open while this entry is appended.
                    using (Stream stream = new FileStream(LogPathTarget, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite, 4096))
                    {
                        using (StreamWriter sw = new StreamWriter(stream, Encoding.UTF8, 4096))
                        {
                            //write as async message
                            sw.BaseStream.Seek(0, SeekOrigin.End);
                            sw.WriteLine(word);
                        }
                    }
                }
                catch (Exception ex)
                {
                    //Error happened - debug
                    error = $"Logger cannot write into file:\n{ex.ToString()}";
                    // Any write failure turns the logger off for all later entries until
                    // Initialize is called again.
                    IsInitialized = false;
                }
                finally
                {
                    // Released only when Wait succeeded, because this block is entered only after
                    // the lock was taken.
                    s_logGlobalLock.Release();
                }
            }

            //In case of writing error, write error to other log and turn off current log
            if (!IsInitialized) //error happened
            {
                // Reached also for entries skipped while already off; then error is empty and an
                // empty line is traced.
                Trace.WriteLine(error ?? string.Empty);
            }
        }

        #endregion
    }
}
