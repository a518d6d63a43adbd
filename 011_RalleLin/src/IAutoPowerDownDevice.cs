using System;

namespace RalleLin
{
    /// <summary>
    /// Describes the public accessible functions of a spectrometer with auto power down after
    /// a specified time period (see EE OSA).
    /// </summary>
    public interface IAutoPowerDownDevice
    {
        /// <summary>
        /// Raised to warn the application before the device powers down.
        /// </summary>
        event EventHandler<MessageEventArgs> PowerDownNotification;
        /// <summary>
        /// Get the timestamp of the last data acquisition.
        /// </summary>
        DateTime TimeStampOfLastAcquisition { get; }
        /// <summary>
        /// Time stamp of the last acquisition whose data was used.
        /// </summary>
        DateTime TimeStampOfLastUsedAcquisition { get; }
        /// <summary>
        /// Time stamp of the last acquisition forced to keep the device awake.
        /// </summary>
        DateTime TimeStampOfLastForcedAcquisition { get; }

        /// <summary>
        /// Get/Set the sleep time in minutes.
        /// </summary>
        uint SleepTimeMinutes { get; set; }
        /// <summary>
        /// Get/Set the time in hours until the unit is automatically switched off.
        /// </summary>
        uint PowerDownHours { get; set; }
        /// <summary>
        /// Notify the application, that the user has accessed data on the device. Refresh sleep mode, avoid power down.
        /// </summary>
        void NotifyOfDataUse(bool forceKeepAlive);
    }

}
