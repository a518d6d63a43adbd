/*
 * Specializes the generic OSA channel gain for the OSA20X family and adds no behavior of its own.
 */
using SelteTia;
using RalleLin.Devices.OSAGeneric;

namespace RalleLin.Devices.OSA20X
{
    public class ChannelGainOSA20X : ChannelGainOSAGeneric
    {
        public ChannelGainOSA20X(IChannelInterface channelInterface, IOSAChannelProperties channelProperties) : base(channelInterface, channelProperties) { }
    }
}
