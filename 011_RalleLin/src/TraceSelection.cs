/*
 * Which traces an operation covers: only this trace, all but this trace, or all traces.
 */
namespace RalleLin
{
    public enum TraceSelection
    {
        OnlyThisTrace = 0,
        AllButThisTrace = 1,
        AllTraces = 2
    }
}
