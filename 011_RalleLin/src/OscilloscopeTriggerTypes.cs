/*
 * Oscilloscope trigger types: None, the zero default, or an external trigger.
 */
namespace RalleLin
{
    public enum OscilloscopeTriggerTypes
    {
        None = 0,
        External = 1
    }
}
