/*
 * A WPF panel that shows one interferogram analysis value, with its properties and statistics, for
 * the view model given to Setup. The NumberOfDigits dependency property is clamped to 0–12 by the
 * view model's CoerceNewValue and then handed to the view model, which recomputes the result. On
 * each resize the panel records the statistics area's last visible size and sets
 * StatisticsFitsOnScreen to hide or show that area. PrintDisplay draws a title strip and then the
 * result and properties panels side by side, laid out one way when the analysis is a floating
 * window and another way when it is not.
 */
using DataPlot;
using FTSUserInterface.Printing;
using FTSUserInterface.Properties;
using RalleLin;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows;

namespace FTSUserInterface.Analysis
{
    public partial class InterferogramSingleValueAnalysisView : System.Windows.Controls.UserControl, IAnalysisResultView, IWindowFormsCompatibleView, IPrintableUserControl
    {
        #region Private members

        private InterferogramSingleValueAnalysisViewModel _viewModel;

        /// <summary>
        /// These keep the statistics area's last non-zero size, so after it is hidden (actual size
        /// 0) the resize handler can still decide whether it would fit again.
        /// </summary>
        private double heightOfStatisticsViewWhenHidden;
        private double widthOfStatisticsViewWhenHidden;

        #endregion

        public InterferogramSingleValueAnalysisView()
        {
            InitializeComponent();
            this.SizeChanged += InterferogramSingleValueAnalysisView_SizeChanged;
            // _viewModel has not been assigned yet, so the DataContext only becomes usable once
            // Setup has run.
            this.DataContext = _viewModel;
            heightOfStatisticsViewWhenHidden = 0;
        }

        #region Setup

        internal void Setup(InterferogramSingleValueAnalysisViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel", "The view model must not be null when setting up an interferogram analysis view.");
            }
            _viewModel = viewModel;
            DataContext = _viewModel;
        }

        #endregion Setup

        #region Public methods and properties

        public double NumberOfDigits
        {
            get
            {
                // The value is stored as an int, so a double set here is truncated: 3.7 becomes 3.
                return (int)GetValue(NumberOfDigitsProperty);
            }
            set
            {
                SetValue(NumberOfDigitsProperty, (int)value);
            }
        }

        /// <summary>
        /// The default is Int32.MinValue, and coercion runs before the change callback, so 20
        /// becomes 12 and -3 becomes 0.
        /// </summary>
        public static readonly DependencyProperty NumberOfDigitsProperty = DependencyProperty.Register("NumberOfDigits", typeof(int), typeof(AnalysisRangeControl), new PropertyMetadata(Int32.MinValue, OnNumberOfDigitsChanged, CoerceNewValue));

        private static void OnNumberOfDigitsChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (int)e.NewValue;
            (element as InterferogramSingleValueAnalysisView)._viewModel.UpdateNumberOfDigits(newValue);
        }

        private static object CoerceNewValue(DependencyObject d, object baseValue)
        {
            return InterferogramSingleValueAnalysisViewModel.CoerceNewValue((int)baseValue);
        }


        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+"); //regex that matches anything that isn't a number
            // Text that contains any character other than 0–9 is marked handled and is not
            // inserted, so "1a" and "-2" are both rejected.
            e.Handled = regex.IsMatch(e.Text);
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

        #region IPrintableUserControl members

        public void PrintDisplay(System.Drawing.Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            using (var titleImage = new System.Drawing.Bitmap((int)plotWidth, _viewModel.ScreenshotTitleHeight))
            using (var titleGraphics = System.Drawing.Graphics.FromImage(titleImage))
            using (var titleFont = new Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize))
            {
                titleGraphics.Clear(System.Drawing.Color.White);
                titleGraphics.DrawString(_viewModel.AnalysisTitle + _viewModel.AnalysisLetter, titleFont, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0));
                titleGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                g.DrawImage(titleImage, 1, 1);
                var PlotScaler = 96d / screenshotOptions.dpi;
                double heightOfResultImage = plotHeight - _viewModel.ScreenshotTitleHeight;

                // As a floating window, the result takes the left three quarters and the
                // properties the right quarter. Otherwise, with plotWidth 800, the result is 400
                // wide at x=100 and the properties are 200 wide at x=600. Widths are scaled by
                // PlotScaler but the x offsets are not.
                if (_viewModel.AnalysisIsFloatingWindow)
                {
                    ScreenshotUtil.DrawControlNew(AnalysisResultView, g, (uint)(PlotScaler * plotWidth / 4 * 3), (uint)(heightOfResultImage * PlotScaler), 1, _viewModel.ScreenshotTitleHeight);
                    ScreenshotUtil.DrawControlNew(PropertiesView, g, (uint)(PlotScaler * plotWidth / 4), (uint)(heightOfResultImage * PlotScaler), (int)(plotWidth / 4) * 3, _viewModel.ScreenshotTitleHeight);
                }
                else
                {
                    ScreenshotUtil.DrawControlNew(AnalysisResultView, g, (uint)(PlotScaler * plotWidth / 2), (uint)(heightOfResultImage * PlotScaler), (int)plotWidth / 8, _viewModel.ScreenshotTitleHeight);
                    ScreenshotUtil.DrawControlNew(PropertiesView, g, (uint)(PlotScaler * plotWidth / 4), (uint)(heightOfResultImage * PlotScaler), (int)(plotWidth / 4) * 3, _viewModel.ScreenshotTitleHeight);
                }
            }
        }

        #endregion IPrintableUserControl members

        #region IWindowFormsCompatibleView

        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size)
        {
            // Both arguments are ignored, and the result is the screen position of the view's
            // top-left corner, truncated to whole pixels.
            var pointOnScreen = _viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0, 0));
            return new System.Drawing.Point((int)pointOnScreen.X, (int)pointOnScreen.Y);
        }

        #endregion

        private void InterferogramSingleValueAnalysisView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //setup for remembering the width/height when its visible
            if (this.StatisticsView.ActualWidth > 0)
            {
                widthOfStatisticsViewWhenHidden = this.StatisticsView.ActualWidth;
            }
            if (this.StatisticsView.ActualHeight > 0)
            {
                heightOfStatisticsViewWhenHidden = this.StatisticsView.ActualHeight;
            }

            //hides the Statistic view if we scale down the window to a certain length
            if ((e.HeightChanged && e.NewSize.Height < e.PreviousSize.Height) //hide based on the Height
                || (e.WidthChanged && e.PreviousSize.Width > e.NewSize.Width)) //hide based on the Width
            {
                // When the window shrinks, statistics are hidden if they are no longer fully
                // visible, or if their remembered width is more than half the new width: a
                // 300-wide area hides when the window drops to 580.
                if (_viewModel.StatisticsFitsOnScreen && !WPFUtil.IsEntireElementVisibleToUser(this.StatisticsView, this))
                {
                    _viewModel.StatisticsFitsOnScreen = false;
                }
                else if(widthOfStatisticsViewWhenHidden > (e.NewSize.Width / 2.0))
                {
                    _viewModel.StatisticsFitsOnScreen = false;
                }
            }
            //shows the Statistic view if we resize the window bigger
            else if ((e.HeightChanged && e.NewSize.Height > e.PreviousSize.Height) //show based on the height
                || (e.WidthChanged && e.PreviousSize.Width < e.NewSize.Width))
            {
                // When the window grows, statistics come back only if the remembered height is
                // less than the new height and the remembered width is less than half the new
                // width: the 300-wide area reappears at a width of 620 or more.
                if (!_viewModel.StatisticsFitsOnScreen)
                {
                    if (heightOfStatisticsViewWhenHidden < e.NewSize.Height)
                    {
                        if (widthOfStatisticsViewWhenHidden < (e.NewSize.Width / 2.0))
                        {
                            _viewModel.StatisticsFitsOnScreen = true;
                        }
                    }
                }
            }
        }
    }
}
