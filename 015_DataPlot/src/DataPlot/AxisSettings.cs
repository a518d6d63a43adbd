/*
 * Holds one axis's full and zoom ranges, zoom limits, auto-zoom flag and tick marks. A new
 * instance starts with auto-zoom on and freshly built range, limit and tick members.
 */
namespace DataPlot
{
    public class AxisSettings
    {
        public DisplayRange fullRange;
        public DisplayRange zoomRange;
        public DisplayRangeLimit zoomRangeLimit;
        public bool autoZoom;
        public TickMarks tickMarks;

        public AxisSettings()
        {
            fullRange = new DisplayRange();
            zoomRange = new DisplayRange();
            zoomRangeLimit = new DisplayRangeLimit();
            autoZoom = true;
            tickMarks = new TickMarks();
        }

        public AxisSettings Clone()
        {
            // Copies each value one member at a time into the members that the new instance's
            // constructor created, so the copy's ranges, limits and ticks stay separate from this
            // one's.
            AxisSettings result = new AxisSettings();

            result.fullRange.min = fullRange.min;
            result.fullRange.max = fullRange.max;
            result.zoomRange.min = zoomRange.min;
            result.zoomRange.max = zoomRange.max;
            result.tickMarks.on = tickMarks.on;
            result.tickMarks.number = tickMarks.number;
            result.zoomRangeLimit.isMinLimitOn = zoomRangeLimit.isMinLimitOn;
            result.zoomRangeLimit.isMaxLimitOn = zoomRangeLimit.isMaxLimitOn;
            result.zoomRangeLimit.min = zoomRangeLimit.min;
            result.zoomRangeLimit.max = zoomRangeLimit.max;
            result.autoZoom = autoZoom;

            return (result);
        }
    }
}
