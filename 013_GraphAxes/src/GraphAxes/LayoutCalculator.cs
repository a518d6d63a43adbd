using System;
using System.Drawing;
using System.Drawing.Text;

namespace GraphAxes
{
    /// <summary>
    ///  Abstract class for calculating the text/string
    /// components and the tickmarks of the graph axes
    /// </summary>
    internal abstract class LayoutCalculator
    {

        public LayoutCalculator(AxesProperties properties)
        {
            //Create formats that apply to the axis strings and the unit strings
            m_properties = properties;
            this.m_calcPlotWidth = 0;
            this.m_calcPlotHeight = 0;

            // These limits bound the font search in GetSuitableFontSize and are independent of
            // AxesProperties.MaxFontSize.
            this.MinimumFontSize = 6;
            this.MaximumFontSize = 20;

            //
            // Format of the secondary x axis unit string
            //
            VerticalFormat = new StringFormat(StringFormatFlags.DirectionRightToLeft | StringFormatFlags.DirectionVertical);

            VerticalFormat.Alignment = StringAlignment.Center;

            // Format of the String on an XY graph at the center when Compact Layout is selected                
            m_formatCenterLR = new StringFormat(StringFormatFlags.NoClip);
            m_formatCenterLR.Alignment = StringAlignment.Center;

            // Format of the String on an XY graph at the right when Compact Layout is not active           
            m_formatRightLR = new StringFormat(StringFormatFlags.NoClip);
            m_formatRightLR.Alignment = StringAlignment.Far;

            // Format of the String on an XY graph at the left when Compact Layout is not active           
            m_formatLeftLR = new StringFormat(StringFormatFlags.NoClip);
            m_formatLeftLR.Alignment = StringAlignment.Near;

            //should the labels be right(false) or left(true) aligned?
            IsRightAligned = false;

            //translation of the unit
            m_unitTranslation = new PointF(0, 0);

            //translation of the division text
            m_divTranslation = new PointF(0, 0);

            GC.KeepAlive(this);
        }

        public abstract void UpdateDimensions(Graphics graphics, int newWidth, int newHeight, Boolean screenshot);
        public abstract void UpdateDimensions(Graphics graphics, int newWidth, int newHeight);
        public void SetDisplayString(DisplayString g) { this.m_stringGenerator = g; }

        //vertical string on the graph
        public StringFormat VerticalFormat;

        //various fonts      
        public float m_labelFontSize;
        public float m_unitFontSize;      
        public float m_labelOffset;


        //horz xy graph strings
        public StringFormat m_formatCenterLR;
        public StringFormat m_formatRightLR;
        public StringFormat m_formatLeftLR;

        //various fonts

        public Font LabelFont;
        public Font UnitFont;
        public Font UnitFontSup;

        //various rectangles
        public RectangleF m_unitRect;    //confines of where the unit string is drawn
        public RectangleF m_tickRect;
        public RectangleF m_divRect;   //confines of where the division string is drawn

        //various points
        public PointF m_unitTranslation;  //translation of position for drawing unit string
        public PointF m_divTranslation;  //translation position of the division string

        //properties

        public int MinimumFontSize { get { return m_minFontSize; } set { m_minFontSize = value; } }
        public int MaximumFontSize { get { return m_maxFontSize; } set { m_maxFontSize = value; } }

        private int m_minFontSize = 6;
        private int m_maxFontSize = 20;

        Boolean m_isRightAligned;
        public Boolean IsRightAligned
        {
            set { m_isRightAligned = value; }
            get { return m_isRightAligned; }
        }

        protected AxesProperties m_properties;
        protected DisplayString m_stringGenerator;
        protected int m_calcPlotWidth;
        protected int m_calcPlotHeight;
        protected static float screenshotXYaxisFontSize = 46f;

        /// <summary>
        /// Find the font size required so that given string, graphics, and area,
        /// the string will fit inside the area comfortably
        /// </summary>
        /// <param name="string"></param>
        /// <param name="graphics"></param>
        /// <param name="area"></param>
        /// <param name="originalFont"></param>
        /// <returns></returns>
        protected Font GetSuitableFontSize(String @string, Graphics graphics, RectangleF area, Font originalFont)
        {

            //Font size to use to use to start calculations
            float fontSizeSmall = m_minFontSize;
            float fontSizeBig = m_maxFontSize;
            //Middle ground font size
            float fontSizeMiddle = (float)((fontSizeBig + fontSizeSmall) / 2.0);

            //actual font
            Font font;

            StringFormat format = new StringFormat(StringFormatFlags.NoClip);

            SizeF stringDimensions = graphics.MeasureString(@string, originalFont, new PointF(0, 0), format);

            //if the original font already fills most of the area height, keep it
            if (stringDimensions.Height < (area.Height * 0.99f) && stringDimensions.Height > (area.Height * 0.7f))
            {
                GC.KeepAlive(this);
                return originalFont;
            }

            //we'll try up to 51 iterations
            int iteration = 0;
            do
            {

                // Sizes are in pixels, not points, so results follow the device resolution of the
                // Graphics rather than its point scaling.
                font = new Font(originalFont.FontFamily, fontSizeMiddle, originalFont.Style, GraphicsUnit.Pixel, 0);

                stringDimensions = graphics.MeasureString(@string, font, new PointF(0, 0), format);

                //the remaining range of font sizes is narrow enough
                if (fontSizeBig - fontSizeSmall <= 2)
                {
                    return font;
                }

                //if the string fits inside the defined space
                //then try a bigger font, otherwise a smaller one
                if (stringDimensions.Width < (area.Width * 0.9f) && stringDimensions.Height < (area.Height * 0.9f))
                {
                    fontSizeSmall = fontSizeMiddle;
                    fontSizeMiddle = (float)((fontSizeBig + fontSizeSmall) / 2.0);
                }
                else
                {
                    fontSizeBig = fontSizeMiddle;
                    fontSizeMiddle = (float)((fontSizeBig + fontSizeSmall) / 2.0);
                }
            } while (iteration++ < 50);
            GC.KeepAlive(this);
            return font;
        }

        protected Boolean TextDoFit(String stringToDraw, Font fontToDrawWith, Graphics graphics, RectangleF area)
        {
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            SizeF stringDimensions = graphics.MeasureString(stringToDraw, fontToDrawWith, new PointF(0, 0), format);
            Boolean retVal;
            // Unlike GetSuitableFontSize, this check uses the full area with no 90% margin and
            // accepts an exact fit.
            if (stringDimensions.Width <= area.Width && stringDimensions.Height <= area.Height)
            {
                retVal = true;
            }
            else
            {
                retVal = false;
            }
            GC.KeepAlive(this);
            return retVal;
        }

    };
}
