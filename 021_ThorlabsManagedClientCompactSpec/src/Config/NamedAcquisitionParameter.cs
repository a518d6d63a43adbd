/*
 * Tracks one named acquisition setting as a pending selection kept within fixed limits, to be
 * compared with the value a device reports. A caller stores a wanted value with SetSelection,
 * polls CheckSelection with the device value to learn whether and what to apply, and records the
 * device value with ApplyCurrent. A lock keeps the selection and its changed flag consistent
 * between these calls.
 */
namespace Thorlabs.ManagedClient.CompactSpectrograph.Config
{
    public sealed class NamedAcquisitionParameter
    {
        public enum SupportedParameter
        {
            Exposure,
            Gain,
            Offset,
            Shutter,
            Temperature,
            TriggerIn,
            TriggerInSlope,
            TriggerOut,
            AutoSavewMode,
            TriggerInAveNoWait,
            HardwareAverage,
            StatusLED,
            ForceDisconnect,
        }

        public SupportedParameter Name { get; private set; }

        public float Default { get; private set; }

        private float _select;

        public float Selection
        {
            get => _select;
        }

        private bool _selectChanged;

        public bool SelectionChanged
        {
            get => _selectChanged;
        }

        private readonly float _minLimit;

        public float MinLimit
        {
            get => _minLimit;
        }

        private readonly float _maxLimit;

        public float MaxLimit
        {
            get => _maxLimit;
        }

        private readonly object _selectLock = new object();

        public NamedAcquisitionParameter(SupportedParameter name, float defaultValue, float min, float max)
        {
            Name = name;
            Default = defaultValue;
            _select = defaultValue;
            _minLimit = min;
            _maxLimit = max;
        }

        /// <summary>
        /// Accepts only values inside the inclusive range: with limits 0 and 10, 10 is stored and
        /// true returned, while 10.5 leaves the selection unchanged and returns false.
        /// </summary>
        public bool SetSelection(float select)
        {
            var result = false;
            if (select >= _minLimit && select <= _maxLimit)
            {
                lock (_selectLock)
                {
                    _select = select;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Hands out the stored selection and sets SelectionChanged to whether it differs from
        /// current; the comparison is exact float equality, so even a last-digit difference counts
        /// as a change.
        /// </summary>
        public bool CheckSelection(float current, out float apply)
        {
            lock (_selectLock)
            {
                apply = _select;
                _selectChanged = !(current == apply);
            }

            return !(current == apply);
        }

        /// <summary>
        /// Overwrites the selection with current without checking the limits, so a device value
        /// outside MinLimit and MaxLimit is kept as is, and clears SelectionChanged.
        /// </summary>
        public void ApplyCurrent(float current)
        {
            lock (_selectLock)
            {
                _select = current;
                _selectChanged = false;
            }
        }
    }
}
