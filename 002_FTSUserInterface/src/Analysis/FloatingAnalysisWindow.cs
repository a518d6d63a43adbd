using System;
using System.Windows;
using System.ComponentModel;

using FTSUserInterface.Controls;
using System.Windows.Controls;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Window to visualize the analysis results in a floating window, i.e. not embedded in the Spectrometer application.
    /// </summary>
    public partial class FloatingAnalysisWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private bool _userClosedWindow;
        private bool _isClosing;
        private double _minWidthPopoutWindow;
        private double _minHeightPopoutWindow;
        private double defaultMinWidth = 100;
        private double defaultMinHeight = 100;
        private string _title;
        public event EventHandler OnQuit = delegate { };
        public FloatingAnalysisWindow(UserControl contents)
        {
            InitializeComponent();
            _userClosedWindow = true;
            _isClosing = false;
            this.DataContext = this;
            this.Closing += new System.ComponentModel.CancelEventHandler(FloatingAnalysisWindow_Closing);
            DisplayGrid.Children.Add(contents);
        }

        public FloatingAnalysisWindow(UserControl contents, Size desiredSize, Point desiredLocation) : this(contents)
        {
            this.Width = desiredSize.Width;
            this.Height = desiredSize.Height;

            this.Left = desiredLocation.X;
            this.Top = desiredLocation.Y;
        }

        /// <summary>
        /// Programmatically close the window.
        /// </summary>
        public void CloseWindow()
        {
            // we can programmatically close this window (the cancel event does not trigger if caused by Close() in here)
            // this uses the FloatingAnalysisWindow_Closing() method for closing
            _userClosedWindow = false;
            // Skipped when the user already started closing, since calling Close during Closing
            // would fire the close sequence again.
            if (!_isClosing)
            {
                Close();
            }
        }

        /// <summary>
        /// Property for indicating the type of analysis used by binding to the window title.
        /// </summary>
        public string AnalysisName
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyPropertyChanged("AnalysisName");
            }
        }

        /// <summary>
        /// Method to take care of window being closed by any other reason than CloseWindow().
        /// </summary>
        /// <param name="sender">Sender of the event, unused.</param>
        /// <param name="e">Event data, unused.</param>
        private void FloatingAnalysisWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // clear container & prepare for fresh start
            DisplayGrid.Children.Clear();

            // OnQuit is raised only when the close came from the user; a close from CloseWindow
            // raises nothing, because its caller already knows the window is gone.
            if (_userClosedWindow)
            {
                // Marked first so that a CloseWindow call made from an OnQuit handler does not
                // call Close again.
                _isClosing = true;
                OnQuit(this, EventArgs.Empty);
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Minimum Size

        /// <summary>
        /// Property for minimum height in pixels, which can be set from outside the class.
        /// </summary>
        public double MinHeightPopoutWindow
        {
            get
            {
                return _minHeightPopoutWindow;
            }
            set
            {
                _minHeightPopoutWindow = value;
                NotifyPropertyChanged("MinHeightPopoutWindow");
            }
        }

        /// <summary>
        /// Property for minimum width in pixels, which can be set from outside the class.
        /// </summary>
        public double MinWidthPopoutWindow
        {
            get
            {
                return _minWidthPopoutWindow;
            }
            set
            {
                _minWidthPopoutWindow = value;
                NotifyPropertyChanged("MinWidthPopoutWindow");
            }
        }

        /// <summary>
        /// Method to set the minimum width and height based on the size registered for the view.
        /// </summary>
        /// <param name="size">The registered minimum size for the view.</param>
        public void SetMinWidthAndHeight(Size size)
        {
            // ensure minimum sizes are properly applied (if less than acceptable minimum switch back to our minimum),
            if (size.Height > 0)
            {
                this.MinHeightPopoutWindow = size.Height;
            }
            else
            {
                this.MinHeightPopoutWindow = defaultMinHeight;
            }
            if (size.Width > 0)
            {
                this.MinWidthPopoutWindow = size.Width;
            }
            else
            {
                this.MinWidthPopoutWindow = defaultMinWidth;
            }
        }
        #endregion
    }
}
