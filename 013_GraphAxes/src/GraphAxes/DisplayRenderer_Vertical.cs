/*
 * Draws a vertical axis: rotated unit and division captions, the min and max values at the bottom
 * and top of the plot, and evenly spaced intermediate tick labels with short marks. The
 * constructor pairs the renderer with a LayoutCalculator_Vertical built from the same properties.
 * The drawing methods read that layout's rectangles, fonts and string formats, so the layout must
 * be updated for the current size before drawing. Text comes from the inherited string generator.
 * DrawTickMarks may first resize the shared label font, then thins the tick labels by raising a
 * step until they all fit, while DrawString rotates the Graphics for the captions and resets it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GraphAxes
{
    internal class DisplayRenderer_Vertical : GraphAxes.DisplayRenderer
    {
        /// <summary>
        /// Builds the vertical layout calculator from the same properties object, so renderer and
        /// layout read the same alignment, font and grid settings.
        /// </summary>
        public DisplayRenderer_Vertical(AxesProperties properties)
        {
            m_properties = properties;
            m_layout = new LayoutCalculator_Vertical(properties);
        }
        public override bool IsHorizontal()
        {
            return false;
        }

        /// <summary>
        /// Draws the description-and-unit caption in the layout's unit rectangle with the unit and
        /// script fonts; an empty caption draws nothing.
        /// </summary>
        protected override void DrawUnitString(Graphics bmp)
        {
            String unit = m_stringGenerator.GetUnitString();
            if (String.IsNullOrEmpty(unit))
            {
                GC.KeepAlive(this);
                return;
            }
            GraphAxes.LayoutCalculator layout = m_layout;
            DrawString(bmp, unit, layout.m_unitRect, layout.UnitFont, layout.UnitFontSup);
        }

        /// <summary>
        /// The division caption is drawn only when the layout reserved a rectangle of positive
        /// width, the string is non-empty and CompactLayout is off. The layout gives this rectangle
        /// zero size when the caption does not fit, which ends in the first early return.
        /// </summary>
        protected override void DrawDivisionString(Graphics bmp)
        {
            RectangleF div = m_layout.m_divRect;

            if (div.Width <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            String divStr = m_stringGenerator.GetDivString();
            GraphAxes.AxesProperties properties = m_properties;
            
            if ( !String.IsNullOrEmpty(divStr) && !properties.CompactLayout)
            {
                GraphAxes.LayoutCalculator layout = m_layout;
                DrawString(bmp, divStr, layout.m_divRect, layout.UnitFont, layout.UnitFontSup);
                return;
            }
           
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the min value flush with the bottom of the plot and the max value at its top, then
        /// the intermediate labels and marks. A screenshot call skips font resizing, so the size
        /// the layout chose for screenshots stays in effect.
        /// </summary>
        protected override void DrawTickMarks(Graphics bmp, int plotWidth, int plotHeight, int axidID, int xAxisUnit, int secXAxisUnit , bool screenshot)
        {
            if (!screenshot)
            {
                DetermineAxisLabelFontSize(bmp);
            }
            PointF point = new PointF(0f, 0f);
            
            LayoutCalculator layout = m_layout;
            StringFormat formatLeftLR = layout.m_formatLeftLR;
            Font labelFont = layout.LabelFont;

            // Both end labels take the height of the min string in the current label font, so the
            // min label's box ends exactly at plotHeight. Example: plotHeight 200 and a
            // 14-pixel-high string give a box from 186 to 200.
            SizeF minValueSize = bmp.MeasureString(m_stringGenerator.GetMinString(), labelFont, point, formatLeftLR);
            float top = (float)(plotHeight - minValueSize.Height);
            RectangleF minValueArea = new RectangleF(m_layout.m_tickRect.Left, top, m_layout.m_tickRect.Width, minValueSize.Height);
            RectangleF maxValueArea = new RectangleF(m_layout.m_tickRect.Left, 0f, m_layout.m_tickRect.Width, minValueSize.Height);
            SolidBrush labelBrush = this.labelBrush;
            Font minLabelFont = m_layout.LabelFont;
            bmp.DrawString(m_stringGenerator.GetMinString(), minLabelFont, labelBrush, minValueArea, GetTickMarkStringFormat());
            SolidBrush maxLabelBrush = this.labelBrush;
            Font maxLabelFont = m_layout.LabelFont;
            bmp.DrawString(m_stringGenerator.GetMaxString(), maxLabelFont, maxLabelBrush, maxValueArea, GetTickMarkStringFormat());

            int tick = m_properties.TickMarkSeparation;
            if (tick == 0)
            {
                GC.KeepAlive(this);
            }
            else
            {
                // Intermediate labels need more than two tick intervals. With GridDivisions 10 and
                // TickMarkSeparation 5 the quotient is 2, so only the min and max labels appear.
                // This check also guarantees a nonzero divisor in GetTickMarkLabels.
                if (m_properties.GridDivisions / m_properties.TickMarkSeparation <= 2)
                {
                    GC.KeepAlive(this);
                    return;
                }
                int stepping = 1;
                TickMarkLabel[] tickMarkLabels = GetTickMarkLabels(1, bmp, plotWidth, plotHeight);
                Pen tickMarkPen = new Pen(Color.Black, 1f);
                float tickMarkStart;
                // On right-aligned axes each mark is four pixels long and ends at the plot's right
                // edge.
                if (m_properties.IsRightAligned)
                {
                    tickMarkStart = (float)plotWidth - 4f;
                }
                else
                {
                    tickMarkStart = 0f;
                }
                float tickMarkStop;
                if (m_properties.IsRightAligned)
                {
                    tickMarkStop = plotWidth;
                }
                else
                {
                    tickMarkStop = 0f;
                }
                // Starts with every interior tick labelled and raises the step by one until
                // AllLabelsFit accepts the set: step 2 keeps every second tick, step 3 every
                // third, and so on.
                if (!AllLabelsFit(tickMarkLabels, bmp))
                {
                    do
                    {
                        stepping++;
                        tickMarkLabels = GetTickMarkLabels(stepping, bmp, plotWidth, plotHeight);
                    }
                    while (!AllLabelsFit(tickMarkLabels, bmp));
                }
                // Each label is drawn in its precomputed area, and its mark is a horizontal line
                // at the label's vertical centre.
                int i = 0;
                if (0 < tickMarkLabels.Length)
                {
                    do
                    {
                        TickMarkLabel tickMarkLabel = tickMarkLabels[i];
                        SolidBrush tickMarkLabelBrush = this.labelBrush;
                        Font tickMarkLabelFont = m_layout.LabelFont;
                        String label = tickMarkLabel.label;
                        bmp.DrawString(label, tickMarkLabelFont, tickMarkLabelBrush, tickMarkLabel.labelArea, GetTickMarkStringFormat());
                        float tickMarkYPos = tickMarkLabel.linePosition;
                        bmp.DrawLine(tickMarkPen, tickMarkStart, tickMarkYPos, tickMarkStop, tickMarkYPos);
                        i++;
                    }
                    while (i < tickMarkLabels.Length);
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Overload for callers without axis-unit arguments; because screenshot is false, it always
        /// resizes the label font first.
        /// </summary>
        protected override void DrawTickMarks(Graphics bmp, int plotWidth, int plotHeight,int axidID)
        {
            DrawTickMarks(bmp, plotWidth, plotHeight, axidID, 0,0,false);
        }

        /// <summary>
        /// Fits the label font to the tick area, using the min and max strings as the expected
        /// widest labels. The limits are the tick rectangle width minus the label offset, and a
        /// third of its height. The font first grows one pixel at a time while both strings stay
        /// under 65% of these limits. It then shrinks one pixel at a time while either string
        /// reaches a full limit, stopping at 2 pixels. Example: width 60 and offset 5 give a
        /// 55-pixel limit, so growth stops once the max string is 35.75 wide.
        /// </summary>
        private void DetermineAxisLabelFontSize(Graphics bmp)
        {
            String minValueString = m_stringGenerator.GetMinString();
            String maxValueString = m_stringGenerator.GetMaxString();
            SizeF maxValueSize = bmp.MeasureString(maxValueString, m_layout.LabelFont, new PointF(0f, 0f), m_layout.m_formatLeftLR);

            SizeF minValueSize = bmp.MeasureString(minValueString, m_layout.LabelFont, new PointF(0f, 0f), m_layout.m_formatLeftLR);

            double tickRectWidth = m_layout.m_tickRect.Width;
            float maximumWidth = (float)(tickRectWidth - m_layout.m_labelOffset);
            float maximumHeight = m_layout.m_tickRect.Height / 3f;
            Font font = m_layout.LabelFont;
            // The size starts from the layout's size rounded to whole pixels, so every grow or
            // shrink step lands on an integer size.
            float fontSize = (float)Math.Round((double)m_layout.m_labelFontSize);
            double doubleMaximumWidth = maximumWidth * 0.65;
            if (maxValueSize.Width < doubleMaximumWidth)
            {
                while (minValueSize.Width < doubleMaximumWidth)
                {
                    double doubleMaximumHeight = maximumHeight * 0.65;
                    if ((double)maxValueSize.Height >= doubleMaximumHeight || (double)minValueSize.Height >= doubleMaximumHeight)
                    {
                        break;
                    }
                    fontSize += 1f;
                    font = new Font(m_properties.FontFamily, fontSize, m_properties.FontStyle, GraphicsUnit.Pixel);
                    maxValueSize = bmp.MeasureString(maxValueString, font, new PointF(0f, 0f), m_layout.m_formatLeftLR);
                    minValueSize = bmp.MeasureString(minValueString, font, new PointF(0f, 0f), m_layout.m_formatLeftLR);
                    if ((double)maxValueSize.Width >= doubleMaximumWidth)
                    {
                        break;
                    }
                }
            }
            // The shrink loop is skipped entirely when the size is already 2 pixels or less.
            float axisLabelMinimumSize = 2f;
            if (fontSize > axisLabelMinimumSize)
            {
                while ((double)maxValueSize.Width >= (double)maximumWidth || (double)minValueSize.Width >= (double)maximumWidth || (double)maxValueSize.Height >= (double)maximumHeight || (double)minValueSize.Height >= (double)maximumHeight)
                {
                    fontSize -= 1f;
                    font = new Font(m_properties.FontFamily, fontSize, m_properties.FontStyle, GraphicsUnit.Pixel);
                    maxValueSize = bmp.MeasureString(maxValueString, font, new PointF(0f, 0f), m_layout.m_formatLeftLR);
                    minValueSize = bmp.MeasureString(minValueString, font, new PointF(0f, 0f), m_layout.m_formatLeftLR);
                    if (fontSize <= axisLabelMinimumSize)
                    {
                        break;
                    }
                }
            }
            // The fitted font replaces the layout's label font, and GetTickMarkLabels and the draw
            // calls then measure with it.
            m_layout.m_labelFontSize = fontSize;
            m_layout.LabelFont = font;
        }
        

        /// <summary>
        /// Draws text turned a quarter turn counter-clockwise, so it reads from bottom to top.
        /// After the rotation and the translation by the visible height, a point (x, y) in rect
        /// coordinates lands at screen (y, height - x). So rect.Left is a distance up from the
        /// bottom edge and rect.Top a distance in from the left edge.
        /// </summary>
        private void DrawString(Graphics bmp, String str, RectangleF rect, Font regularFont, Font superscriptFont)
        {
            // A zero width or height is how the layout marks a caption as hidden, so nothing is
            // drawn and the transform is left untouched.
            if (rect.Height == 0f || rect.Width == 0f)
            {
                GC.KeepAlive(this);
                return;
            }
            RectangleF visibleClipBounds = bmp.VisibleClipBounds;
            SizeF size = visibleClipBounds.Size;

            bmp.RotateTransform(-90f);
            bmp.TranslateTransform(-size.Height, 0f);
            // The string is split into segments that are drawn one after another. Each segment
            // advances the running position by its own measured width.
            IEnumerable<GraphAxes.DisplayRenderer.StringOnScreen> stringOnScreens = SplitStringOnSpecialCharacters(str);

            float xPosition = rect.Left;
            float yPosition = rect.Top;
            using (IEnumerator<GraphAxes.DisplayRenderer.StringOnScreen> enumerator = stringOnScreens.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DisplayRenderer.StringOnScreen current = enumerator.Current;
                    
                    DisplayRenderer.SCRIPT_MODE txtMode = current.mode;
                    // Subscripts use the smaller font and sit lower by 25% of the rect height.
                    // Each segment's box runs from the current position to rect.Right.
                    if (txtMode == DisplayRenderer.SCRIPT_MODE.SUBSCRIPT)
                    {
                        PointF origin = new PointF(xPosition, yPosition);
                        size = bmp.MeasureString(current.value, superscriptFont, origin, m_layout.m_formatLeftLR);
                        float top = (float)((double)rect.Height * 0.25 + yPosition);
                        float subscriptWidth = (float)((double)rect.Right - (double)xPosition);
                        RectangleF subscriptRect = new RectangleF(xPosition, top, subscriptWidth, rect.Height);

                        bmp.DrawString(current.value, superscriptFont, axisBrush, subscriptRect, m_layout.m_formatLeftLR);
                        xPosition = (float)((double)size.Width + (double)xPosition);
                        continue;
                    }

                    // Superscripts use the smaller font and are raised by 14% of the rect height;
                    // any other mode is drawn in the regular font at the rect's top.
                    if (txtMode == DisplayRenderer.SCRIPT_MODE.SUPERSCRIPT)
                    {
                        PointF origin = new PointF(xPosition, yPosition);
                        size = bmp.MeasureString(current.value, superscriptFont, origin, m_layout.m_formatLeftLR);
                        float top = (float)((double)yPosition - (double)rect.Height * 0.14000000059604645);
                        float width = (float)((double)rect.Right - (double)xPosition);
                        RectangleF superscriptRect = new RectangleF(xPosition, top, width, rect.Height);

                        bmp.DrawString(current.value, superscriptFont, axisBrush, superscriptRect, m_layout.m_formatLeftLR);
                        xPosition = (float)((double)size.Width + (double)xPosition);
                    }
                    else
                    {
                        PointF origin = new PointF(xPosition, yPosition);
                        size = bmp.MeasureString(current.value, regularFont, origin, m_layout.m_formatLeftLR);
                        float width = (float)((double)rect.Right - (double)xPosition);
                        RectangleF regularRect = new RectangleF(xPosition, yPosition, width, rect.Height);

                        bmp.DrawString(current.value, regularFont, axisBrush, regularRect, m_layout.m_formatLeftLR);
                        xPosition = (float)((double)size.Width + (double)xPosition);
                    }
                }
            }
            // Resetting to identity undoes the rotation so later drawing on this Graphics is
            // unrotated; any transform set before this call is discarded as well.
            bmp.ResetTransform();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Tick label alignment follows the axis alignment, taking the layout's right-aligned
        /// format only for right-aligned axes.
        /// </summary>
        private StringFormat GetTickMarkStringFormat()
        {
            if (m_properties.IsRightAligned)
            {
                GC.KeepAlive(this);
                return m_layout.m_formatRightLR;
            }
            return m_layout.m_formatLeftLR;
        }
        
        /// <summary>
        /// Builds labels for every stepping-th interior tick, leaving out tick 0 and the last tick,
        /// whose min and max labels DrawTickMarks draws itself. With GridDivisions 10 and
        /// TickMarkSeparation 2 there are 5 intervals. Step 1 yields ticks 1 to 4 and step 2 yields
        /// ticks 2 and 4, matching the array size ceil((5 - stepping) / stepping).
        /// </summary>
        private TickMarkLabel[] GetTickMarkLabels(int stepping, Graphics bmp, int plotWidth, int plotHeight)
        {
            int markIndex = 0;

            int tickMarkShown;
            if (m_properties.TickMarkSeparation == 0)
            {
                tickMarkShown = 0;
            }
            else
            {
                tickMarkShown = m_properties.GridDivisions / m_properties.TickMarkSeparation;
            }
            TickMarkLabel[] labels = new TickMarkLabel[(int)Math.Ceiling((double)(tickMarkShown - stepping) / stepping)];
            
            int tick;
            if (m_properties.TickMarkSeparation == 0)
            {
                tick = 0;
            }
            else
            {
                tick = m_properties.GridDivisions / m_properties.TickMarkSeparation;
            }
            float yOffset = (float)plotHeight;
            // Pixels per tick interval, counted up from the bottom: plotHeight 200 over 5
            // intervals gives 40, so tick 1 sits at y 160.
            float tickMarkScale = (float)(yOffset / tick);
            for (int i = stepping; i < tick; i = i + stepping)
            {
                labels[markIndex] = new TickMarkLabel();

                int maxGridNumber;
                if (m_properties.TickMarkSeparation == 0)
                {
                    maxGridNumber = 0;
                }
                else
                {
                    maxGridNumber = m_properties.GridDivisions / m_properties.TickMarkSeparation;
                }
                
                double min = m_properties.GraphMin;
                // Values are spaced linearly between GraphMin and GraphMax; a range of 0 to 10
                // over 5 intervals makes tick 1 show 2.
                double length = (m_properties.GraphMax - min) * i / maxGridNumber;
                
                double valueToDisplay = m_properties.GraphMin + length;
                
                labels[markIndex].label = m_stringGenerator.GetValueString(valueToDisplay);
                float linePosition = (float)(yOffset - (float)i * tickMarkScale);
                
                PointF point = new PointF(0f, linePosition);
                SizeF textSize = bmp.MeasureString(labels[markIndex].label, m_layout.LabelFont, point, m_layout.m_formatCenterLR);
                float width = (float)((double)m_layout.m_tickRect.Width - (double)m_layout.m_labelOffset);
                
                // The label box is centred vertically on the mark and spans the tick rectangle
                // minus the label offset.
                var y = (float)((double)linePosition - textSize.Height * 0.5);
                RectangleF labelArea = new RectangleF(m_layout.m_tickRect.Left, y, width, textSize.Height);
                labels[markIndex].labelArea = labelArea;
                labels[markIndex].linePosition = linePosition;
                markIndex++;
            }
            GC.KeepAlive(this);

            return labels;
        }      
    }
}
