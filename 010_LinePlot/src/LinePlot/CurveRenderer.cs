/*
 * Draws analytic curves from a registered CurveData set onto a Graphics surface, limited to the
 * current horizontal zoom range. RegisterCurves stores the set. Draw(Graphics, int) walks every
 * channel and keeps one pen while consecutive channels share a colour. For each curve it calls the
 * per-function Draw, which samples the function every quarter pixel and joins neighbouring samples
 * with short lines. GetValueAtX evaluates one channel's function at a data-space x. The set must
 * be registered before NumCurves, Draw or Clear is used.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using DortaTo;

namespace LinePlot
{
    class CurveRenderer : ToScreenMapping
    {
        /// <summary>
        /// Set by RegisterCurves; NumCurves, Draw and Clear read it directly, so it must be
        /// registered first.
        /// </summary>
        private CurveData m_data;

        public UInt32 NumCurves
        {
            get
            {
                UInt32 result = m_data.NumberOfChannels;
                GC.KeepAlive(this);
                return result;
            }
        }

        public void RegisterCurves(CurveData dataSet)
        {
            m_data = dataSet;
        }

        public void Draw(Graphics destination, Pen penToUse, MathFunction function, VerticalAxis axis)
        {
            // Draws only when the function's [xMin, xMax] overlaps the x zoom range in row 2; e.g.
            // zoom 0..10 and function 5..20 overlap, and the curve is drawn over 5..10.
            if (m_zoomRange[2, 0] <= function.xMax && m_zoomRange[2, 1] >= function.xMin)
            {
                // The function's vertical axis sets the scaling before any pixel conversion, so
                // curves on the secondary axis map with their own y range.
                UpdateScalingFactors(axis);
                double from = Math.Max(function.xMin, m_zoomRange[2, 0]);
                double to = Math.Min(function.xMax, m_zoomRange[2, 1]);
                double startHorizPixel = ConvertToHorizontalPixel(from);
                double left = ConvertToHorizontalPixel(to);
                double start = ConvertToVerticalPixel(function.GetValueAt(from));
                // Steps a quarter pixel at a time up to the pixel of `to`, drawing a segment from
                // the previous sample each step; e.g. pixels 100 to 102 give segments ending at
                // 100.25, 100.5, …, 101.75.
                for (double i = startHorizPixel + 0.25; i < left; i += 0.25)
                {
                    // Inverts the linear map pixel = m_mx + x * m_kx to get the data x for this
                    // sub-pixel.
                    double value = (i - m_mx) / m_kx;
                    double end = ConvertToVerticalPixel(function.GetValueAt(value));
                    destination.DrawLine(penToUse, (float)(i - 0.25), (float)start, (float)i, (float)end);
                    start = end;
                }
            }

            GC.KeepAlive(this);
        }
        public void Draw(Graphics destination, int lineWidth)
        {
            ushort i;
            Pen pen = null;

            try
            {

                for (i = 0; i < m_data.NumberOfChannels; ++i)
                {
                    // The pen is replaced only when this channel's colour differs from the
                    // previous one; every channel gets the same lineWidth.
                    if (null == pen || pen.Color != m_data.m_curves[i].color)
                    {
                        if (pen != null)
                            pen.Dispose();
                        pen = new Pen(m_data.m_curves[i].color, (float)lineWidth);
                    }

                    CurveData.curve curve = m_data.m_curves[i];
                    Draw(destination, pen, curve.data, curve.axis);
                }
            }
            finally
            {
                // Runs even if a draw throws, so the last pen created in the loop is released.
                if (pen != null)
                    pen.Dispose();
            }
            GC.KeepAlive(this);
        }

        public void Clear()
        {
            m_data.Clear();
            GC.KeepAlive(this);
        }

        //================================================================
        // Drag fit curve

        public double GetValueAtX(UInt32 channel, double XPosition)
        {
            // Any missing level (data set, curve array, curve entry or function) makes the result
            // 0.
            if (m_data != null && m_data.m_curves != null && m_data.m_curves[channel] != null)
            {
                MathFunction func = m_data.m_curves[channel].data;
                if (func != null)
                {
                    double val = func.GetValueAt(XPosition);
                    GC.KeepAlive(this);
                    return val;
                }
            }
            return 0;
        }
    }
}
