using SelteTia;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Implements the discrete selectable mode to select the resolution mode of the instrument.
    /// </summary>
    internal class Redstone30XResolutionMode : OSAResolutionMode
    {
        /// <summary>
        /// The string used to represent a low resolution mode.
        /// </summary>
        public static readonly string LowResolutionMode = "Low Resolution";

        /// <summary>
        /// The string used to represent a medium low resolution mode.
        /// </summary>
        public static readonly string MediumLowResolutionMode = "Medium Low Resolution";

        /// <summary>
        /// The string used to represent a medium high resolution mode.
        /// </summary>
        public static readonly string MediumHighResolutionMode = "Medium High Resolution";

        /// <summary>
        /// The string used to represent a high resolution mode.
        /// </summary>
        public static readonly string HighResolutionMode = "High Resolution";

        public Redstone30XResolutionMode(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
            : base(deviceInterface, owner, channelIndex)
        {
            // List position and mode value coincide (0 to 3), which the view model relies on when
            // it clamps a value to Count - 1.
            SingleDeviceMode mode0 = new SingleDeviceMode(this, LowResolutionMode, 0);
            SingleDeviceMode mode1 = new SingleDeviceMode(this, MediumLowResolutionMode, 1);
            SingleDeviceMode mode2 = new SingleDeviceMode(this, MediumHighResolutionMode, 2);
            SingleDeviceMode mode3 = new SingleDeviceMode(this, HighResolutionMode, 3);

            m_modes.Add(mode0);
            m_modes.Add(mode1);
            m_modes.Add(mode2);
            m_modes.Add(mode3);
        }

        /// <summary>
        /// Returns the maximum value that can be set.
        /// </summary>
        /// <returns>The maximum value that can be set, in this case 3.</returns>
        public override int MaximumValue()
        {
            // This must stay equal to the value of the highest mode added above.
            return 3;
        }
    }
}
