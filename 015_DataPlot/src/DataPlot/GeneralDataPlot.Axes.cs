using System;
using System.Drawing;

namespace DataPlot
{
    public abstract partial class GeneralDataPlot
    {
        /// <summary>
        /// The full data range of the graph as a rectangle, built like get_ZoomArea: Y is the
        /// minimum of the vertical axis, and the height is its maximum minus its minimum.
        /// </summary>
        public virtual RectangleF get_FullDisplayArea(RalleLin.PlotAxis axis)
        {
            LinePlot.VerticalAxis verticalAxis = (LinePlot.VerticalAxis)(int)axis;
            double minY = m_graph.get_FullPlotMinY(verticalAxis);
            float height = (float)(m_graph.get_FullPlotMaxY(verticalAxis) - minY);
            float width = (float)(m_graph.FullPlotMaxX - m_graph.FullPlotMinX);
            RectangleF result = new RectangleF((float)m_graph.FullPlotMinX, (float)minY, width, height);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// A vertical axis is locked for accidental rescaling when the graph does not let it zoom.
        /// </summary>
        public bool get_LockedY(RalleLin.PlotAxis axis)
        {
            bool result = !m_graph.get_Zoomable_Y((LinePlot.VerticalAxis)(int)axis);
            GC.KeepAlive(this);
            return result;
        }

        public void set_LockedY(RalleLin.PlotAxis axis, bool Value)
        {
            m_graph.set_Zoomable_Y((LinePlot.VerticalAxis)(int)axis, !Value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The lowest minimum that autoscaling gives the vertical axis.
        /// </summary>
        public void set_DefaultMinY(RalleLin.PlotAxis axis, double Value)
        {
            m_graph[(LinePlot.VerticalAxis)(int)axis] = Value;
            GC.KeepAlive(this);
        }
    }
}
