/*
 * Defines the status bar contract and its two icon enums. One enum marks status messages as
 * warning or error, and the other selects a notification icon such as auto save running or an
 * available software update.
 */
namespace FTSUserInterface.Controls
{
    public enum StatusMessageIcon
    {
        NoIcon,
        Warning,
        Error
    }

    public enum StatusBarNotificationIcon
    {
        NoIcon,
        AutoSaveRunning,
        SoftwareUpdateAvailable
    }

    public interface IStatusBar
    {
        void ShowStatusMessage(string message);
        void ShowStatusMessage(string message, StatusMessageIcon icon);
        void ShowInstrumentStatusMessage(string message);
        void ShowLastSpectrumInfo(string message);
        void ShowLastSpectrumInfoToolTip(string message);
        void DisplayNotificationIcon(StatusBarNotificationIcon icon, object tag);
        void StartAcquisitionTimer();
        void StopAcquisitionTimer();
        void ShowProgressValue(double progress);
        void UpdateView();
        /// <summary>
        /// This overload also passes whether continuous acquisition is running.
        /// </summary>
        void UpdateView(bool isRunningContinuousAcquisition);
    }
}
