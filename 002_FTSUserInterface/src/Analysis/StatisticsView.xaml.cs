/*
 * Shows statistics results as a WPF control. Setup binds the view model, and every resize
 * re-decides whether the options panel and the right side panel fit. PrintDisplay composes a
 * screenshot from three bands stacked top to bottom: a title strip, the result list view and a
 * range text strip. The list is sized to the space left between the two strips.
 */
using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs.Components;
using FTSUserInterface.MainWindow;
using FTSUserInterface.Printing;
using FTSUserInterface.Properties;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using RalleLin;

namespace FTSUserInterface.Analysis {
    /// <summary>
    /// Interaction logic for StatisticsView.xaml
    /// </summary>
    public partial class StatisticsView : System.Windows.Controls.UserControl, IAnalysisResultView, IWindowFormsCompatibleView, IPrintableUserControl {
        /// <summary>
        /// Set only by Setup. PrintDisplay and GetPosition need it to be non-null.
        /// </summary>
        StatisticsViewModel _viewModel;
        public IAnalysisArea AnalysisArea { get; set; }

        public System.Windows.FrameworkElement WPFComponent => this;

        public StatisticsView() {
            InitializeComponent();
            this.SizeChanged += StatisticsView_SizeChanged;
        }

        internal void Setup(StatisticsViewModel viewModel) {
            if (viewModel == null) {
                throw new ArgumentNullException("viewModel", "The view model must not be null when setting up a color analysis view.");
            }
            _viewModel = viewModel;
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Re-evaluated on every size change, so a panel hidden while the control was small
        /// reappears when it grows again.
        /// </summary>
        private void StatisticsView_SizeChanged(object sender, SizeChangedEventArgs e) {
            UpdateVisibilityOfOptionsView();
            UpdateVisibilityOfRightSidePanel();
        }

        private void UpdateVisibilityOfOptionsView() {
            // Hides the options view when its panel would take at least 1/3.5 of the width, or
            // when the height is 110 or less. At an ActualWidth of 700 the limit is 200, so a
            // panel 220 wide is collapsed. If Width is unset (NaN), the width test is false and
            // only the height rule applies.
            var setOptionsPanelInvisible = OptionsPanel.Width >= (this.ActualWidth / 3.5) ||
            110 >= this.ActualHeight;
            OptionsView.Visibility = setOptionsPanelInvisible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void UpdateVisibilityOfRightSidePanel() {
            // Same rule as the options view, with a limit of one ninth of the width: at 900 wide,
            // a panel 100 or wider is collapsed.
            var setInfoPanelInvisible = RightSidePanel.Width >= (this.ActualWidth / 9)
                || 110 >= this.ActualHeight;
            RightSidePanel.Visibility = setInfoPanelInvisible ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Draws the title band at (1, 1) first, then the list view below it, then the range band
        /// flush with the bottom of the plot.
        /// </summary>
        public void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions) {
            using(var titleBmp = new Bitmap((int)plotWidth, _viewModel.ScreenshotTitleHeight)) {
                using(var titleGraphics = Graphics.FromImage(titleBmp)) {
                    using(var brush = new Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize)) {
                        titleGraphics.Clear(System.Drawing.Color.White);
                        string text = _viewModel.AnalysisTitle + _viewModel.AnalysisLetter;
                        titleGraphics.DrawString(text, brush, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0)); // letzte beide der Punkt für die Position in der Titlgraphic
                        titleGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;  
                        g.DrawImage(titleBmp, 1, 1); //zeichnet die Titlegraphic oben links rein
                    }
                }
            }
            // Sizes for the list view are scaled by 96/dpi. At 192 dpi the factor is 0.5, so a
            // plotWidth of 1000 is passed as 500.
            var factor = 96d / screenshotOptions.dpi; 
            // The list gets whatever height the two strips leave, e.g. 600 - 30 - 40 = 530 before
            // scaling. A plotHeight smaller than both strips together gives a negative value here.
            double listviewHeight = plotHeight - _viewModel.ScreenshotThresholdRangeHeight - _viewModel.ScreenshotTitleHeight; 
            // The vertical offset is ScreenshotTitleHeight, unscaled, so the list starts directly
            // below the title band.
            ScreenshotUtil.DrawControlNew(StatisticsAnalysisListView, g, (uint)(plotWidth * factor), (uint)(listviewHeight * factor), 1, _viewModel.ScreenshotTitleHeight);

            using (var titleBmp = new Bitmap((int)plotWidth, _viewModel.ScreenshotThresholdRangeHeight)) {
                using (var titleGraphics = Graphics.FromImage(titleBmp)) {
                    using (var brush = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize)) {
                        titleGraphics.Clear(System.Drawing.Color.White);
                        // Uses textFontSize rather than titleFontSize, so the range line prints
                        // smaller than the title if the options set it smaller.
                        titleGraphics.DrawString(_viewModel.RangeTitleAndValue, brush, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0));
                        titleGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        // Placed at plotHeight minus the strip height, so the strip ends at the
                        // bottom edge of the plot.
                        g.DrawImage(titleBmp, 1, (int)(plotHeight - _viewModel.ScreenshotThresholdRangeHeight));
                    }
                }
            }
        }

        /// <summary>
        /// Ignores both arguments and returns the screen position of the top-left of the view
        /// model's View, truncated to whole pixels.
        /// </summary>
        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size) {
            var point1 = _viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0, 0));
            return new System.Drawing.Point((int)point1.X, (int)point1.Y);
        }
    }
}
