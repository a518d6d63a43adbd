/*
 * Declares a downloader that fetches a URI and reports to a progress receiver. It tracks the total
 * and downloaded sizes in megabytes, can be cancelled, and raises an event when the file download
 * completes.
 */
using System;
using RalleLin.FileIO;

namespace FTSUserInterface.Network
{
    public interface IFileDownloader
    {
        event EventHandler<FileIOProgressEventArgs> OnFileDownloadComplete;

        double TotalFileSize_MB { get; set; }
        double Downloaded_MB { get; set; }
        void DoDownload(Uri url, IDownloadProgressReceiver receiver);
        bool IsDownloading { get; }
        void CancelDownload();
    }
}
