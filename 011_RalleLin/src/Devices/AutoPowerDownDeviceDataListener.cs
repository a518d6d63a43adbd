/*
 * Keeps track of data requests for devices that can power themselves down. The listener forwards
 * each notification to the device if it implements IAutoPowerDownDevice. The helper keeps
 * timestamps from a clock and compares them with the device's last acquisition time and sleep
 * settings to decide when to warn and when to power down.
 */
using System;
using SelteTia;

// A extremely simple file for keeping track of the timestamps of devices using devicedata.
// Note that this is a different use case from that given for the device
// in IAutoPowerDownDevice. It is given by the program on data requests.

namespace RalleLin.Devices
{
    public class AutoPowerDownDeviceDataListener
    {
        public AutoPowerDownDeviceDataListener()
        {

        }

        /// <summary>
        /// Devices that do not implement IAutoPowerDownDevice are skipped without error.
        /// </summary>
        public void NotifyAutoPowerDownDeviceOfDataUse(IDevice device, bool forceKeepAlive)
        {
            (device as IAutoPowerDownDevice)?.NotifyOfDataUse(forceKeepAlive);
        }
    }

    // A more accurate implementation that observes
    // the actual powerdown sleep times within the device
    internal class AutoPowerDownDeviceHelper : IAutoPowerDownDeviceHelper
    {
        private IAutoPowerDownDevice device;

        private IClock clock;
        private DateTime timeStampOfLastNotification;
        private DateTime timeStampOfLastForcedNotification;

        public AutoPowerDownDeviceHelper(IAutoPowerDownDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device", "The auto power down device must not be null.");
            }

            this.device = device;
            this.clock = new SystemClock();

            this.timeStampOfLastNotification = clock.Now();
            // Both timestamps start at construction time, so the unused time counts from then
            // until the first notification.
            this.timeStampOfLastForcedNotification = clock.Now();
        }

        public AutoPowerDownDeviceHelper(IAutoPowerDownDevice device, IClock clock)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device", "The auto power down device must not be null.");
            }
            this.device = device;

            // A null clock falls back to the system clock instead of throwing.
            if (clock == null)
            {
                this.clock = new SystemClock();
            }
            else
            {
                this.clock = clock;
            }

            this.timeStampOfLastNotification = this.clock.Now();
            this.timeStampOfLastForcedNotification = this.clock.Now();
        }

        public IClock Clock
        {
            get
            {
                return this.clock;
            }
        }

        public DateTime TimeStampOfLastUsedAcquisition
        {
            get
            {
                return this.timeStampOfLastNotification;
            }
        }

        public DateTime TimeStampOfLastForcedAcquisition
        {
            get
            {
                return this.timeStampOfLastForcedNotification;
            }
        }

        public void NotifyOfDataUse(bool forceKeepAlive)
        {
            this.timeStampOfLastNotification = clock.Now();
            if (forceKeepAlive)
            {
                // A forced keep-alive updates both timestamps, so it also resets the sleep
                // countdown.
                this.timeStampOfLastForcedNotification = clock.Now();
            }
        }

        public double MinutesUnsued()
        {
            // Minutes from the last notification to the device's last acquisition, clamped to 0
            // when the acquisition came earlier.
            double result = device.TimeStampOfLastAcquisition.Subtract(timeStampOfLastNotification).TotalMinutes;
            return Math.Max(0.0, result);
        }

        private double HoursSinceLastForcedCall()
        {
            return device.TimeStampOfLastAcquisition.Subtract(timeStampOfLastForcedNotification).TotalHours;
        }

        public double MinutesToPowerDown()
        {
            // Becomes negative once the unused time exceeds the sleep time.
            return device.SleepTimeMinutes - MinutesUnsued();
        }

        public bool ShouldIssuePowerDownWarning()
        {
            double timeToPowerDown = MinutesToPowerDown();
            // True only in the last minute. Example: sleep time 30 and 29.5 unused minutes give
            // 0.5, so a warning is issued; at 30 or more it is not.
            return timeToPowerDown <= 1.0 && timeToPowerDown > 0;
        }

        public Boolean IsTimeToPowerDown()
        {
            // Power down is due when either limit is passed: unused minutes beyond the sleep time
            // or hours since the last forced notification beyond PowerDownHours.
            if (MinutesUnsued() > device.SleepTimeMinutes)
            {
                return true;
            }
            if (HoursSinceLastForcedCall() > device.PowerDownHours)
            {
                return true;
            }
            return false;
        }
    }
}
