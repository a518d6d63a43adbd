/*
 * Spectrum channel with a signal offset: a change event, the current offset setting and the offset
 * used in the last measurement.
 */
using RalleLin;
using RalleLin.Devices;
using System;

namespace RalleLin
{
    public interface ISignalOffsetChannel: ISpectrumChannel, IChannel
    {
        event EventHandler OnChangeSignalOffset;

        ChannelSignalOffset SignalOffset { get; }

        uint LastMeasurementSignalOffset { get; }
    }
}
