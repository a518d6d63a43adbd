/*
 * WPF control that shows a peak/valley track analysis whose view model is attached through Setup
 * and becomes the DataContext. Resizing shows or collapses the options panel and a right-side
 * offset according to the actual size. PrintDisplay draws the screenshot onto a GDI+ Graphics in
 * three bands: a title strip at the top, the ResultTable below it, and a range/threshold strip
 * along the bottom edge. Disposing the control disposes its view model once.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RalleLin.Analysis;
using FTSUserInterface.Analysis.DataTable;

namespace FTSUserInterface.Analysis
{
    public partial class PeakValleyTrackView : UserControl, IAnalysisResultView, IWindowFormsCompatibleView, RalleLin.IPrintableUserControl, IDisposable
    {
        /// <summary>
        /// The view owns this view model: it is assigned only by Setup and disposed along with the
        /// view.
        /// </summary>
        private PeakValleyTrackViewModel _viewModel = null;

        /// <summary>
        /// Makes Dispose idempotent, so the view model is disposed at most once.
        /// </summary>
        private bool _isDisposed = false;

        public PeakValleyTrackView()
        {
            InitializeComponent();
            // Any mouse press on the control moves keyboard focus to MainLayoutGrid.
            this.MouseDown += On_MouseDown;
            this.SizeChanged += PeakValleyTrackView_SizeChanged;
            _isDisposed = false;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~PeakValleyTrackView()
        {
            this.Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is false when called from the finalizer, and then the view model
            // is not touched; _isDisposed is still set in both paths.
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (null != _viewModel)
                {
                    _viewModel.Dispose();
                    _viewModel = null;
                }
            }

            _isDisposed = true;
        }

        private void On_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainLayoutGrid.Focus();
        }

        /// <summary>
        /// This method was introduced for the special case of the Peak Valley View, which
        /// can be displayed (and hidden) at runtime. 
        /// 
        /// To ensure correct application behavior, a view model must be created anew for
        /// every view.
        /// </summary>
        /// <param name="viewModel"></param>
        internal void Setup(PeakValleyTrackViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel", "The view model must not be null when setting up a peak / valley track view.");
            }
            _viewModel = viewModel;
            DataContext = _viewModel;
        }

        #region RalleLin.IPrintableUserControl

        /// <summary>
        ///  Implements property from RalleLin.IPrintableUserControl
        /// </summary>
        public FrameworkElement WPFComponent
        {
            get
            {
                return this;
            }
        }

        private void UpdateVisibilityOfOptionsPanel()
        {
            // The options panel needs more than six times its own width, so a 200-wide panel
            // appears only above 1200 actual width, and only above 130 height; the right offset
            // appears only above 1900 width and 136 height.
            bool showOptions = (OptionsPanel.Width * 6 < ActualWidth && 130 < ActualHeight);
            OptionsPanel.Visibility = (showOptions ? Visibility.Visible : Visibility.Collapsed);
            bool showRightSideOffset = ActualWidth > 1900 && 136 < ActualHeight;
            RightSideOffset.Visibility = (showRightSideOffset ? Visibility.Visible : Visibility.Collapsed);
        }

        private void PeakValleyTrackView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateVisibilityOfOptionsPanel();
        }

        /// <summary>
        /// The table is scaled from device-independent pixels by 96/dpi; for example, at 192 dpi a
        /// 1000-wide plot draws the table 500 pixels wide. The table height is plotHeight minus the
        /// title and range bands.
        /// </summary>
        public void PrintDisplay(System.Drawing.Graphics g, uint plotWidth, uint plotHeight, RalleLin.ScreenShotOptions screenshotOptions)
        {
            // Title band: a white bitmap ScreenshotTitleHeight tall holding the title and analysis
            // letter, copied onto g at (1, 1).
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)plotWidth, _viewModel.ScreenshotTitleHeight))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    using (System.Drawing.Font titlefont = new System.Drawing.Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize))
                    {
                        graphics.Clear(System.Drawing.Color.White);
                        graphics.DrawString(_viewModel.AnalysisTitle + _viewModel.AnalysisLetter, titlefont, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0));
                        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        g.DrawImage(bitmap, 1, 1);
                    }
                }
            }
            // scaling factor from device independent pixels to pixels:
            double scalingFactorFromIndependent = 96.0 / screenshotOptions.dpi;
            // Calculate the vertical space availible in the print for the result table:
            double heightForResultTable = plotHeight - _viewModel.ScreenshotThresholdRangeHeight - _viewModel.ScreenshotTitleHeight;
            // Draw the ResultTable control:
            FTSUserInterface.Printing.ScreenshotUtil.DrawControlNew(ResultTable, g, (uint)(scalingFactorFromIndependent * plotWidth), (uint)(heightForResultTable * scalingFactorFromIndependent), 1, _viewModel.ScreenshotTitleHeight);
            // Bottom band: a bitmap ScreenshotThresholdRangeHeight tall holding the range and
            // threshold text, drawn so its bottom edge meets plotHeight.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)plotWidth, _viewModel.ScreenshotThresholdRangeHeight))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    using (System.Drawing.Font titleFont = new System.Drawing.Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
                    {
                        graphics.Clear(System.Drawing.Color.White);
                        graphics.DrawString(_viewModel.RangeTitleAndValue + "  " + _viewModel.ThresholdTitleAndValue(), titleFont, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0));
                        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        g.DrawImage(bitmap, 1, plotHeight - _viewModel.ScreenshotThresholdRangeHeight);
                    }
                }
            }
        }

        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size)
        {
            // The point and size arguments are ignored; the result is the screen position of the
            // view model's view origin, truncated to integers.
            System.Windows.Point position = _viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0, 0));
            return new System.Drawing.Point((int)position.X, (int)position.Y);
        }

        #endregion
    }
}
