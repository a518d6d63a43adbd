using System;
using System.Threading;

namespace SelteTia
{
    /// <summary>
    /// One asynchronous file operation: its identifier, the callback that receives its progress
    /// (IO_IN_PROGRESS, then OK, CANCELLED or FTS_ERROR) and its cancellation.
    /// </summary>
    public class AsynchronousFileIOData : IDisposable
    {
        private DotNetFileIOProgressCallback m_callback;

        private volatile bool m_cancelled;

        public AsynchronousFileIOData(uint identifier)
        {
            Identifier = identifier;
        }

        public uint Identifier { get; private set; }

        public void SetCallback(DotNetFileIOProgressCallback callback)
        {
            m_callback = callback;
        }

        public void CancelOperation()
        {
            m_cancelled = true;
        }

        public bool IsCancelled
        {
            get { return m_cancelled; }
        }

        internal void Report(FTSFlag status, double percentProgress, string errorMessages)
        {
            DotNetFileIOProgressCallback callback = m_callback;
            if (null != callback)
            {
                callback(Identifier, status, percentProgress, errorMessages);
            }
        }

        /// <summary>
        /// Runs the operation on a worker thread; it reports progress itself and returns the
        /// final code, which is reported as OK, CANCELLED or FTS_ERROR with the code in the text.
        /// </summary>
        internal void Run(Func<AsynchronousFileIOData, int> operation)
        {
            m_cancelled = false;
            ThreadPool.QueueUserWorkItem(state =>
            {
                int rc;
                try
                {
                    rc = operation(this);
                }
                catch (Exception e)
                {
                    Report(FTSFlag.FTS_ERROR, 100, e.Message);
                    return;
                }
                if (m_cancelled)
                {
                    Report(FTSFlag.CANCELLED, 100, null);
                }
                else if (0 == rc)
                {
                    Report(FTSFlag.OK, 100, null);
                }
                else
                {
                    Report(FTSFlag.FTS_ERROR, 100, new OperationResult(rc).ToString());
                }
            });
        }

        public void Dispose()
        {
            m_callback = null;
        }
    }
}
