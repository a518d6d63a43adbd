/*
 * Displays a pass/fail test analysis result bound to a PassFailTestAnalysisViewModel and renders
 * it into a screenshot through System.Drawing. Setup must run before PrintDisplay, GetPosition or
 * any check-box click, because each of them dereferences the view model it stores. PrintDisplay
 * stacks three pieces onto the caller's Graphics: a title band at the top, the
 * PassFailTestResultView control below it, and a threshold-range text band at the bottom. The four
 * check-box handlers pass the new checked state to the view model's ActicationDeactivation, each
 * with its own fixed index from 1 to 4.
 */
#pragma warning disable CS1591
namespace FTSUserInterface.Dialogs
{
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using Analysis;
    using RalleLin;

    /// <summary>
    /// Interaction logic for PassFailTestView.xaml.
    /// </summary>
    public partial class PassFailTestView : UserControl, IAnalysisResultView, IWindowFormsCompatibleView
    {
        /// <summary>
        /// Set only by Setup and null until then.
        /// </summary>
        private PassFailTestAnalysisViewModel _viewModel;

        public PassFailTestView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rejects a null model before any state changes, then binds the control to it and enables
        /// the options panel's visibility buttons.
        /// </summary>
        internal void Setup(PassFailTestAnalysisViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new System.ArgumentNullException("viewModel", "The model must not be null when setting up an pass/fail test.");
            }

            this._viewModel = viewModel;
            this.DataContext = this._viewModel;

            OptionsPanel.SetVisibilityButtons(true);
        }

        public FrameworkElement WPFComponent { get { return this; } }

        public void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            // The title band is as wide as the plot and as tall as the view model's
            // ScreenshotTitleHeight. It holds the analysis title followed directly by its letter.
            using (var bmpTitleHeader = new Bitmap((int)plotWidth, this._viewModel.ScreenshotTitleHeight))
            using (var gTitleHeader = Graphics.FromImage(bmpTitleHeader))
            using (var emphasizedFont = new Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize))
            {
                gTitleHeader.Clear(System.Drawing.Color.White);
                gTitleHeader.DrawString(this._viewModel.AnalysisTitle + this._viewModel.AnalysisLetter, emphasizedFont, Brushes.Black, new System.Drawing.Point(0, 0));

                gTitleHeader.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                // The band is drawn at (1, 1), so the result control is placed below it, starting
                // at the title height.
                g.DrawImage(bmpTitleHeader, 1, 1);

                // Converts screenshot pixels to 96-dpi WPF units; for example, a 192 dpi
                // screenshot gives 0.5.
                double conversionFactor = 96.0 / screenshotOptions.dpi;

                // This is the height left between the title and range bands, computed as a signed
                // value. For example, plotHeight 600, range height 30 and title height 40 give
                // 530, which scales to 265 at 192 dpi.
                double WPFmodelBorder = (long)plotHeight - this._viewModel.ScreenshotThresholdRangeHeight - this._viewModel.ScreenshotTitleHeight;

                // A floating window is passed the full plot width with offset 1. Otherwise the
                // control is passed half the width, offset to the middle: width 800 at 192 dpi
                // passes 200 with offset 400.
                if (this._viewModel.AnalysisIsFloatingWindow)
                {
                    Printing.ScreenshotUtil.DrawControlNew(this.PassFailTestResultView, g, (uint)(conversionFactor * plotWidth), (uint)(WPFmodelBorder * conversionFactor), 1, this._viewModel.ScreenshotTitleHeight);
                }
                else
                {
                    Printing.ScreenshotUtil.DrawControlNew(this.PassFailTestResultView, g, (uint)(conversionFactor * plotWidth / 2), (uint)(WPFmodelBorder * conversionFactor), (int)plotWidth / 2, this._viewModel.ScreenshotTitleHeight);
                }
            }
                
            using (var bmpRangeHeader = new Bitmap((int)plotWidth, this._viewModel.ScreenshotThresholdRangeHeight))
            using (var gRangeHeader = Graphics.FromImage(bmpRangeHeader))
            using (var normalFont = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
            {
                gRangeHeader.Clear(System.Drawing.Color.White);
                gRangeHeader.DrawString(this._viewModel.RangeTitleAndValue, normalFont, Brushes.Black, new System.Drawing.Point(0, 0));

                gRangeHeader.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                // Bottom-aligns the range band: with plotHeight 600 and range height 30 it is
                // drawn at y = 570.
                g.DrawImage(bmpRangeHeader, 1, (int)((long)plotHeight - this._viewModel.ScreenshotThresholdRangeHeight));
            }
        }

        /// <summary>
        /// Returns the screen position of the top-left corner of the view model's View component,
        /// truncated to integer drawing coordinates.
        /// </summary>
        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size)
        {
            var screenPoint = this._viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0, 0));
            return new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y);
        }

        /// <summary>
        /// Reads the box's new state through IsChecked.Value and passes index 1. The handlers below
        /// pass 2, 3 and 4 in the same way.
        /// </summary>
        private void MinYLowestValueCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox MinYLowestValueCheckBox = (CheckBox)sender;
            this._viewModel.ActicationDeactivation(MinYLowestValueCheckBox.IsChecked.Value, 1);
        }

        private void MinYHighestValueCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox MinYLowestValueCheckBox = (CheckBox)sender;
            this._viewModel.ActicationDeactivation(MinYLowestValueCheckBox.IsChecked.Value, 2);
        }

        private void MaxYLowestValueCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox MinYLowestValueCheckBox = (CheckBox)sender;
            this._viewModel.ActicationDeactivation(MinYLowestValueCheckBox.IsChecked.Value, 3);
        }

        private void MaxYHighestValueCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox MinYLowestValueCheckBox = (CheckBox)sender;
            this._viewModel.ActicationDeactivation(MinYLowestValueCheckBox.IsChecked.Value, 4);
        }
    }
}
