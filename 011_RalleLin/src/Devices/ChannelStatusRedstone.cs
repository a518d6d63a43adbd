/*
 * Adds a settled flag to the base channel status, read from the channel interface on every update.
 * It reports auto gain as Unknown when it is off and otherwise as Settled or NotSettled from that
 * flag.
 */
using System;
using SelteTia;

namespace RalleLin.Devices
{
    public class ChannelStatusRedstone : ChannelStatusOSA
    {
        public ChannelStatusRedstone(UInt16 channelIndex) : base(channelIndex)
        {
            // Starts as settled, so auto gain reports Settled until the first update.
            LastRawInterferogramIsSettled = true; 
        }

        public override AutomaticGainStatus AutoGainStatus
        {
            get
            {
                if (!IsAutoGain)
                    return AutomaticGainStatus.Unknown;
                else if (!LastRawInterferogramIsSettled)
                    return AutomaticGainStatus.NotSettled;
                else
                    return AutomaticGainStatus.Settled;
            }
        }

        public override void UpdateChannelStatus(IChannelInterface channelInterface)
        {
            base.UpdateChannelStatus(channelInterface);

            LastRawInterferogramIsSettled = channelInterface.IsLastRawInterferogramSettled();
        }
    }
}
