using System.ComponentModel;
using System.Threading;

namespace RalleLin
{
    public class TraceLogRetriever
    {
        public TraceLogRetriever()
        {
        }

        /// <summary>
        /// Code to run after this is started.
        /// </summary>
        /// <param name="worker">Background worker thread.</param>
        /// <param name="e">Event arguments for the Do Work function of the background worker.</param>
        public void RunThread(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Polls the library trace log tail every 500 ms until cancellation is requested.
            while (!worker.CancellationPending)
            {
                var systemSettings = new SystemSettings();
                // The tail text goes out as the progress user state with 0 percent; the subscriber
                // reads it from there.
                worker.ReportProgress(0, systemSettings.GetTraceLogTail());
                Thread.Sleep(500);
            }

            // Marks the work as cancelled so the completion handler can tell a cancel from a
            // normal exit.
            e.Cancel = true;
        }
    }
}
