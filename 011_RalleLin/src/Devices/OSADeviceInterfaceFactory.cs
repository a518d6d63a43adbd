/*
 * Creates a new LibDeviceInterface for the given spectrometer index on every call. It returns that
 * interface, its device acquisition settings, or the settings of one channel. Nothing is cached,
 * and the members are virtual so a subclass can return other objects.
 */
using SelteTia;

namespace RalleLin.Devices
{
    internal class OSADeviceInterfaceFactory
    {
        /// <summary>
        /// Helper function to generate IDeviceInterface when both the IDeviceInterface and OSA classes are needed
        /// </summary>
        public virtual IDeviceInterface GetDeviceInterface(uint spectrometerIndex)
        {
            return new LibDeviceInterface(spectrometerIndex);
        }

        public virtual IDeviceAcquisitionSettings GetDeviceAcquisitionSettings(uint spectrometerIndex)
        {
            return new LibDeviceInterface(spectrometerIndex).AcquisitionSettings;
        }

        public virtual IChannelAcquisitionSettings GetChannelAcquisitionSettings(uint spectrometerIndex, ushort channelIndex)
        {
            return new LibDeviceInterface(spectrometerIndex).ChannelInterfaces[channelIndex].AcquisitionSettings;
        }
    }
}
