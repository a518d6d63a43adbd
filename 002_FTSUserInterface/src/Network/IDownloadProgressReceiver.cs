/*
 * Receives download callbacks: progress as a percentage plus details, completion with the local
 * file name, and failure with a cancelled flag. Its CancelDownload event asks for the download to
 * stop.
 */
using System;

namespace FTSUserInterface.Network
{
    public interface IDownloadProgressReceiver
    {
        event EventHandler CancelDownload;
        void OnUpdateProgress(double percentProgress, DownloadProgress progress);
        void OnDownloadComplete(string localFileName);
        void OnDownloadFailed(bool cancelled);
    }
}
