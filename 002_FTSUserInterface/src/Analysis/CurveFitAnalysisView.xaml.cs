/*
 * Hosts the curve-fit result view and renders it into a GDI+ Graphics for screenshots and
 * printing. Setup must run before anything else, because every other member reads the view model
 * it stores. PrintDisplay stacks a title strip at the top, the fit-quality list and the result
 * table side by side in the middle, and the range text strip at the bottom. On resize, panels
 * collapse by simple width and height rules, and the result column width switches through the view
 * model between automatic and a fixed 150.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FTSUserInterface.Controls;
using FTSUserInterface.Printing;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace FTSUserInterface.Analysis
{
    public partial class CurveFitAnalysisView : IAnalysisResultView, IWindowFormsCompatibleView, RalleLin.IPrintableUserControl
    {
        private CurveFitAnalysisViewModel _viewModel;

        public CurveFitAnalysisView()
        {
            InitializeComponent();
            SizeChanged += CurveFitAnalysisView_SizeChanged;
            MouseDown += On_MouseDown;
        }

        /// <summary>
        /// Clicking anywhere on the view moves keyboard focus to the layout grid.
        /// </summary>
        private void On_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainLayoutGrid.Focus();
        }

        #region IViewAnalysisResult implementation
        /// <summary>
        /// Rejects a null view model and makes it the binding source for the XAML.
        /// </summary>
        internal void Setup(CurveFitAnalysisViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException($"{nameof(viewModel)}", "The view model must not be null when setting up a curve fit view.");
            }
            _viewModel = viewModel;
            DataContext = _viewModel;
        }
        #endregion

        #region IWindowsFormsCompatibleView interface implementation
        public FrameworkElement WPFComponent { get { return this; } }
        public void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, RalleLin.ScreenShotOptions screenshotOptions)
        {
            // The title strip spans the full plot width at the view model's title height and is
            // copied to (1,1) on the target.
            using (var titleBMP = new Bitmap((int)plotWidth, _viewModel.ScreenshotTitleHeight))
            using (var titleFont = new System.Drawing.Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize))
            using (var titleGraphics = Graphics.FromImage(titleBMP))
            {
                titleGraphics.Clear(Color.White);
                titleGraphics.DrawString(_viewModel.AnalysisTitle + _viewModel.AnalysisLetter, titleFont, Brushes.Black, new Point(0, 0));

                titleGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                g.DrawImage(titleBMP, 1, 1);
                
                // WPF sizes are in 1/96-inch units, so pixel sizes are scaled by 96/dpi; at 192
                // dpi a 1200-pixel plot becomes 600 units. The middle height is the plot height
                // minus both strips, computed as long so it goes negative instead of wrapping.
                double scaleDisplay = 96.0 / screenshotOptions.dpi;
                double screenshotHeight = (long)plotHeight - 
                    _viewModel.ScreenshotThresholdRangeHeight - _viewModel.ScreenshotTitleHeight;

                // A floating window splits the width 1:3 between list and table, so at 96 dpi a
                // 1200-wide plot gives a 300-wide list and a 900-wide table starting at x 300. A
                // docked window splits it 1:5. Only the floating branch forces the list visible
                // before drawing it.
                if (_viewModel.AnalysisIsFloatingWindow)
                {
                    // Make them visible before drawing.
                    FitQualityListView.Visibility = Visibility.Visible;
                    ScreenshotUtil.DrawControlNew(FitQualityListView, g,
                        (uint)(scaleDisplay * plotWidth / 4),
                        (uint)(screenshotHeight * scaleDisplay),
                        1,
                        _viewModel.ScreenshotTitleHeight);
                    ScreenshotUtil.DrawControlNew(ResultTable, g,
                        (uint)(scaleDisplay * plotWidth / 4 * 3),
                        (uint)(screenshotHeight * scaleDisplay),
                        (int)(plotWidth / 4),
                        _viewModel.ScreenshotTitleHeight);
                    // Set visibility again.
                    UpdateVisibilityOfListView();
                }
                else
                {
                    ScreenshotUtil.DrawControlNew(FitQualityListView, g,
                        (uint)(scaleDisplay * plotWidth / 6),
                        (uint)(screenshotHeight * scaleDisplay),
                        1, _viewModel.ScreenshotTitleHeight);
                    ScreenshotUtil.DrawControlNew(ResultTable, g,
                        (uint)(plotWidth * scaleDisplay / 6 * 5),
                        (uint)(screenshotHeight * scaleDisplay),
                        (int)plotWidth / 6, _viewModel.ScreenshotTitleHeight);
                }
            }

            // The range strip uses the text font size and is drawn flush with the bottom edge of
            // the plot.
            using (var threshBMP = new Bitmap((int)plotWidth, _viewModel.ScreenshotThresholdRangeHeight))
            using (var threshFont = new System.Drawing.Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
            using (var threshGraphics = Graphics.FromImage(threshBMP))
            {
                threshGraphics.Clear(Color.White);
                threshGraphics.DrawString(_viewModel.RangeTitleAndValue, threshFont, Brushes.Black,
                    new Point(0, 0));

                threshGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                g.DrawImage(threshBMP, 1f, (float)((long)plotHeight - _viewModel.ScreenshotThresholdRangeHeight));
            }
        }
        /// <summary>
        /// Returns the view's top-left corner in screen coordinates, truncated to whole pixels,
        /// taken from the view model's registered view.
        /// </summary>
        public Point GetPosition(Point point, Size size)
        {
            System.Windows.Point screenPosition = _viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0, 0));
            return new Point((int)screenPosition.X, (int)screenPosition.Y);
        }
        #endregion

        /// <summary>
        /// Reapplies the three collapse rules, then sets the result column to automatic below 1000
        /// wide or to a fixed 150 otherwise. Each branch assigns only when the value differs,
        /// because the view model's setter runs a full UpdateResult.
        /// </summary>
        public void CurveFitAnalysisView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateVisibilityOfOptions();
            UpdateVisibilityOfListView();
            UpdateVisibilityOfRightSidePanel();

            if (ActualWidth < 1000)
            {
                if (_viewModel.CurveFitColumnHeaderWidth != DataGridLength.Auto)
                {
                    _viewModel.CurveFitColumnHeaderWidth = new DataGridLength(1, DataGridLengthUnitType.Auto);
                }
            }
            else
            {
                if (_viewModel.CurveFitColumnHeaderWidth.DisplayValue != 150)
                {
                    _viewModel.CurveFitColumnHeaderWidth = new DataGridLength(150);
                }
            }
        }

        private void UpdateVisibilityOfOptions()
        {
            // Collapses when the panel would take a quarter or more of the width (for example a
            // 200-wide panel in an 800-wide view) or when the view is 110 or less high.
            bool collapse = (OptionsPanel.Width >= ActualWidth / 4) || (110 >= ActualHeight);
            OptionsPanel.Visibility = collapse ? Visibility.Collapsed : Visibility.Visible;
        }

        private void UpdateVisibilityOfListView()
        {
            // Same rule with a third of the width; the fit-quality button follows the list.
            bool collapse = (FitQualityListView.Width >= ActualWidth / 3) || (110 >= ActualHeight);
            FitQualityListView.Visibility = collapse ? Visibility.Collapsed : Visibility.Visible;
            FitQualityButton.Visibility = collapse ? Visibility.Collapsed : Visibility.Visible;
        }

        private void UpdateVisibilityOfRightSidePanel()
        {
            // The right-hand grid shows only when the view is wider than 1200 and taller than 110.
            bool collapse = (ActualWidth <= 1200) || (ActualHeight <= 110);
            RightSideGrid.Visibility = collapse ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
