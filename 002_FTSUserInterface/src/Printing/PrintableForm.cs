using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using RalleLin;
using RalleLin.FileIO;

namespace FTSUserInterface.Printing
{
    /// <summary>
    /// Provides functionality for controls which can be printed using the Microsoft printing framework
    /// </summary>
    public abstract class PrintableForm : Form, IPrintable
    {
        #region Save Image methods

        /// <summary>
        /// Makes sure that the given directory exists, if it does not it is created
        /// </summary>
        /// <param name="directory"></param>
        private static void MakeSureDirectoryExists(string directory)
        {
            // Only a missing folder is created. An existing one is left as is, and the save that
            // follows needs the parent directory to exist.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Converts the given image format to the equivalent System.Drawing.Imaging representation
        /// </summary>
        /// <param name="formatOfImageFile">The original image format</param>
        private static ImageFormat ConvertImageFormat(ImageFileFormat formatOfImageFile)
        {
            // Maps the application's format enum onto the GDI+ encoder format. Any value not
            // listed falls back to PNG.
            switch (formatOfImageFile)
            {
                case ImageFileFormat.PNG:
                    return ImageFormat.Png;
                case ImageFileFormat.BMP:
                    return ImageFormat.Bmp;
                case ImageFileFormat.JPG:
                    return ImageFormat.Jpeg;
                default:
                    return ImageFormat.Png;
            }
        }

        /// <summary>
        /// Saves a screenshot for the given form to the specified location
        /// </summary>
        /// <param name="fileNameAndPath">Names for the location and the intended file name</param>
        /// <param name="formatOfImageFile">The image format in which to save the screenshot</param>
        public virtual void SaveScreenshot(string fileNameAndPath, ImageFileFormat formatOfImageFile)
        {
            // The bitmap handed over by the parameterless overload is written; a call of its own,
            // as from a script, renders one first. The using disposes it, so each render is
            // written once.
            using (Bitmap bitmap = _bitmapImage ?? RenderScreenShotToGraphics(ScreenshotWidth, ScreenshotHeight))
            {
                _bitmapImage = null;
                // Convert from the RalleLin.ImageFileFormat to the System.Drawing.Imaging.ImageFormat
                ImageFormat format = ConvertImageFormat(formatOfImageFile);
                // Make sure the given directory exists
                MakeSureDirectoryExists(FileSystem.GetDirectory(fileNameAndPath));
                // Save the image to file
                bitmap.Save(fileNameAndPath, format);
            }
        }

        private Bitmap _bitmapImage;

        // Saved screenshots use a fixed 4:3 size that does not depend on the window size. At 24
        // bits per pixel, 4096 x 3072 is about 36 MB.
        private const uint ScreenshotWidth = 4096;
        private const uint ScreenshotHeight = 3072;

        /// <summary>
        /// Bring up dialog for choosing the file and name for the screenshot
        /// </summary>
        /// <exception cref="SecurityException">The caller does not have the required permission </exception>
        /// <exception cref="FileNotFoundException">Computer could not create file. </exception>
        /// <exception cref="PathTooLongException">PathTooLongException </exception>
        /// <exception cref="ArgumentNullException">Path is null </exception>
        /// <exception cref="DirectoryNotFoundException">Parent directory does not exist. </exception>
        /// <exception cref="IOException">I/O Error occured </exception>
        /// <exception cref="ObjectDisposedException">Shared image memory has been released. </exception>
        public virtual void SaveScreenshot()
        {
            // It is disposed when this block ends.
            using (Bitmap bitmap = RenderScreenShotToGraphics(ScreenshotWidth, ScreenshotHeight))
            {
                // The preview is sized from the form's own width and height, not from the 4096 x
                // 3072 render.
                Preview screenshotPreview = new Preview(bitmap, Width, Height);
                screenshotPreview.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                WindowsFormsUtil.SetOwnerOfWindow(this, screenshotPreview);
                screenshotPreview.ShowDialog();

                // DialogResult on a WPF window is a nullable bool. Only an explicit confirm
                // continues; closing or cancelling leaves it null or false.
                if (screenshotPreview.DialogResult == true)
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = @"Portable Network Graphics (png)|*.png|" +
                                        @"Windows Bitmap (bmp)|*.bmp|" +
                                        @"JPEG|*.jpg";

                    DialogResult result = dialog.ShowDialog();
                    if (result != DialogResult.OK)
                        return;

                    // Parse file info
                    ImageFileFormat mediaType = ImageFileFormat.PNG; // Used to ensure we don't set this variable to an incorrect format
                    // FilterIndex is one-based and follows the order of the Filter string: 1 PNG,
                    // 2 BMP, 3 JPEG. If the filter order changes, these cases must change with it.
                    switch (dialog.FilterIndex)
                    {
                        case 1:
                            mediaType = ImageFileFormat.PNG;
                            break;
                        case 2:
                            mediaType = ImageFileFormat.BMP;
                            break;
                        case 3:
                            mediaType = ImageFileFormat.JPG;
                            break;
                        default:
                            mediaType = ImageFileFormat.PNG;
                            break;
                    }
                    // Handed over in the field, so the overload taking a path writes this render.
                    _bitmapImage = bitmap;
                    SaveScreenshot(dialog.FileName, mediaType);
                }
            }
        }
        #endregion

        #region Print methods

        /// <summary>
        /// Called when the user clicks the Screenshot menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnUserClicked_SaveScreenshot(object sender, EventArgs e)
        {
            // Only ExternalException, which GDI+ uses for save failures, is shown to the user.
            // Other exceptions reach the caller.
            try
            {
                SaveScreenshot();
            }
            catch (ExternalException ee)
            {
                MessageBox.Show(String.Format("Failed to save image to file, error returned was: '{0:S}'", ee.Message),
                                "Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Called when the user clicks the Print form menu item
        /// </summary>
        protected void PrintForm()
        {
            using (PrintDocument pd = new PrintDocument())
            {
                // The page is rendered when the print job asks for it, so the image can match the
                // chosen printer's resolution.
                pd.PrintPage += pd_PrintPage;

                using (PrintDialog dialog = new PrintDialog())
                {
                    dialog.AllowSomePages = false;
                    dialog.Document = pd;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // This is set after the dialog closes, so landscape applies whatever
                        // orientation the user chose.
                        pd.DefaultPageSettings.Landscape = true;
                        try
                        {
                            pd.Print();
                        }
                        catch(InvalidPrinterException ex)
                        {
                            MessageBox.Show("Failed to print document. Error message returned was: " + ex.Message, "Failed to print", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the user clicks the Print menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnUserClicked_PrintForm(object sender, EventArgs e)
        {
            PrintForm();
        }

        /// <summary>
        /// Creates the page printed to the printer
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="ev">The arguments from the event</param>
        protected void pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            // MarginBounds is in hundredths of an inch. Dividing by 100 gives inches, and
            // multiplying by dots per inch gives pixels. Example: 1000 at 600 dpi is 10 in, so
            // 6000 px.
            var formWidth = ev.MarginBounds.Width * 1.0f / 100;
            var formHeight = ev.MarginBounds.Height * 1.0f / 100;
            var printerWidth = ev.PageSettings.PrinterResolution.Kind == PrinterResolutionKind.Custom ? ev.PageSettings.PrinterResolution.X : ev.Graphics.DpiX;
            var printerHeight = ev.PageSettings.PrinterResolution.Kind == PrinterResolutionKind.Custom ? ev.PageSettings.PrinterResolution.Y : ev.Graphics.DpiY;

            using (var bitmap = RenderScreenShotToGraphics((uint)(formWidth * printerWidth), (uint)(formHeight * printerHeight)))
            {
                if (formHeight > formWidth)
                {
                    ev.PageSettings.Landscape = true; // Swaps the portrait and landscape values, but maintains the default page settings in the print dialog
                }

                // Send the printed image to the print job
                ev.Graphics.DrawImage(bitmap, ev.MarginBounds);
            }
        }
        #endregion

        #region Screenshot Util functions

        /// <summary>
        /// Actually create the image that will be saved to file or printed
        /// </summary>
        /// <param name="width">Desired width of the saved or printed image</param>
        /// <param name="height">Desired heigh of the saved or printed image</param>
        protected abstract Bitmap RenderScreenShotToGraphics(uint width, uint height);


        #endregion

        #region Screenshot Draw APIs
        /// <summary>
        /// Create an empty bitmap with the given width and height
        /// </summary>
        /// <param name="width">Desired width of created bitmap</param>
        /// <param name="height">Desired height of created bitmap</param>
        /// <returns>The new bitmap</returns>
        protected static Bitmap CreateBitmap(uint width, uint height)
        {
            // Sizes must not exceed int.MaxValue, because the cast to int is what Bitmap receives.
            var bitmap = new Bitmap((int)width, (int)height, PixelFormat.Format24bppRgb);
            return bitmap;
        }

        /// <summary>
        /// Fill the provided bitmap with a white background with the given width and height
        /// </summary>
        /// <param name="graphics">Destination bitmap</param>
        /// <param name="width">Width of destination</param>
        /// <param name="height">Height of destination</param>
        protected static void FillWithWhite(Graphics graphics, uint width, uint height)
        {
            graphics.FillRectangle(
                new SolidBrush(Color.White),
                0,
                0,
                width,
                height);
        }

        #endregion
    }
}
