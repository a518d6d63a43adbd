/*
 * Trigger edge choices for oscilloscope sampling; None is zero, the default value.
 */
namespace RalleLin
{
    public enum OscilloscopeTriggerEdges
    {
        None = 0,
        RisingEdge = 1,
        FallingEdge = 2
    }
}
