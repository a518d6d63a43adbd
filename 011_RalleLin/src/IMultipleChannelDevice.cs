/*
 * Exposes a device's channels three ways: channel objects, a channel count and a list of channel
 * indices.
 */
using System.Collections.Generic;

namespace RalleLin
{
    public interface IMultipleChannelDevice
    {
        OSAChannel[] OSAChannels { get; }

        ushort NumberOfChannels { get; }

        List<ushort> IndicesOfChannels { get; }
    }
}
