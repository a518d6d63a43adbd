/*
 * Declares a getter and setter pair for a zoom rectangle on each plot axis.
 */
using System.Drawing;
using RalleLin;

namespace DataPlot
{
    public interface IZoomableControl
    {
        RectangleF get_ZoomArea(PlotAxis axis);
        void set_ZoomArea(PlotAxis axis, RectangleF Value);
    }
}
