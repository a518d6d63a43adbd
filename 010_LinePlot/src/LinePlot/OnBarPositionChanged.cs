/*
 * Callback signature carrying a bar number, used by IBarCollection's BarPositionChange event.
 */
namespace LinePlot
{
    public delegate void OnBarPositionChanged(int barNum);
}
