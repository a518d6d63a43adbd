/*
 * Extends a display range with two flags that switch its minimum and maximum limits on.
 */
namespace DataPlot
{
    public class DisplayRangeLimit : DisplayRange
    {
        public bool isMinLimitOn, isMaxLimitOn;
    }
}
