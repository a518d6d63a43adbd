/*
 * Carries the progress of a device operation: a percentage, estimated remaining minutes and
 * seconds, a description, and a start time with an expected overall duration. When an overall
 * duration is set, UpdateProgress derives the remaining time from a supplied clock value and turns
 * it into a percentage. UpdateOverallETAandProgress replaces the duration and recalculates against
 * the current time. GetProgressString formats the percentage and remaining time for display.
 */
using System;

namespace Thorlabs.SharedUtils.TraceLog
{
    public class ProgressEventArgs : EventArgs
    {
        readonly DateTime _start;
        TimeSpan _overall;
        string _description = string.Empty;

        public string DeviceId { get; private set; }
        public string Description
        {
            get { return _description; }
        }

        uint _progress;
        public uint Progress
        {
            get { return _progress; }
            set
            {
                // Only larger values are accepted unless the stored value is above 100, so
                // progress never moves backwards within range. Example: 40 then 30 leaves 40,
                // while 120 then 30 gives 30.
                if (_progress < value || _progress > 100)
                {
                    _progress = value;
                }
            }
        }

        public DateTime Started
        {
            get { return _start; }
        }

        public DateTime EstimatedFinish
        {
            get { return _start + _overall; }
        }

        public TimeSpan Overall
        {
            get { return _overall; }
        }

        //DO NOT USE for calculation
        public uint EtaMinutes { get; set; }

        //DO NOT USE for calculation
        public uint EtaSeconds { get; set; }

        #region Constructors

        public ProgressEventArgs(string deviceId)
        {
            DeviceId = deviceId ?? string.Empty;
            Progress = 0;
            _overall = TimeSpan.Zero;
            _start = DateTime.Now;
        }

        public ProgressEventArgs(string deviceId, TimeSpan eta) : this(deviceId, eta, DateTime.Now) { }

        public ProgressEventArgs(string deviceId, TimeSpan eta, DateTime start)
        {
            DeviceId = deviceId ?? string.Empty;
            Progress = 0;
            _overall = eta;
            _start = start;
            // Minutes and seconds come from the components of eta, not from its total length.
            UpdateMinutesSeconds(eta);
        }

        public ProgressEventArgs(string deviceId, uint percentage, uint minutes, uint seconds)
        {
            DeviceId = deviceId ?? string.Empty;
            // Through the setter any percentage above zero is taken, since the stored value starts
            // at zero.
            Progress = percentage;
            EtaMinutes = minutes;
            EtaSeconds = seconds;
            _overall = TimeSpan.Zero;
            _start = DateTime.Now;
        }

        #endregion

        #region Methods

        #region UpdateDescription

        public void UpdateDescription(string description)
        {
            // A null or empty description clears the stored one.
            if (string.IsNullOrEmpty(description))
            {
                _description = string.Empty;
                return;
            }

            if (!(_description.Equals(description)))
            {
                _description = description;
            }
        }

        #endregion

        #region UpdateETA Methods

        public bool UpdateProgress(DateTime current, string description)
        {
            UpdateDescription(description);
            return UpdateProgress(current);
        }

        public bool UpdateProgress(DateTime current)
        {
            if (_overall != TimeSpan.Zero)
            {
                // Remaining time is the overall duration minus the time elapsed. Example: 10 min
                // overall, started 12:00, current 12:04, so eta is 6 min.
                TimeSpan eta = _overall - (current - _start);
                return UpdateETAandProgress(eta);
            }
            else
            {
                return false;
            }
        }

        public bool UpdateOverallETAandProgress(TimeSpan overall, string description)
        {
            UpdateDescription(description);
            return UpdateOverallETAandProgress(overall);
        }

        public bool UpdateOverallETAandProgress(TimeSpan overall)
        {
            // A zero or unchanged duration is ignored and returns false.
            if (overall != TimeSpan.Zero && _overall != overall)
            {
                _overall = overall;
                return UpdateProgress(DateTime.Now);
            }

            return false;
        }

        private bool UpdateETAandProgress(TimeSpan eta)
        {
            UpdateMinutesSeconds(eta);
            if (_overall != TimeSpan.Zero)
            {
                // Example: 10 min overall with 6 min remaining gives 4 min ready, a ratio of 0.4
                // and progress 40. Past the end eta is negative and progress exceeds 100. The
                // result still goes through the setter, so a smaller value is dropped.
                TimeSpan ready = _overall - eta;
                double progress = ready.TotalMilliseconds / _overall.TotalMilliseconds;
                Progress = (uint)Math.Round(Math.Abs(progress * 100));
                return true;
            }

            return false;
        }

        void UpdateMinutesSeconds(TimeSpan eta)
        {
            // Minutes and Seconds are TimeSpan components, so hours are ignored: 1 h 5 min gives 5
            // minutes. Negative components are made positive: -2 min 30 s gives 2 and 30.
            int calcValue = eta.Minutes;
            EtaMinutes = (uint)(calcValue < 0 ? calcValue * (-1) : calcValue);
            calcValue = eta.Seconds;
            EtaSeconds = (uint)(calcValue < 0 ? calcValue * (-1) : calcValue);
        }

        #endregion

        #region GetProgressString

        public string GetProgressString(uint maxLimit_m = 10)
        {
            // A percentage above 100 is left out of the text.
            string progress = Progress > 100 ? string.Empty : $"{Progress:D}%";
            // With no remaining time only the percentage is returned, for example "40%".
            if (EtaMinutes == 0 && EtaSeconds == 0) { return progress; }

            string eta;
            if (EtaMinutes < maxLimit_m)
            {
                // Seconds are shown only below 60, so a directly set EtaSeconds of 60 or more
                // drops them. Example: "4 m 05 s".
                eta = EtaSeconds < 60 ? $"{EtaMinutes:D} m {EtaSeconds:D2} s" : $"{EtaMinutes:D} m";
            }
            else
            {
                // At or above the limit the minutes are capped, for example "10+ m".
                eta = $"{maxLimit_m:D}+ m";
            }

            // Example: "40%, 4 m 05 s remaining".
            return string.IsNullOrEmpty(progress) ? $"{eta} remaining" : $"{progress}, {eta} remaining";
        }

        #endregion

        #endregion
    }
}
