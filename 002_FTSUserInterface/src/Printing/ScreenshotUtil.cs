using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Resources;
using System.IO;
using System.Drawing.Imaging;
using Brushes = System.Drawing.Brushes;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using Trace = RalleLin.TraceLogGUI;
using TraceLogLevel = RalleLin.TraceLogLevel;
using PixelFormat = System.Windows.Media.PixelFormat;
using RalleLin;

namespace FTSUserInterface.Printing
{
    /// <summary>
    /// Utility class to make screenshots
    /// </summary>
    public class ScreenshotUtil
    {
        public ScreenshotUtil()
        {
            // Clear paints this colour, so freshly created bitmaps start white.
            BackgroundColor = Color.White;
        }

        /// <summary>
        /// Color for the Background
        /// </summary>
        private Color BackgroundColor;

        /// <summary>
        /// Draws title in the given image, at the position and area given
        /// </summary>
        /// <param name="image"></param>
        /// <param name="imageWidth"></param>
        /// <param name="titleHeight">Height of the title (will stand at the top, in the middle)</param>
        public static void DrawTitle(Graphics image, uint imageWidth, uint titleHeight)
        {
            //Draw the date and time
            try
            {
                // The date is drawn only after the logo has loaded from the embedded resource. If
                // loading fails, the title is skipped and the failure is only traced.
                Image logoImg = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("ThorlabsLogo.png"));

                // The invariant culture with "F" gives the full date and time pattern whatever the
                // user's locale. The font starts at half the title height, and DrawString may
                // shrink it to fit.
                DrawString(DateTime.Now.ToString("F", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        image,
                        new RectangleF(0, 0, imageWidth, titleHeight),
                        new Font("MS Reference Sans Serif", titleHeight / 2f, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel, 0),
                        StringAlignment.Center);
                // The logo keeps its aspect ratio with its height equal to the title band.
                // Example: a 200x50 logo with an 80 px title is 320 px wide, inset by 4 px (5% of
                // 80).
                double logoRatio = (double)logoImg.Width / logoImg.Height;
                int logoWidth = (int) (logoRatio * titleHeight);
                image.DrawImage(logoImg, new RectangleF((float) (0.05 * titleHeight), 0, logoWidth, titleHeight));
            }
            catch (ArgumentException ex) { Trace.AddTrace(TraceLogLevel.Error, "Invalid argument encountered while drawing the screen shot title. Error message was: " + ex.Message); }
            catch (FileLoadException ex) { Trace.AddTrace(TraceLogLevel.Error, "Image file could not be loaded while drawing the screen shot title. Error message was: " + ex.Message); }
            catch (FileNotFoundException ex) { Trace.AddTrace(TraceLogLevel.Error, "Image file could not be found while drawing the screen shot title. Error message was: " + ex.Message); }
            catch (BadImageFormatException ex) { Trace.AddTrace(TraceLogLevel.Error, "Image file was found to be corrupted while drawing the screen shot title. Error message was: " + ex.Message); }
        }

        /// <summary>
        /// Draw the WPF user control in the given destination
        /// </summary>
        /// <param name="itemToPrint">Control to be printed</param>
        /// <param name="destination">Where to print the control</param>
        /// <param name="plotWidth">Total width of the plot we are allowing</param>
        /// <param name="plotHeight">Total height of the plot we are allowing</param>
        public static void DrawControl(UIElement itemToPrint, System.Drawing.Graphics destination, uint plotWidth, uint plotHeight)
        {
            double actualHeight = itemToPrint.RenderSize.Height;
            double actualWidth = itemToPrint.RenderSize.Width;

            // Uniform scale is the smaller ratio, so the whole control fits. Example: 400x200 into
            // 1000x800 gives min(2.5, 4) = 2.5, so 1000x500 with a 150 px top margin.
            double renderHeight = Math.Min(plotHeight / actualHeight, plotWidth / actualWidth);

            double renderedHeight = actualHeight * renderHeight;
            double renderedWidth = actualWidth * renderHeight;

            int leftMargin = (int)((plotWidth - renderedWidth) / 2);
            int topMargin = (int)((plotHeight - renderedHeight) / 2);

            // At 96 DPI, one WPF device-independent unit is one pixel, so the rendered size in
            // units equals the bitmap size.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                (int)renderedWidth,
                (int)renderedHeight,
                96,
                96,
                PixelFormats.Pbgra32);

            // The VisualBrush paints the control as currently laid out. The scale transform then
            // enlarges or shrinks it to the rendered size.
            VisualBrush itemBrush = new VisualBrush(itemToPrint);

            DrawingVisual itemVisual = new DrawingVisual();
            DrawingContext drawingContext = itemVisual.RenderOpen();

            using (drawingContext)
            {
                drawingContext.PushTransform(new ScaleTransform(renderHeight, renderHeight));
                Rect areaForControl = new Rect(new Point(0, 0), new System.Windows.Size(actualWidth, actualHeight));
                drawingContext.DrawRectangle(itemBrush, null, areaForControl);
            }
            bitmap.Render(itemVisual);

            // Encoding to PNG in memory converts the WPF bitmap into a GDI+ Image that the
            // destination Graphics can draw.
            using (MemoryStream s = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(s);

                destination.DrawImage(Image.FromStream(s), leftMargin, topMargin);
            }
        }

        //substitute for the old DrawControl. Adds more customization to the picture that the DrawControl
        //but setting the font and growing it a bit, if it can
        public static void DrawControlNew(UIElement itemToPrint, System.Drawing.Graphics destination, uint plotWidth, uint plotHeight, int leftMarginOffset, int topMarginOffset)
        {
            double actualHeight = itemToPrint.RenderSize.Height;
            double actualWidth = itemToPrint.RenderSize.Width;

            double renderHeight = Math.Min(plotHeight / actualHeight, plotWidth / actualWidth);

            double renderedHeight = actualHeight * renderHeight;
            double renderedWidth = actualWidth * renderHeight;

            int leftMargin = (int)((plotWidth - renderedWidth) / 2) + leftMarginOffset;
            int topMargin = (int)((plotHeight - renderedHeight) / 2) + topMarginOffset;
            // A control that is not laid out has zero size, giving an infinite or NaN scale. The
            // negated comparisons also reject NaN, so nothing is drawn.
            if (!(renderedHeight > 0) || !(renderedWidth > 0))
                return;
            //need to scale the font size and get it back after we print, if it's a datagrid
            var uControl = itemToPrint as System.Windows.Controls.DataGrid;
            //set the values as variables, so we can set them back after we are done
            double tempSize = uControl?.FontSize ?? 0;
            System.Windows.Media.FontFamily tempFamily = uControl?.FontFamily;
            if (uControl != null)
            {
                // DataGrid text is enlarged by 2 and layout refreshed before capture. The scale
                // above was computed from the size before this change.
                uControl.FontSize += 2;
                uControl.UpdateLayout();
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                (int)renderedWidth,
                (int)renderedHeight,
                96,
                96,
                PixelFormats.Pbgra32);

            VisualBrush itemBrush = new VisualBrush(itemToPrint);

            DrawingVisual itemVisual = new DrawingVisual();
            DrawingContext drawingContext = itemVisual.RenderOpen();

            using (drawingContext)
            {
                drawingContext.PushTransform(new ScaleTransform(renderHeight, renderHeight));
                Rect areaForControl = new Rect(new Point(0, 0), new System.Windows.Size(actualWidth, actualHeight));
                drawingContext.DrawRectangle(itemBrush, null, areaForControl);
            }
            bitmap.Render(itemVisual);

            using (MemoryStream s = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(s);

                destination.DrawImage(Image.FromStream(s), leftMargin, topMargin);
            }

            //after we are done, set the settings back for this control
            if (uControl != null)
            {
                // Undoes the enlargement so the on-screen grid returns to its earlier font size.
                uControl.FontSize -= 2;
                uControl.UpdateLayout();
            }
        }

        /// <summary>
        /// Draw the user control in the given destination part, scaled correctly
        /// </summary>
        /// <param name="control">Control to draw</param>
        /// <param name="destination">Where to draw it</param>
        /// <param name="sizeAndLocation">Size and location to print into in the destination</param>
        public void DrawControl(IPrintableUserControl control, Graphics destination, RectangleF sizeAndLocation)
        {
            // Renders into an offscreen bitmap of the target size, then draws it into the
            // rectangle at its location.
            Bitmap tempDestination = DrawControl(control, (uint)sizeAndLocation.Width, (uint)sizeAndLocation.Height);

            destination.DrawImage(tempDestination, sizeAndLocation);
        }

        /// <summary>
        /// Draw a string that fits in the given area
        /// </summary>
        /// <param name="text">Text to draw</param>
        /// <param name="destination">Where to draw to</param>
        /// <param name="sizeAndLocation">Area to draw text into</param>
        /// <param name="templateFont">Font to draw - will use same type, but may scale the font size to fit</param>
        /// <param name="alignment">Alignment of text</param>
        public static void DrawString(string text,
                                      Graphics destination,
                                      RectangleF sizeAndLocation,
                                      Font templateFont,
                                      StringAlignment alignment)
        {
            Font targetSizeFont = GetSuitableFontSize(text, destination, sizeAndLocation, templateFont);

            // NoClip lets glyph overhang extend past the rectangle instead of being cut off.
            StringFormat stringFormat = new StringFormat(StringFormatFlags.NoClip);
            stringFormat.Alignment = alignment;

            System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(Color.Black);
            destination.DrawString(text, targetSizeFont, brush, sizeAndLocation, stringFormat);
        }

        /// <summary>
        /// Clear the provided image with a white background
        /// </summary>
        /// <param name="graphics">Where to clear</param>
        /// <param name="width">Width of area to clear</param>
        /// <param name="height">Height of area to clear</param>
        public void Clear(Graphics graphics, uint width, uint height)
        {
            SolidBrush solidWhiteBrush = new SolidBrush(BackgroundColor);
            graphics.FillRectangle(solidWhiteBrush, 0, 0, (int)width, (int)height);
        }

        /// <summary>
        /// Render the control into a bitmap
        /// </summary>
        /// <param name="control">Control to draw</param>
        /// <param name="width">With of area to draw into</param>
        /// <param name="height">Height of area to draw into</param>
        /// <returns>Bitmap containing a screenshot of the control</returns>
        private Bitmap DrawControl(IPrintableUserControl control, uint width, uint height)
        {
            // The caller receives a new bitmap and is responsible for disposing it.
            Bitmap destination = CreateBitmap(width, height);

            Graphics graphics = Graphics.FromImage(destination);


            control.PrintDisplay(graphics, width, height, default(ScreenShotOptions));

            return destination;
        }

        /// <summary>
        /// Gets a font suitable to fit the available space. Adjust the font size according to what is available
        /// </summary>
        /// <param name="text">Text in consideration</param>
        /// <param name="graphics">Graphics location where this text is supposed to appear</param>
        /// <param name="area">Area available for this</param>
        /// <param name="originalFont">Original font in use</param>
        /// <returns>New font of smaller size if necessary</returns>
        private static Font GetSuitableFontSize(string text, Graphics graphics, RectangleF area, Font originalFont)
        {
            // Hope that fontSize is never huge or tiny.... may need to make sure this stops.
            int minFontSize = 0;
            // Binary search over pixel sizes 0 to 72. It stops once the range is 2 or less, so the
            // result is within 2 px of the largest size that fits. Example: if 36 fits, the range
            // becomes 36..72 and 54 is tried next.
            int maxFontSize = 72;
            // Binary search the optimal font size...
            int middleFontSize = (minFontSize + maxFontSize) / 2;

            Font font;

            SizeF size;


            StringFormat stringFormat = new StringFormat(StringFormatFlags.NoClip);

            int runLimit = 0;
            do
            {

                font = new Font(originalFont.FontFamily, middleFontSize, originalFont.Style, GraphicsUnit.Pixel, 0);

                size = graphics.MeasureString(text, font, new PointF(0, 0), stringFormat);
                // Text must fit within 99% of the area on both axes, leaving a small margin.
                const float bufferRatio = 0.99f;

                // Just go out after a small number of iterations
                if ((maxFontSize - minFontSize) <= 2)
                {
                    // The font returned is the last one measured at the middle size, which may not
                    // have been tested against the area.
                    return font;
                }

                // The string fits into the area if both its width and height are smaller than available
                if ((size.Width < area.Width * bufferRatio) && (size.Height < area.Height * bufferRatio))
                {
                    minFontSize = middleFontSize;
                    middleFontSize = (minFontSize + maxFontSize) / 2;
                }
                else
                {
                    maxFontSize = middleFontSize;
                    middleFontSize = (minFontSize + maxFontSize) / 2;
                }
            } while (runLimit++ < 50);

            return font;
        }

        /// <summary>
        /// Create an empty bitmap with the given width and height
        /// </summary>
        /// <param name="width">Desired width of created bitmap</param>
        /// <param name="height">Desired height of created bitmap</param>
        /// <returns>The new bitmap</returns>
        private Bitmap CreateBitmap(uint width, uint height)
        {
            // 24-bit RGB has no alpha, so the bitmap is painted with the background colour right
            // away.
            var bitmap = new Bitmap((int)width, (int)height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            Graphics graphics = Graphics.FromImage(bitmap);

            Clear(graphics, width, height);
            return bitmap;
        }
    }
}
