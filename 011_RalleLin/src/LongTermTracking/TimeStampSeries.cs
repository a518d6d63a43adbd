/*
 * Ordered list of sample timestamps, read by row index. Reads never go out of range. An index past
 * the end returns the last timestamp or its offset, and an empty series returns the current time
 * or zero seconds.
 */
namespace RalleLin.LongTermTracking
{
    using System;
    using System.Collections.Generic;

    public class TimeStampSeries
    {
        List<DateTime> _timeStamps;

        public TimeStampSeries()
        {
            Clear();
        }

        public void Clear()
        {
            // A new list replaces the old one; the constructor uses this method to create the
            // first list.
            _timeStamps = new List<DateTime>();
        }

        public void Append(DateTime newTimeStamp)
        {
            _timeStamps.Add(newTimeStamp);
        }

        /// <summary>
        /// With three stamps, index 5 returns the third one; with no stamps, the current time is
        /// returned.
        /// </summary>
        public DateTime TimeStamp(uint dataPoint)
        {
            if (_timeStamps.Count == 0)
            {
                return DateTime.Now;
            }
            else if ((uint)_timeStamps.Count <= dataPoint)
            {
                return _timeStamps[_timeStamps.Count - 1];
            }
            else
            {
                return _timeStamps[(int)dataPoint];
            }
        }

        /// <summary>
        /// Seconds since the first stamp. With stamps at t and t+2.5 s, row 1 gives 2.5, row 7 also
        /// gives 2.5, and row 0 gives 0.
        /// </summary>
        public double SecondsSinceStart(uint dataPoint)
        {
            if (_timeStamps.Count == 0 || dataPoint == 0)
            {
                return 0;
            }
            else if ((uint)_timeStamps.Count <= dataPoint)
            {
                return _timeStamps[_timeStamps.Count - 1].Subtract(_timeStamps[0]).TotalSeconds;
            }
            else
            {
                return _timeStamps[(int)dataPoint].Subtract(_timeStamps[0]).TotalSeconds;
            }
        }

        public DateTime StartTime
        {
            get
            {
                // An empty series reports the current time as its start.
                if (_timeStamps.Count == 0)
                    return DateTime.Now;
                return _timeStamps[0];
            }
        }

        public uint Length
        {
            get
            {
                return (uint)_timeStamps.Count;
            }
        }
    }
}
