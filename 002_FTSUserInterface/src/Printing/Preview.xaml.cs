using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace FTSUserInterface.Printing
{
    public partial class Preview : Window, System.ComponentModel.INotifyPropertyChanged
    {
        public Preview(Bitmap bitmap, double maxWidth, double maxHeight)
        {
            InitializeComponent();
            // The window is its own data context, so the XAML bindings for PreviewImage and the
            // maximum sizes resolve to the properties below.
            this.DataContext = this;
            PreviewMaxWidth = maxWidth;
            PreviewMaxHeight = maxHeight;
            // The GDI+ bitmap is converted to a WPF image source, because the WPF Image control
            // cannot show System.Drawing.Bitmap directly.
            PreviewImage = BitmapToBitmapSource(bitmap);
        }
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        private static System.Windows.Media.ImageSource BitmapToBitmapSource(System.Drawing.Bitmap source)
        {
           IntPtr hBitmap = source.GetHbitmap();
           try
           {
               // Int32Rect.Empty copies the whole bitmap, and IntPtr.Zero means no palette is given.
               return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                              hBitmap,
                              IntPtr.Zero,
                              Int32Rect.Empty,
                              BitmapSizeOptions.FromEmptyOptions());
           }
           finally
           {
               DeleteObject(hBitmap);
           }
        }

        private System.Windows.Media.ImageSource _previewImage;
        /// <summary>
        /// Gets or sets image iamge displayed in the window.
        /// </summary>
        public System.Windows.Media.ImageSource PreviewImage
        {
            get
            {
                return _previewImage;
            }
            set
            {
                _previewImage = value;
                NotifyPropertyChanged("PreviewImage");
            }
        }

        private double _maxWidth;
        /// <summary>
        /// Gets or sets image maximum width.
        /// </summary>
        public double PreviewMaxWidth
        {
            get
            {
                return _maxWidth;
            }
            set
            {
                _maxWidth = value;
                NotifyPropertyChanged("PreviewMaxWidth");
            }
        }

        private double _maxHeight;
        /// <summary>
        /// Gets or sets image maximum height.
        /// </summary>
        public double PreviewMaxHeight
        {
            get
            {
                return _maxHeight;
            }
            set
            {
                _maxHeight = value;
                NotifyPropertyChanged("PreviewMaxHeight");
            }
        }

        #region Events used to determine how to close the window.
        /// <summary>
        /// Handles click of OK button. Closes window with DialogResult = true.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">Event Arguments.</param>
        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        /// <summary>
        /// Handles click of Cancel button. Closes window with DialogResult = false.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">Event Arguments.</param>
        private void btnDialogCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// Handles click of Copy to ClipBoard. Closes window with DialogResult = false.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">Event Arguments.</param>
        private void btnDialogCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // The image set by the constructor is a BitmapSource, so the cast succeeds for it. An
            // ImageSource of another kind would turn into null here.
            System.Windows.Clipboard.SetImage(_previewImage as BitmapSource);
            // Copying counts as a dismissal, so the caller sees false just as with Cancel.
            this.DialogResult = false;
            this.Close();
        }
        #endregion Events used to determine how to close the window.

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            // The handler list is copied to a local first, so an unsubscribe between the null
            // check and the call cannot leave it null.
            System.ComponentModel.PropertyChangedEventHandler handlers = PropertyChanged;
            if (handlers != null) { handlers(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)); }
        }

    }
}
