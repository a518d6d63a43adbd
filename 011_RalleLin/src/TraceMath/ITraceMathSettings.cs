/*
 * Gives operations the trace collection and view, the x-range extrapolation choice, and a flag to
 * ignore acquisition settings.
 */
namespace RalleLin.TraceMath
{
    public interface ITraceMathSettings
    {
        ITraceCollection Traces { get; }
        DisplayView View { get; }
        TraceMathExtrapolation XAxisRangeOption { get; set; }
        bool IgnoreAcquisitionSettings { get; set; }
    }
}
