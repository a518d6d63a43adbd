using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RalleLin;
using LinePlot;
using DataPlot.Data;

namespace DataPlot
{
    public unsafe partial class DataPlotControl
    {
        private List<FixedMarker> m_fixedMarkers = new List<FixedMarker>();

        /// <summary>
        /// Hands the traces of the shown view to the graph, then refreshes the legend, the axes
        /// and the sliders. A vertical axis whose automatic zoom is off keeps its stored zoom range
        /// instead of being rescaled, and so does one that the graph does not let zoom.
        /// </summary>
        public override void UpdateDisplay(bool bRescaleX, bool bRescaleY, bool bRescaleY2)
        {
            if (null == m_displayTrace)
            {
                GC.KeepAlive(this);
                return;
            }

            bRescaleY = CanRescale(PlotAxis.Left, bRescaleY);
            bRescaleY2 = CanRescale(PlotAxis.Right, bRescaleY2);

            DisplayView view = (null != m_settings) ? m_settings.DisplayView : DisplayView.Spectrum;
            ArrayDataForPlot arrays = m_displayTrace.GetDataForPlot_Arrays(view);
            CurveDataForPlot curves = m_displayTrace.GetDataForPlot_Curves(view);
            LinePlotControl graph = (LinePlotControl)m_graph;
            graph.RegisterCurves(curves.curves, curves.axis, curves.colors, curves.NumberOfTraces);
            graph.RegisterData(arrays.DisplayedData, bRescaleX, bRescaleY, bRescaleY2);
            int[] notShownTraces = m_displayTrace.NrOfNotShowTraces();
            if (null != notShownTraces)
            {
                graph.HideTraceNotShow(notShownTraces);
            }

            UpdateLegend();
            if (NoDataDisplayed())
            {
                m_graph.UpdateDisplay(true);
                GC.KeepAlive(this);
                return;
            }

            // Axes that are not rescaled are pinned to their stored zoom range.
            if (!(m_displaySettings[PlotAxis.Bottom].zoomRange.min >= m_displaySettings[PlotAxis.Bottom].zoomRange.max))
            {
                if (!bRescaleX)
                {
                    m_graph.SetBottomAxis(m_displaySettings[PlotAxis.Bottom].zoomRange.min, m_displaySettings[PlotAxis.Bottom].zoomRange.max, false);
                }
                if (!bRescaleY)
                {
                    m_graph.SetLeftAxis(m_displaySettings[PlotAxis.Left].zoomRange.min, m_displaySettings[PlotAxis.Left].zoomRange.max, false);
                }
                if (!bRescaleY2 && m_displaySettings[PlotAxis.Right].zoomRange.min < m_displaySettings[PlotAxis.Right].zoomRange.max)
                {
                    m_graph.SetRightAxis(m_displaySettings[PlotAxis.Right].zoomRange.min, m_displaySettings[PlotAxis.Right].zoomRange.max, false);
                }
            }

            UpdateXAxisUnit();
            UpdateLineMarkerValues();

            // The stored ranges are read back from the graph, so the next call starts from what
            // is shown.
            m_displaySettings[PlotAxis.Bottom].zoomRange.min = m_graph.MinX();
            m_displaySettings[PlotAxis.Bottom].zoomRange.max = m_graph.MaxX();
            m_displaySettings[PlotAxis.Bottom].fullRange.min = m_graph.FullPlotMinX;
            m_displaySettings[PlotAxis.Bottom].fullRange.max = m_graph.FullPlotMaxX;

            m_graph.UpdateDisplay(true);
            UpdateXSlider();
            UpdateYAxis();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Registers the legend entries of the shown traces with the graph. The legend is shown
        /// unless the legend option is Off or no trace is listed.
        /// </summary>
        public void UpdateLegend()
        {
            if (null == m_displayTrace || null == m_settings)
            {
                GC.KeepAlive(this);
                return;
            }
            LegendShowOption legendOption = m_settings.Graph.LegendOption;
            List<DisplayedLegendInfo> legends = m_displayTrace.GetDataForPlot_Legends(m_settings.UserExperienceLevel, m_settings.DisplayView, legendOption, m_showTraceLetterInLegend);
            m_graph.RegisterLegendLabels(legends);
            m_graph.ShowLegend = (LegendShowOption.Off != legendOption) && (0 < legends.Count);
            m_graph.UpdateDisplay(false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces the fixed markers shown in the graph; each one is numbered by its place in
        /// the list.
        /// </summary>
        public void RegisterFixedMarkers(List<FixedMarkerDisplayInfo> markers)
        {
            ISymbolLayer layer = m_graph.GetSymbolLayer();
            foreach (FixedMarker marker in m_fixedMarkers)
            {
                layer.Remove(marker);
            }
            m_fixedMarkers.Clear();

            if (null != markers)
            {
                foreach (FixedMarkerDisplayInfo info in markers)
                {
                    FixedMarker marker = new FixedMarker();
                    marker.Number = m_fixedMarkers.Count;
                    marker.Axis = (PlotAxis.Right == info.Axis) ? VerticalAxis.Secondary : VerticalAxis.Primary;
                    marker.Location = new PointD(info.Position, info.Level);
                    marker.FixedSize = true;
                    marker.BackgroundColor = FixedMarker.Color;
                    m_fixedMarkers.Add(marker);
                    layer.Add(marker);
                }
            }
            m_graph.UpdateDisplay(false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Under automatic zoom the axis is rescaled when asked and the graph lets it zoom. With
        /// automatic zoom off a valid stored range is kept, and a reversed one is marked by -1 at
        /// both ends and rescaled.
        /// </summary>
        private bool CanRescale(PlotAxis axis, bool rescale)
        {
            if (m_displaySettings[axis].autoZoom)
            {
                return rescale && m_graph.get_Zoomable_Y((VerticalAxis)(int)axis);
            }
            if (m_displaySettings[axis].zoomRange.min > m_displaySettings[axis].zoomRange.max)
            {
                m_displaySettings[axis].zoomRange.min = -1.0;
                m_displaySettings[axis].zoomRange.max = -1.0;
                return rescale;
            }
            return false;
        }

        /// <summary>
        /// Frees an unmanaged block of the plot buffers.
        /// </summary>
        private static void FreeMemory(float** memory)
        {
            Marshal.FreeHGlobal((IntPtr)memory);
        }
    }
}
