using System;

namespace RalleLin.Devices
{
    /// <summary>
    /// Helper Interface for auto power down device
    /// </summary>
    internal interface IAutoPowerDownDeviceHelper
    {
        /// <summary>
        /// Timestamp of the last time instrument strobed a CCD.
        /// </summary>
        DateTime TimeStampOfLastUsedAcquisition { get; }

        /// <summary>
        /// Timestamp of the last time the instrument was used by the user.
        /// </summary>
        DateTime TimeStampOfLastForcedAcquisition { get; }

        /// <summary>
        /// Minutes until the instrument will power down.
        /// </summary>
        double MinutesToPowerDown();

        /// <summary>
        /// Use this to notify that an instrument is used so we can properly keep track of the
        /// time passed since last use.
        /// </summary>
        /// <param name="forceKeepAlive">true, if this use should keep the instrument turned on no matter
        ///         no matter how long it has been since the last use.</param>
        void NotifyOfDataUse(bool forceKeepAlive);

        /// <summary>
        /// Returns true if now is the time to issue a power down warning.
        /// </summary>
        bool ShouldIssuePowerDownWarning();

        /// <summary>
        /// Returns true if now is the time to power down the instrument.
        /// </summary>
        bool IsTimeToPowerDown();
    }
}
