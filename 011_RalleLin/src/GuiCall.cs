using System.ComponentModel;
using System.Threading;

namespace RalleLin
{
    /// <summary>
    /// Periodically reports the trace log as progress of a background worker
    /// </summary>    
    public class GuiCall
    {
        /// <summary>
        /// Starts a thread
        /// </summary>
        /// <param name="worker">BackgroundWorker</param>
        /// <param name="e">DoWorkEventArgs</param>
        public void RunThread(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Polls about every 500 ms until cancellation is requested, so a stop request can take
            // up to one sleep interval to be noticed.
            while (!worker.CancellationPending)
            {
                string trace = TraceLogGUI.GetTrace();

                // The percentage is always 0; the trace text travels in UserState, and the
                // progress handler runs on the thread that started the worker.
                worker.ReportProgress(0, trace);

                Thread.Sleep(500);
            }
            // Marks the result as cancelled, since this loop only ends on a cancellation request.
            e.Cancel = true;
        }
    }
}
