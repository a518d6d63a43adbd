namespace RalleLin.Settings
{
    using System;
    using System.ComponentModel;

    using RalleLin.FileIO;
    using RalleLin.Threading;

    /// <summary>
    /// Implements a class which uses a seperate background thread to write the software settings to disk.
    /// </summary>
    public class UserSettingsWriter
    {
        /// <summary>
        /// Software settings which should be written to disk.
        /// </summary>
        private SoftwareSettings _settings;

        /// <summary>
        /// Keeps track of how many times this class has been used to write user settings to disk.
        /// </summary>
        private uint _DEBUG_WritingsNum = 0;

        /// <summary>
        /// Thread used to write settings to disk.
        /// </summary>
        private RalleLin.Threading.IBackgroundWorker _fileWriterThread;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettingsWriter"/> class.
        /// </summary>
        public UserSettingsWriter()
            : this(new RalleLin.Threading.BackgroundWorker())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettingsWriter"/> class.
        /// </summary>
        /// <param name="thread">Thread which should be used to write the user settings file.</param>
        public UserSettingsWriter(IBackgroundWorker thread)
        {
            // The handlers are attached once, here, so every later write uses this same worker.
            if (thread == null)
            {
                throw new ArgumentNullException("thread", "Cannot construct a user settings writer with a null thread.");
            }

            this._fileWriterThread = thread; 
            this._fileWriterThread.DoWork += new DoWorkEventHandler(this.OnStartWriteFile);
            this._fileWriterThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnWriteDone);
            this._fileWriterThread.WorkerSupportsCancellation = true;

            this._DEBUG_WritingsNum = 0;
        }

        /// <summary>
        /// Starts write the given settings asynchroneously to disk.
        /// </summary>
        /// <param name="settings">User settings to be written to disk.</param>
        public void Write(SoftwareSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings", "Cannot write a null settings to file.");
            }

            // if the thread is busy, we don't write now... But the client should decide when to restart a writing...
            if (!this._fileWriterThread.IsBusy)
            {
                // Copies the settings before the worker starts, so the background thread does not
                // read an object the caller may still be changing.
                this._settings = new SoftwareSettings(settings);
                this._fileWriterThread.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Run in the background thread when the write of settings to disk is started.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        protected void OnStartWriteFile(object sender, DoWorkEventArgs e)
        {
            ++this._DEBUG_WritingsNum;

            // Runs on the worker thread. Any exception thrown here comes back in the completed
            // event's Error instead of reaching the caller of Write.
            using (UserSettingsFileHandler fileHandler = new UserSettingsFileHandler(this._settings))
            {
                fileHandler.WriteSettings();
            }
        }

        /// <summary>
        /// Run in the background thread when the write of settings to disk has finished.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        protected void OnWriteDone(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed write is only logged. It is not retried.
            if (e.Error != null)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to write user settings to file. Error was: " + e.Error.ToString());
            }
        }
    }
}
