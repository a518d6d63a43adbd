/*
 * Exposes a channel's signal offset, its DC signal and whether that reading is current.
 */
namespace RalleLin
{
    public interface ChannelSignalOffset
    {
        int CurrentSignalOffset { get; set; }
        double CurrentDCSignal { get; }
        bool DCSignalIsUpToDate { get; }
    }
}
