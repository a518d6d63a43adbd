/*
 * Converts a System.Drawing bitmap to a WPF BitmapImage by encoding it as PNG in memory; OnLoad
 * caching reads the stream during EndInit, so the image outlives the disposed stream.
 */
using System.IO;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Drawing;


namespace FTSUserInterface.Controls
{
	internal static class ImageConversion
	{
		public static BitmapImage ConvertToBitmapImage( System.Drawing.Bitmap myBmp )
		{
			using( var memory = new MemoryStream() )
			{
				myBmp.Save( memory, ImageFormat.Png );
				memory.Position = 0;

				var bitmapimage = new BitmapImage();
				bitmapimage.BeginInit();
				bitmapimage.StreamSource = memory;
				bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
				bitmapimage.EndInit();
				return bitmapimage;
			}
		}
	}
}
