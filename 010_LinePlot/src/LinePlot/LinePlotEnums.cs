/*
 * Shared enums for the plot: which Y axis data uses, how X data is given, drag and resize modes,
 * and bar orientation.
 */
namespace LinePlot
{
    public enum VerticalAxis
    {
        Primary,
        Secondary
    }

    public enum XAxisDataFormat
    {
        Index,
        Array,
        MinMax
    }

    public enum DragDirection
    {
        VerticalMove,
        HorizontalMove,
        MoveAny,
        VerticalResize,
        HorizontalResize
    }

    public enum BarDirection
    {
        BAR_HORIZONTAL,
        BAR_VERTICAL
    }
}
