using System;
using SelteTia;
using RalleLin;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Implements the discrete selectable mode to select the sensitivity mode of the instrument.
    /// </summary>
    internal class Redstone30XSensitivityMode : OSASensitivityMode
    {
        /// <summary>
        /// The string used to represent a low sensitivity with high sample rate.
        /// </summary>
        public static readonly string OPDSpeedHSamplingM = "Low Sensitivity";

        /// <summary>
        /// The string used to represent a medium sensitivity with medium sample rate.
        /// </summary>
        public static readonly string OPDSpeedMSamplingM = "Medium Sensitivity";

        /// <summary>
        /// The string used to represent a high sensitivity with low, but medium, sample rate.
        /// </summary>
        public static readonly string OPDSpeedLSamplingM = "High Sensitivity";

        /// <summary>
        /// The string used to represent a high sensitivity with very low sample rate.
        /// </summary>
        public static readonly string OPDSpeedLSamplingVL = "High Sensitivity";

        public Redstone30XSensitivityMode(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
            : base(deviceInterface, owner, channelIndex)
        {
            // These values are device codes, not list positions: 2, 7, 14 and 12. The two
            // high-sensitivity entries share one label, and ListAll hides one of them depending on
            // the resolution.
            SingleDeviceMode mode0 = new SingleDeviceMode(this, Redstone30XSensitivityMode.OPDSpeedHSamplingM, 2);
            SingleDeviceMode mode1 = new SingleDeviceMode(this, Redstone30XSensitivityMode.OPDSpeedMSamplingM, 7);
            SingleDeviceMode mode2 = new SingleDeviceMode(this, Redstone30XSensitivityMode.OPDSpeedLSamplingVL, 14);
            SingleDeviceMode mode3 = new SingleDeviceMode(this, Redstone30XSensitivityMode.OPDSpeedLSamplingM, 12);

            m_modes.Add(mode0);
            m_modes.Add(mode1);
            m_modes.Add(mode2);
            m_modes.Add(mode3);
        }

        /// <summary>
        /// Returns the maximum value that can be set is the max number of items.
        /// </summary>
        /// <returns>The maximum value that can be set is the max number of items.</returns>
        public override int MaximumValue()
        {
            // The largest device code is 14, not the count of modes.
            return 14;
        }

        private static bool IsNotHighSensMediumSamplerate(SingleDeviceMode mode)
        {
            return !(mode.value == 12);
        }

        private static bool IsNotHighSensLowSamplerate(SingleDeviceMode mode)
        {
            return !(mode.value == 14);
        }

        public override SingleDeviceMode[] ListAll()
        {
            SingleDeviceMode[] deviceModes = this.m_modes.ToArray();

            // At resolution mode 3 the code-12 entry is removed, and otherwise the code-14 entry,
            // so the list never shows both identically labelled high-sensitivity entries.
            if (_deviceInterface.GetCurrentResolutionMode() == 3)
            {
                deviceModes = Array.FindAll(deviceModes, IsNotHighSensMediumSamplerate);
            }
            else
            {
                deviceModes = Array.FindAll(deviceModes, IsNotHighSensLowSamplerate);
            }

            return deviceModes;
        }

        // returns the current selected mode
        public override SingleDeviceMode Current
        {
            get
            {
                int currentValue = this.CurrentValue();
                // Modes are matched by device code rather than by index, because the codes are
                // sparse.
                foreach (SingleDeviceMode mode in this.m_modes)
                {
                    if (mode.value == currentValue)
                    {
                        return mode;
                    }
                }
                // An unknown code falls back to the first mode (code 2) rather than returning
                // null.
                return this.m_modes[0];
            }
        }
    }
}
