/*
 * Device-level signal offset and its change event for a device with one channel.
 */
using System;

namespace RalleLin
{
    public interface ISingleChannelSignalOffsetDevice : ISignalOffsetDevice
    {
        event EventHandler OnChangeSignalOffset;

        ChannelSignalOffset SignalOffset { get; }
    }
}
