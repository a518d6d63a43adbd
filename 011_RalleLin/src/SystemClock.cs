using System;

namespace RalleLin
{
    /// <summary>
    /// This class implements an IClock by using the DateTime.Now function from .NET,
    /// which will return the time of the currently running system (i.e. the PC this
    /// code is being executed on).
    /// </summary>
    public class SystemClock : IClock
    {
        /// <summary>
        /// Returns the current time.
        /// </summary>
        /// <returns>The current time.</returns>
        public DateTime Now()
        {
            // Local time, so values can jump at daylight saving changes; use UtcNow where
            // differences must stay monotonic.
            return DateTime.Now;
        }
    }
}
