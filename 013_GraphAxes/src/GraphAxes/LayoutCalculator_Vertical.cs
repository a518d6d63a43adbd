/*
 * Computes the vertical axis layout: the label font, the tick-label rectangle, and the rectangles
 * and fonts for the rotated unit and division captions. UpdateDimensions first sets the label
 * offset and font size from the new plot size, because the rectangle builders size the caption
 * strip from that font size. It then calls the left- or right-aligned builder. Each builder fits
 * the caption font to the available region, centres the unit caption along the axis and places the
 * division caption after it. When the two do not fit with a 30-pixel gap, the division caption is
 * hidden by giving it an empty rectangle. Caption rectangles are in the rotated frame used by the
 * renderer's DrawString, where Left runs up the axis from the bottom.
 */
using System;
using System.Drawing;

namespace GraphAxes
{
    internal class LayoutCalculator_Vertical : GraphAxes.LayoutCalculator 
    {
        /// <summary>
        /// Set by UpdateDimensions and cleared by the first CreateUnitFont call, so only that first
        /// fit in a screenshot pass uses the fixed screenshot size.
        /// </summary>
        private bool m_screenshot;

        /// <summary>
        /// Starts with a 10-pixel unit font and a 7-pixel font for sub- and superscripts; the
        /// builders refit both.
        /// </summary>
        public LayoutCalculator_Vertical(AxesProperties properties) : base(properties)
        {
            m_unitFontSize = 10f;

            float unitFontSize = m_unitFontSize;

            UnitFont = new Font(m_properties.FontFamily, unitFontSize, m_properties.FontStyle, GraphicsUnit.Pixel);
            AxesProperties axesProperties = m_properties;
            float supFontSize = m_unitFontSize * 0.7f;

            UnitFontSup = new Font(properties.FontFamily, supFontSize, axesProperties.FontStyle, GraphicsUnit.Pixel);
            m_screenshot = false;
        }

        public override void UpdateDimensions(Graphics graphics, int newWidth, int newHeight, bool screenshot)
        {
            if (m_screenshot != screenshot)
            {
                m_screenshot = screenshot;
            }
            m_calcPlotWidth = newWidth;
            m_calcPlotHeight= newHeight;

            // The label offset is 5 pixels, or less on narrow plots: a width of 100 gives 2.
            m_labelOffset = Math.Min(5f, newWidth / 50f);
            if (screenshot)
            {
                m_labelFontSize = LayoutCalculator.screenshotXYaxisFontSize;
            }
            else
            {
                // Outside screenshots the label font is 18% of the smaller plot dimension, capped
                // at MaxFontSize: a 100 by 400 plot gives 18 pixels.
                float widthOrHeight = Math.Min((float)m_calcPlotWidth, (float)m_calcPlotHeight);
            
                float percentage = widthOrHeight * 0.18f;
                AxesProperties properties = m_properties;
                m_labelFontSize = Math.Min((float)properties.MaxFontSize, percentage);
            }

            // This runs after m_labelFontSize is set, because the builders size the caption strip
            // and its margins from it.
            if (IsRightAligned)
            {
                UpdateRectangles_Vertical_RightAligned(graphics, newWidth, newHeight);
            }
            else
            {
                UpdateRectangles_Vertical_LeftAligned(graphics, newWidth, newHeight);
            }

            if (screenshot)
            {
                m_unitFontSize = LayoutCalculator.screenshotXYaxisFontSize;
            }
            else
            {
                float maxSizeForXYaxes = (float)m_properties.MaxFontSize;
                m_unitFontSize = Math.Min(m_labelFontSize, maxSizeForXYaxes);
            }

            //New label font
            if (null != LabelFont)
            {
                FontFamily family = m_properties.FontFamily;
                
                // A new label font is created only when the family, size or style changed, so
                // repeated calls at the same size keep the same Font object.
                if (LabelFont.FontFamily == family && (double)LabelFont.Size == (double)m_labelFontSize)
                {
                    FontStyle style = m_properties.FontStyle;
                    if (LabelFont.Style == style)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }

            float labelFontSize = m_labelFontSize;

            LabelFont = new Font(m_properties.FontFamily, labelFontSize, m_properties.FontStyle, GraphicsUnit.Pixel);
            
            GC.KeepAlive(this);
        }

        public override void UpdateDimensions(Graphics graphics, int newWidth, int newHeight)
        {
            UpdateDimensions(graphics, newWidth, newHeight, false);
        }

        /// <summary>
        /// Builds the right-aligned layout, with the caption strip at the left and the tick labels
        /// to its right. The caption region spans the axis height and the strip width. When no
        /// ticks are shown, it spans the full plot width instead and leaves two label-font sizes at
        /// each end of the axis: height 400 and font 18 give 36 to 364.
        /// </summary>
        private void UpdateRectangles_Vertical_RightAligned(Graphics graphics, int newWidth , int newHeight)
        {
            string unitStr = m_stringGenerator.GetUnitString();
            string divStr = m_stringGenerator.GetDivString();
            float halfHeight = (float)newHeight * 0.5f;
            float unitRectangleWidth = GetWidthOfUnitFont(unitStr, divStr);
            // Tick labels get the width left over after the caption strip and the label offset.
            float xStart = (float)newWidth - unitRectangleWidth - m_labelOffset;
            RectangleF highlightRect = new RectangleF(0f, 0f, newHeight, unitRectangleWidth);
            RectangleF rectForUnitAndDivStrings = highlightRect;
            GraphAxes.AxesProperties axesProperties = m_properties;
            if (axesProperties.TickMarkSeparation == 0 || axesProperties.GridDivisions / axesProperties.TickMarkSeparation == 0)
            {
                float width = m_labelFontSize;
                rectForUnitAndDivStrings = new RectangleF(width * 2f, 0f, (float)((double)newHeight - (double)width * 4.0), (float)newWidth);
            }

            CreateUnitFont(unitStr, divStr, graphics, rectForUnitAndDivStrings);
            SizeF divSize = MeasureString(graphics, divStr);
            SizeF unitSize = MeasureString(graphics, unitStr);

            // The unit caption is centred on the middle of the axis.
            float OffSetX = (float)((double)halfHeight - (double)unitSize.Width * 0.5);
            RectangleF unitRect = new RectangleF(OffSetX, 0f, unitSize.Width, unitSize.Height);
            m_unitRect = unitRect;
            double wt = rectForUnitAndDivStrings.Width;
            double ws = unitSize.Width;
            
            GraphAxes.AxesProperties properties = m_properties;
            // The division caption needs room for both strings side by side and is dropped in
            // compact layout. Its centre is halfHeight plus half the unit rect's end. Example:
            // height 400 and a 100-wide unit give a unit rect from 150 to 250 and a division
            // centre at 325.
            if (!(wt < divSize.Width + ws) && !properties.CompactLayout)
            {
                float offsetY = (float)(((double)unitSize.Width + (double)OffSetX) * 0.5 + (double)halfHeight);
                float offsetX = (float)((double)offsetY - (double)divSize.Width * 0.5);
                RectangleF rectDiv = new RectangleF(offsetX, 0f, divSize.Width, m_unitRect.Height);
                m_divRect = rectDiv;
            }
            else
            {
                // With the division hidden, the font is refitted with "." standing in for the
                // division string, and the unit is centred again at the new width.
                RectangleF bluerectangle = EmptyRectangle();
                m_divRect = bluerectangle;
                CreateUnitFont(unitStr, ".", graphics, rectForUnitAndDivStrings);
                unitSize = MeasureString(graphics, unitStr);
                OffSetX = (float)((double)halfHeight - (double)unitSize.Width * 0.5);
                RectangleF unitRectCompactLayout = new RectangleF(OffSetX, 0f, unitSize.Width, unitSize.Height);
                m_unitRect = unitRectCompactLayout;
            }
            double divRight = m_divRect.Right;

            // A division caption running past the region's end is pulled back so that it ends
            // there.
            if (divRight > rectForUnitAndDivStrings.Right)
            {
                SizeF divSizeF = new SizeF(m_divRect.Width, m_divRect.Height);
                double regionRight = rectForUnitAndDivStrings.Right;
                float divWidth = m_divRect.Width;
                float pointX = (float)(regionRight - divWidth);
                PointF divPoint = new PointF(pointX, m_divRect.Top);
                RectangleF rectDiv = new RectangleF(divPoint, divSizeF);
                m_divRect = rectDiv;
            }
            double xOffsetDiv = m_divRect.Left;
            double wub = m_unitRect.Right;

            // Unit and division need 30 pixels between them. The overlap is removed by moving the
            // unit caption toward the bottom if it has room; otherwise the division is hidden and
            // the font refitted. An empty division rectangle always takes the second branch, since
            // its Left is 0.
            if (xOffsetDiv < wub + 30d)
            {
                double offsetX = wub + 30d;
                float offsetY = (float)(offsetX - (double)m_divRect.Left);
                if ((double)offsetY < (double)m_unitRect.Left)
                {
                    SizeF unitSizeF = new SizeF(m_unitRect.Width, m_unitRect.Height);
                    float pointX = (float)((double)m_unitRect.Left - (double)offsetY);
                    PointF unitPoint = new PointF(pointX, m_unitRect.Top);
                    RectangleF rectDiv = new RectangleF(unitPoint, unitSizeF);
                    m_unitRect = rectDiv;
                }
                else
                {
                    RectangleF bluerectangle = EmptyRectangle();
                    m_divRect = bluerectangle;
                    CreateUnitFont(unitStr, ".", graphics, rectForUnitAndDivStrings);
                    unitSize = MeasureString(graphics, unitStr);
                    // The unit keeps its previous start but takes the size measured with the
                    // refitted font.
                    RectangleF unitRectCompactLayout = new RectangleF(OffSetX, 0f, unitSize.Width, unitSize.Height);
                    m_unitRect = unitRectCompactLayout;
                }
            }
            
            // The tick rectangle is in plot coordinates and starts after the caption strip.
            RectangleF tickRect = new RectangleF(unitRectangleWidth, 0f, xStart, newHeight);
            m_tickRect = tickRect;
            GC.KeepAlive(this);
        }
      
        /// <summary>
        /// Measures with the current UnitFont, so it must follow CreateUnitFont to reflect the
        /// refitted size.
        /// </summary>
        private SizeF MeasureString(Graphics graphics, string divStr)
        {
            PointF point = new PointF(0f, 0f);
            
            SizeF size = graphics.MeasureString(divStr, this.UnitFont, point, this.m_formatLeftLR);
            GC.KeepAlive(this);
            return size;
        }

        /// <summary>
        /// Caption strip width: a tenth of the label font size when both captions are empty, and
        /// 1.7 label font sizes when tick labels are shown (18 gives 30.6). Otherwise it is 0.1
        /// pixel.
        /// </summary>
        private float GetWidthOfUnitFont(string unitStr, string divStr)
        {
            if (String.IsNullOrEmpty(unitStr) && String.IsNullOrEmpty(divStr))
            {
                GC.KeepAlive(this);
                return m_labelFontSize * 0.1f;
            }
            AxesProperties properties = m_properties;
            if (properties.TickMarkSeparation != 0)
            {
                int tickMarkShown = properties.GridDivisions / properties.TickMarkSeparation;
                if (0 != tickMarkShown)
                {
                    return m_labelFontSize * 1.7f;
                }
            }
            GC.KeepAlive(this);
            return 0.1f;
        }
        private RectangleF EmptyRectangle()
        {
            RectangleF unitRect = new RectangleF(0f, 0f, 0f, 0f);
            RectangleF result = unitRect;
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// The preview string joins unit and division with seven spaces, so the font is fitted to
        /// both captions with a gap; with no unit, only the division is fitted. In a screenshot
        /// pass the regular and script fonts become one font at the fixed screenshot size.
        /// Otherwise the base class fits UnitFont to the region and the script font is 70% of it.
        /// </summary>
        private void CreateUnitFont(string unitStr, string divStr, Graphics graphics, RectangleF rectForUnitAndDivStrings)
        {
            string stringToPreview;
            if (String.IsNullOrEmpty(unitStr))
            {
                stringToPreview = divStr;
            }
            else
            {
                stringToPreview = unitStr + "       " + divStr;
            }
            if (m_screenshot == true)
            {
                Font UnitFontTemporary = this.UnitFont;
                Font UnitFontFinal;
                UnitFontFinal = new Font(UnitFont.FontFamily, LayoutCalculator.screenshotXYaxisFontSize, UnitFontTemporary.Style, GraphicsUnit.Pixel);
                UnitFont = UnitFontFinal;
                UnitFontSup = UnitFontFinal;
                m_screenshot = false;
            }
            else
            {
                UnitFont = base.GetSuitableFontSize(stringToPreview, graphics, rectForUnitAndDivStrings, UnitFont);
                GraphAxes.AxesProperties properties = m_properties;
                float unitFontSize = UnitFont.Size * 0.7f;
                Font UnitFontSupTemporary = this.UnitFont;

                UnitFontSup = new Font(UnitFontSupTemporary.FontFamily, unitFontSize, properties.FontStyle, GraphicsUnit.Pixel);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the left-aligned layout: tick labels start at the left edge, and the caption
        /// strip follows at xStart across the axis. Unlike the right-aligned builder, it clamps the
        /// division caption against the region width rather than its right edge.
        /// </summary>
        private void UpdateRectangles_Vertical_LeftAligned(Graphics graphics, int newWidth, int newHeight)
        {
            string unitStr = m_stringGenerator.GetUnitString();
            string divStr = m_stringGenerator.GetDivString();
            float halfHeight = (float)newHeight * 0.5f;
            
            float unitRectWidth = GetWidthOfUnitFont(unitStr, divStr);
            float xStart = (float)((double)newWidth - (double)unitRectWidth - (double)m_labelOffset);

            RectangleF highlightRect = new RectangleF(0f, 0f, newHeight, unitRectWidth);
            RectangleF rectForUnitAndDivStrings = highlightRect;
            GraphAxes.AxesProperties axesProperties = m_properties;
            if (axesProperties.TickMarkSeparation == 0 || axesProperties.GridDivisions / axesProperties.TickMarkSeparation == 0)
            {
                float widthWithNoTickLabel = m_labelFontSize;
                rectForUnitAndDivStrings = new RectangleF(widthWithNoTickLabel * 2f, 0f, (float)((double)newHeight - (double)widthWithNoTickLabel * 4.0), (float)newWidth);
            }
            CreateUnitFont(unitStr, divStr, graphics, rectForUnitAndDivStrings);
            SizeF divSize = MeasureString(graphics, divStr);

            SizeF unitSize = MeasureString(graphics, unitStr);
            
            float unitRectXStart = (float)((double)halfHeight - (double)unitSize.Width * 0.5);
            RectangleF unitRect = new RectangleF(unitRectXStart, xStart, unitSize.Width, unitRectWidth);
            m_unitRect = unitRect;
            if ((double)rectForUnitAndDivStrings.Width < (double)divSize.Width + (double)unitSize.Width)
            {
                RectangleF bluerectangle = EmptyRectangle();
                m_divRect = bluerectangle;
                CreateUnitFont(unitStr, ".", graphics, rectForUnitAndDivStrings);
                unitSize = MeasureString(graphics, unitStr);
                unitRectXStart = (float)((double)halfHeight - (double)unitSize.Width * 0.5);
                RectangleF unitRectColorbar = new RectangleF(unitRectXStart, 0f, unitSize.Width, unitSize.Height);
                m_unitRect = unitRectColorbar;
            }
            else
            {
                float divXStart = (float)(((double)unitSize.Width + (double)unitRectXStart) * 0.5 + (double)halfHeight);
                float divRectX = (float)((double)divXStart - (double)divSize.Width * 0.5);
                RectangleF divRect = new RectangleF(divRectX, xStart, divSize.Width, unitRectWidth);
                m_divRect = divRect;
            }
            if (m_divRect.Right > rectForUnitAndDivStrings.Width)
            {
                float divWidth = m_divRect.Width;
                SizeF divSizeF = new SizeF(m_divRect.Width, m_divRect.Height);
                double regionWidth = rectForUnitAndDivStrings.Width;
                float pointX = (float)(regionWidth - (double)divWidth);
                PointF divPoint = new PointF(pointX, m_divRect.Top);
                RectangleF divRect = new RectangleF(divPoint, divSizeF);
                m_divRect = divRect;
            }
            double xStartDiv = m_divRect.Left;
            double xEndUnit = m_unitRect.Right;
            if (xStartDiv < xEndUnit + 30.0)
            {
                double offsetX = xEndUnit + 30.0;
                float unitShift = (float)(offsetX - (double)m_divRect.Left);
                if ((double)unitShift < (double)m_unitRect.Left)
                {
                    SizeF unitSizeF = new SizeF(m_unitRect.Width, m_unitRect.Height);
                    float unitPointX = (float)((double)m_unitRect.Left - (double)unitShift);
                    PointF unitPoint = new PointF(unitPointX, m_unitRect.Top);
                    RectangleF unitRectColorbar = new RectangleF(unitPoint, unitSizeF);
                    m_unitRect = unitRectColorbar;
                }
                else
                {
                    RectangleF NoDivRect = EmptyRectangle();
                    m_divRect = NoDivRect;
                    CreateUnitFont(unitStr, ".", graphics, rectForUnitAndDivStrings);
                }
            }
            RectangleF tickRect = new RectangleF(0f, 0f, xStart, newHeight);
            m_tickRect = tickRect;
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Hides the division caption the same way the builders do. It sets an empty rectangle,
        /// which the renderer skips, and refits the unit font with "." in place of the division.
        /// </summary>
        private void HideDivisionString(string unitStr, Graphics graphics, RectangleF rectForUnitAndDivStrings)
        {
            RectangleF divRect = EmptyRectangle();
            m_divRect = divRect;
            CreateUnitFont(unitStr, ".", graphics, rectForUnitAndDivStrings);
        }
    }
}
