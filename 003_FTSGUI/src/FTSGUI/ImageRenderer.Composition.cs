using System;
using System.Drawing;

using RalleLin;

namespace FTSGUI
{
    partial class ImageRenderer
    {
        /// <summary>
        /// Splits the image into horizontal bands: a header (title and trace labels) over the
        /// top tenth, the status line over the bottom twentieth and the plot between them. When a
        /// cursor panel or docked analysis panels are shown, the plot keeps graphHeightFraction of
        /// the middle band and the panels share the rest side by side. Floating analysis windows
        /// keep their own size, scaled by the DPI factors, at the position they report.
        /// </summary>
        private void DoLayoutCalculation()
        {
            int width = (int)totalWidth;
            int headerHeight = (int)(totalHeight * 0.1);
            int statusHeight = (int)(totalHeight * 0.05);
            int middleHeight = (int)totalHeight - headerHeight - statusHeight;

            HeaderRect = new Rectangle(0, 0, width, headerHeight);
            StatusRect = new Rectangle(0, headerHeight + middleHeight, width, statusHeight);

            int panelsBelowGraph = ShowCursorPanel() ? 1 : 0;
            foreach (PrintableElement element in analysisElementList)
            {
                if (!element.uiElement.AnalysisIsFloatingWindow)
                    ++panelsBelowGraph;
            }

            int graphHeight = (0 == panelsBelowGraph) ? middleHeight : (int)(middleHeight * graphHeightFraction);
            DisplayRect = new Rectangle(0, headerHeight, width, graphHeight);

            int panelTop = headerHeight + graphHeight;
            int panelHeight = middleHeight - graphHeight;
            int panelWidth = (0 == panelsBelowGraph) ? 0 : width / panelsBelowGraph;
            int panelLeft = 0;
            if (ShowCursorPanel())
            {
                CursorRect = new Rectangle(panelLeft, panelTop, panelWidth, panelHeight);
                panelLeft += panelWidth;
            }
            foreach (PrintableElement element in analysisElementList)
            {
                if (element.uiElement.AnalysisIsFloatingWindow)
                {
                    Size size = new Size((int)(element.uiElement.FloatingWindowPrintScreenWidth * xFactor),
                                         (int)(element.uiElement.FloatingWindowPrintScreenHeight * yFactor));
                    Point location = SetXandYaxisPosition(element.uiElement.GetPosition(form1Point, size), size.Width);
                    element.rectangle = new Rectangle(location, size);
                }
                else
                {
                    element.rectangle = new Rectangle(panelLeft, panelTop, panelWidth, panelHeight);
                    panelLeft += panelWidth;
                }
            }
        }

        /// <summary>
        /// Renders every part into its own bitmap of the size the layout gave it. The status line
        /// is the status row when one is registered, otherwise the status bar text.
        /// </summary>
        private void RenderComponents(ValueType[] traceLabelArray, string deviceModel)
        {
            Rectangle header = (Rectangle)HeaderRect;
            ScreenShotOptions options = new ScreenShotOptions();
            options.backgroundColor = Color.White;
            options.fontFamily = "Microsoft Sans Serif";
            options.dpi = _screenResolutionDPI;
            options.statusBarMessage = _statusBar;
            options.titleFontSize = header.Height * 0.25f;
            options.mainDisplayFontSize = totalHeight / 120f;
            options.textFontSize = ((Rectangle)StatusRect).Height * 0.4f;

            headerImg = NewBitmap(header);
            using (Graphics g = Graphics.FromImage(headerImg))
            {
                g.Clear(options.backgroundColor);
                DrawTitle(g, deviceModel, options, header.Width, header.Height * 0.5f);
                DrawTraceLabels(g, options, traceLabelArray, 0, header.Height * 0.5f, header.Width, header.Height * 0.5f);
            }

            displayImg = RenderElement(m_display, (Rectangle)DisplayRect, options);
            if (ShowCursorPanel())
            {
                cursorImg = RenderElement(cursorPanel, (Rectangle)CursorRect, options);
            }
            foreach (PrintableElement element in analysisElementList)
            {
                element.bitmap = RenderElement(element.uiElement, (Rectangle)element.rectangle, options);
            }

            Rectangle status = (Rectangle)StatusRect;
            if (null != statusRow)
            {
                statusImg = RenderElement(statusRow, status, options);
            }
            else
            {
                statusImg = NewBitmap(status);
                using (Graphics g = Graphics.FromImage(statusImg))
                using (Font font = new Font(options.fontFamily, options.textFontSize, GraphicsUnit.Pixel))
                using (SolidBrush brush = new SolidBrush(Color.Black))
                {
                    g.Clear(options.backgroundColor);
                    g.DrawString(_statusBar ?? string.Empty, font, brush, 0, (status.Height - font.Height) * 0.5f);
                }
            }
        }

        /// <summary>
        /// Draws the bitmaps at their places, floating analysis windows last so that they lie on
        /// top, and releases the bitmaps.
        /// </summary>
        private void MergeComponents(Graphics destination)
        {
            DrawAndRelease(destination, ref headerImg, (Rectangle)HeaderRect);
            DrawAndRelease(destination, ref displayImg, (Rectangle)DisplayRect);
            if (null != cursorImg)
            {
                DrawAndRelease(destination, ref cursorImg, (Rectangle)CursorRect);
            }
            foreach (bool floating in new[] { false, true })
            {
                foreach (PrintableElement element in analysisElementList)
                {
                    if (element.uiElement.AnalysisIsFloatingWindow == floating)
                    {
                        DrawAndRelease(destination, ref element.bitmap, (Rectangle)element.rectangle);
                    }
                }
            }
            DrawAndRelease(destination, ref statusImg, (Rectangle)StatusRect);
        }

        private static Bitmap NewBitmap(Rectangle area)
        {
            // A bitmap needs at least one pixel each way, even for a band that got no room.
            return new Bitmap(Math.Max(1, area.Width), Math.Max(1, area.Height));
        }

        private static Bitmap RenderElement(IPrintableUserControl element, Rectangle area, ScreenShotOptions options)
        {
            Bitmap bitmap = NewBitmap(area);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(options.backgroundColor);
                element.PrintDisplay(g, (uint)bitmap.Width, (uint)bitmap.Height, options);
            }
            return bitmap;
        }

        private static void DrawAndRelease(Graphics destination, ref Bitmap bitmap, Rectangle area)
        {
            destination.DrawImage(bitmap, area.Location);
            bitmap.Dispose();
            bitmap = null;
        }
    }
}
