/*
 * Adds a settable integer channel index to a parameter monitor.
 */
namespace RalleLin.LongTermTracking
{
    public interface IParameterMonitorWithChannelIndex : IParameterMonitor
    {
        int ChannelIndex { get; set; }
    }
}
