/*
 * A statistics panel that shows a text label and can also show a histogram plot with a horizontal
 * axis above it, all in a one-column table layout. Setting DisplayHistogram rearranges the table:
 * one full-height row holding the label, or three rows for the plot (filling), the axis (35 px)
 * and the label (50 px). The plot and axis controls are created lazily by CreatePlot, from the
 * Load event or from the first UpdateDisplay, and only while histogram display is on.
 * UpdateDisplay turns a Histogram into plot rectangles and fits extents and grid to them, and
 * PrintDisplay draws the plot and the label text into a Graphics area.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using FTSUserInterface.Printing;
using GraphAxes;
using LinePlot;
using RalleLin;
using RalleLin.Statistics;
using FTSGUIController.Statistics;

namespace FTSGUI
{
    /// <summary>
    /// A panel indended for a statistics display, allowing a histogram to be shown at the same time.
    /// </summary>
    public class TimeSeriesStatisticsPanel : UserControl, IPrintableUserControl
    {
        /// <summary>
        /// Backing field of DisplayHistogram; CreatePlot reads it directly to decide whether to
        /// build the plot.
        /// </summary>
        private Boolean m_displayHistogramPlot;
        private TableLayoutPanel tableLayoutPanel;
        private Label label_Statistics;
        /// <summary>
        /// Stays null until CreatePlot runs with histogram display on, and is reset to null when
        /// histogram display is switched off, so UpdateDisplay and PrintDisplay test it before use.
        /// </summary>
        private LinePlotControl histogramPlot;
        private GraphAxesControl xAxisCtrl;
        private Container components;

        /// <summary>Constructs a panel for time series statistics</summary>
        /// <param name="displayHistogram">whether to display the histogram (true) or not</param>
        public TimeSeriesStatisticsPanel(Boolean displayHistogram)
        {
            InitializeComponent();

            // Must follow InitializeComponent because the setter uses tableLayoutPanel and
            // label_Statistics, which would still be null before it.
            this.DisplayHistogram = displayHistogram;
        }

        /// <summary>Indicates whether the histogram is being displayed.</summary>
        /// <remarks>Changing the display type recreate the panel.</remarks>
        public Boolean DisplayHistogram
        {
            get => m_displayHistogramPlot;
            set
            {
                m_displayHistogramPlot = value;

                if (!value)
                {
                    if (null != histogramPlot)
                    {
                        // Dropping both references lets CreatePlot build fresh controls if
                        // histogram display is turned on again, since it only creates them while
                        // histogramPlot is null; the Clear below removes the old ones from the
                        // layout.
                        this.histogramPlot = null;
                        this.xAxisCtrl = null;
                    }
                    this.tableLayoutPanel.Controls.Clear();
                    this.tableLayoutPanel.RowCount = 1;
                    this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
                    this.tableLayoutPanel.Controls.Add(this.label_Statistics, 0, 0);
                }
                else
                {
                    this.tableLayoutPanel.Controls.Clear();
                    this.tableLayoutPanel.RowCount = 3;
                    this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
                    this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 35f));
                    this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 50f));
                    // Only the label is placed here, in row 2; the plot (row 0) and axis (row 1)
                    // are added by CreatePlot.
                    this.tableLayoutPanel.Controls.Add(this.label_Statistics, 0, 2);
                }
            }
        }

        /// <summary>
        /// Adds an explanatory string below the graph.
        /// </summary>
        /// <param name="text">The statistical information to display.</param>
        public void DisplayString(String text)
        {
            label_Statistics.Text = text;
        }

        /// <summary>
        /// Draws a given set of data as a histogram.
        /// </summary>
        /// <param name="data">Data to be drawn.</param>
        /// <param name="propertiesOfDataAxis">properties of the X axis (which is the axis in this panel where the time series data are plotted)</param>
        public void UpdateDisplay(Histogram data, IGraphAxes propertiesOfDataAxis)
        {
            if (this.DisplayHistogram)
            {
                // Covers a call that arrives before Load has fired, or after histogram display was
                // re-enabled.
                if (null == histogramPlot)
                {
                    this.CreatePlot();
                }
                var plotPoints = HistogramToPlotConversion.CreatePlotData(data);
                histogramPlot.GetSymbolLayer().Clear();

                // When the conversion yields null, the symbol layer stays cleared and only the
                // refresh at the end runs.
                if (null != plotPoints)
                {
                    // build the plot
                    histogramPlot.GetSymbolLayer().Add(plotPoints);

                    // Takes the left edge of the first bar and the right edge (X plus width) of
                    // the last bar, then pads each side by 1% of the span; bars from 10 to 30 give
                    // a buffer of 0.2 and a range of 9.8 to 30.2.
                    var xMin = plotPoints[0].Location.X;
                    var xMax = plotPoints[plotPoints.Length - 1].Location.X + plotPoints[plotPoints.Length - 1].Size.Width;
                    var xSpan = xMax - xMin;
                    var xBuffer = xSpan * 0.01;
                    xMin -= xBuffer;
                    xMax += xBuffer;

                    // The top of the tallest bar (Y plus height), found by scanning every point.
                    var yMax = plotPoints[0].Location.Y + plotPoints[0].Size.Height;
                    for (var i = 1; i < plotPoints.Length; i++)
                    {
                        yMax = Math.Max(yMax, plotPoints[i].Location.Y + plotPoints[i].Size.Height);
                    }

                    // Passes the tallest bar height and the padded X limits, so the plot fits all
                    // bars.
                    histogramPlot.SetExtents(0, yMax, 0, 10, xMin, xMax, false);

                    xAxisCtrl.SetAxisUnit(propertiesOfDataAxis.GetUnit(), propertiesOfDataAxis.GetDifferenceUnit(), String.Empty, propertiesOfDataAxis.DoesUsePrefix(), propertiesOfDataAxis.GetInputPrefixOrder());
                    xAxisCtrl.UpdateGridPoints(xMin, xMax);

                    // Chooses the number of Y grid lines from the magnitude of yMax: with yMax 40,
                    // 0.5*40 is 20, floor(log10 20) is 1, and 40/10 - 1 gives 3; with yMax 7, the
                    // exponent is 0 and 7 - 1 gives 6.
                    var yExponent = (Int32)Math.Floor(Math.Log10(0.5 * yMax));
                    var yGrid = (Int32)(yMax / Math.Pow(10, yExponent) - 1.0);

                    // Keeps 9 X divisions, the same as the default set in CreatePlot.
                    var gridDensity = new Point(9, yGrid);
                    histogramPlot.GridDensity = gridDensity;
                }

                // Runs even with no points, so a cleared plot is redrawn empty.
                histogramPlot.UpdateDisplay(true);
            }
        }
        #region IPrintableUserControl
        /// <summary>
        /// Creates an image of this screen.
        /// </summary>
        /// <param name="graphics">Context to use.</param>
        /// <param name="plotWidth">Size of figure to print, in inches.</param>
        /// <param name="plotHeight">Size of figure to print, in inches.</param>
        /// <param name="screenshotOptions">screenshot options</param>
        public virtual void PrintDisplay(Graphics graphics, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            // Splits the printed height between graph and label in the same ratio as on screen;
            // with a 247 px panel, a 162 px plot and plotHeight 500, graphHeight is about 327 and
            // the label gets 173. With no plot the label gets the whole height.
            int graphHeight;
            var screenshotUtil = new ScreenshotUtil();
            var graph = histogramPlot;
            if (null == graph)
            {
                graphHeight = 0;
            }
            else
            {
                var labelFactor = (double)graph.Height / (float)Height;
                graphHeight = (int)(labelFactor * plotHeight);
            }

            var labelHeight = (int)plotHeight - graphHeight;

            var graphBounds = new Rectangle(0, 0, (int)plotWidth, graphHeight);
            var labelBounds = new Rectangle(0, graphHeight, (int)plotWidth, labelHeight);

            if (null != histogramPlot)
            {
                var bounds = (RectangleF)graphBounds;
                var drawable = new PrintableLinePlot(histogramPlot);
                screenshotUtil.DrawControl(drawable, graphics, bounds);
            }

            // The border is drawn around the graph area even when no plot exists, in which case
            // that area has zero height.
            using (var borderPen = new Pen(Color.Black, 2))
            {
                graphics.DrawRectangle(borderPen, graphBounds);

                // The size is given in pixels, so the text height follows the target Graphics and
                // not a point size.
                using (var font = new Font("MS Reference Sans Serif", 14, FontStyle.Regular, GraphicsUnit.Pixel))
                {
                    var bounds = (RectangleF)labelBounds;

                    ScreenshotUtil.DrawString(label_Statistics.Text, graphics, bounds, font, StringAlignment.Near);
                }
            }
            // Keeps this instance reachable until the drawing above has finished.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Calculates location of display in <see cref="RalleLin.IPrintableHost"/>.
        /// </summary>
        /// <param name="point">Upper left corner of print area.</param>
        /// <param name="size">Size of bounding box.</param>
        /// <returns>Start of graphs.</returns>
        public virtual Point GetPosition(Point point, Size size)
        {
            // Returns the origin whatever point and size are passed.
            return Point.Empty;
        }
        #endregion IPrintableUserControl

        #region control form boilerplate
        /// <summary>
        /// Initializes the controls of the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.label_Statistics = new Label();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel
            //
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
            this.tableLayoutPanel.Controls.Add(this.label_Statistics, 0, 2);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 35f));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 50f));
            this.tableLayoutPanel.Size = new Size(323, 247);
            this.tableLayoutPanel.TabIndex = 0;
            //
            // label_Statistics
            //
            this.label_Statistics.AutoSize = true;
            this.label_Statistics.Dock = DockStyle.Fill;
            this.label_Statistics.Location = new Point(3, 197);
            this.label_Statistics.Name = "label_Statistics";
            this.label_Statistics.Size = new Size(317, 50);
            this.label_Statistics.TabIndex = 1;
            this.label_Statistics.Text = "Mean: 111";
            this.label_Statistics.TextAlign = ContentAlignment.MiddleCenter;
            //
            // TimeSeriesStatisticsPanel
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "TimeSeriesStatisticsPanel";
            this.Size = new Size(323, 247);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

            //create the Plot object after the rest has been loaded. this prevents any issues with the 3D card being used when the graphics are not actually supported.
            this.Load += TimeSeriesStatisticsPanel_Load;
        }

        /// <summary>
        /// When the panel was built with histogram display off, this call does nothing and the plot
        /// is made later by UpdateDisplay.
        /// </summary>
        private void TimeSeriesStatisticsPanel_Load(Object sender, EventArgs e)
        {
            this.CreatePlot();
        }

        /// <summary>
        /// Creates the plot area.
        /// </summary>
        private void CreatePlot()
        {
            // The null check makes repeated calls, from Load and from UpdateDisplay, create the
            // controls only once.
            if (this.m_displayHistogramPlot && null == histogramPlot)
            {
                this.histogramPlot = new LinePlotControl
                {
                    BackColor = Color.White,
                    BackgroundColor = Color.White,
                    Dock = DockStyle.Fill,
                    Fixed = false,
                    GridColor = Color.DarkCyan,
                    GridDensity = new Point(9, 4),
                    Name = "histogramPlot",
                    VBarColor = Color.Lime,
                    Zoomable = false,
                    LineWidth = 2,
                };
                // Row 0 is the percent-sized row, so the plot takes the space left after the axis
                // and label rows.
                this.tableLayoutPanel.Controls.Add(this.histogramPlot, 0, 0);

                this.xAxisCtrl = new GraphAxesControl(1)
                {
                    AutoSizeMode = AutoSizeMode.GrowAndShrink,
                    BackColor = SystemColors.Control,
                    Dock = DockStyle.Fill,
                    GridDivisions = 0,
                    IsHorizontal = true,
                    IsRightAligned = true,
                    MaxFontSize = 72,
                    Name = "xAxisCtrl",
                    TabIndex = 1
                };
                this.tableLayoutPanel.Controls.Add(this.xAxisCtrl, 0, 1);
            }
            GC.KeepAlive(this);
        }

        #region disposal

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(Boolean disposing)
        {
            // Components are disposed only on an explicit Dispose call, not on the finalizer path.
            if (disposing)
            {
                this.DisposeComponents();
            }
            base.Dispose(disposing);
            return;

        }

        private void DisposeComponents()
        {
            var container = components;
            if (null != container)
            {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }

        #endregion disposal

        #endregion control form boilerplate
    }

}
