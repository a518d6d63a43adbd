/*
 * Renders sampled array data per channel onto a Graphics surface, choosing polylines or filled
 * columns depending on point density. The public Draw loops over the channels of the registered
 * ArrayData. For each channel it calls the extents calculator with the channel's x data and then
 * uses the index range stored in the plot properties. After the current data, it does the same for
 * every past acquisition in the fade-out lists when fade-out is enabled, using index slot 0. Both
 * modes write screen coordinates into the shared m_scrX/m_scrY/m_scrV buffers, which every
 * computation overwrites. SetPlotProperties, SetExtentsCalculator and RegisterData must run before
 * Draw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

namespace LinePlot
{
    internal partial class DataRenderer : ToScreenMapping
    {
        /// <summary>
        /// Registered set whose DisplayedData (one entry per channel) and FadeOutData are walked by
        /// Draw.
        /// </summary>
        ArrayData m_data;

        /// <summary>
        /// Source of indexZoomRange, zoomRange, ShowDataCrosses and FadeOutEnabled read while
        /// drawing.
        /// </summary>
        PlotProperties m_plotProperties;

        /// <summary>
        /// Called with a data set's x data just before that data is drawn.
        /// </summary>
        IExtentsCalculator m_extentsCalculator;

        // Temporary values for storing something like a coordinate cache.
        int[] m_scrX;
        /// <summary>
        /// Indexed relative to the start of the drawn index range; m_scrV decides which points may
        /// be joined or marked with crosses.
        /// </summary>
        int[] m_scrY;
        bool[] m_scrV;

        /// <summary>
        /// Current length of all three buffers; CalcDisplay_Compact rejects any point count that
        /// reaches it.
        /// </summary>
        UInt32 m_allocatedArrayLength;

        //================================================================
        // Updates properties related to how the plot is drawn on a display
        // like zoom range and what selected as 'plot type'.
        public void SetPlotProperties(PlotProperties p)
        {
            m_plotProperties = p;
        }

        //================================================================
        public void SetExtentsCalculator(IExtentsCalculator e)
        {
            m_extentsCalculator = e;
        }

        //================================================================
        /// <summary>
        /// Register a data set to draw.
        /// </summary>
        public void RegisterData(ArrayData dataSet)
        {
            m_data = dataSet;
        }

        //================================================================
        UInt32 Draw(NativeDisplayData data, UInt32 channel, Graphics destination, Pen dpen)
        {
            Pen screenPen = null;
            // count is the number of inclusive points in the index range, or 0 when the range lies
            // outside the data.
            UInt32	count = CalcDisplay(data, channel);

            // An OverflowException stops the line loop early and is only logged to debug output;
            // the crosses below are still attempted.
            try
            {
                // Draw lines.
                for (UInt32 c = 1; c < count; c++)
                {
                    UInt32 u = c - 1;

                    // Only pairs whose points are both flagged valid are joined, so one invalid
                    // point leaves a gap on each side.
                    if (m_scrV[u] && m_scrV[c])
                    {
                        destination.DrawLine(dpen, m_scrX[u], m_scrY[u], m_scrX[c], m_scrY[c]);
                    }
                } // for
            }
            catch (OverflowException xe)
            {
                Debug.WriteLine(xe.Message);
            }

            // Crosses are drawn only for fewer than 300 points; each cross spans 4 pixels on each
            // side of the point, black, 1 pixel wide.
            if (m_plotProperties.ShowDataCrosses && count < 300)
            {
                try
                {
                    Pen p = new Pen(Color.Black, 1);
                    using (screenPen = p)
                    {
                        const int CrossSize = 4;
                        for (UInt32 c = 0; c < count; c++)
                        {
                            if (m_scrV[c])
                            {
                                int y = m_scrY[c];
                                int x = m_scrX[c];
                                destination.DrawLine(screenPen, x - CrossSize, y, x + CrossSize, y);
                                destination.DrawLine(screenPen, x, y - CrossSize, x, y + CrossSize);
                            }
                        }
                    } // using Pen screenPen
                }
                catch (OverflowException xe)
                {
                    Debug.WriteLine(xe.Message);
                }
            }
            GC.KeepAlive(this);
            return count;
        }

        //================================================================
        public void Draw(Graphics destination, UInt32 lineWidth)
        {
            UInt32 i;
            float width = (float)lineWidth;

            Pen drawPen = null;
            SolidBrush brush = null;

            // Nothing is drawn, not even fade-out data, when the x zoom range has zero or negative
            // width.
            if (false == EmptyZoomRange_X())
            {
                for (i = 0; i < m_data.NumberOfChannels; ++i)
                {
                    #region Draw information of the last acquisition
                    if (m_data.DisplayedData[i] != null)
                    {
                        // A channel is also skipped when the y zoom range of its own axis is
                        // empty.
                        if (m_data.DisplayedData[i].HasDataToDraw() && !EmptyZoomRange_Y(m_data.DisplayedData[i].Axis))
                        {
                            m_extentsCalculator.CalculateXIndexRange(m_data.DisplayedData[i].m_xAxisData, i, true);
                            if (!NoDataPointsToDraw(i))
                            {
                                // More than 2 points per pixel selects filled columns, otherwise a
                                // polyline; e.g. 2000 points over 500 pixels gives 4, so compact
                                // mode. The value is the minimum over three slices, so one sparse
                                // slice is enough to pick polyline mode.
                                if (DataPointsPerPixel(i) > 2)
                                {
                                    using (SolidBrush dbrush = new SolidBrush(m_data.DisplayedData[i].m_color))
                                    {
                                        // The two modes to render the curve. 
                                        // By now decided by how many points are to be drawn.
                                        brush = dbrush;
                                        DrawCompact(m_data.DisplayedData[i], i, destination, brush, lineWidth);
                                    }
                                }
                                else
                                {
                                    using (Pen p1 = new Pen(m_data.DisplayedData[i].m_color, width))
                                    {
                                        drawPen = p1;
                                        Draw(m_data.DisplayedData[i], i, destination, drawPen);
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }

                #region Draw information of past acquisition

                // Past acquisitions are drawn after the current data and therefore paint over them
                // where they overlap.
                if (m_plotProperties.FadeOutEnabled && m_data.FadeOutData != null)
                {
                    // Any exception in this block, including a failed cast of a list item to
                    // NativeDisplayData_DataOwner in the inner foreach, ends fade-out drawing for
                    // this call and is only logged.
                    try
                    {
                        foreach (LinkedList<NativeDisplayData> datum in m_data.FadeOutData)
                        {
                            foreach (NativeDisplayData_DataOwner data in datum)
                            {
                                if (datum != null && datum.First != null &&
                                    data != null && data.HasDataToDraw() && !EmptyZoomRange_Y(data.Axis))
                                {
                                    // Index slot 0 is reused for every fade-out item, overwriting
                                    // channel 0's range after the current data have been drawn.
                                    m_extentsCalculator.CalculateXIndexRange(data.m_xAxisData, 0, false);
                                    // DataPointsPerPixel reads this fade-out item's axis with
                                    // the index range of this fade-out item.
                                    if (NoDataPointsToDraw(0))
                                        continue;

                                    if (DataPointsPerPixel(data, 0) > 2)
                                    {
                                        using (SolidBrush dbrush = new SolidBrush(data.m_color))
                                        {
                                            // The two modes to render the curve. 
                                            // By now decided by how many points are to be drawn.
                                            brush = dbrush;
                                            DrawCompact(data, 0, destination, brush, lineWidth);
                                        }
                                    }
                                    else
                                    {
                                        using (Pen p2 = new Pen(data.m_color, width))
                                        {
                                            drawPen = p2;
                                            Draw(data, 0, destination, drawPen);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception xe)
                    {
                        Debug.WriteLine(xe.Message);
                    }
                }
                #endregion

                GC.KeepAlive(this);
            }
        }
        private UInt32 CalcDisplay(NativeDisplayData data,
            UInt32 channel)
        {
            // Axis scaling comes first because UpdateScalingFactorsWithDataScaling multiplies into
            // the factors it sets.
            UpdateScalingFactors(data.Axis);

            UInt32 from = m_plotProperties.indexZoomRange[channel, 0];
            UInt32 to = m_plotProperties.indexZoomRange[channel, 1];

            // Both ends must be valid indices into the data; a reversed range is swapped, so
            // 14..10 is drawn as 10..14.
            if (from < data.NumberOfPoints && to < data.NumberOfPoints)
            {
                if (to < from)
                {
                    UInt32 temp = to;
                    to = from;
                    from = temp;
                }
                // The span, not the point count; e.g. 10..14 gives numPoints 4 and returns 5
                // points.
                UInt32 numPoints = to - from;

                // Asks for twice the span; when the buffers grow, SetupScreenPointArrays doubles
                // the request again.
                SetupScreenPointArrays(numPoints * 2);
                UpdateScalingFactorsWithDataScaling(data);

                CalculateYTransform(data, (float)m_ky, (float)m_my, (int)from, (int)to, (int)m_plotHeight);
                for (int i = (int)from; i <= (int)to; ++i)
                {
                    int idx = i - (int)from;
                    double xAxisValue = data.m_xAxisData.GetAt((UInt32)i);
                    // Same linear x mapping as the curve renderer, truncated toward zero into
                    // whole pixels.
                    m_scrX[idx] = (int)(m_mx + xAxisValue * m_kx);
                }
                return numPoints + 1;
            }
            GC.KeepAlive(this);
            return 0;
        }
        private UInt32 CalcDisplay_Compact(NativeDisplayData data, UInt32 channel)
        {
            UpdateScalingFactors(data.Axis);
            // Order matters: the data scaling is composed onto freshly set axis factors, and
            // calling it twice would compound the scale.
            UpdateScalingFactorsWithDataScaling(data);
            UInt32 to;
            UInt32 from = m_plotProperties.indexZoomRange[channel, 0];
            to = m_plotProperties.indexZoomRange[channel, 1];
            if (from < data.NumberOfPoints && to < data.NumberOfPoints)
            {
                if (to < from)
                {
                    UInt32 temp = to;
                    to = from;
                    from = temp;
                }
                // Buffer size depends on plot width, not on point count, because compact mode
                // produces rectangle corners per screen column.
                SetupScreenPointArrays(m_plotWidth * 4);

                UInt32 count = CalcDisplay_Compact_Sub(data, from, to, m_scrX, m_scrY);
                // The produced count must stay below the allocated length, otherwise an
                // IndexOutOfRangeException is thrown.
                if (count >= m_allocatedArrayLength)
                    throw new IndexOutOfRangeException("LinePlot::CalcDisplay_Compact rendered data points outside of allocated array!");
                return count;
            }
            GC.KeepAlive(this);
            return 0;
        }
        private UInt32 DrawCompact(NativeDisplayData data, UInt32 channel, Graphics destination, SolidBrush dbrush, UInt32 lineWidth)
        {
            UInt32 count = CalcDisplay_Compact(data, channel);
            // offset widens each rectangle by lineWidth - 1, and offset2 = floor(offset / 2)
            // shifts it left and up; e.g. lineWidth 4 gives offset 3 and offset2 1.
            int offset = (int)(lineWidth - 1);
            int offset2 = offset - (int)Math.Ceiling((lineWidth - 1d) * 0.5);
            if (count >= 2)
            {
                // Points come in pairs (c, c+1) that give the opposite corners of one filled
                // rectangle; width and height are forced to at least 1 pixel. E.g. y 50 and 80 at
                // lineWidth 1 give a rectangle from row 50 with height 30.
                for (UInt32 c = 0; c < count; c += 2)
                {
                    int y = offset - m_scrY[c] + m_scrY[c + 1];
                    int width = offset - m_scrX[c] + m_scrX[c + 1];
                    int screenY = m_scrY[c] - offset2;
                    int screenX = m_scrX[c] - offset2;

                    destination.FillRectangle(dbrush, screenX, screenY, Math.Max(1, width), Math.Max(1, y));
                }
            }
            GC.KeepAlive(this);
            return count;
        }
        private void UpdateScalingFactorsWithDataScaling(NativeDisplayData dataSet)
        {
            // Composes the data's own scale and offset: pixel = m_my + m_ky * scale * (v -
            // offset). E.g. scale 2, offset 1, m_ky -3, m_my 100 give ky -6 and my 106, so v = 1
            // maps to 100.
            double ky = dataSet.m_yScaleFactor * m_ky;
            double my= m_my - dataSet.m_yOffset * ky;
            m_ky = ky;
            m_my = my;
        }
        //================================================================
        // Enables quick resizing of a cached coordinate set.
        void SetupScreenPointArrays(UInt32 nNecessaryPoints)
        {
            // Grows when the request reaches the current length, to twice the request; e.g. 600
            // from 0 allocates 1200. New arrays replace the old ones without copying, and they
            // never shrink.
            if (m_allocatedArrayLength <= nNecessaryPoints)
            {
                UInt32 t = nNecessaryPoints * 2;
                m_allocatedArrayLength = t;
                m_scrX = new int[t];
                m_scrY = new int[t];
                m_scrV = new bool[t];
            }
        }
        
        //================================================================
        // Drawing decisions.
        
        [return: MarshalAs(UnmanagedType.U1)]
        bool EmptyZoomRange_X()
        {
            return m_zoomRange[2, 1] - m_zoomRange[2, 0] <= 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        bool EmptyZoomRange_Y(VerticalAxis axis)
        {
            int i;
            // Secondary uses zoom row 1, every other axis uses row 0.
            i = axis == VerticalAxis.Secondary ? 1 : 0;
            return m_zoomRange[i, 1] - m_zoomRange[i, 0] <= 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        bool NoDataPointsToDraw(UInt32 channel)
        {
            // True when the start index is not below the end index, so a single-index range is not
            // drawn.
            return m_plotProperties.indexZoomRange[channel, 0] >= m_plotProperties.indexZoomRange[channel, 1];
        }

        double DataPointsPerPixel(UInt32 channel)
        {
            return DataPointsPerPixel(m_data.DisplayedData[channel], channel);
        }

        private double DataPointsPerPixel(NativeDisplayData data, UInt32 channel)
        {
            double min = double.MaxValue;

            // diff is the x zoom width from the plot properties, and globalSamples is how many
            // pixels the x extent of the index range covers; e.g. plot 600 px, zoom 0..10, data x
            // 0..10 give 600.
            double diff = m_plotProperties.zoomRange[2, 1] - m_plotProperties.zoomRange[2, 0];
            double xval0 = data.m_xAxisData.GetAt(m_plotProperties.indexZoomRange[channel, 0]);
            double xval1 = data.m_xAxisData.GetAt(m_plotProperties.indexZoomRange[channel, 1]);
            double xvalDiff = xval1 - xval0;
            double globalSamples = (m_plotWidth * xvalDiff) / diff;

            double perPixSpacing = Math.Abs(xvalDiff / 3);
            double screenPerPixSpacing = globalSamples / 3;

            // The x extent is cut into three equal slices; each slice's index count is divided by
            // its pixel width, and the smallest ratio wins. E.g. 1000 indices in a 200-pixel slice
            // give 5.
            for (int k = 0; k < 3; k++)
            {
                double xval = (k * perPixSpacing) + xval0;
                
                UInt32 from = (UInt32)data.m_xAxisData.TryGetIndexAtValue(xval);
                UInt32 next = (UInt32)data.m_xAxisData.TryGetIndexAtValue(xval + perPixSpacing);
                
                double e = (next - from) / screenPerPixSpacing;
                min = Math.Min(min, e);
            }
            GC.KeepAlive(this);
            return min;
        }
    }
}
