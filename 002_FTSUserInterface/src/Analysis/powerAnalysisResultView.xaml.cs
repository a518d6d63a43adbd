using System;

using System.Windows;
using System.Windows.Controls;

using System.Drawing;
using System.Drawing.Text;

using RalleLin.Analysis;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// View of the power analysis.
    /// </summary>
    public partial class PowerAnalysisResultView : UserControl, IAnalysisResultView, IWindowFormsCompatibleView, RalleLin.IPrintableUserControl
    {
        private PowerAnalysisViewModel _viewModel;

        public PowerAnalysisResultView()
        {
            InitializeComponent();

            // size changed event handler
            this.SizeChanged += PowerAnalysisResultView_SizeChanged;
        }

        #region Initialization

        internal void Setup(PowerAnalysisViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel", "The view model must not be null when setting up a power analysis view.");
            }

            _viewModel = viewModel;
            this.DataContext = _viewModel;
        }

        #endregion
        #region IWindowFormsCompatibleView

        public FrameworkElement WPFComponent
        {
            get
            {
                return this;
            }
        }

        #endregion
        #region IPrintableUserControl

        public void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, RalleLin.ScreenShotOptions screenshotOptions)
        {
            using (var bmpTitel = new Bitmap((int)plotWidth, _viewModel.ScreenshotTitleHeight))
            {
                using (Graphics graphicTitel = Graphics.FromImage(bmpTitel))
                {
                    using (Font fnt = new Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize))
                    {
                        graphicTitel.Clear(System.Drawing.Color.White);
                        graphicTitel.DrawString(_viewModel.AnalysisTitle + _viewModel.AnalysisLetter, fnt, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0));
                        // The rendering hint is set after DrawString, so it does not affect the
                        // title text already drawn.
                        graphicTitel.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        // Each bitmap is drawn into g before the using blocks dispose it.
                        g.DrawImage(bmpTitel, 1, 1);

                        // the printing calculation: Full (displayed) pixels of our view are constant (determined by DPI), but we want configured (screenshot) pixel counts
                        double printedPixelSize = 96.0 / screenshotOptions.dpi;

                        // the remaining part of the image height for the grid
                        double halfHeightForGrid = plotHeight - _viewModel.ScreenshotThresholdRangeHeight - _viewModel.ScreenshotTitleHeight;
                        if (_viewModel.AnalysisIsFloatingWindow)
                        {
                            // in floating mode we use 1/2 of the width for the graph and 1/2 for the table
                            Printing.ScreenshotUtil.DrawControlNew(this.AnalysisResultView, g, (uint)(printedPixelSize * plotWidth / 2.0), (uint)(halfHeightForGrid * printedPixelSize), 1, _viewModel.ScreenshotTitleHeight);
                            Printing.ScreenshotUtil.DrawControlNew(this.PropertiesView, g, (uint)(printedPixelSize * plotWidth / 2.0), (uint)(halfHeightForGrid * printedPixelSize), (int)(plotWidth / 2), _viewModel.ScreenshotTitleHeight);
                        }
                        else
                        {
                            // in embedded mode we use 1/4 of the width for the graph and 1/4 for the table
                            Printing.ScreenshotUtil.DrawControlNew(this.AnalysisResultView, g, (uint)(printedPixelSize * plotWidth / 4.0), (uint)(halfHeightForGrid * printedPixelSize), 1, _viewModel.ScreenshotTitleHeight);
                            // The properties go at a quarter of the width, right after the quarter-width
                            // graph that starts at the left edge.
                            Printing.ScreenshotUtil.DrawControlNew(this.PropertiesView, g, (uint)(printedPixelSize * plotWidth / 4.0), (uint)(halfHeightForGrid * printedPixelSize), (int)(plotWidth / 4), _viewModel.ScreenshotTitleHeight);
                        }
                    }
                }
            }

            using (var bmpTR = new Bitmap((int)plotWidth, _viewModel.ScreenshotThresholdRangeHeight))
            {
                using (Graphics graphicsTR = Graphics.FromImage(bmpTR))
                {
                    using (Font fntNNN = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
                    {
                        graphicsTR.Clear(System.Drawing.Color.White);
                        graphicsTR.DrawString(_viewModel.RangeTitleAndValue, fntNNN, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0));
                        graphicsTR.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        // The range strip fills the bottom ScreenshotThresholdRangeHeight pixels,
                        // matching the height taken off the grid above.
                        g.DrawImage(bmpTR, 1, (int)(plotHeight - _viewModel.ScreenshotThresholdRangeHeight));
                    }
                }
            }
        }

        /// <summary>
        /// Both arguments are ignored; the result is always the screen position of the view's
        /// top-left corner.
        /// </summary>
        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size)
        {
            System.Windows.Point position = this._viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0, 0));
            return new System.Drawing.Point((int)position.X, (int)position.Y);
        }

        #endregion

        #region Event Handlers

        private void UpdateVisibilityOfOptionsPanel()
        {
            // hide input panel if either
            //  if window is floating and panel needs more than 1/3 space
            //  if window is embedded and displayed height is too small for the panel
            bool isCollapsed = OptionsPanel.Width >= (this.ActualWidth / 3.5) || OptionsPanel.Height > this.ActualHeight;
            OptionsView.Visibility = isCollapsed ? Visibility.Collapsed : Visibility.Visible;
            SmallWavelengthRangeSelector.Visibility = isCollapsed ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpdateVisibilityOfStatisticsPanel(SizeChangedEventArgs e)
        {
            // update only if the width has changed, avoids unnecessary screen drawing when only the height has changed
            if (e.WidthChanged)
            {
                bool fitsOnScreen;
                // Before its first layout pass the panel reports width 0, so a fixed width of 124
                // stands in for it.
                if (this.StatisticsView.ActualWidth > 0)
                {
                    fitsOnScreen = (this.StatisticsView.ActualWidth < this.ActualWidth / 3.0);
                }
                else
                {
                    // use an arbitrary number to determine if can fit on the screen
                    fitsOnScreen = (124 < this.ActualWidth / 3.0);
                }
                ((PowerAnalysisViewModel)_viewModel).StatisticsFitsOnScreen = fitsOnScreen;
            }
        }

        private void PowerAnalysisResultView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateVisibilityOfOptionsPanel();
            UpdateVisibilityOfStatisticsPanel(e);
        }

        #endregion

    }
}
