/*
 * An input argument and real-time option that can also copy data from a source trace.
 */
namespace RalleLin.TraceMath
{
    public interface ITraceMathArgument : ITraceMathInputArgument, IRealTimeOption
    {
        ITraceData CopyDataFromTrace(ITraceData source);
    }
}
