/*
 * Defines double-precision point, size and rectangle value types and draws plot shapes and sizes
 * the legend. DrawShapes first marks every shape as off-screen. It then makes one pass per
 * vertical axis: it sets that axis's scaling, skips shapes on the other axis or outside the zoom
 * range, and gives each remaining shape its screen rectangle plus a brush and pen. The legend is
 * owned elsewhere. AutoSizeLegend stores the legend size as a fraction of the plot, and
 * OnDisplaySizeChange rescales its font. Dispose releases only the line pen and string format.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

namespace LinePlot
{
    public struct PointD
    {
        public PointD(double x, double y)
        {
            this.m_x = x;
            this.m_y = y;
        }

        private double m_x;

        public double X
        {
            get { return m_x; }
            set { m_x = value; }
        }

        private double m_y;

        public double Y
        {
            get { return m_y; }
            set { m_y = value; }
        }
    }

    public struct SizeD
    {
        public SizeD(double width, double height)
        {
            this.m_width = width;
            this.m_height = height;
        }

        private double m_width;
        public double Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        private double m_height;
        public double Height
        {
            get { return m_height; }
            set { m_height = value; }
        }
    }

    /// <summary>
    /// Stores lower-left and upper-right corners with y growing upward, so Top is Bottom plus
    /// height; a negative width or height is kept as given, giving Right &lt; Left or Top &lt;
    /// Bottom.
    /// </summary>
    public struct RectangleD
    {
        private PointD m_lowerLeft;
        private PointD m_upperRight;

        /// <summary>
        /// E.g. (1, 2, 3, 4) gives corners (1, 2) and (4, 6), so Width 3 and Height 4.
        /// </summary>
        public RectangleD(double x, double y, double width, double height)
        {
            m_lowerLeft = new PointD(x, y);
            m_upperRight = new PointD(x + width, y + height);
        }

        public RectangleD(PointD location, SizeD size)
        {
            m_lowerLeft = location;
            m_upperRight = new PointD(location.X + size.Width, location.Y + size.Height);
        }
        
        public double Left
        {
            get
            {
                return m_lowerLeft.X;
            }
        }

        public double Right
        {
            get
            {
                return m_upperRight.X;
            }
        }

        public double Bottom
        {
            get
            {
                return m_lowerLeft.Y;
            }
        }

        public double Top
        {
            get
            {
                return m_upperRight.Y;
            }
        }

        public double Width
        {
            get
            {
                return m_upperRight.X - m_lowerLeft.X;
            }
        }

        public double Height
        {
            get
            {
                return m_upperRight.Y - m_lowerLeft.Y;
            }
        }

        public SizeD Size
        {
            get
            {
                SizeD result = new SizeD(Width, Height);
                return result;
            }
        }
    }

    partial class SymbolRenderer : ToScreenMapping, IDisposable
    {

        private float[] m_defaultLinePattern;
        private Legend m_legend; // owned somewhere else, do not free

        /// <summary>
        /// Passed to MeasureString when the legend width is measured; null after Dispose.
        /// </summary>
        private StringFormat m_legendStringFormat;
        private Pen m_linePen;

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing false nothing is released, since both fields are managed GDI+
            // wrappers.
            if (disposing)
            {
                StringFormat t;
                Pen p;

                p = m_linePen;
                if (p != null)
                {
                    p.Dispose();
                    m_linePen = null;
                }

                t = m_legendStringFormat;
                if (t != null)
                {
                    t.Dispose();
                    m_legendStringFormat = null;
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        public void RegisterLegend(Legend legend)
        {
            m_legend = legend;
        }

        //================================================================

        public void DrawShapes(Graphics graphics, IEnumerable<IShape> shapes)
        {
            // Calls external code, so we do NOT use "using" statements
            SolidBrush currentBrush = null;
            Pen currentPen = null;
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                UInt32 nShapes = 0;

                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                // Resetting every shape to (-1, -1, 0, 0) ensures that shapes skipped below report
                // an off-screen rectangle rather than one from an earlier draw.
                foreach (IShape shape in shapes)
                {
                    RectangleF notVisible = new RectangleF(-1, -1, 0, 0);
                    shape.ScreenCoordinates = notVisible;
                }

                // One pass per axis because the scaling factors depend on the axis; shapes whose
                // Axis is neither of these two are never drawn.
                foreach (VerticalAxis eachAxis in new VerticalAxis[] { VerticalAxis.Primary, VerticalAxis.Secondary })
                {
                    UpdateScalingFactors(eachAxis);

                    foreach (IShape shape in shapes)
                    {
                        // ignore shapes not under consideration for this run
                        if (shape.Axis != eachAxis)
                            continue;

                        bool isVisible = IsShapeVisible(shape);
                        if (isVisible == false)
                            continue;

                        // Reuse brush if color is the same
                        if (null == currentBrush || false == shape.BackgroundColor.Equals(currentBrush.Color))
                        {
                            currentBrush = new SolidBrush(shape.BackgroundColor);
                        }

                        // Reuse pen if color and line width are the same
                        Color foregroundColor = shape.ForegroundColor;
                        float lineWidth = shape.LineWidth;
                        // The pen is replaced when either colour or line width differs from the
                        // current pen.
                        if (null == currentPen || false == currentPen.Color.Equals(foregroundColor) ||
                            shape.LineWidth != currentPen.Width)
                        {
                            currentPen = new Pen(foregroundColor, lineWidth);
                        }

                        var screenSize = GetScreenSizeOfShape(shape);

                        {
                            Size plotSize = new Size((int)m_plotWidth, (int)m_plotHeight);
                            shape.Draw(graphics, currentBrush, currentPen, screenSize, plotSize);
                        }
                        // Set after drawing, so a shape reads its old off-screen rectangle during
                        // its own Draw call.
                        shape.ScreenCoordinates = screenSize;
                        ++nShapes;
                    }
                }

                sw.Stop();

                // Reports only the shapes actually drawn, with the elapsed time, to trace output.
                Trace.WriteLine(string.Format("Drawing of {0} shapes took {1} ms ", nShapes, sw.ElapsedMilliseconds));
            }
            GC.KeepAlive(this);
        }

        //================================================================

        public void AutoSizeLegend(Graphics graphics, UInt32 plotWidth, UInt32 plotHeight)
        {
            double fontHeight = m_legend.LegendFont.Height;
            double lineHeight = m_legend.MarginSpace + fontHeight;
            // Height is one margin plus one margin-and-font line per element; e.g. margin 4, font
            // 12 and 3 elements give 52, stored as 0.26 of a 200-pixel plot. A zero plot size
            // gives an infinite or NaN fraction, because the division is floating point.
            float legendHeight = (float)(m_legend.MarginSpace + m_legend.Elements.Count * lineHeight);
            float legendWidth = GetNecessaryLegendWidth(graphics);
            m_legend.CurrentSize = new SizeF((float)((double)legendWidth / (float)plotWidth), (float)((double)legendHeight / (float)plotHeight));
            GC.KeepAlive(this);

        }
        protected override void OnDisplaySizeChange()
        {
            if (null != m_legend && null != m_legend.LegendFont)
            {
                double targetSize = m_legend.LegendFontSizePointsTarget;
                // Math.Round uses banker's rounding (2.5 becomes 2); a result below 1 point is
                // raised to 1, e.g. target 10 × ratio 0.04 gives 0 and then 1.
                float fontSize = (float)Math.Round(PlotHeightResizeRatio * targetSize);
                if (fontSize < 1f)
                {
                    fontSize = 1f;
                }
                m_legend.SetLegendFontSizePoints(fontSize);
            }
            GC.KeepAlive(this);
        }

        private Color GetContrastingColor(Color background)
        {
            // Blue is ignored: white when red and green are both below 150, e.g. (100, 100, 255),
            // and black otherwise, e.g. (200, 0, 0).
            if ((int)background.R < 150 && (int)background.G < 150)
            {
                Color white = Color.White;
                GC.KeepAlive(this);
                return white;
            }
            Color black = Color.Black;
            GC.KeepAlive(this);
            return black;

        }

        private static string GetDisplayedString(Legend.LegendDisplayInfo legenItem)
        {
            // Falls back to the placeholder when the label is null or empty; the placeholder is
            // returned as is.
            if (!string.IsNullOrEmpty(legenItem.LabelText))
            {
                return legenItem.LabelText;
            }
            return legenItem.LabelPlaceholderText;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsShapeVisible(IShape shape)
        {
            // x limits come from zoom row 2; y limits come from the row selected by the shape's
            // axis value.
            bool r = shape.IsVisible(m_zoomRange[2, 0], m_zoomRange[2, 1],
                                     m_zoomRange[(int)shape.Axis, 0], m_zoomRange[(int)shape.Axis, 1]);
            GC.KeepAlive(this);
            return r;
        }

        private int GetNecessaryLegendWidth(Graphics graphics)
        {
            int maxTextWidth = 0;
            PointF layoutArea = new PointF(0f, 0f);
            foreach (Legend.LegendDisplayInfo current in m_legend.Elements)
            {
                // Measures from a point origin, so text is not wrapped; each width is truncated to
                // whole pixels.
                SizeF textSize = graphics.MeasureString(GetDisplayedString(current), m_legend.LegendFont, layoutArea, m_legendStringFormat);
                maxTextWidth = Math.Max(maxTextWidth, (int)textSize.Width);
            }
            double height = m_legend.LegendFont.Height;
            // Three margins plus the widest label plus one font height; e.g. margin 4, widest 80
            // and font 12 give 104.
            int result = (int)(m_legend.MarginSpace * 3.0 + (double)maxTextWidth + height);
            GC.KeepAlive(this);
            return result;
        }

        private RectangleF GetScreenSizeOfShape(IShape shape)
        {
            double maxY = m_plotHeight + 1.0;
            // Fixed-size shapes keep their pixel size centred on the mapped location; the centre y
            // is clamped to -1..plotHeight+1, so a shape far off-plot sits just past the edge.
            if (shape.FixedSize)
            {
                double centerX = m_mx + shape.Location.X * m_kx;
                double centerY = Math.Max(-1.0, Math.Min(maxY, m_my + shape.Location.Y * m_ky));
                SizeD size = shape.Size;
                RectangleF result = new RectangleF((float)(centerX - size.Width * 0.5), (float)(centerY - size.Height * 0.5), (float)size.Width, (float)size.Height);
                GC.KeepAlive(this);
                return result;
            }
            // Data-sized shapes are first clipped to the zoom range and then mapped; top comes
            // from the data Top, and the height is positive when m_ky is negative.
            RectangleD visibleArea = GetVisibleArea(shape);
            double left = m_mx + visibleArea.Left * m_kx;
            double right = m_mx + visibleArea.Right * m_kx;
            double top = m_my + visibleArea.Top * m_ky;
            double height = visibleArea.Height * -m_ky;
            RectangleF screenRect = new RectangleF((float)left, (float)top, (float)(right - left), (float)height);
            GC.KeepAlive(this);
            return screenRect;
        }
        private RectangleD GetVisibleArea(IShape shape)
        {
            RectangleD area = shape.GetArea();
            RectangleD result = LimitToZoomRange(area, shape.Axis);
            GC.KeepAlive(this);
            return result;
        }
        private RectangleD LimitToZoomRange(RectangleD rectangle, VerticalAxis axis)
        {
            // Each edge is clamped into the zoom range; e.g. zoom x 0..10 and rectangle 8..15 give
            // 8..10, and a rectangle wholly outside collapses to zero width at the nearer edge.
            double left = Math.Max(m_zoomRange[2, 0], Math.Min(m_zoomRange[2, 1], rectangle.Left));
            double right = Math.Max(m_zoomRange[2, 0], Math.Min(m_zoomRange[2, 1], rectangle.Right));
            double bottom = Math.Max(m_zoomRange[(int)axis, 0], Math.Min(m_zoomRange[(int)axis, 1], rectangle.Bottom));
            double top = Math.Max(m_zoomRange[(int)axis, 0], Math.Min(m_zoomRange[(int)axis, 1], rectangle.Top));
            RectangleD result = new RectangleD(left, bottom, right - left, top - bottom);
            GC.KeepAlive(this);
            return result;
        }
    }
}
