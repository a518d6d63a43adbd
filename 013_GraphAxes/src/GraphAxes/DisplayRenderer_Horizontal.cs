/*
 * Draws a horizontal axis: the min and max values at the two ends of the tick area, as many
 * intermediate tick labels as fit, and the unit and division strings in the lower band.
 * GetTickMarkLabels places evenly spaced labels for a given stepping. DrawTickMarks raises the
 * stepping until AllLabelsFit accepts the labels, then ChangeLabelsUnit rewrites them in the
 * secondary unit when drawing the secondary x-axis. All positions come from the rectangles and
 * fonts the layout calculator computed in the same Draw call.
 */
using System;
using System.Drawing;
using RalleLin;

namespace GraphAxes
{
    class DisplayRenderer_Horizontal : DisplayRenderer
    {
        public DisplayRenderer_Horizontal(AxesProperties properties)
            : base()
        {
            m_properties = properties;
            m_layout = new LayoutCalculator_Horizontal(properties);
        }

        public override bool IsHorizontal()
        {
            return true;
        }

        protected override void DrawUnitString(Graphics graphics)
        {
            string uStr = m_stringGenerator.GetUnitString();

            // Nothing is drawn for a null or empty unit string; otherwise the string is centred in
            // the unit rectangle.
            if (string.IsNullOrEmpty(uStr) == false)
            {
                LayoutCalculator l = m_layout;

                graphics.DrawString(uStr, l.UnitFont, axisBrush, l.m_unitRect, l.m_formatCenterLR);
            }
        }

        protected override void DrawDivisionString(Graphics graphics)
        {
            string dStr = m_stringGenerator.GetDivString();

            if (!String.IsNullOrEmpty(dStr))
            {
                LayoutCalculator l = m_layout;

                graphics.DrawString(dStr, l.UnitFont, axisBrush, l.m_divRect, l.m_formatCenterLR);
            }
        }
        
        protected override void DrawTickMarks(Graphics graphics, int plotWidth, int plotHeight, int axisID, int xAxisUnit, int secXAxisUnit, bool screenshot)
        {
            TickMarkLabel[] ticklabels;
            int tickDensity = 1;

            LayoutCalculator l;

            l = m_layout;
            // The min and max strings share the tick rectangle and differ only in alignment, so
            // they sit at its left and right edges.
            graphics.DrawString(m_stringGenerator.GetMinString(), l.LabelFont, labelBrush,
                                l.m_tickRect, l.m_formatLeftLR);

            l = m_layout;
            graphics.DrawString(m_stringGenerator.GetMaxString(), l.LabelFont, labelBrush,
                                l.m_tickRect, l.m_formatRightLR);

            // With no separation, or with at most two tick intervals, only the end labels are
            // drawn.
            if (m_properties.TickMarkSeparation == 0 || m_properties.GridDivisions / m_properties.TickMarkSeparation <= 2)
            {
                return;
            }


            ticklabels = GetTickMarkLabels(tickDensity, graphics, plotWidth, plotHeight);

            Pen tickPen = new Pen(Color.Black, 1);
            
            // Each pass keeps every stepping-th interval. With 10 intervals, stepping 1 gives 9
            // labels, 2 gives 4, 3 gives 3 and 4 gives 2. Two labels always count as fitting, so
            // the loop ends.
            while (AllLabelsFit(ticklabels, graphics) == false)
            {
                tickDensity++;

                ticklabels = GetTickMarkLabels(tickDensity, graphics, plotWidth, plotHeight);
            }

            // The fit was decided on the primary-unit text; the conversion runs afterwards and can
            // only widen the label boxes.
            if (axisID == SecondaryXAxisID && Unit.IsMutuallyConvertibleXAxisUnit((Unit)xAxisUnit) && Unit.IsMutuallyConvertibleXAxisUnit((Unit)secXAxisUnit))
            {
                ticklabels = ChangeLabelsUnit(graphics, ticklabels, xAxisUnit, secXAxisUnit);
            }

            for (int index = 0; index < ticklabels.Length; index++)
            {
                TickMarkLabel currentTick = ticklabels[index];
                RectangleF labelArea = currentTick.labelArea;
                String labelToPrint = currentTick.label;

                l = m_layout;
                graphics.DrawString(labelToPrint, l.LabelFont, labelBrush, labelArea, l.m_formatCenterLR);
                // Each tick is a 4-pixel vertical line starting at the top of the surface, at the
                // label's x position.
                graphics.DrawLine(tickPen, currentTick.linePosition, 0, currentTick.linePosition, 4);

            }
        }

        protected override void DrawTickMarks(Graphics graphics, int plotWidth, int plotHeight, int axisID)
        {
            DrawTickMarks(graphics, plotWidth, plotHeight, axisID, 0, 0, false);
        }

        #region Protected functions

        /// <summary>
        /// Builds labels for tick indices stepping, 2·stepping and so on, up to but not including
        /// the tick count. This leaves out the two ends, where the min and max strings go, and
        /// ceil((ticks − stepping) / stepping) is exactly that count. Example: range 0–100, 10
        /// ticks, plotWidth 500 and index 4 give the value 40 at x 200.
        /// </summary>
        protected TickMarkLabel[] GetTickMarkLabels(int stepping, Graphics graphics, int plotWidth, int plotHeight)
        {
            int markIndex = 0;

            int ticks = (m_properties.TickMarkSeparation == 0 ? 0 : m_properties.GridDivisions / m_properties.TickMarkSeparation);

            int numberOfTicks = (int)Math.Ceiling((double)(float)(ticks - stepping) / (float)(stepping));

            var labels = new TickMarkLabel[numberOfTicks];

            for (int index = stepping; index < ((m_properties.TickMarkSeparation == 0) ? 0 : m_properties.GridDivisions / m_properties.TickMarkSeparation); index += stepping)
            {
                labels[markIndex] = new TickMarkLabel();

                int ticksOnAxis = (m_properties.TickMarkSeparation == 0) ? 0 : m_properties.GridDivisions / m_properties.TickMarkSeparation;

                double tmValue = m_properties.GraphMin + (m_properties.GraphMax - m_properties.GraphMin) * (double)index / ticksOnAxis;
                labels[markIndex].labelValue = tmValue;
                labels[markIndex].label = m_stringGenerator.GetValueString(tmValue);

                int tickCount = (m_properties.TickMarkSeparation == 0) ? 0 : m_properties.GridDivisions / m_properties.TickMarkSeparation;

                float tickX = (float)((double)index * plotWidth / tickCount);
                float labelTop = m_layout.m_labelOffset;

                PointF origin = new PointF(tickX, labelTop);
                SizeF sizeOfStringOnTick = graphics.MeasureString(labels[markIndex].label, m_layout.LabelFont, origin, m_layout.m_formatCenterLR);

                float labelHeight = m_layout.m_labelFontSize;
                // The box is centred horizontally on the tick line and starts m_labelOffset below
                // the top. Its height is the label font size, not the measured height.
                float labelLeft = (float)(tickX - sizeOfStringOnTick.Width * 0.5);
                labels[markIndex].labelArea = new RectangleF(labelLeft, labelTop, sizeOfStringOnTick.Width, labelHeight);
                labels[markIndex].linePosition = tickX;
                markIndex++;
            }
            return labels;
        }

        /// <summary>
        /// Converts each label's value from the primary unit to the secondary unit in place and
        /// regenerates its text; the same array is returned. A box is only widened when the new
        /// text is longer, and its left edge stays put, so the extra width extends to the right.
        /// </summary>
        protected TickMarkLabel[] ChangeLabelsUnit(Graphics graphics, TickMarkLabel[] labelsPrimaryXaxis, int xAxisUnit, int secXAxisUnit)
        {
            Unit secondXAxisUnit = (Unit)secXAxisUnit;

            for (int currLabelCounter = 0; currLabelCounter < labelsPrimaryXaxis.Length; ++currLabelCounter)
            {
                labelsPrimaryXaxis[currLabelCounter].labelValue = secondXAxisUnit.ConvertValueTo(labelsPrimaryXaxis[currLabelCounter].labelValue, (Unit)xAxisUnit, m_properties.ExcitationWavelengthOnAxis);

                labelsPrimaryXaxis[currLabelCounter].label = m_stringGenerator.GetValueString(labelsPrimaryXaxis[currLabelCounter].labelValue);

                SizeF sizeOfStringOnTick = graphics.MeasureString(labelsPrimaryXaxis[currLabelCounter].label, m_layout.LabelFont);

                if (labelsPrimaryXaxis[currLabelCounter].labelArea.Width < sizeOfStringOnTick.Width)
                {
                    labelsPrimaryXaxis[currLabelCounter].labelArea.Width = sizeOfStringOnTick.Width;
                }
            }
            return labelsPrimaryXaxis;
        }

        #endregion
    }
}
