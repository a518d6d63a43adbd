using SelteTia;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Implements the discrete selectable mode to select the sample rate in the oscilloscope.
    /// </summary>
    internal class OSA30XOscilloscopeSampleRate : OSAOscilloscopeSampleRate
    {
        /// <summary>
        /// The string used to denote a 1MS sample rate.
        /// </summary>
        public static readonly string One = "1 MS";

        /// <summary>
        /// The string used to denote a 2MS sample rate.
        /// </summary>
        public static readonly string Two = "2 MS";

        /// <summary>
        /// Default constructor which instantiates the values which can be used by the OSA30X
        /// spectrometers.
        /// </summary>
        public OSA30XOscilloscopeSampleRate(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
            : base(deviceInterface, owner, channelIndex)
        {
            // Values 0 and 1 are the device indexes for the two rates; MaximumValue depends on
            // them.
            SingleDeviceMode mode0 = new SingleDeviceMode(this, OSA30XOscilloscopeSampleRate.One, 0);
            SingleDeviceMode mode1 = new SingleDeviceMode(this, OSA30XOscilloscopeSampleRate.Two, 1);

            m_modes.Add(mode0);
            m_modes.Add(mode1);
        }

        /// <summary>
        /// Determines the highest supported mode value.
        /// </summary>
        /// <returns>The highest supported mode value, in this case 1.</returns>
        public override int MaximumValue()
        {
            // This must equal the value of the last mode added in the constructor.
            return 1;
        }
    }
}
