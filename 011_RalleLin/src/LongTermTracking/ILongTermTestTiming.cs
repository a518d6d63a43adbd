/*
 * Timing of a long-term test: the update interval in milliseconds, a duration limit in minutes,
 * and the measurement duration.
 */
using System;

namespace RalleLin.LongTermTracking
{
    public interface ILongTermTestTiming
    {
        /// <summary>
        /// Unit: millisecond
        /// </summary>
        double UpdateInterval_ms { get; }
        double DurationLimit_minutes { get; }
        TimeSpan GetMeasurementDuration();
    }
}
