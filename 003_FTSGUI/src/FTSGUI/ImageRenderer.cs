/*
 * Builds a printable screenshot of the application's screen on a caller-supplied Graphics, at a
 * size chosen by the caller. The constructor takes the main display, the screen DPI, the main
 * form's position and size, and the status bar text. Analysis panels are queued with
 * AddAnalysisPanel before rendering. RenderScreenShot stores the target size, then calls layout,
 * component rendering, a white background fill and merging, in that order. Each display area has a
 * layout rectangle and a bitmap field, and the helpers below draw the title block and the trace
 * labels and decide which areas appear.
 */
using DataPlot;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using RalleLin;

namespace FTSGUI
{
    partial class ImageRenderer
    {
        /// <summary>
        /// Public and null after construction; callers assign it directly. ShowCursorPanel checks
        /// only whether this field is set.
        /// </summary>
        public IPrintableUserControlAnalysis cursorPanel;
        public IPrintableUserControl statusRow;
        private uint totalWidth;
        private uint totalHeight;
        private float graphHeightFraction;

        float _screenResolutionDPI;
        private string _statusBar;
        /// <summary>
        /// Per-DPI factors picked once in the constructor from the screen resolution.
        /// </summary>
        private float xFactor;
        private float yFactor;

        Point form1Point;
        Size form1Size;

        IPrintableUserControl m_display;
        LinkedList<PrintableElement> analysisElementList;

        /// <summary>
        /// Typed as ValueType so each field can hold a boxed rectangle or null.
        /// </summary>
        ValueType DisplayRect;
        ValueType CursorRect;
        ValueType StatusRect;
        ValueType HeaderRect;

        Bitmap displayImg;
        Bitmap cursorImg;
        Bitmap statusImg;
        Bitmap headerImg;

        /// <summary>
        /// Links one analysis panel to its own layout rectangle and rendered bitmap, so each queued
        /// panel carries its own layout and image.
        /// </summary>
        private class PrintableElement {
            public IPrintableUserControlAnalysis uiElement;
            public ValueType rectangle;
            public Bitmap bitmap;
            
            public PrintableElement() {
                uiElement = null;
                rectangle = null;
                bitmap = null;
            }
        }

        public ImageRenderer(IPrintableUserControl display, float screenResolutionDPI, 
            Point p, Size s, string statusBar)
        {
            form1Point = p;
            form1Size = s;

            m_display = display;
            _statusBar = statusBar;
            cursorPanel = null;
            statusRow = null;
            _screenResolutionDPI = screenResolutionDPI;
            analysisElementList = new LinkedList<PrintableElement>();

            // The DPI is truncated to an int, so only exactly 120 or 144 gets its own factors. Any
            // other value, such as 96 or 120.5, falls to the default.
            switch ((int)(_screenResolutionDPI))
            {
                case 120:
                    xFactor = 2.27f;
                    yFactor = 1.61f;
                    break;

                case 144:
                    xFactor = 2.43f;
                    yFactor = 1.35f;
                    break;

                default:
                    xFactor = 2.14f;
                    yFactor = 1.94f;
                    break;
            }
        }

        public void AddAnalysisPanel(IPrintableUserControlAnalysis panel)
        {
            // Only the panel is set here. The rectangle and bitmap stay null until rendering fills
            // them. Adding the same panel twice creates two entries.
            PrintableElement pe = new PrintableElement();
            pe.uiElement = panel;
            analysisElementList.AddLast(pe);
        }

        public void RenderScreenShot(Graphics destination, uint width, uint height, float graphHeightFraction, ValueType[] traceLabelArray, string deviceModel)
        {
            totalWidth = width;
            totalHeight = height;
            this.graphHeightFraction = graphHeightFraction;
            // Order matters: layout sets the rectangles that rendering and merging rely on. The
            // white fill goes before merging so the components are drawn on top of it.
            DoLayoutCalculation();
            RenderComponents(traceLabelArray, deviceModel);
            destination.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            destination.FillRectangle(new SolidBrush(Color.White), 0, 0, (int)(totalWidth), (int)(totalHeight));
            MergeComponents(destination);
        }

        private void DrawTraceLabels(Graphics gImg, ScreenShotOptions screenshotOptions, ValueType[] traceLabelArray, float xPosition, float yPosition, float width, float height)
        {
            using (Pen grayPen = new Pen(Color.DarkGray, 1))
            {
                StringFormat centerFormat = new StringFormat();
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.LineAlignment = StringAlignment.Center;

                Font mainFont = new Font(screenshotOptions.fontFamily, screenshotOptions.mainDisplayFontSize);

                Rectangle rectangle = new Rectangle((int)(xPosition), (int)(yPosition), (int)(width), (int)(height));

                Rectangle boxRect = new Rectangle();
                Rectangle letterRect = new Rectangle();

                // Labels start at 7% of the given width from the left. xPosition is not used for
                // placement; only the top of the rectangle is.
                int maxLabelLength = (int)(width * 0.07);
                int tempMaxLabelLength = maxLabelLength;

                // First pass draws nothing. It only measures the total run of letter boxes plus
                // text boxes, starting from the 7% offset. Every element must be a
                // TraceLabelScreenshot, or the cast throws.
                for (int i = 0; i < traceLabelArray.Length; ++i) {
                    TraceLabelScreenshot traceLabel = (TraceLabelScreenshot)traceLabelArray[i];

                    SizeF letterStrMeasure = gImg.MeasureString(traceLabel.traceLetter, mainFont);

                    int letterHeight = (int)(letterStrMeasure.Height);
                    int letterWidth = (int)(letterStrMeasure.Width);


                    Rectangle letterBoxRect = new Rectangle(tempMaxLabelLength, rectangle.Top, letterWidth, letterHeight); // Letter only

                    letterRect = letterBoxRect;

                    SizeF measureString = gImg.MeasureString(traceLabel.traceLabelText, mainFont);
                    int textHeight = (int)(measureString.Height);
                    // Text boxes are widened by 5% over the measured width. The drawing pass uses
                    // the same measure, so both passes agree.
                    int textWidth = (int)(measureString.Width * 1.05);


                    Rectangle textBoxRect = new Rectangle(letterRect.Right, letterRect.Top, textWidth, textHeight);// Trace Text only


                    boxRect = textBoxRect;

                    tempMaxLabelLength += boxRect.Width + letterRect.Width;
                }

                bool lettersOnly = false;

                // If the full run does not fit, every label is drawn as its letter box only.
                // Example: width 1000 starts at 70; three labels each with a 20 px letter and 300
                // px text reach 1030, so letters only.
                if ((float)tempMaxLabelLength > width)
                {
                    lettersOnly = true;
                }

                int maxLabelPosition = maxLabelLength;

                // Second pass draws left to right, moving the position by each drawn box's width.
                for (int j = 0; j < traceLabelArray.Length; ++j)
                {
                    TraceLabelScreenshot traceLabel = (TraceLabelScreenshot)traceLabelArray[j];

                    SizeF letterStrMeasure = gImg.MeasureString(traceLabel.traceLetter, mainFont);
                    int letterHeight = (int)(letterStrMeasure.Height);
                    int letterWidth = (int)(letterStrMeasure.Width);


                    Rectangle letterBoxRect = new Rectangle(maxLabelPosition, rectangle.Top, letterWidth, letterHeight); // Letter only

                    letterRect = letterBoxRect;

                    gImg.FillRectangle(new SolidBrush(traceLabel.traceColor), letterBoxRect);

                    Color black = Color.Black;
                    int blackColorConverted = black.ToArgb();
                    // The letter box is filled with the trace colour. The letter is drawn white
                    // only when that colour's ARGB value equals opaque black, so it stays
                    // readable; otherwise it is drawn black.
                    if (traceLabel.traceColor.ToArgb().Equals(blackColorConverted))
                    {
                        gImg.DrawString(traceLabel.traceLetter, mainFont, new SolidBrush(Color.White), letterBoxRect, centerFormat);
                    }
                    else
                    {
                        gImg.DrawString(traceLabel.traceLetter, mainFont, new SolidBrush(Color.Black), letterBoxRect, centerFormat);
                    }

                    maxLabelPosition += letterRect.Width;

                    if (!lettersOnly)
                    {
                        SizeF measureString = gImg.MeasureString(traceLabel.traceLabelText, mainFont);
                        int textHeight = (int)(measureString.Height);
                        int textWidth = (int)(measureString.Width * 1.05);


                        Rectangle textBoxRect = new Rectangle(letterRect.Right, letterRect.Top, textWidth, textHeight);// Trace Text only


                        boxRect = textBoxRect;
                        RectangleF textRect = (RectangleF)boxRect;
                        StringFormat format = new StringFormat();
                        gImg.DrawString(traceLabel.traceLabelText, mainFont, new SolidBrush(Color.Black), textRect, format);
                        maxLabelPosition += boxRect.Width;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        private void DrawTitle(Graphics gImg, string deviceModel, ScreenShotOptions screenshotOptions, float width, float height)
        {
            StringFormat stringFormat = null;
            Image image = (Image)new System.ComponentModel.ComponentResourceManager(typeof(GeneralDataPlot)).GetObject("ThorlabsLogo.Image");
            // The font size is in pixels and is half the title block height, so the text scales
            // with the block.
            Font titleFont = new Font("MS Reference Sans Serif", height * 0.5f, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0)));
            DateTime currentTime = DateTime.Now;
            // The "F" pattern with invariant culture gives the full long date and time, the same
            // for every system locale.
            string dateString = currentTime.ToString("F", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            SizeF xyTextSize;

            using (stringFormat = new StringFormat(StringFormatFlags.NoClip))
            {
                stringFormat.Alignment = StringAlignment.Center;

                // draw date
                float newTitleXposition = (float)((width * 0.8999999761581421) * .5 + height);
                float newTitleYposition = ((height * 0.25f));
                gImg.DrawString(dateString, titleFont, new SolidBrush(Color.Black), newTitleXposition, newTitleYposition, stringFormat);

                // draw logo, width scaled to match half the title height
                double imgHeightSection = (((double)(height * 0.5)) / image.Height);
                int newWidth = (int)((float)(image.Width) * imgHeightSection);

                int heightInPixels = (int)height;
                // The logo's left edge is inset by the block height, and it sits at the same y as
                // the date.
                Rectangle destinationSection = new Rectangle((int)height, (int)(newTitleYposition), newWidth, heightInPixels / 2);
                gImg.DrawImage(image, destinationSection);



                // draw model name next to logo, aligned to its bottom
                Font modelFont = new Font(screenshotOptions.fontFamily, screenshotOptions.mainDisplayFontSize);
                xyTextSize = gImg.MeasureString(deviceModel, modelFont);
                // The model text starts at the logo's right edge. Its top is placed at the logo's
                // bottom minus the measured text height, so the two share a baseline area.
                gImg.DrawString(deviceModel, modelFont, new SolidBrush(Color.Black), (float)(destinationSection.Right), (float)((destinationSection.Bottom) - xyTextSize.Height));

            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true as soon as one queued panel is docked rather than floating. An empty list,
        /// or a list of only floating panels, gives false.
        /// </summary>
        private bool ShowAnalysisArea()
        {
            LinkedList<PrintableElement>.Enumerator e = analysisElementList.GetEnumerator();

            while (e.MoveNext())
            {
                if (!e.Current.uiElement.AnalysisIsFloatingWindow)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts both floating and docked panels. It is only true for a non-null, non-empty list.
        /// </summary>
        private bool AnanlysisWindowsPresent()
        {
            bool present;
            if (analysisElementList != null && analysisElementList.Count > 0)
                present = true;
            else
                present = false;

            GC.KeepAlive(this);
            return present;
        }

        private bool ShowCursorPanel()
        {
            return cursorPanel != null;
        }

        /// <summary>
        /// Returns the count of all queued panels, whether floating or docked.
        /// </summary>
        private uint NumberOfAnalysisAreasShown()
        {
            GC.KeepAlive(this);
            return (uint)(analysisElementList.Count);
        }

        /// <summary>
        /// Only X is changed; Y is returned as passed in.
        /// </summary>
        private Point SetXandYaxisPosition(Point point, double floatingWindowWidth)
        {
            // On a form wider than 1900 and taller than 1000, a window wider than 800 is moved
            // left by half its excess. Example: width 1000 moves X left by 100. Narrower windows
            // keep X.
            if (form1Size.Width > 1900 && form1Size.Height > 1000)
            {
                if (floatingWindowWidth > 800)
                {
                    point.X = point.X - (int)((floatingWindowWidth - 800) * 0.5);
                }
            }
            else
            {
                // On smaller forms X is replaced by a fixed value chosen by truncated DPI,
                // whatever the window width.
                switch ((int)(_screenResolutionDPI))
                {
                    case 120:
                        point.X = 1445;
                        break;

                    case 144:
                        point.X = 1350;
                        break;

                    default:
                        point.X = 1536;
                        break;
                }
            }
            GC.KeepAlive(this);
            return point;
        }
    }
}
