/*
 * Draws a downward-pointing filled triangle at the center of the bounding rectangle, with the
 * marker's number plus one printed above it. Sizes grow with the larger screen dimension: Draw
 * first calls UpdateFixedMarkerSize, which rebuilds a font and measures label widths, then builds
 * the triangle and places the label from those measurements. The font, widths, label height and
 * default color are static, so all markers share them and the latest screen size wins.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LinePlot {
    public class FixedMarker : BasicShape, IDisposable {
        private int m_number;
        private readonly StringFormat m_numberStringFormat;
        private static Color m_defaultColor;
        private static Font m_fixedMarkerFont;
        private static float[] m_numberWidths;
        private static float m_numberHeight;

        /// <summary>
        /// Font size uses integer division: a 1500-pixel screen gives max(5, 10) + 3 = 13 points,
        /// and anything under 900 pixels gives 8. The font and measurements are rebuilt only when
        /// the size moves by more than one point.
        /// </summary>
        private void UpdateFixedMarkerSize(Graphics destination, int maxSize) {
            float fontSize = Math.Max(5, maxSize / 150) + 3f;
            if ((null == m_fixedMarkerFont) || (Math.Abs((float)(m_fixedMarkerFont.Size - fontSize)) > 1f)) {
                m_fixedMarkerFont = new Font(FontFamily.GenericSansSerif, fontSize, FontStyle.Bold);
                m_numberWidths = new float[4];
                int number = 1;
                int i = 0;
                // Stores half the widths of 1, 10, 100 and 1000, one per digit count, so Draw can
                // center a label by subtracting half its width.
                do {
                    float width = destination.MeasureString((number).ToString(), m_fixedMarkerFont, new PointF(0f, 0f), m_numberStringFormat).Width;
                    m_numberWidths[i] = width / 2f;
                    number *= 10;
                    i++;
                }
                while (i < 4);
                // number is 10000 after the loop; its measured height serves as the label height.
                SizeF size = destination.MeasureString((number).ToString(), m_fixedMarkerFont, new PointF(0f, 0f), m_numberStringFormat);
                m_numberHeight = size.Height;
            }
        }

        /// <summary>
        /// Tip at (x, y), base height units above it on screen; the last point repeats the tip to
        /// close the outline.
        /// </summary>
        private PointF[] CreateTriangle(float x, float y, float halfWidth, float height) {
            PointF[] points = new PointF[4];
            points[0] = new PointF(x, y);
            float baseY = (float)(y - height);
            points[1] = new PointF((float)(x - halfWidth), baseY);
            points[2] = new PointF((float)(x + halfWidth), baseY);
            points[3] = new PointF(x, y);
            return points;
        }

        public int Number {
            get {
                return this.m_number;
            }
            set {
                this.m_number = value;
            }
        }



        public static Color Color {
            get {
                return m_defaultColor;
            }
            set {
                m_defaultColor = value;
            }
        }


        public override void Draw(Graphics destination, Brush interiorBrush, Pen outlinePen, RectangleF boundingRect, Size screenSize) {
            int digitIndex;
            int maxSize = Math.Max(screenSize.Width, screenSize.Height);
            UpdateFixedMarkerSize(destination, maxSize);
            float scaledSize = maxSize / 150f;
            float halfWidth = Math.Max(5f, scaledSize);
            float triangleHeight = Math.Max(5f, scaledSize);
            float centerX = (float)((boundingRect.Left + boundingRect.Right) * 0.5);
            float centerY = (float)((boundingRect.Bottom + boundingRect.Top) * 0.5);
            destination.FillPolygon(interiorBrush, this.CreateTriangle(centerX, centerY, halfWidth, triangleHeight));
            // Labels count from one: Number 41 shows 42, which picks the two-digit half-width at
            // index 1.
            int index = this.m_number + 1;
            if (index < 10) {
                digitIndex = 0;
            } else if (index < 100) {
                digitIndex = 1;
            } else if (index < 0x3e8) {
                digitIndex = 2;
            } else {
                digitIndex = 3;
            }
            float labelWidth = m_numberWidths[digitIndex] * 2f;
            float x = (float)(centerX - m_numberWidths[digitIndex]);
            // The label sits three triangle heights plus 3 pixels above the tip.
            RectangleF layoutRectangle = new RectangleF(x, (float)((centerY - (triangleHeight * 3.0)) - 3.0), labelWidth, m_numberHeight);
            destination.DrawString((index).ToString(), m_fixedMarkerFont, interiorBrush, layoutRectangle, m_numberStringFormat);
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                m_numberStringFormat.Dispose();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void NoOperation() {
        }
    }
}
