/*
 * A WPF panel that shows per-detector signal data for free-space alignment and binds to the view
 * model passed to Setup. Setup has to run before GetPosition, PrintDisplay or the button handlers,
 * because all of them read _viewModel. The gain combo boxes and filter buttons each write to the
 * FreeSpaceSignalAnalysisDetectorData that is their own DataContext. The alignment, done and help
 * buttons call the view model or the shell. PrintDisplay draws a title strip and then a scaled
 * image of the main window onto a caller's GDI+ surface.
 */
using DataPlot;
using FTSUserInterface.Printing;
using FTSUserInterface.Properties;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using RalleLin;
using RalleLin.Devices;

namespace FTSUserInterface.Analysis
{
    public partial class FreeSpaceDetectorSignalAnalysisView : System.Windows.Controls.UserControl, IAnalysisResultView, IWindowFormsCompatibleView, IPrintableUserControl
    {

        #region Private members

        private FreeSpaceDetectorSignalAnalysisViewModel _viewModel;
        
        #endregion

        #region Constructor

        /// <summary>
        /// Builds only the XAML tree, so an instance made this way has no view model until Setup is
        /// called.
        /// </summary>
        protected FreeSpaceDetectorSignalAnalysisView()
        {
            InitializeComponent();
        }

        internal FreeSpaceDetectorSignalAnalysisView(FreeSpaceDetectorSignalAnalysisViewModel viewModel)
            : this()
        {
            Setup(viewModel);
        }

        internal void Setup(FreeSpaceDetectorSignalAnalysisViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel", "The view model must not be null when setting up a detector signal analysis view.");
            }
            _viewModel = viewModel;
            DataContext = _viewModel;
            // Each available channel adds 150 layout units to the two fixed panels, so if they
            // were 200 and 300 wide, four channels would give a width of 1100.
            MainLayoutGrid.Width = OptionsView.Width + FreeSpaceStack.Width + viewModel.NumberOfAvailableChannels * 150;
            int DesiredResize = 50;
            // The window's minimum and starting widths are the grid width plus a 50-unit margin,
            // so it cannot be narrowed until channel columns are clipped.
            MainSignalWindow.MinWidth = MainLayoutGrid.Width + DesiredResize;
            MainSignalWindow.Width = MainLayoutGrid.Width + DesiredResize;
            MainSignalWindow.MinHeight = 500;
        }

        #endregion

        #region IWindowFormsCompatibleView members

        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size)
        {
            // Both arguments are ignored, and the result is the screen position of the view's
            // top-left corner, truncated to whole pixels.
            var pointOnScreen = _viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0, 0));
            return new System.Drawing.Point((int)pointOnScreen.X, (int)pointOnScreen.Y);
        }

        #endregion

        #region IPrintableUserControl members

        public void PrintDisplay(System.Drawing.Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            // The title strip is plotWidth wide and ScreenshotTitleHeight tall, and it is drawn at
            // (1,1) on the target.
            using (var titleImage = new System.Drawing.Bitmap((int)plotWidth, _viewModel.ScreenshotTitleHeight))
            using (var titleGraphics = System.Drawing.Graphics.FromImage(titleImage))
            using (var titleFont = new Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize))
            {
                titleGraphics.Clear(System.Drawing.Color.White);
                titleGraphics.DrawString(_viewModel.Title + _viewModel.AnalysisLetter, titleFont, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0));
                titleGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                g.DrawImage(titleImage, 1, 1);
                // Converts print pixels to 96-per-inch WPF units, so at 300 dpi a 3000-pixel width
                // becomes 960.
                var PlotScaler = 96d / screenshotOptions.dpi;
                // The result image gets whatever height is left after the title strip and the
                // threshold range strip are reserved.
                long heightOfResultImage = plotHeight - _viewModel.ScreenshotTitleHeight - _viewModel.ScreenshotThresholdRangeHeight;
                //Display result view
                ScreenshotUtil.DrawControlNew(MainSignalWindow, g, (uint)(plotWidth * PlotScaler), (uint)(heightOfResultImage * PlotScaler), 1, _viewModel.ScreenshotTitleHeight);
            }
        }

        #endregion

        #region IView members

        public FrameworkElement WPFComponent
        {
            get
            {
                return this;
            }
        }
        #endregion

        #region Event Handlers

        private void cbGain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as System.Windows.Controls.ComboBox;

            // Only selections the user makes while the drop-down is open reach the model, so
            // changes caused by binding or by loading are not written back.
            if (!comboBox.IsDropDownOpen)
            {
                return;
            }

            // An index of -1 (no selection) is ignored, and otherwise the index itself becomes the
            // gain level.
            if (comboBox.SelectedIndex >= 0)
            {
                (comboBox.DataContext as FreeSpaceSignalAnalysisDetectorData).CurrentGainLevel = comboBox.SelectedIndex;
            }
        }

        private void btnFilterOnOff_Click(object sender, RoutedEventArgs e)
        {
            //Cancel new acquisitions in alignment mode, so that the hardware does not start recording a new trace with the previous filter
            if (_viewModel.IsAlignmentOn)
            {
                (_viewModel.ActiveDevice as OSADeviceBase).CancelAcquisition();
            }
            var detectorData = (sender as System.Windows.Controls.Button).DataContext as FreeSpaceSignalAnalysisDetectorData;
            // True and false swap, while a null status stays null, so a detector with unknown
            // filter state is left as it is.
            detectorData.IsFilterStatusOn = detectorData.IsFilterStatusOn.HasValue ? !detectorData.IsFilterStatusOn : (bool?)null;
            // Restarts oscilloscope sampling so that the next trace is taken with the new filter
            // setting.
            if (_viewModel.IsAlignmentOn)
            {
                _viewModel.ActiveDevice.StartContinuousOscilloscopeSamplingAcquisition();
            }
        }    

        private void ActivateBeamButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggling alignment runs on a separate thread, which keeps the UI thread free while
            // the device changes mode.
            Thread newThread = new Thread(() => _viewModel.ToggleAlignmentMode());
            newThread.Start();
        }

        private void DoneButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.CloseTheView();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            string help_file_name = "Thorlabs Redstone Free-space Alignment Tutorial.pdf";
            try
            {
                // Asks the shell to open the document by file name with its associated
                // application, and the name is resolved against the current working directory.
                Process.Start(help_file_name);
            }
            catch (Exception exc)
            {
                // Any failure, such as a missing file or no associated viewer, is shown to the
                // user instead of being thrown.
                System.Windows.Forms.MessageBox.Show(
                    String.Format("Failed to open the file {0:S}. Error message retrieved was {1:S}", help_file_name, exc.Message),
                    "Sorry!",
                    System.Windows.Forms.MessageBoxButtons.OK
                );
            }
        }
        #endregion
    }
}
