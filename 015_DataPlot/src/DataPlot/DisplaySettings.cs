/*
 * Keeps one AxisSettings per plot axis (Bottom, Left, Right) in a three-slot array indexed by the
 * enum value. Both constructors allocate the array first. The default constructor then writes the
 * defaults, while the copy constructor replaces each slot with a Clone of the source's, so later
 * edits to either object don't reach the other. The indexer is the only public way to reach an
 * axis.
 */
using System;

namespace DataPlot
{
    public class DisplaySettings
    {
        private AxisSettings[] m_axisSettings;
        

        public DisplaySettings(DisplaySettings rhs)
        {
            // The three fresh entries made here are overwritten by the clones below, and rhs must
            // not be null.
            AllocateTheArrays();
            m_axisSettings[(int)RalleLin.PlotAxis.Bottom] = rhs.m_axisSettings[(int)RalleLin.PlotAxis.Bottom].Clone();
            m_axisSettings[(int)RalleLin.PlotAxis.Left] = rhs.m_axisSettings[(int)RalleLin.PlotAxis.Left].Clone();
            m_axisSettings[(int)RalleLin.PlotAxis.Right] = rhs.m_axisSettings[(int)RalleLin.PlotAxis.Right].Clone();
        }

        public DisplaySettings()
        {
            AllocateTheArrays();
            SetToDefault();
        }

        public void SetToDefault()
        {
            AxisSettings temp;
            DisplayRange range;

            // Z-Axis
            temp = this[RalleLin.PlotAxis.Right];
            // This is the Right axis, marked Z. Only its ranges and ticks are set, so its zoom
            // limits and autoZoom keep whatever the AxisSettings constructor gave them.
            range = temp.fullRange;
            range.min = 0.0;
            range.max = 10.0;
            range = temp.zoomRange;
            range.min = 0.0;
            range.max = 10.0;
            temp.tickMarks.on = false;
            temp.tickMarks.number = 1;

            // X-Axis
            temp = this[RalleLin.PlotAxis.Bottom];
            // Bottom (X) and Left (Y) get identical values: ranges 0 to 10, limit switches off
            // with bounds -99.9 to 99.9, auto-zoom on, and tick marks off with number 1.
            range = temp.fullRange;
            range.min = 0.0;
            range.max = 10.0;
            range = temp.zoomRange;
            range.min = 0.0;
            range.max = 10.0;
            temp.zoomRangeLimit.isMinLimitOn = false;
            temp.zoomRangeLimit.isMaxLimitOn = false;
            temp.zoomRangeLimit.min = -99.9F;
            temp.zoomRangeLimit.max = 99.9F;
            temp.autoZoom = true;
            temp.tickMarks.on = false;
            temp.tickMarks.number = 1;

            // Y-Axis
            temp = this[RalleLin.PlotAxis.Left];
            range = temp.fullRange;
            range.min = 0.0;
            range.max = 10.0;
            range = temp.zoomRange;
            range.min = 0.0;
            range.max = 10.0;
            temp.zoomRangeLimit.isMinLimitOn = false;
            temp.zoomRangeLimit.isMaxLimitOn = false;
            temp.zoomRangeLimit.min = -99.9F;
            temp.zoomRangeLimit.max = 99.9F;
            temp.autoZoom = true;
            temp.tickMarks.on = false;
            temp.tickMarks.number = 1;
        }

        public AxisSettings this[RalleLin.PlotAxis axis]
        {
            get
            {
                if (RalleLin.PlotAxis.Bottom == axis)
                {
                    return m_axisSettings[(int)RalleLin.PlotAxis.Bottom];
                }
                if (RalleLin.PlotAxis.Left == axis)
                {
                    return m_axisSettings[(int)RalleLin.PlotAxis.Left];
                }
                if (RalleLin.PlotAxis.Right == axis)
                {
                    return m_axisSettings[(int)RalleLin.PlotAxis.Right];
                }
                // Any value other than these three ends here with an ArgumentException.
                throw new System.ArgumentException("Invalid axis passed to DisplaySettings");
            }
        }

        private void AllocateTheArrays()
        {
            // The size of 3 means the three enum values must cast to 0, 1 and 2, or these stores
            // throw IndexOutOfRangeException.
            m_axisSettings = new AxisSettings[3];
            m_axisSettings[(int)RalleLin.PlotAxis.Bottom] = new AxisSettings();
            m_axisSettings[(int)RalleLin.PlotAxis.Left] = new AxisSettings();
            m_axisSettings[(int)RalleLin.PlotAxis.Right] = new AxisSettings();
        }
    }
}
