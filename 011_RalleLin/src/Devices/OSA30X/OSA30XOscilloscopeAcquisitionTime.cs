using SelteTia;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Communicates the acquisition time used in the oscilloscope.
    /// </summary>
    internal class OSA30XOscilloscopeAcquisitionTime : OSAOscilloscopeAcquisitionTime
    {
        public static readonly string One = "1 ms";
        public static readonly string Ten = "10 ms";
        public static readonly string Hundred = "100 ms";
        public static readonly string Thousand = "1000 ms";

        /// <summary>
        /// Default constructor which instantiates the values which can be used by the OSA30X
        /// spectrometers.
        /// </summary>
        public OSA30XOscilloscopeAcquisitionTime(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
            : base(deviceInterface, owner, channelIndex)
        {
            // The mode values 0 to 3 are the indexes sent to the device, and MaximumValue must
            // stay equal to the last of them.
            SingleDeviceMode mode0 = new SingleDeviceMode(this, OSA30XOscilloscopeAcquisitionTime.One, 0);
            SingleDeviceMode mode1 = new SingleDeviceMode(this, OSA30XOscilloscopeAcquisitionTime.Ten, 1);
            SingleDeviceMode mode2 = new SingleDeviceMode(this, OSA30XOscilloscopeAcquisitionTime.Hundred, 2);
            SingleDeviceMode mode3 = new SingleDeviceMode(this, OSA30XOscilloscopeAcquisitionTime.Thousand, 3);

            // Modes are added in ascending value order, so a mode's list position equals its
            // value.
            m_modes.Add(mode0);
            m_modes.Add(mode1);
            m_modes.Add(mode2);
            m_modes.Add(mode3);
        }

        /// <summary>
        /// Determines the highest supported mode value.
        /// </summary>
        /// <returns>The highest supported mode value, in this case 3.</returns>
        public override int MaximumValue()
        {
            // This must match the largest value registered in the constructor.
            return 3;
        }
    }
}
