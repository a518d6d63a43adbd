using System;
using System.ComponentModel;

namespace RalleLin.Threading
{
    /// <summary>
    /// Even though projects compiled with 4.5 can use async, some projects like plugins, can't use it yet. This is a substitute
    /// for a background worker, which exists in a similar way in other .Net frameworks and as such and similar or compatible
    /// implementation might be used.
    /// </summary>
    public interface IBackgroundWorker : IDisposable
    {
        /// <summary>
        /// Names and signatures match System.ComponentModel.BackgroundWorker, so a thin wrapper
        /// around that class can implement this interface.
        /// </summary>
        event DoWorkEventHandler DoWork;
        event RunWorkerCompletedEventHandler RunWorkerCompleted;
        event ProgressChangedEventHandler ProgressChanged;
        void RunWorkerAsync();
        void RunWorkerAsync(object argument);
        void CancelAsync();
        void ReportProgress(int percentProgress);
        void ReportProgress(int percentProgress, object userState);
        bool IsBusy { get; }
        bool WorkerSupportsCancellation { get; set; }
        bool CancellationPending { get; }
        bool WorkerReportsProgress { get; set; }
    }
}
