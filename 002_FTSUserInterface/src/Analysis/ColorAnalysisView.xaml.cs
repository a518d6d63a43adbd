/*
 * Shows a color analysis result in WPF and also draws it into a System.Drawing Graphics for
 * screenshots and printing. Setup must be called with a non-null view model before
 * RegisterDisplay, PrintDisplay or GetPosition, because each of them uses the view model that
 * Setup stores and also sets as the DataContext. On every size change the control hides the
 * options view and the chromaticity result view when there is too little room. PrintDisplay stacks
 * three bands from top to bottom: a title strip, the result control, and a threshold text strip,
 * with the strip heights taken from the view model.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using FTSUserInterface.Controls;
using FTSUserInterface.Printing;
using RalleLin;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Interaction logic for ColorAnalysisView.xaml
    /// </summary>
    public partial class ColorAnalysisView : UserControl, IAnalysisResultView, IWindowFormsCompatibleView, IPrintableUserControl
    {
        /// <summary>
        /// Null until Setup runs, so every member that reads from it depends on Setup having been
        /// called first.
        /// </summary>
        ColorAnalysisViewModel _viewModel;

        public ColorAnalysisView()
        {
            InitializeComponent();
            // Both visibility rules depend on ActualWidth, so they are recomputed on every resize.
            SizeChanged += ColorAnalysisView_SizeChanged;
        }

        internal void Setup(ColorAnalysisViewModel viewModel)
        {
            // A null view model is rejected here, so the failure happens at setup rather than
            // later when the view model is first used.
            if(viewModel == null)
            {
                throw new System.ArgumentNullException("viewModel", "The view model must not be null when setting up a color analysis view.");
            }

            _viewModel = viewModel;
            // From this point the XAML bindings resolve against the view model.
            DataContext = _viewModel;
        }

        /// <summary>
        /// Gets or sets the analysis area the analysis (this user control) is shown in. 
        /// </summary>
        public MainWindow.IAnalysisArea AnalysisArea
        {
            get; set;
        }

        public FrameworkElement WPFComponent
        {
            get { return this; }
        }

        public void RegisterDisplay(IDisplay display)
        {
            _viewModel.RegisterDisplay(display);
        }

        private void ColorAnalysisView_SizeChanged(object sender, SizeChangedEventArgs e) 
        {
            // The two checks are independent, and each one can collapse or restore its own element
            // on any resize.
            UpdateVisibilityOfLeftSidePanel();
            UpdateVisibilityOfChromaticityPlot(); 
        }

        private void UpdateVisibilityOfLeftSidePanel()
        {
            // Example: with an ActualWidth of 900 the limit is 300, so a LeftSidePanel Width of
            // 300 or more collapses the options view. If Width is unset it is NaN, the comparison
            // is false, and the options stay visible.
            var isGreaterThanOneFourth = this.LeftSidePanel.Width >= (this.ActualWidth / 3);
            this.OptionsView.Visibility = isGreaterThanOneFourth ? Visibility.Collapsed : Visibility.Visible;
        }

        private void UpdateVisibilityOfChromaticityPlot()
        {
            // At an ActualWidth of 300 or less, which includes 0 before the first layout pass, the
            // result view is collapsed.
            var lessThan = 300 >= this.ActualWidth;
            this.ColorAnalysisResultView.Visibility = lessThan ? Visibility.Collapsed : Visibility.Visible;
        }

        public void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {

            // The title is drawn into its own bitmap, as wide as the plot and
            // ScreenshotTitleHeight tall, which is cleared to white and then copied to the target
            // at (1, 1).
            using (System.Drawing.Bitmap titleBitmap = new System.Drawing.Bitmap((int)plotWidth, _viewModel.ScreenshotTitleHeight))
            {
                using (Graphics titleg = Graphics.FromImage(titleBitmap))
                {
                    using (Font font = new Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize))
                    {

                        titleg.Clear(Color.White);
                        titleg.DrawString(_viewModel.AnalysisTitle + _viewModel.AnalysisLetter, font, System.Drawing.Brushes.Black, new Point(0, 0));
                        titleg.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                        g.DrawImage(titleBitmap, 1, 1);
                    }
                }
            }
            // Example: at 192 dpi the scaling is 0.5, so a plotWidth of 1000 is passed to
            // DrawControlNew as 500.
            var scaling = 96.0 / screenshotOptions.dpi;
            // The result control gets the height left over after the title and threshold strips.
            // For example, a plotHeight of 600 with a title strip of 40 and a threshold strip of
            // 30 leaves 530, before scaling.
            var heightOfHistogramInInches = plotHeight - _viewModel.ScreenshotThresholdRangeHeight - _viewModel.ScreenshotTitleHeight;

            // The control is placed at x 1 and at y equal to the title height, directly below the
            // title strip.
            ScreenshotUtil.DrawControlNew(this.MainColorAnalysisResult, g, (uint)(plotWidth * scaling), (uint)(heightOfHistogramInInches * scaling), 1, _viewModel.ScreenshotTitleHeight);

            using (System.Drawing.Bitmap thresholdRangeBitmap = new System.Drawing.Bitmap((int)plotWidth, _viewModel.ScreenshotThresholdRangeHeight))
            {
                using (Graphics thresholdg = Graphics.FromImage(thresholdRangeBitmap))
                {
                    using (Font font = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
                    {

                        thresholdg.Clear(Color.White);
                        thresholdg.DrawString(_viewModel.ThresholdTitleAndValue(), font, System.Drawing.Brushes.Black, new Point(0, 0));

                        thresholdg.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;


                        // The strip's top edge is plotHeight minus the strip's own height, so it
                        // ends at the bottom of the plot area.
                        g.DrawImage(thresholdRangeBitmap, 1, (int)(plotHeight - _viewModel.ScreenshotThresholdRangeHeight));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the position of the view embedded in the ColorAnalysisView
        /// </summary>
        /// <param name="point">Param not used</param>
        /// <param name="size">Param not used</param>
        /// <returns>The position of the embedded view</returns>
        public Point GetPosition(Point point, Size size)
        {
            // Gives the screen position of the embedded view's top-left corner, truncated to
            // integers for System.Drawing.
            var _point = _viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0.0, 0.0));
            return new Point((int)_point.X, (int)_point.Y);
        }
    }
}
