/*
 * Draws one axis of a graph. A subclass supplies the layout calculator and the tick-mark drawing,
 * while this base class runs each draw pass. Draw pushes the current AxesProperties range, grid
 * density and flags into the shared DisplayString, lets the layout recompute its rectangles and
 * fonts, then draws the unit string, the division string and the tick marks in that order. The
 * subclass constructor must set m_properties and m_layout, and SetDisplayString must be called
 * before any Draw, since both paths use those members.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using RalleLin;

namespace GraphAxes
{
    abstract class DisplayRenderer
    {
        protected enum SCRIPT_MODE { REGULAR, SUPERSCRIPT, SUBSCRIPT};
        /// <summary>
        /// One run of text and whether it is drawn normally, raised or lowered; produced by
        /// SplitStringOnSpecialCharacters.
        /// </summary>
        protected class StringOnScreen
        {
            public StringOnScreen(string str, SCRIPT_MODE m)
            {
                value = str;
                mode = m;
            }
            public string value;
            public SCRIPT_MODE mode;
        }

        public DisplayRenderer()
        {
            Color axesColor = Color.Black;

            axisPen   = new Pen(axesColor, 1);
            axisBrush = new SolidBrush(Color.Black);
            labelBrush = new SolidBrush(Color.Black);

            unitDisplayArea = new RectangleF(0, 0, 0, 0);
            tickDisplayArea = new RectangleF(0, 0, 0, 0);
           
        }

        public Color BackgroundColor
        {
            get
            {
                return m_backgroundColor;
            }
            set
            {
                m_backgroundColor = value;
            }
        }

        /// <summary>
        /// The same DisplayString object is shared with the layout calculator, so m_layout must
        /// already exist when this is called.
        /// </summary>
        public void SetDisplayString(DisplayString ds)
        {
            m_stringGenerator = ds;

            m_layout.SetDisplayString(ds);
        }

        /// <summary>
        /// Order matters here: SetMinMax rebuilds the generator's number format before any string
        /// is produced, and UpdateDimensions sets the fonts and rectangles that the three drawing
        /// steps read.
        /// </summary>
        public virtual void Draw(Graphics graphics, int plotWidth, int plotHeight, int axisID, Boolean isScreenshot)
        {
            // For the secondary x-axis, when both x-axis units convert into one another, the range
            // is converted into the secondary unit, with the excitation wavelength as an input, so
            // that the end labels show that unit. In every other case the raw range is used.
            if (axisID == SecondaryXAxisID && Unit.IsMutuallyConvertibleXAxisUnit((Unit)m_properties.XAxisUnit) && Unit.IsMutuallyConvertibleXAxisUnit((Unit)m_properties.SecondaryXAxisUnit))
            {
                Unit secondAxisUnit = (Unit)m_properties.SecondaryXAxisUnit;
                double excitationWavelengthOnAxis = m_properties.ExcitationWavelengthOnAxis;

                double minInSecondAxisUnit = secondAxisUnit.ConvertValueTo(m_properties.GraphMin, (Unit)m_properties.XAxisUnit, excitationWavelengthOnAxis);
                double maxInSecondAxisUnit = secondAxisUnit.ConvertValueTo(m_properties.GraphMax, (Unit)m_properties.XAxisUnit, excitationWavelengthOnAxis);
                m_stringGenerator.SetMinMax(minInSecondAxisUnit, maxInSecondAxisUnit);
            }
            else
            {
                m_stringGenerator.SetMinMax(m_properties.GraphMin, m_properties.GraphMax);
            }
            m_stringGenerator.SetGridDensity(m_properties.GridDivisions);
            m_stringGenerator.DisplayDivisionString = m_properties.DisplayDivisionString;
            m_layout.IsRightAligned = m_properties.IsRightAligned;
            m_layout.UpdateDimensions(graphics, plotWidth, plotHeight, isScreenshot);
            DrawUnitString(graphics);
            DrawDivisionString(graphics);

            // The units are passed as ints so that the tick-mark drawer can convert the
            // intermediate labels in the same way as the end labels.
            DrawTickMarks(graphics, plotWidth, plotHeight, axisID, (int)m_properties.XAxisUnit, m_properties.SecondaryXAxisUnit, isScreenshot);

        }

        public virtual void Draw(Graphics graphics, int plotWidth, int plotHeight, int axisID)
        {
            Draw(graphics, plotWidth, plotHeight, axisID, false);
        }



        #region Abstract functions

        public abstract Boolean IsHorizontal();
        
        protected abstract void DrawUnitString(Graphics graphics);
        protected abstract void DrawDivisionString(Graphics graphics);
        
        protected abstract void DrawTickMarks(Graphics graphics, int plotWidth, int plotHeight, int axisID, int xAxisUnit, int secXAxisUnit, bool screenshot);
        protected abstract void DrawTickMarks(Graphics graphics, int plotWidth, int plotHeight, int axisID);

        #endregion

        #region Protected functions
        /// <summary>
        /// Returns false if any tick label collides with the min label at the left edge, with the
        /// max label at the right edge, or with its neighbour. With two or fewer labels it always
        /// reports a fit, which is what ends the density loop in DrawTickMarks.
        /// m_layout.m_labelOffset is passed to Overlap as the spacing.
        /// </summary>
        protected Boolean AllLabelsFit(TickMarkLabel[] ticklabels, Graphics graphics)
        {
            if (ticklabels.Length <= 2)
            {
                return true;
            }

            // Box of the min-value string, anchored at the tick area's top-left corner where
            // DrawTickMarks left-aligns it; it is compared against the first tick label only.
            RectangleF maxLabel = new RectangleF(m_layout.m_tickRect.Left, m_layout.m_tickRect.Top,
                       graphics.MeasureString(m_stringGenerator.GetMinString(),
                                              m_layout.LabelFont,
                                              new PointF(m_layout.m_tickRect.Left, m_layout.m_tickRect.Top),
                                              m_layout.m_formatLeftLR
                                             ).Width,
                       graphics.MeasureString(m_stringGenerator.GetMinString(), m_layout.LabelFont,
                                              new PointF(m_layout.m_tickRect.Left, m_layout.m_tickRect.Top),
                                              m_layout.m_formatLeftLR
                                             ).Height);
            
            if (CollisionTesting.Overlap(maxLabel, ticklabels[0].labelArea, m_layout.m_labelOffset) == true)
                                              
            {
                return false;
            }

            // Box at the right end of the tick area. Its left edge is the area's right edge minus
            // the measured width of the max-value string, and it is compared against the last tick
            // label only.
            RectangleF minLabel = new RectangleF((float)(m_layout.m_tickRect.Right - graphics.MeasureString(m_stringGenerator.GetMaxString(),
                                                                                                            m_layout.LabelFont,
                                                                                                            new PointF(m_layout.m_tickRect.Left,
                                                                                                            m_layout.m_tickRect.Top),
                                                                                                            m_layout.m_formatRightLR).Width),
                                                 m_layout.m_tickRect.Top,
                                                 graphics.MeasureString(m_stringGenerator.GetMinString(), m_layout.LabelFont,
                                                                        new PointF(m_layout.m_tickRect.Left, m_layout.m_tickRect.Top),
                                                                        m_layout.m_formatLeftLR).Width,
                                                 graphics.MeasureString(m_stringGenerator.GetMinString(), m_layout.LabelFont,
                                                                        new PointF(m_layout.m_tickRect.Left, m_layout.m_tickRect.Top),
                                                                        m_layout.m_formatLeftLR).Height);

            if (CollisionTesting.Overlap(minLabel, ticklabels[ticklabels.Length - 1].labelArea, m_layout.m_labelOffset))
            {
                return false;
            }

            // Each adjacent pair of tick labels is tested, and the first overlap rejects the
            // current density.
            for (int index = 0; index < ticklabels.Length - 1; index++)
            {
                RectangleF center1 = ticklabels[index].labelArea;
                RectangleF center2 = ticklabels[index + 1].labelArea;

                if (CollisionTesting.Overlap(center1, center2, m_layout.m_labelOffset) == true)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits text at the "_{" (subscript) and "^{" (superscript) openers and at "}" closers
        /// into runs tagged with their mode. Example: "m^{2}s" yields "m" regular, "2" superscript
        /// and "s" regular. Empty runs are kept: a string starting with "^{" gives an empty regular
        /// run first, and an empty string gives one empty regular run. Any "}" returns the mode to
        /// regular.
        /// </summary>
        protected IEnumerable<StringOnScreen> SplitStringOnSpecialCharacters(String str)
        {
            var partsOfString = new LinkedList<StringOnScreen>();

            SCRIPT_MODE currentMode = SCRIPT_MODE.REGULAR;
            int startString = 0;
            int currentIndex;

            for (currentIndex = 0; currentIndex < str.Length; currentIndex++)
            {
                // The length guard keeps the two-character Substring inside the string when the
                // scan reaches the last character.
                if ((currentIndex < str.Length - 1) && (str.Substring(currentIndex, 2).Equals("_{")))
                {
                    string partOfString = str.Substring(startString, currentIndex - startString);
                    partsOfString.AddLast(new StringOnScreen(partOfString, currentMode));

                    startString = currentIndex + 2;
                    // Skips the "{" as well; with the loop's own increment, scanning resumes right
                    // after the opener.
                    currentIndex++;

                    currentMode = SCRIPT_MODE.SUBSCRIPT;
                }
                else if ((currentIndex < str.Length - 1) && (str.Substring(currentIndex, 2).Equals("^{")))
                {
                    string partOfString = str.Substring(startString, currentIndex - startString);
                    partsOfString.AddLast(new StringOnScreen(partOfString, currentMode));

                    startString = currentIndex + 2;
                    currentIndex++;

                    currentMode = SCRIPT_MODE.SUPERSCRIPT;
                }
                else if (str.Substring(currentIndex, 1).Equals("}"))
                {
                    string partOfString = str.Substring(startString, currentIndex - startString);
                    partsOfString.AddLast(new StringOnScreen(partOfString, currentMode));

                    startString = currentIndex + 1;

                    currentMode = SCRIPT_MODE.REGULAR;
                }
            }
            // currentIndex equals str.Length here, so this takes everything after the last marker,
            // in whatever mode is still open.
            string rest = str.Substring(startString, currentIndex - startString);
            partsOfString.AddLast(new StringOnScreen(rest, currentMode));

            return partsOfString;
        }
        #endregion

        #region Protected members

        /// <summary>
        /// The axisID value that selects the secondary-unit conversion in Draw and in
        /// DrawTickMarks.
        /// </summary>
        protected int SecondaryXAxisID = 2;

        protected AxesProperties   m_properties;
        protected LayoutCalculator m_layout;

        protected DisplayString    m_stringGenerator;

        protected Pen axisPen;
        protected SolidBrush axisBrush;
        protected SolidBrush labelBrush;

        protected RectangleF unitDisplayArea;
        protected RectangleF tickDisplayArea;

        protected Font m_axisUnitFont;

        #endregion

        #region Private members

        private Color m_backgroundColor;

        #endregion
    }
}
