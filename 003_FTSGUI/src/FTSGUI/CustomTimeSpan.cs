/*
 * Wraps a TimeSpan and turns it into a short display label by testing zero, then hours, then
 * minutes, falling back to standard TimeSpan text.
 */
using System;

namespace FTSGUI
{
    class CustomTimeSpan
    {
        /// <summary>
        /// Set only by the constructor and never changed afterwards.
        /// </summary>
        private TimeSpan value;

        public CustomTimeSpan(TimeSpan span)
        {
            value = span;
        }

        public TimeSpan Value
        {
            get { return value; }
        }

        public string UserString
        {
            get
            {
                // Zero must be tested before the unit branches so it gets its own label.
                if (value.TotalSeconds == 0) return "Do not turn off";                
                if (value.TotalHours == 1)
                {
                    string s = value.ToString("%h") + " hour";
                    GC.KeepAlive(this);
                    return s;
                }
                if (value.TotalHours > 1)
                {
                    string s = value.ToString("%h") + " hours";
                    GC.KeepAlive(this);
                    return s;
                }
                // Reached only when TotalHours is below one; 30 minutes gives TotalHours 0.5 and
                // TotalMinutes 30, so "30 minutes".
                if (value.TotalMinutes == 1)
                {
                    string s = value.ToString("%m") + " minute";
                    GC.KeepAlive(this);
                    return s;
                }
                if (value.TotalMinutes > 1)
                {
                    string s = value.ToString("%m") + " minutes";
                    GC.KeepAlive(this);
                    return s;
                }
                else
                {
                    // Spans under a minute and negative spans land here; 30 seconds gives
                    // "00:00:30".
                    string s = value.ToString();
                    GC.KeepAlive(this);
                    return s;
                }
            }
        }
    }
}
