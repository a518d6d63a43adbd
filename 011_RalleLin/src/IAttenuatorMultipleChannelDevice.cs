using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Describes the public accessible functions of a device with multiple attenuator channels.
    /// </summary>
    public interface IAttenuatorMultipleChannelDevice : IAttenuatorDevice
    {
        /// <summary>
        /// Setup the attenuator channels.
        /// </summary>
        IChannelWithAttenuator[] AttenuatorChannels { get;}

    }

}
