/*
 * Decides whether a new sample timestamp should be accepted. It rejects timestamps that come too
 * soon after the last accepted one, and throws TimeOutException once the time since the first
 * accepted one reaches a duration limit. The two limits can be read from a master instance, but
 * the first and last accepted timestamps are kept per instance. ClearData resets them, so the next
 * call to ShouldUpdateNow starts a new measurement.
 */
namespace RalleLin.LongTermTracking
{
    using System;

    public class LongTermTimingManager : ILongTermTestTiming
    {
        /// <summary>
        /// When set, both limit getters read from this instance; values given to this instance's
        /// setters are stored but not used.
        /// </summary>
        LongTermTimingManager _master;
        double _updateLimit_ms;
        double _durationLimit_minutes;

        TimeSpan _measurementDuration;
        DateTime? _firstUpdateTimeStamp;
        DateTime? _lastUpdateTimeStamp;

        public LongTermTimingManager()
        {
            // A value of zero switches off both the interval check and the duration limit.
            _updateLimit_ms = 0;
            _durationLimit_minutes = 0;
        }

        public void SetMaster(LongTermTimingManager parent)
        {
            _master = parent;
        }

        public double UpdateInterval_ms
        {
            get
            {
                if (_master != null)
                    return _master.UpdateInterval_ms;
                else
                    return _updateLimit_ms;
            }
            set
            {
                _updateLimit_ms = value;
            }
        }

        public double DurationLimit_minutes
        {
            get
            {
                if (_master != null)
                    return _master.DurationLimit_minutes;
                else
                    return _durationLimit_minutes;
            }
            set
            {
                _durationLimit_minutes = value;
            }
        }

        public virtual TimeSpan GetMeasurementDuration()
        {
            return _measurementDuration;
        }

        public void ClearData()
        {
            _firstUpdateTimeStamp = null;
            _lastUpdateTimeStamp = null;
            _measurementDuration = TimeSpan.Zero;
        }

        /// <summary>
        /// The first call after construction or ClearData records the timestamp and returns true. A
        /// timestamp equal to the last accepted one is rejected. With a 1000 ms interval and the
        /// last stamp accepted at t, a stamp at t+600 ms is rejected and one at t+1000 ms is
        /// accepted; Math.Abs applies the same gap to earlier timestamps.
        /// </summary>
        public bool ShouldUpdateNow(DateTime newTimeStamp)
        {
            if (_firstUpdateTimeStamp == null)
            {
                _firstUpdateTimeStamp = new DateTime(newTimeStamp.Ticks);
                _lastUpdateTimeStamp = new DateTime(newTimeStamp.Ticks);
                return true;
            }
            if (_lastUpdateTimeStamp.Equals(newTimeStamp))
            {
                return false;
            }
            if (UpdateInterval_ms > 0)
            {
                if (Math.Abs(_lastUpdateTimeStamp.Value.Subtract(newTimeStamp).TotalMilliseconds) < UpdateInterval_ms)
                {
                    return false;
                }
            }

            // The duration is stored before the limit check, so after a TimeOutException
            // GetMeasurementDuration reports the span that reached the limit.
            _measurementDuration = newTimeStamp.Subtract(_firstUpdateTimeStamp.Value);
            if (DurationLimit_minutes > 0 && Math.Abs(_measurementDuration.TotalMinutes) >= DurationLimit_minutes)
            {
                throw new TimeOutException();
            }

            // Only accepted timestamps move the reference point for the next interval check.
            _lastUpdateTimeStamp = new DateTime(newTimeStamp.Ticks);
            return true;
        }
    }
}
