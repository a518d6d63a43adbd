/*
 * Plot axes: left, right, bottom, and a secondary x axis.
 */
namespace RalleLin
{
    public enum PlotAxis
    {
        Left = 0,
        Right = 1,
        Bottom = 2,
        SecondaryXAxis = 3
    }
}
