/*
 * A WPF user control that shows the fixed-marker results table and hosts it for printing and
 * Windows Forms placement. Setup must run before any handler fires, because cell editing, printing
 * and position lookup all use the stored view model, which is also the DataContext. Finished cell
 * edits go to the view model's OnCellEditEnding, and Return commits the edit. Printing draws a
 * title header in the top tenth of the page and the table in the rest.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using RalleLin;
using RalleLin.Analysis;

using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Interaction logic for FixedMarkerView.xaml
    /// </summary>
    public partial class FixedMarkerView : UserControl, IAnalysisResultView, IWindowFormsCompatibleView, IPrintableUserControl
    {
        private FixedMarkerViewModel _viewModel;

        public FixedMarkerView()
        {
            InitializeComponent();
        }

        internal void Setup(FixedMarkerViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel", "The view model must not be null when setting up a fixed marker view.");
            }

            _viewModel = viewModel;

            // Bindings in the XAML resolve against this view model.
            DataContext = _viewModel;
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            _viewModel.OnCellEditEnding(sender, e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Return is marked handled so the grid does not process it further. CommitEdit then
            // ends the edit, which raises CellEditEnding and passes the typed text to the view
            // model.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                ResultTable.CommitEdit();
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }

        #region IWindowFormsCompatibleView implementation
        public FrameworkElement WPFComponent => this;
        #endregion

        #region IPrintableUserControl implementation
        public void PrintDisplay(System.Drawing.Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            // The header bitmap spans the full width and one tenth of the height. For example, a
            // 1000 by 800 plot gives a 1000 by 80 header.
            using(var header = new Bitmap((int)(plotWidth), (int)(plotHeight/10)))
            using(var graph = Graphics.FromImage(header))
            using(var drawFont = new System.Drawing.Font("Arial", 40))
            {
                graph.Clear(Color.White);
                graph.DrawString(_viewModel.AnalysisTitle + _viewModel.AnalysisLetter, drawFont, Brushes.Black, new Point(0, 0));
                graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                // The bitmap is as wide as plotWidth, so the centering offset works out to zero.
                // The header is drawn one pixel below the top.
                g.DrawImage(header, ((int)(plotWidth)- header.Width) / 2, 1);

            }

            // The table gets nine tenths of the height, starting below the header. Integer
            // division applies: plotHeight 805 gives an offset of 80 and a height of 80*9 = 720.
            Printing.ScreenshotUtil.DrawControlNew(ResultTable, g, plotWidth, plotHeight/10*9, 1, (int)plotHeight/10);

        }
        #endregion

        #region IWindowFormsCompatibleView implementation

        /// <inheritdoc />
        public Point GetPosition(Point point, Size size)
        {
            // We use the transformed location of the (0,0) of the WPF element
            var locationInScreen = _viewModel.View.WPFComponent.PointToScreen(new System.Windows.Point(0,0));
            // The result is the screen position of the view model's view's top-left corner,
            // truncated to whole pixels.
            return new Point { X = (int)locationInScreen.X, Y = (int)locationInScreen.Y };

        }

        #endregion IWindowFormsCompatibleView implementation
    }
}
