/*
 * Actions for a save interval: Discard, the zero default, or Average.
 */
namespace RalleLin
{
    public enum SaveIntervalAction
    {
        Discard = 0,
        Average = 1
    }
}
