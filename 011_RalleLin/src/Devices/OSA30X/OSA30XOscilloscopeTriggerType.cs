using SelteTia;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Communicates the trigger type used in the oscilloscope.
    /// </summary>
    internal class OSA30XOscilloscopeTriggerType : OSAOscilloscopeTriggerType
    {
        public static readonly string None = "None";
        public static readonly string External = "External";

        /// <summary>
        /// Default constructor which instantiates the values which can be used by the OSA30X
        /// spectrometers.
        /// </summary>
        public OSA30XOscilloscopeTriggerType(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
            : base(deviceInterface, owner, channelIndex)
        {
            // Value 0 means no trigger and value 1 means an external trigger; MaximumValue relies
            // on this numbering.
            SingleDeviceMode mode0 = new SingleDeviceMode(this, OSA30XOscilloscopeTriggerType.None, 0);
            SingleDeviceMode mode1 = new SingleDeviceMode(this, OSA30XOscilloscopeTriggerType.External, 1);

            m_modes.Add(mode0);
            m_modes.Add(mode1);
        }

        /// <summary>
        /// Determines the highest supported mode value.
        /// </summary>
        /// <returns>The highest supported mode value, in this case 1.</returns>
        public override int MaximumValue()
        {
            // This must equal the largest registered mode value.
            return 1;
        }
    }
}
