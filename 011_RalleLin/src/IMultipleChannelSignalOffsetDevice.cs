/*
 * Extends the signal offset device contract with an array of signal offset channels.
 */
namespace RalleLin
{
    public interface IMultipleChannelSignalOffsetDevice: ISignalOffsetDevice
    {
        ISignalOffsetChannel[] SignalOffsetChannels { get; }
    }
}
