/*
 * Declares software update handling: remembering update versions the user ignores, tracking the
 * downloader that fetches an update, and registering and then running the downloaded installer.
 */
namespace FTSUserInterface.Network
{
    public interface ISoftwareUpdateManager
    {
        void IgnoreUpdate(string currentVersion, string updateVersion);
        bool IsIgnoredUpdate(string updateVersion);
        void RegisterUpdateDownload(IFileDownloader downloader);
        bool IsDownloadingUpdate();
        void RegisterDownloadedInstaller(string localFileNameIncludingPath);
        bool HasInstallerToRun();
        void RunInstaller();
    }
}
