/*
 * Computes the horizontal axis layout: a tick band for the labels, a unit rectangle, a division
 * rectangle, and the pixel fonts used to draw them. The results are kept and recomputed only when
 * the plot size changes.
 */
using System;
using System.Drawing;

namespace GraphAxes
{
    class LayoutCalculator_Horizontal : LayoutCalculator
    {
        public LayoutCalculator_Horizontal(AxesProperties properties)
            : base(properties)
        {
        }

        #region Public functions

        public override void UpdateDimensions(Graphics graphics, int newWidth, int newHeight, bool screenshot)
        {
            /* Update when dims really change. */
            if ((newWidth != m_calcPlotWidth) || (newHeight != m_calcPlotHeight))
            {
                m_calcPlotWidth  = newWidth;
                m_calcPlotHeight = newHeight;

                float unitHeight = 0;
                float diviHeight;

                /* first, allocate space for tick-marks */
                float tickWidth  = newWidth;
                /* offset from tick-mark to label */
                m_labelOffset = Math.Min(
                    5,
                    (float)tickWidth / 50
                );

                float tickHeight;
                /* set a common font size, so that text in tick-mark labels and division labels align */
                if (screenshot == true)
                {
                    m_labelFontSize = screenshotXYaxisFontSize;
                }
                else
                {
                    // The smallest of 40% of the height, 5% of the width and MaxFontSize. Example:
                    // 800×40 with MaxFontSize 12 gives min(16, 40, 12) = 12.
                    m_labelFontSize = Math.Min(
                        Math.Min(
                                    (float)m_calcPlotHeight * 0.4f,
                                    (float)tickWidth * 0.05f
                            ),
                            (float)this.m_properties.MaxFontSize
                    );
                }

                {
                    // Without intermediate ticks, the tick band takes the full height and the unit
                    // and division rectangles overlap its lower half. Otherwise the band is the
                    // upper half and the two rectangles fill the lower half. In both cases
                    // unitHeight holds half the width, so the division rectangle covers the right
                    // half of the unit rectangle.
                    if (m_properties.TickMarkSeparation == 0 ||
                        m_properties.GridDivisions / m_properties.TickMarkSeparation == 0)
                    {
                        tickHeight = (float)newHeight;
                        m_tickRect = new RectangleF(0, 0, tickWidth, tickHeight);
                        diviHeight = tickHeight * 0.5f;
                        m_unitRect = new RectangleF (0, diviHeight, tickWidth, diviHeight);
                        unitHeight = tickWidth * 0.5f;
                        m_divRect  = new RectangleF (unitHeight, diviHeight, unitHeight, diviHeight);
                    }
                    else
                    {
                        tickHeight = (float)newHeight * 0.5f;
                        m_tickRect = new RectangleF(0, 0, tickWidth, tickHeight);
                        diviHeight = (float)newHeight * 0.5f;
                        m_unitRect = new RectangleF(0, diviHeight, tickWidth, diviHeight);
                        unitHeight = tickWidth * 0.5f;
                        m_divRect = new RectangleF (unitHeight, diviHeight, unitHeight, diviHeight);
                    }
                }


                if (screenshot == true)
                {
                    m_unitFontSize = screenshotXYaxisFontSize;
                }
                else
                {
                    // In this branch m_labelFontSize is already at most MaxFontSize, so the unit
                    // font ends up the same size as the label font.
                    m_unitFontSize = Math.Min(m_labelFontSize, (float)this.m_properties.MaxFontSize);
                }

                LabelFont = new Font(m_properties.FontFamily, m_labelFontSize, m_properties.FontStyle,
                                               GraphicsUnit.Pixel, 0);

                UnitFont = new Font(m_properties.FontFamily, m_unitFontSize, m_properties.FontStyle,
                                              GraphicsUnit.Pixel, 0);
            }
        }

        public override void UpdateDimensions(Graphics graphics, int newWidth, int newHeight)
        {
            UpdateDimensions(graphics, newWidth, newHeight, false);
        }

        #endregion
    }
}
