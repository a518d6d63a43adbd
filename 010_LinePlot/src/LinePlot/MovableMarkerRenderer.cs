/*
 * Paints the two vertical and two horizontal marker bars over a plot, using the screen mapping
 * inherited from ToScreenMapping. RegisterBars must run before Draw, because drawing reads the
 * collections' colors and bars. Each Draw sizes the line width and number boxes from the plot
 * dimensions and refreshes the scaling factors. It then rebuilds pens, brushes and fonts only
 * where color or size changed, and draws every enabled bar in range. Each bar's pixel is written
 * back to the bar, or uint.MaxValue when it is out of range, which GetClosestEnabledBar later uses
 * for hit-testing.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LinePlot
{
    internal class MovableMarkerRenderer : ToScreenMapping
    {
        private VerticalBarCollection m_vBar;
        private HorizontalBarCollection m_hBar;

        // Line rectangle style markers
        private MovableMarkerRenderer.LineGraphicsObjects m_vBarDraw;
        private MovableMarkerRenderer.LineGraphicsObjects m_hBarDraw;

        // verticle & horizontal lines properties
        private float[] m_dashPattern;
        /// <summary>
        /// Recomputed on every Draw and compared with the current pen width to decide whether pens
        /// must be rebuilt.
        /// </summary>
        private float m_lineWidth;
        /// <summary>
        /// Half the side of each square number box; the label font size is this plus one.
        /// </summary>
        private int m_boxHalfWidth;

        /// <summary>
        /// The markers are drawn dashed; pens, brushes and fonts are sized on the first Draw.
        /// </summary>
        public MovableMarkerRenderer()
        {
            // GDI+ dash lengths scale with pen width, so this means 4 widths drawn and 2 skipped.
            m_dashPattern = new float[] { 4f, 2f };
            m_vBarDraw = new MovableMarkerRenderer.LineGraphicsObjects();
            m_hBarDraw = new MovableMarkerRenderer.LineGraphicsObjects();
            // These 8-point fonts are replaced on the first Draw unless the computed size happens
            // to match.
            m_vBarDraw.font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
            m_hBarDraw.font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
        }

        /// <summary>
        /// The renderer keeps these same instances and writes Pixel into their bars, which is how
        /// hit-testing sees the drawn positions.
        /// </summary>
        public void RegisterBars(VerticalBarCollection vBar, HorizontalBarCollection hBar)
        {
            m_vBar = vBar;
            m_hBar = hBar;
        }
        public void Draw(Graphics gr)
        {
            // calculate some graphics parameters
            float lineWidth;
            {
                // line width is limited by the chart's size
                const float CHART_HEIGHT_LIMIT = 2000.0f;
                // E.g. a 3000x1000 plot uses 3000 here, giving a line width of 3000/300 = 10;
                // anything up to 2000 gets 2.
                float chartHeight = (int)Math.Max(m_plotWidth, m_plotHeight);

                if (chartHeight > CHART_HEIGHT_LIMIT)
                {
                    lineWidth = (float)(chartHeight / 300.0); 
                }
                else
                {
                    lineWidth = 2;
                }
            }

            m_lineWidth = lineWidth;
            // E.g. a smaller side of 1280 gives 1280*0.0109375 = 14; at 640 or below the floor of
            // 7 applies.
            m_boxHalfWidth =
                (int)Math.Max(7.0f, (float)Math.Min(m_plotWidth, m_plotHeight) * 0.0109375f);

            // Called before the marker loops, which read the scaling values m_kx, m_mx, m_ky and
            // m_my.
            UpdateScalingFactors(VerticalAxis.Primary);

            // Update the pens, brushes and fonts
            InitializeGraphicsObjects();

            // Draw the vertical bars
            DrawVerticalMarkers(gr);

            // Draw the horizontal bars
            DrawHorizontalMarkers(VerticalAxis.Primary, gr);

        }
        private void InitializeGraphicsObjects()
        {
            var fontSize = m_boxHalfWidth + 1.0f;

            // A reset is needed when no pen exists yet or the collection's color changed since the
            // last draw.
            var resetVPen = m_vBarDraw.pen == null || !m_vBarDraw.pen.Color.Equals(m_vBar.Color);
            var resetHPen = m_hBarDraw.pen == null || !m_hBarDraw.pen.Color.Equals(m_hBar.Color);

            if (resetHPen || m_hBarDraw.pen.Width != m_lineWidth)
            {
                m_hBarDraw.pen = new Pen(m_hBar.Color, m_lineWidth);
                m_hBarDraw.pen.DashPattern = m_dashPattern;
            }
            if (resetVPen || m_vBarDraw.pen.Width != m_lineWidth)
            {
                m_vBarDraw.pen = new Pen(m_vBar.Color, m_lineWidth);
                m_vBarDraw.pen.DashPattern = m_dashPattern;
            }
            // Only the horizontal font is checked because both fonts are always replaced together
            // with the same size.
            if (m_hBarDraw.font.Size != fontSize)
            {
                m_vBarDraw.font = new Font(FontFamily.GenericSansSerif, fontSize, FontStyle.Bold);
                m_hBarDraw.font = new Font(FontFamily.GenericSansSerif, fontSize, FontStyle.Bold);
            }
            // Brushes depend only on color, so a width change alone rebuilds the pens but keeps
            // the brushes.
            if (resetHPen)
                m_hBarDraw.brush = new SolidBrush(m_hBar.Color);

            if (resetVPen)
                m_vBarDraw.brush = new SolidBrush(m_vBar.Color);

            GC.KeepAlive(this);
        }

        private void DrawVerticalMarkers(Graphics gr)
        {
            for (int i = 0; i < 2; ++i)
            {
                if (m_vBar.op_Subscript(i).Enabled)
                {
                    // Vertical bars are range-checked against row 2 of the zoom range, inclusive
                    // at both ends.
                    if (m_zoomRange[2, 0] <= m_vBar.op_Subscript(i).Value &&
                           m_vBar.op_Subscript(i).Value <= m_zoomRange[2, 1])
                    {
                        var pixelOffset = m_kx * m_vBar.op_Subscript(i).Value;
                        // E.g. m_mx 50, m_kx 2 and Value 10 give pixel 70; a negative result is
                        // clamped to 0 before the uint conversion.
                        int pixelPosition = (int)(m_mx + pixelOffset);
                        m_vBar.op_Subscript(i).Pixel = (uint)System.Math.Max(0, pixelPosition);
                        // draw the bar going all the way down
                        gr.DrawLine(m_vBarDraw.pen, (int)m_vBar.op_Subscript(i).Pixel,
                                            m_boxHalfWidth * 2, (int)m_vBar.op_Subscript(i).Pixel,
                                            (int)m_plotHeight);
                        // draw the bar's number box
                        string drawText = string.Format("{0}", i + 1);

                        // The box is a square of side 2*m_boxHalfWidth centred horizontally on the
                        // bar and sitting at the top edge; the line starts below it.
                        float tmp = (m_boxHalfWidth) * 2;
                        var pixel = m_vBar.op_Subscript(i).Pixel;
                        var boxLeft = pixel - m_boxHalfWidth;
                        gr.FillRectangle(new SolidBrush(m_backgroundColor), boxLeft, 0, tmp, tmp);

                        gr.DrawRectangle(m_vBarDraw.pen, m_vBar.op_Subscript(i).Pixel - m_boxHalfWidth, 0, m_boxHalfWidth * 2, m_boxHalfWidth * 2);

                        // Make sure the label is centered nicely in the box
                        int boxWidth = m_boxHalfWidth * 2;
                        // E.g. pixel 100 and half-width 7 give 100-7 = 93, and an 8-point font
                        // shifts the label right by 8/3 to 95.67.
                        double labelWidth = (double)m_vBar.op_Subscript(i).Pixel - boxWidth / 2;
                        var labelX = m_vBarDraw.font.Size / 3 + (float)labelWidth;

                        gr.DrawString(drawText, m_vBarDraw.font, m_vBarDraw.brush, labelX, 0.1f);
                    }
                    else
                    {
                        // Out of the drawing range
                        m_vBar.op_Subscript(i).Pixel = uint.MaxValue;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        private void DrawHorizontalMarkers(VerticalAxis axis, Graphics gr)
        {
            for (int i = 0; i < 2; ++i)
            {
                if (m_hBar.op_Subscript(i).Enabled)
                {
                    // Horizontal bars use the row selected by the axis argument, so a different
                    // axis would test against a different range.
                    if (m_zoomRange[(int)axis, 0] <= m_hBar.op_Subscript(i).Value &&
                           m_hBar.op_Subscript(i).Value <= m_zoomRange[(int)axis, 1])
                    {
                        var pixelOffset = m_ky * m_hBar.op_Subscript(i).Value;
                        int pixelPosition = (int)(m_my + pixelOffset);
                        m_hBar.op_Subscript(i).Pixel = (uint)System.Math.Max(0, pixelPosition);
                        // draw the bar going to the all the way to the right
                        gr.DrawLine(m_hBarDraw.pen, m_boxHalfWidth * 2,
                                        (int)m_hBar.op_Subscript(i).Pixel,
                                        (int)m_plotWidth,
                                        (int)m_hBar.op_Subscript(i).Pixel);
                        // draw the bar's number box
                        string drawText = string.Format("{0}", i + 3);
                        int boxWidth = m_boxHalfWidth * 2;
                        int boxStart = (int)m_hBar.op_Subscript(i).Pixel - m_boxHalfWidth;

                        gr.FillRectangle(new SolidBrush(m_backgroundColor), 0, boxStart, boxWidth,
                            boxWidth);

                        gr.DrawRectangle(m_hBarDraw.pen, 0,
                                                 (int)m_hBar.op_Subscript(i).Pixel - m_boxHalfWidth,
                                                 boxWidth, boxWidth);

                        // The label's top is placed one font size above the bar's pixel.
                        float labelHeight = (float)m_hBar.op_Subscript(i).Pixel - m_hBarDraw.font.Size;
                        gr.DrawString(drawText, m_hBarDraw.font, m_hBarDraw.brush, (float).01, labelHeight);
                    }
                    else
                    {
                        // Out of the drawing range
                        m_hBar.op_Subscript(i).Pixel = uint.MaxValue;
                    }
                }
            }
            GC.KeepAlive(this);
        }



        /// <summary>
        /// Per-orientation holder for a pen, brush and font; InitializeGraphicsObjects replaces
        /// these objects when color, width or font size changes.
        /// </summary>
        private class LineGraphicsObjects
        {
            public Pen pen;             // for lines
            public SolidBrush brush;    // for lines
            public Font font;           // for text
        }
    }
}
