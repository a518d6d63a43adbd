using System;
using RalleLin;
using RalleLin.FileIO;
using RalleLin.Network;
using RalleLin.Threading;
using Uri = System.Uri;

namespace FTSUserInterface.Network
{
    /// <summary>
    /// Abstract base class for file downloaders.
    /// </summary>
    public abstract class FileDownloader : IFileDownloader
    {
        /// <summary>
        /// Run the download thread.
        /// Subclasses should implement this method with actual file downloading.
        /// </summary>
        /// <param name="url">The located to download a file from.</param>
        /// <param name="receiver">Receives events about the download progress</param>
        /// <exception cref="System.InvalidOperationException">Thrown by subclasses if the download thread has already been started.</exception>
        public abstract void DoDownload(Uri url, IDownloadProgressReceiver receiver);

        /// <summary>
        /// Event triggered when the file download is complete.
        /// </summary>
        public event EventHandler<FileIOProgressEventArgs> OnFileDownloadComplete = delegate { };

        protected FileDownloader(IBackgroundWorker backgroundThread)
        {
            // Ensures DownloadThread is never null after construction.
            if (backgroundThread == null)
            {
                throw new System.ArgumentNullException(nameof(backgroundThread), "Cannot run a software update check if the background thread is null.");
            }
            DownloadThread = backgroundThread;
            IsDownloading = false;
        }

        /// <summary>
        /// Total file size in mb
        /// </summary>
        public double TotalFileSize_MB { get; set; }

        /// <summary>
        /// Amount downloaded in mb
        /// </summary>
        public double Downloaded_MB { get; set; }

        /// <summary>
        /// Returns true iff a download thread is currently running
        /// </summary>
        public bool IsDownloading { get; protected set; }


        public virtual void CancelDownload()
        {
            // Only requests cancellation. The worker has to notice it, and IsDownloading is not
            // changed here.
            if (DownloadThread != null && DownloadThread.WorkerSupportsCancellation)
            {
                DownloadThread.CancelAsync();
            }
        }

        /// <summary>
        /// Raise the download complete event.
        /// </summary>
        /// <param name="fileName">The location of the newly downloaded file.</param>
        protected void OnDownloadComplete(string fileName)
        {
            // Reports Complete at 100 percent with an empty message.
            FileIOProgressEventArgs args = new FileIOProgressEventArgs(FileIOProgressStatus.Done, 100, string.Empty, fileName);

            // The event starts with an empty delegate, so it is never null and can be raised
            // without a check.
            OnFileDownloadComplete(this, args);
        }

        /// <summary>
        /// Background thread the file downloader runs in.
        /// </summary>
        protected IBackgroundWorker DownloadThread { get; private set; }
    }
}
