using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;

namespace RalleLin.Threading
{
    /// <summary>
    /// Wrapper for the Microsoft.NetFramework BackgroundWorker class
    /// </summary>
    internal class BackgroundWorker : IBackgroundWorker
    {
        /// <summary>
        /// The embedded BackgroundWorker that is being wrapped.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _contents;

        /// <summary>
        /// Track object disposal
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Impelments the DoWork event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FireDoWork(object sender, DoWorkEventArgs e)
        {
            // Forwards with this wrapper as sender, so handlers see the IBackgroundWorker rather
            // than the inner worker.
            this.DoWork(this, e);
        }

        /// <summary>
        /// Implements the RunWorkerCompleted event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FireRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.RunWorkerCompleted(this, e);
        }

        /// <summary>
        /// Implements the ProgressChanged event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FireProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.ProgressChanged(this, e);
        }

        /// <summary>
        /// Implements the IBackgroundWorker interface.
        /// </summary>
        public event DoWorkEventHandler DoWork = new DoWorkEventHandler((d, e) => {; });
        /// <summary>
        /// Events start with an empty handler so the Fire methods can invoke them without a null
        /// check.
        /// </summary>
        public event RunWorkerCompletedEventHandler RunWorkerCompleted = new RunWorkerCompletedEventHandler((d, e) => {; });
        public event ProgressChangedEventHandler ProgressChanged = new ProgressChangedEventHandler((d, e) => {; });

        /// <summary>
        /// Constructor
        /// </summary>
        public BackgroundWorker()
        {
            // The inner worker's events are re-raised through the wrapper's own events.
            this._contents = new System.ComponentModel.BackgroundWorker();
            this._contents.DoWork += new DoWorkEventHandler(this.FireDoWork);
            this._contents.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.FireRunWorkerCompleted);
            this._contents.ProgressChanged += new ProgressChangedEventHandler(this.FireProgressChanged);
        }

        /// <summary>
        /// Implements the IBackgroundWorker Interface.
        /// 
        /// Disposes this instance. Must call after RunWorkerCompleted
        /// </summary>
        public void Dispose()
        {
            // Disposing the inner worker before RunWorkerCompleted fires may lose the completion
            // event, hence the rule in the summary.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called to finalize the instance
        /// </summary>
        ~BackgroundWorker()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose this instance
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The inner worker is disposed only on explicit Dispose; the finalizer path only marks
            // this instance disposed.
            if (!isDisposed)
            {
                if (disposing)
                {
                    if (_contents != null)
                    {
                        _contents.Dispose();
                        _contents = null;
                    }
                }
            }
            isDisposed = true;
        }

        /// <summary>
        /// Implementation of the IBackgroundWorker interface.
        /// RunWorkerCompleted will fire when the work completes.
        /// </summary>
        public void RunWorkerAsync()
        {
            // After Dispose, _contents is null and this call throws NullReferenceException.
            _contents.RunWorkerAsync();
        }

        /// <summary>
        /// Implementation of the IBackgroundWorker interface.
        /// RunWorkerCompleted will fire when the work completes.
        /// </summary>
        public void RunWorkerAsync(object argument)
        {
            _contents.RunWorkerAsync(argument);
        }

        /// <summary>
        /// Implementation of the IBackgroundWorker interface.
        /// Requests cancellation of the in progress background work.
        /// </summary>
        public void CancelAsync()
        {
            // Cancellation only sets a flag; DoWork must poll CancellationPending and only works
            // when WorkerSupportsCancellation is true.
            _contents.CancelAsync();
        }

        /// <summary>
        /// Implementation of the IBackgroundWorker interface.
        /// RaisesProgressChangedEvent Argument
        /// </summary>
        /// <param name="percentProgress"></param>
        public void ReportProgress(int percentProgress)
        {
            // Throws InvalidOperationException unless WorkerReportsProgress was set to true first.
            _contents.ReportProgress(percentProgress);
        }

        /// <summary>
        /// Implementation of the IBackgroundWorker interface.
        /// RaisesProgressChangedEvent Argument
        /// </summary>
        /// <param name="percentProgress"></param>
        /// <param name="userState"></param>
        public void ReportProgress(int percentProgress, object userState)
        {
            _contents.ReportProgress(percentProgress, userState);
        }

        /// <summary>
        /// Implementation of the IBackgroundWorker interface.
        /// Indicates whether or not the class is busy processing a DoWork Event
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _contents.IsBusy;
            }
        }

        /// <summary>
        /// Implementation of the IBackgroundWorker interface.
        /// Determines whether or not the class supports cancellation
        /// </summary>
        public bool WorkerSupportsCancellation
        {
            get
            {
                return _contents.WorkerSupportsCancellation;
            }
            set
            {
                _contents.WorkerSupportsCancellation = value;
            }
        }

        /// <summary>
        /// Implementation of the IBackgroundWorker interface.
        /// Indicates whether cancellation was requested.
        /// This value is only valid while within the DoWork Event Handler
        /// </summary>
        public bool CancellationPending
        {
            get
            {
                return _contents.CancellationPending;
            }
        }

        /// <summary>
        /// implementation of the IBackgroundWorker interface.
        /// Determines whether the class can issue ProgressChangedEvent
        /// </summary>
        public bool WorkerReportsProgress
        {
            get
            {
                return _contents.WorkerReportsProgress;
            }
            set
            {
                _contents.WorkerReportsProgress = value;
            }
        }
    }
}
