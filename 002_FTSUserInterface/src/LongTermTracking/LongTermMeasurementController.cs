/*
 * Turns the timing of a long-term test into display strings: the elapsed time, the elapsed time
 * "out of" a duration limit, and the update interval. Each formatting call fetches the timing from
 * the experiment again, so the text reflects the latest values. FormatTimeSpan reduces any
 * duration to its two most significant units. IsRunning and StreamDirectory accept a null
 * experiment, while the formatting methods require one to be set.
 */
using System;

namespace FTSUserInterface.LongTermTracking
{
    public class LongTermMeasurementController
    {
        public bool IsRunning
        {
            get
            {
                return m_experiment != null && m_experiment.Running;
            }
        }

        public LongTermMeasurementController(RalleLin.LongTermTracking.ILongTermTest experiment)
        {
            m_experiment = experiment;
        }

        public string FormatMeasurementTime()
        {
            RalleLin.LongTermTracking.ILongTermTestTiming timingInfo = m_experiment.GetMeasurementTiming();
            string measurementTime = FormatMeasurementTimeSoFar();
            // A limit of zero or less means no limit, so only the elapsed time is returned.
            // Otherwise the minutes are split into hours and whole minutes: 150.5 gives hours 2
            // and minutes (int)30.5 = 30, so fractions of a minute are dropped.
            if (timingInfo.DurationLimit_minutes > 0)
            {
                int hours   = (int)(timingInfo.DurationLimit_minutes / 60);
                int minutes = (int)(timingInfo.DurationLimit_minutes - 60.0 * hours);

                TimeSpan timeSpan = new TimeSpan(hours, minutes, 0);

                return measurementTime + " out of " + FormatTimeSpan(timeSpan) + ".";
            }
            else
            {
                return measurementTime;
            }
        }

        public string FormatUpdateInterval()
        {
            RalleLin.LongTermTracking.ILongTermTestTiming timingInfo = m_experiment.GetMeasurementTiming();
            // A non-positive interval yields null rather than text. The value is cast to int, so
            // 250.9 ms is shown as 250.
            if (timingInfo.UpdateInterval_ms > 0)
            {
                return string.Format("Update Interval: {0:D} ms", (int)timingInfo.UpdateInterval_ms );
            }
            else
            {
                return null;
            }
        }

        public string StreamDirectory
        {
            get
            {
                return m_experiment != null ? m_experiment.StreamDirectory : null;
            }
        }

        private string FormatMeasurementTimeSoFar()
        {
            return FormatTimeSpan(m_experiment.GetMeasurementTiming().GetMeasurementDuration());
        }

        /// <summary>
        /// Only the two leading units are kept. For example 1 day 3 h 20 min gives "1 days 3
        /// hours", 5 min 0 s gives "5 minutes", and 42 s gives "42 seconds". Plural unit words are
        /// used even for 1.
        /// </summary>
        private static string FormatTimeSpan(TimeSpan measurementTime)
        {
            if (measurementTime.Days > 0)
            {
                return string.Format("{0:D} days {1:D} hours", measurementTime.Days, measurementTime.Hours);
            }
            else if (measurementTime.Hours > 0)
            {
                return string.Format("{0:D} hours {1:D} minutes", measurementTime.Hours, measurementTime.Minutes);
            }
            else if (measurementTime.Minutes > 0)
            {
                if (measurementTime.Seconds > 0)
                {
                    return string.Format("{0:D} minutes {1:D} seconds", measurementTime.Minutes, measurementTime.Seconds);
                }
                else
                {
                    return string.Format("{0:D} minutes", measurementTime.Minutes);
                }
            }
            else
            {
                return string.Format("{0:D} seconds", measurementTime.Seconds);
            }
        }

        /// <summary>
        /// Shared with derived classes and read by every member here, so it is fixed at
        /// construction.
        /// </summary>
        protected RalleLin.LongTermTracking.ILongTermTest m_experiment;
    }
}
