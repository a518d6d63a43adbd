/*
 * A WPF view that shows movable line-marker and level-marker readouts. It creates its own
 * MovableMarkerDisplayViewModel and uses it as the DataContext. The view model calls back into the
 * view to refresh, close it, open a marker dialog or open a settings window, and these requests
 * are either raised as events or turned into floating windows. PrintDisplay renders the same
 * readouts with System.Drawing onto a supplied Graphics, laying them out as a single strip or as
 * two columns. Whether the view is floating is read from the title bar's expand icon, and that
 * choice changes the print layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RalleLin;
using FTSUserInterface.Analysis;
using System.Drawing;

namespace FTSUserInterface.MainWindow.Views
{
    /// <summary>
    /// Interaction logic for MovableMarkerView.xaml
    /// </summary>
    public partial class MovableMarkerView : UserControl, Analysis.IAnalysisResultView, IWindowFormsCompatibleView, RalleLin.IPrintableUserControl, IMovableMarkerView, RalleLin.IPrintableUserControlAnalysis
    {
        public System.Windows.FrameworkElement WPFComponent
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// The view model receives this view and the analysis window's title bar, and
        /// AnalysisIsFloatingWindow later reads that title bar. The print size defaults to 1000 x
        /// 400.
        /// </summary>
        public MovableMarkerView(RalleLin.IDisplay display, Analysis.AnalysisControl window, RalleLin.SoftwareSettings settings, bool showSecondaryY)
        {
            this.InitializeComponent();
            this._viewModel = new MovableMarkerDisplayViewModel(display, this, window.TitleBar, settings, showSecondaryY);
            this.DataContext = this._viewModel;
            FloatingWindowPrintScreenWidth = 1000;
            FloatingWindowPrintScreenHeight = 400;
        }

        /// <summary>
        /// Refreshes the line markers first and then the level markers.
        /// </summary>
        public void UpdateDisplay()
        {
            this._viewModel.UpdateDisplay(MovableMarker.Line);
            this._viewModel.UpdateDisplay(MovableMarker.Level);
        }

        public MovableMarkerDisplayViewModel Controller
        {
            get
            {
                return this._viewModel;
            }
        }

        MovableMarkerDisplayViewModel _viewModel;

        /// <summary>
        /// Only one settings window can be open at a time. Calls made while one exists do nothing,
        /// even if they pass a different view or title. The window is owned by the main window and
        /// closes through its OnQuit event.
        /// </summary>
        public void ShowSettingsWindow(IAnalysisSettingsView view, string windowTitle)
        {
            if(null == this._settingsWindow)
            {
                this._settingsWindow = new FloatingAnalysisWindow(view as UserControl);
                this._settingsWindow.WindowStyle = WindowStyle.ToolWindow;
                this._settingsWindow.Title = windowTitle;
                this._settingsWindow.SizeToContent = SizeToContent.WidthAndHeight;
                this._settingsWindow.OnQuit += new EventHandler(_settingsWindow_OnQuit);
                SingletonResources.SetMainWindowAsOwner(this._settingsWindow);
                this._settingsWindow.Show();
            }
        }

        /// <summary>
        /// Detaches the handler, closes the window and clears the field, so the next
        /// ShowSettingsWindow call creates a new window.
        /// </summary>
        void _settingsWindow_OnQuit(object sender, EventArgs e)
        {
            this._settingsWindow.OnQuit -= new EventHandler(_settingsWindow_OnQuit);
            this._settingsWindow.CloseWindow();
            this._settingsWindow = null;
        }

        Analysis.FloatingAnalysisWindow _settingsWindow;

        /// <summary>
        /// Hands the close request to whoever subscribed to OnCloseView.
        /// </summary>
        public void CloseView()
        {
            this.OnCloseView.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Both events start with an empty delegate, so Invoke works even when no one has
        /// subscribed.
        /// </summary>
        public event EventHandler<MovableMarkerEventArgs> OnShowMarkerDialog = delegate { };
        public event EventHandler OnCloseView = delegate { };

        /// <summary>
        /// Wraps the marker kind and index in event args for the subscriber that opens the dialog.
        /// </summary>
        public void ShowMarkerDialog(MovableMarker type, int index)
        {
            this.OnShowMarkerDialog.Invoke(this, new MovableMarkerEventArgs(type, index));
        }

        /// <summary>
        /// The view is treated as floating when the title bar hides its expand icon.
        /// </summary>
        public bool AnalysisIsFloatingWindow
        {
            get
            {
                return !this._viewModel.TitleBar.ShowExpandIcon;
            }
        }

        private double floatingWindowPrintScreenWidth;

        public double FloatingWindowPrintScreenWidth
        {
            get { return floatingWindowPrintScreenWidth; }
            set { floatingWindowPrintScreenWidth = value; }
        }


        private double floatingWindowPrintScreenHeight;

        public double FloatingWindowPrintScreenHeight
        {
            get { return floatingWindowPrintScreenHeight; }
            set { floatingWindowPrintScreenHeight = value; }
        }

        /// <summary>
        /// Draws an 80 px title, then one block per visible readout. In compact mode (docked and
        /// plotHeight &lt; 500), blocks are plotWidth/6 wide and the full remaining height, placed
        /// left to right. Otherwise blocks are half the width and a third of the remaining height,
        /// with line markers stacked on the left and level markers on the right. Example: a
        /// floating 1000 x 600 plot gives 500 x 173 blocks at y = 80, 253 and 426. A docked 1200 x
        /// 400 plot gives 200 x 320 blocks at x = 1, 201, 401 and so on.
        /// </summary>
        public void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            int TextLabelHeight = 80;
            int heightTextLabel = TextLabelHeight;
            // The x position of the next block, starting 1 px in from the left edge.
            int width = 1;

            //print main title
            using (Bitmap markerTitle = new Bitmap((int)plotWidth, heightTextLabel))
            {
                using (Graphics g1 = Graphics.FromImage(markerTitle))
                {
                    using (Font eventTitleFormat = new Font(screenshotOptions.fontFamily, screenshotOptions.titleFontSize))
                    {
                        g1.Clear(System.Drawing.Color.White);
                        g1.DrawString("Movable Markers", eventTitleFormat, Brushes.Black, new System.Drawing.Point(0, 0));
                        g1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        g.DrawImage(markerTitle, 1, 1);
                    }
                }
            }
            // The height left for the readouts below the title strip.
            double heightLabel = plotHeight - TextLabelHeight;
            uint heightBelow = 3;
            uint widthMuliplier = 2;
            // The compact single-row layout allows up to six blocks across: two line markers,
            // their difference, two level markers and their difference.
            if (!this.AnalysisIsFloatingWindow && plotHeight < 500)
            {
                heightBelow = 1;
                widthMuliplier = 6;
            }


            if (this._viewModel.ShowLineMarker1)
            {
                using (Bitmap marker1 = new Bitmap((int)(plotWidth / widthMuliplier), (int)(heightLabel / heightBelow)))
                {
                    using (Graphics g1 = Graphics.FromImage(marker1))
                    {
                        using (Font eventTitleFormat = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
                        {
                            g1.Clear(System.Drawing.Color.White);
                            g1.DrawString(this._viewModel.LineMarker1Text, eventTitleFormat, Brushes.Black, new System.Drawing.Point(0, 0));
                            g1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                            g.DrawImage(marker1, width, heightTextLabel);
                            // In stacked mode the next block goes one slot lower. In compact mode
                            // it instead moves one block to the right and returns to the top.
                            heightTextLabel += (int)(heightLabel / heightBelow);
                            if (!this.AnalysisIsFloatingWindow && plotHeight < 500)
                            {
                                width += (int)(plotWidth / widthMuliplier);
                                heightTextLabel = TextLabelHeight;
                            }
                        }
                    }
                }
            }

            if (this._viewModel.ShowLineMarker2)
            {
                using (Bitmap marker2 = new Bitmap((int)(plotWidth / widthMuliplier), (int)(heightLabel / heightBelow)))
                {
                    using (Graphics g1 = Graphics.FromImage(marker2))
                    {
                        using (Font eventTitleFormat = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
                        {
                            g1.Clear(System.Drawing.Color.White);
                            g1.DrawString(this._viewModel.LineMarker2Text, eventTitleFormat, Brushes.Black, new System.Drawing.Point(0, 0));
                            g1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                            g.DrawImage(marker2, width, heightTextLabel);
                            heightTextLabel += (int)(heightLabel / heightBelow);
                            if (!this.AnalysisIsFloatingWindow && plotHeight < 500)
                            {
                                width += (int)(plotWidth / widthMuliplier);
                                heightTextLabel = TextLabelHeight;
                            }
                        }
                    }
                }
            }

            // The difference readout is drawn only when both line markers are visible, and it
            // takes the next slot after them.
            if ((this._viewModel.ShowLineMarker1) && (this._viewModel.ShowLineMarker2))
            {
                using (Bitmap markerDiff = new Bitmap((int)(plotWidth / widthMuliplier), (int)(heightLabel / heightBelow)))
                {
                    using (Graphics g1 = Graphics.FromImage(markerDiff))
                    {
                        using (Font eventTitleFormat = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
                        {
                            g1.Clear(System.Drawing.Color.White);
                            g1.DrawString(this._viewModel.LineMarkerDiffText, eventTitleFormat, Brushes.Black, new System.Drawing.Point(0, 0));
                            g1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                            g.DrawImage(markerDiff, width, heightTextLabel);
                            if (!this.AnalysisIsFloatingWindow && plotHeight < 500)
                            {
                                width += (int)(plotWidth / widthMuliplier);
                                heightTextLabel = TextLabelHeight;
                            }
                        }
                    }
                }
            }

            // In stacked mode the level markers move to the right half only if a line-marker
            // column was drawn. Otherwise they start at the left edge.
            if ((this._viewModel.ShowLineMarker1) || (this._viewModel.ShowLineMarker2))
            {
                if (this.AnalysisIsFloatingWindow || plotHeight >= 500)
                {
                    heightTextLabel = TextLabelHeight;
                    width = (int)(plotWidth / 2);
                }
            }
            if (this._viewModel.ShowLevelMarker1)
            {
                using (Bitmap marker3 = new Bitmap((int)(plotWidth / widthMuliplier), (int)(heightLabel / heightBelow)))
                {
                    using (Graphics g1 = Graphics.FromImage(marker3))
                    {
                        using (Font eventTitleFormat = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
                        {
                            g1.Clear(System.Drawing.Color.White);
                            g1.DrawString(this._viewModel.LevelMarker3Text, eventTitleFormat, Brushes.Black, new System.Drawing.Point(0, 0));
                            g1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                            g.DrawImage(marker3, width, heightTextLabel);
                            heightTextLabel += (int)(heightLabel / heightBelow);
                            if (!this.AnalysisIsFloatingWindow && plotHeight < 500)
                            {
                                width += (int)(plotWidth / widthMuliplier);
                                heightTextLabel = TextLabelHeight;
                            }
                        }
                    }
                }
            }

            if (this._viewModel.ShowLevelMarker2)
            {
                using (Bitmap marker4 = new Bitmap((int)(plotWidth / widthMuliplier), (int)(heightLabel / heightBelow)))
                {
                    using (Graphics g1 = Graphics.FromImage(marker4))
                    {
                        using (Font eventTitleFormat = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
                        {
                            g1.Clear(System.Drawing.Color.White);
                            g1.DrawString(this._viewModel.LevelMarker4Text, eventTitleFormat, Brushes.Black, new System.Drawing.Point(0, 0));
                            g1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                            g.DrawImage(marker4, width, heightTextLabel);
                            heightTextLabel += (int)(heightLabel / heightBelow);
                            if (!this.AnalysisIsFloatingWindow && plotHeight < 500)
                            {
                                width += (int)(plotWidth / widthMuliplier);
                                heightTextLabel = TextLabelHeight;
                            }
                        }
                    }
                }
            }
            // The level difference is the last block drawn, so the position is not advanced after
            // it.
            if ((this._viewModel.ShowLevelMarker1) && (this._viewModel.ShowLevelMarker2))
            {
                using (Bitmap markerDiff = new Bitmap((int)(plotWidth / widthMuliplier), (int)(heightLabel / heightBelow)))
                {
                    using (Graphics g1 = Graphics.FromImage(markerDiff))
                    {
                        using (Font eventTitleFormat = new Font(screenshotOptions.fontFamily, screenshotOptions.textFontSize))
                        {
                            g1.Clear(System.Drawing.Color.White);
                            g1.DrawString(this._viewModel.LevelMarkerDiffText, eventTitleFormat, Brushes.Black, new System.Drawing.Point(0, 0));
                            g1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                            g.DrawImage(markerDiff, width, heightTextLabel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the control's top-left corner to screen coordinates and truncates them to
        /// integers.
        /// </summary>
        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size)
        {
            var topLeftPoint = this.PointToScreen(new System.Windows.Point(0.0, 0.0));
            return new System.Drawing.Point((int)topLeftPoint.X, (int)topLeftPoint.Y);
        }

        /// <summary>
        /// Sets visibility of the right-hand Y axis on the view model.
        /// </summary>
        public void SetShowYAxis(bool show)
        {
            this._viewModel.ShowYAxis[PlotAxis.Right] = show;
        }
    }
}
