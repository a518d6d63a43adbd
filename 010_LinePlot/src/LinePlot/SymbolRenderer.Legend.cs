using System;
using System.Drawing;

namespace LinePlot
{
    partial class SymbolRenderer
    {
        public SymbolRenderer()
        {
            m_legendStringFormat = new StringFormat();
            m_linePen = new Pen(Color.Black, 2f);
        }

        /// <summary>
        /// Draws the registered legend into its rectangle: one row per trace, laid out as
        /// AutoSizeLegend measures it, with a short line in the trace colour followed by the label.
        /// The label of an entry that is being edited is left to the edit box.
        /// </summary>
        public void DrawLegend(Graphics graphics, UInt32 plotWidth, UInt32 plotHeight, RalleLin.ScreenShotOptions screenshotOptions)
        {
            RectangleF legendRect = m_legend.GetScreenRect(plotWidth, plotHeight);
            Color background = m_legend.EditMode ? m_legend.BackgroundColorWhenEdit : m_legend.BackgroundColor;
            Color textColor = GetContrastingColor(background);
            Font font = m_legend.LegendFont;
            float margin = (float)m_legend.MarginSpace;
            float fontHeight = font.Height;

            using (SolidBrush backgroundBrush = new SolidBrush(background))
            using (SolidBrush textBrush = new SolidBrush(textColor))
            using (Pen borderPen = new Pen(textColor, 1f))
            {
                graphics.FillRectangle(backgroundBrush, legendRect);
                graphics.DrawRectangle(borderPen, legendRect.X, legendRect.Y, legendRect.Width, legendRect.Height);

                float rowTop = legendRect.Y + margin;
                foreach (Legend.LegendDisplayInfo element in m_legend.Elements)
                {
                    float lineY = rowTop + fontHeight * 0.5f;
                    m_linePen.Color = element.Color;
                    graphics.DrawLine(m_linePen, legendRect.X + margin, lineY, legendRect.X + margin + fontHeight, lineY);
                    if (!element.EditMode)
                    {
                        PointF textLocation = new PointF(legendRect.X + margin * 2f + fontHeight, rowTop);
                        graphics.DrawString(GetDisplayedString(element), font, textBrush, textLocation, m_legendStringFormat);
                    }
                    rowTop += margin + fontHeight;
                }
            }
            GC.KeepAlive(this);
        }
    }
}
