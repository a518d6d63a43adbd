/*
 * Default write channel values; the two entries map to 0 and 6.
 */
namespace RalleLin
{
    public enum DefaultWriteChannel
    {
        SingleChannelDevice = 0,
        OSA30X = 6
    }
}
