/*
 * Shows one time series as a zoomable line plot, with a value axis on the left, an optional time
 * axis underneath and an optional statistics column on the right, all placed in a three-column
 * table layout. Data handling, axis ranges and settings live in a TimeSeriesPanel_Controller
 * created by the constructor. That controller is told about the plot and axes only after
 * InitializeComponent has built them. UpdateValues copies new data into the controller, then
 * redraws the plot, axes and statistics. Plot drag events update the controller's full-display
 * flag and are passed on through HorizontalChanged, and PrintDisplay redraws the same parts into a
 * Graphics surface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using System.Drawing;

using RalleLin;
using RalleLin.LongTermTracking;
using FTSGUIController.LongTermTracking;

using FTSUserInterface.Printing;

namespace FTSGUI
{
    public class TimeSeriesPanel : UserControl, IPrintableUserControl
    {
        /// <summary>
        /// Raised from OnGraph_HorizontalDrag with this panel as the argument, after the
        /// full-display flag has been recomputed.
        /// </summary>
        public LongTermPanelHorizontalScaleChange HorizontalChanged;
        public VerticalScaleChangeHandle VerticalChanged;

        private LinePlot.LinePlotControl graphCtrl;
        private GraphAxes.GraphAxesControl yAxisCtrl;
        private GraphAxes.GraphAxesControl xAxisCtrl;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private TimeSeriesStatisticsPanel statisticsPanel;
        private System.ComponentModel.Container components;

        protected readonly TimeSeriesPanel_Controller m_controller;

        public TimeSeriesPanel()
            : base()
        {
            // The controller must exist before InitializeComponent, because the layout code reads
            // m_controller.ShowXAxis.
            m_controller = new TimeSeriesPanel_Controller( 0, 180.0, false );
            InitializeComponent();
        }

        /// <summary>
        /// Panel of a long-term window; all panels of the window share one settings object, and
        /// only the one with showBottom set shows the time axis.
        /// </summary>
        public TimeSeriesPanel(bool showBottom, TimeSeriesPanelSettings settings)
            : base()
        {
            m_controller = new TimeSeriesPanel_Controller(settings);
            // Must be set before InitializeComponent, which uses it to decide whether xAxisCtrl is
            // created and whether the table gets a second row.
            m_controller.ShowXAxis = showBottom;
            InitializeComponent();
            // Registration follows InitializeComponent because the controls are null until it
            // runs; with showBottom false the x axis passed here is null.
            m_controller.RegisterDisplay(graphCtrl);
            m_controller.RegisterGraphAxes(xAxisCtrl, yAxisCtrl);
        }

        #region MultiThreadMessages
        /// <summary>
        /// Add data to the plot, assumes source has the same X values as current plot
        /// if new values have a smaller X value unpredictable things may happen
        /// </summary>
        /// <param name="data">Data to add</param>
        public void UpdateValues(ITimeSeries data)
        {
            // A null series is ignored, and nothing is redrawn.
            if (null == data)
                return;
            // When CopyData returns false the plot is not re-registered and axes and statistics
            // are not refreshed; the X range is reset to the full range only if the panel was
            // showing the full display.
            if (false == m_controller.CopyData(data))
            {
                if (m_controller.ShowingFullDisplay)
                    m_controller.SetFullXAxisRange(graphCtrl);
                GC.KeepAlive(this);
                return;
            }
            
            // An empty series clears the plot and marks the view as full, so the next non-empty
            // data is registered with the full-display flag set.
            if (0 == data.Length)
            {
                graphCtrl.ClearGraph( false );
                m_controller.ShowingFullDisplay = true;
            }
            else
            {
                var graphControl = graphCtrl;
                // The current full-display flag is passed along with the graph, so the controller
                // knows whether the user had zoomed away from the full range.
                m_controller.RegisterDataWithGraph(graphControl, m_controller.ShowingFullDisplay);
            }
            // Axes and statistics are refreshed after both the empty and the non-empty branch.
            m_controller.UpdateAxes(this.graphCtrl);
            UpdateStatisticsDisplay();
        }
        #endregion

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Managed disposal runs CleanUp, then the base control, then the controller, and the
            // nested finally blocks make sure each later step runs even if an earlier one throws;
            // the finalizer path only runs DestructorCleanUp and the base.
            if (disposing)
            {
                try
                {
                    CleanUp();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        m_controller.Dispose();
                    }
                }
            }
            else
            {
                try
                {
                    DestructorCleanUp();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Builds a table with columns of 10, 90 and 0 percent: the y axis sits in column 0, the
        /// plot in column 1, and column 2 is left for the statistics panel. With ShowXAxis set, a
        /// second row of 35 absolute pixels holds an empty spacer under the y axis and the time
        /// axis under the plot. The Resize handler later replaces the style of column 0.
        /// </summary>
        private void InitializeComponent()
        {
            yAxisCtrl = new GraphAxes.GraphAxesControl(0);
            if (m_controller.ShowXAxis)
            {
                xAxisCtrl = new GraphAxes.GraphAxesControl(1);
            }
            graphCtrl = new LinePlot.LinePlotControl();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // yAxisCtrl
            // 
            yAxisCtrl.BackColor = System.Drawing.SystemColors.Control;
            yAxisCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            yAxisCtrl.GridDivisions = 5;
            yAxisCtrl.IsHorizontal = false;
            yAxisCtrl.IsRightAligned = true;
            yAxisCtrl.Location = new System.Drawing.Point(3, 32);
            yAxisCtrl.MaxFontSize = 72;
            yAxisCtrl.Name = "yAxisCtrl";
            yAxisCtrl.Size = new System.Drawing.Size(89, 180);
            yAxisCtrl.TabIndex = 1;
            // 
            // xAxisCtrl
            // 
            if (m_controller.ShowXAxis)
            {
                xAxisCtrl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                xAxisCtrl.BackColor = System.Drawing.SystemColors.Control;
                xAxisCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                xAxisCtrl.GridDivisions = 0;
                xAxisCtrl.IsHorizontal = true;
                xAxisCtrl.IsRightAligned = true;
                xAxisCtrl.Location = new System.Drawing.Point(98, 218);
                xAxisCtrl.MaxFontSize = 72;
                xAxisCtrl.Name = "xAxisCtrl";
                xAxisCtrl.Size = new System.Drawing.Size(532, 24);
                xAxisCtrl.TabIndex = 1;
                xAxisCtrl.SetAxisUnitToTime();
            }
            // 
            // graphCtrl
            // 
            graphCtrl.BackColor = System.Drawing.Color.Black;
            graphCtrl.BackgroundColor = System.Drawing.Color.Black;
            graphCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            graphCtrl.Fixed = false;
            graphCtrl.FixedMarkerColor = System.Drawing.Color.White;
            graphCtrl.GridColor = System.Drawing.Color.DarkCyan;
            graphCtrl.GridDensity = new System.Drawing.Point(9, 4);
            graphCtrl.HBarColor = System.Drawing.Color.OrangeRed;
            graphCtrl.LineWidth = 1;
            graphCtrl.Location = new System.Drawing.Point(98, 32);
            graphCtrl.Name = "graphCtrl";
            graphCtrl.Size = new System.Drawing.Size(532, 180);
            graphCtrl.TabIndex = 4;
            graphCtrl.VBarColor = System.Drawing.Color.Lime;
            graphCtrl.Zoomable = true;
            graphCtrl.LineWidth = 2;
            graphCtrl.HorizontalDrag += new HorizontalDragHandler(this.OnGraph_HorizontalDrag);
            graphCtrl.VerticalBarChanged += new BarDragHandler(this.OnGraph_VBarChanged);
            graphCtrl.VerticalChanged += new VerticalChangedHandler(this.OnGraph_VerticalChanged);
            graphCtrl.HorizontalBarChanged += new BarDragHandler(this.OnGraph_HBarChanged);
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 3;
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10f));
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 90f));
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 0f));
            if (m_controller.ShowXAxis)
            {
                tableLayoutPanel2.RowCount = 2;
                tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 63.36634f));
                tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35f));
                System.Windows.Forms.Panel panel2 = new System.Windows.Forms.Panel();
                panel2.Dock = System.Windows.Forms.DockStyle.Fill;
                panel2.Location = new System.Drawing.Point(3, 218);
                panel2.Name = "panel2";
                panel2.Size = new System.Drawing.Size(89, 24);
                panel2.TabIndex = 12;
                tableLayoutPanel2.Controls.Add(panel2, 0, 1);
                tableLayoutPanel2.Controls.Add(xAxisCtrl, 1, 1);
            }
            else
            {
                tableLayoutPanel2.RowCount = 1;
                tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
            }
            tableLayoutPanel2.Controls.Add(yAxisCtrl, 0, 0);
            tableLayoutPanel2.Controls.Add(graphCtrl, 1, 0);
            tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.Size = new System.Drawing.Size(633, 293);
            tableLayoutPanel2.TabIndex = 8;
            // 
            // TimeSeriesPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(tableLayoutPanel2);
            this.Name = "TimeSeriesPanel";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(633, 293);
            this.Resize += new System.EventHandler(this.TimeSeriesPanel_Resize);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private void CleanUp()
        {
            // The m_isDisposed guard makes a second call do nothing.
            if (!m_isDisposed)
            {
                System.ComponentModel.Container toDispose = components;
                if (null != toDispose)
                {
                    toDispose.Dispose();
                    components = null;
                }
                if (null != graphCtrl)
                {
                    // Handlers are detached before the plot is disposed; removing them with new
                    // delegate instances works because delegates compare equal by target and
                    // method.
                    graphCtrl.HorizontalDrag -= new HorizontalDragHandler(this.OnGraph_HorizontalDrag);
                    graphCtrl.VerticalBarChanged -= new BarDragHandler(this.OnGraph_VBarChanged);
                    graphCtrl.VerticalChanged -= new VerticalChangedHandler(this.OnGraph_VerticalChanged);
                    graphCtrl.HorizontalBarChanged -= new BarDragHandler(this.OnGraph_HBarChanged);
                    LinePlot.LinePlotControl graphToDispose = graphCtrl;
                    if (null != graphToDispose)
                        graphToDispose.Dispose();
                    graphCtrl = null;
                }
                GraphAxes.GraphAxesControl xAxisToDispose = xAxisCtrl;
                if (null != xAxisToDispose)
                {
                    xAxisToDispose.Dispose();
                    xAxisCtrl = null;
                }
                GraphAxes.GraphAxesControl yAxisToDispose = yAxisCtrl;
                if (null != yAxisToDispose)
                {
                    yAxisToDispose.Dispose();
                    yAxisCtrl = null;
                }
                DestructorCleanUp();
                // The flag is set only after every control has been released.
                this.m_isDisposed = true;
            }
        }
        private void DestructorCleanUp()
        {

        }
        #endregion

        protected bool m_isDisposed = false;

        public string GetTitle()
        {
            // GC.KeepAlive keeps the panel reachable until the wrapped call has returned, and the
            // same pattern recurs in the members below; the title also heads the printed output.
            string _returnValue = m_controller.GetTitle();
            GC.KeepAlive(this);
            return _returnValue;
        }

        [DescriptionAttribute("Name of the parameter"), CategoryAttribute("Properties")]
        public string ParameterName
        {
            get
            {
                string _returnValue = m_controller.ParameterName;
                GC.KeepAlive(this);
                return _returnValue;
            }
            set
            {
                m_controller.ParameterName = value;
                GC.KeepAlive(this);
            }
        }

        [CategoryAttribute("Properties"), DescriptionAttribute("Background Color")]
        public Color BackgroundColor
        {
            get
            {
                // Unlike ForegroundColor, the background colour goes straight to the plot control
                // rather than through the controller.
                Color _returnValue = graphCtrl.BackgroundColor;
                GC.KeepAlive(this);
                return _returnValue;
            }
            set
            {
                graphCtrl.BackgroundColor = value;
                GC.KeepAlive(this);
            }
        }

        [DescriptionAttribute("Foreground Color"), CategoryAttribute("Properties")]
        public Color ForegroundColor
        {
            get
            {
                Color _returnValue = m_controller.ForegroundColor;
                GC.KeepAlive(this);
                return _returnValue;
            }
            set
            {
                m_controller.ForegroundColor = value;
                GC.KeepAlive(this);
            }
        }

        public Unit YAxisUnit
        {
            get
            {
                Unit _returnValue = m_controller.YAxisUnit;
                GC.KeepAlive(this);
                return _returnValue;
            }
            set
            {
                m_controller.YAxisUnit = value;
                GC.KeepAlive(this);
            }
        }

        public bool IsIntegerValues
        {
            set
            {
                // Plot and y axis get the same flag so that grid lines and axis labels use the
                // same kind of division.
                graphCtrl.IntegerDivision = value;
                yAxisCtrl.IntegerDivision = value;
                GC.KeepAlive(this);
            }
        }

        public bool IsBooleanValues
        {
            set
            {
                graphCtrl.BooleanDivision = value;
                if ( value )
                {
                    // A boolean series gets a single horizontal grid division, while the vertical
                    // density is kept.
                    graphCtrl.GridDensity = new System.Drawing.Point( graphCtrl.GridDensity.X, 1 );
                }
                yAxisCtrl.BooleanDivision = value;

                GC.KeepAlive(this);
            }
        }

        public bool ShowStatistics
        {
            get
            {
                bool _returnValue = m_controller.ShowStatistics;
                GC.KeepAlive(this);
                return _returnValue;
            }
            set
            {
                // Returning early when the value has not changed avoids replacing the column style
                // and rebuilding the statistics.
                if (m_controller.ShowStatistics == value)
                    return;

                m_controller.ShowStatistics = value;
                if (m_controller.ShowStatistics)
                {
                    // Column 2 gets a width and the statistics panel is created or refreshed; when
                    // it is hidden the column collapses to zero and the panel is removed.
                    tableLayoutPanel2.ColumnStyles[2] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45);
                }
                else
                {
                    tableLayoutPanel2.ColumnStyles[2] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 0);
                }

                UpdateStatisticsDisplay();
            }
        }

        /// <summary>
        /// Reference to the Controller used with this view, only provides access so Long Term Tracking Panel contorller may use this controller's functions
        /// </summary>
        public TimeSeriesPanel_Controller Controller
        {
            get
            {
                return m_controller;
            }
        }

        public int DisplayX
        {
            get
            {
                // Location of the plot inside the table layout, not inside the panel itself.
                int _returnValue = this.graphCtrl.Location.X;
                GC.KeepAlive(this);
                return _returnValue;
            }
        }

        public int DisplayWidth
        {
            get 
            {
                int _returnValue = this.graphCtrl.Size.Width;
                GC.KeepAlive(this);
                return _returnValue;
            }
        }

        public double DisplayedXMin()
        {
            double _returnValue = this.graphCtrl.MinX();
            GC.KeepAlive(this);
            return _returnValue;
        }

        public double DisplayedXMax()
        {
            double _returnValue = this.graphCtrl.MaxX();
            GC.KeepAlive(this);
            return _returnValue;
        }

        public void SetDisplayedXRange( double xMin, double xMax, bool full )
        {
            // With full set, the requested range is widened to cover the plot's full extent; for
            // example 10..50 against a full plot of 0..40 becomes 0..50.
            if ( full )
            {
                xMin = Math.Min( xMin, graphCtrl.FullPlotMinX );
                xMax = Math.Max( xMax, graphCtrl.FullPlotMaxX );
            }
            m_controller.SetDisplayedXRange( xMin, xMax );

            GC.KeepAlive(this);
        }

        public void SetAllowedYAxisRange(double yMin, double yMax)
        {
            m_controller.SetAllowedYAxisRange( yMin, yMax );
            GC.KeepAlive(this);
        }

        

        #region IPrintableUserControl Members

        public virtual void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions spreenshotoptions)
        {
            float yWidth;
            float xHeight;
            float plotW;
            float statsX;
            float statsW;
            float yLabelHeight;
            float totalHeight;
            float plotYSize;
            // Splits the page width; with statistics and plotWidth 1000, the y labels get 0..100,
            // the plot 100..750, and after a 20 px gap the statistics get 770..1000. Without
            // statistics, the labels get 0..120 and the plot 120..1000.
            if (m_controller.ShowStatistics)
            {
                yWidth = (float)(double)plotWidth;
                plotW = yWidth * .65f;
                statsX = yWidth * .1f;
                statsW = (float)(yWidth * .25 - 20.0); // want 20 px as gap
            }
            else
            {
                yWidth = (float)(double)plotWidth;
                plotW = yWidth * .88f;
                statsX = yWidth * .12f;
                statsW = 0f;
            }
            // With a time axis, plotHeight 1200 gives a 100 px title band, 1000 px of plot and a
            // 100 px axis band; without it the title takes 10 percent and the plot 90 percent.
            if (m_controller.ShowXAxis)
            {
                xHeight = (float)((double)plotHeight / 12.0);
                yLabelHeight = xHeight;
                totalHeight = (float)(double)plotHeight;
                plotYSize = (float)((double)totalHeight - (double)xHeight - xHeight);
            }
            else
            {
                totalHeight = (float)(double)plotHeight;
                yLabelHeight = totalHeight * .1f;
                plotYSize = totalHeight * .9f;
                xHeight = 0f;
            }
            ScreenshotUtil s = new ScreenshotUtil();
            System.Drawing.RectangleF titleRect = new System.Drawing.RectangleF(0, 0, yWidth, yLabelHeight);

            RectangleF plotRect = new RectangleF(statsX, yLabelHeight, plotW, plotYSize);
            RectangleF yLabelRect = new RectangleF(0, yLabelHeight, statsX,  plotYSize);
            RectangleF xLabelRect = new RectangleF(plotRect.Left, plotRect.Bottom, plotRect.Width, xHeight);
            // The statistics rectangle runs from the plot's top to the bottom of the page, so it
            // also covers the time-axis band.
            RectangleF statsRect = new RectangleF(plotRect.Right + 20, plotRect.Top, statsW, (float)((double)totalHeight - (double)yLabelHeight));
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            // The whole area is cleared first, so the parts drawn afterwards are not mixed with
            // earlier content.
            s.Clear(g, plotWidth, plotHeight);
            PrintableLinePlot p = new PrintableLinePlot(this.graphCtrl);
            s.DrawControl(p, g, plotRect);
            PrintableAxis yLabel = new PrintableAxis(this.yAxisCtrl);
            s.DrawControl(yLabel, g, yLabelRect);
            if (m_controller.ShowStatistics)
            {
                s.DrawControl(statisticsPanel, g, statsRect);
            }
            if (m_controller.ShowXAxis)
            {
                PrintableAxis xLabel = new PrintableAxis(this.xAxisCtrl);
                s.DrawControl(xLabel, g, xLabelRect);
            }

            // Font height in pixels is half the title band height, so the title scales with the
            // page size.
            Font labelFont = new Font("MS Reference Sans Serif", yLabelHeight*.5f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
            ScreenshotUtil.DrawString(GetTitle(), g, titleRect, labelFont, StringAlignment.Center);

            Pen framePen = new Pen(Color.Black, 2f);
            try
            {
                // The frame is drawn after the plot contents so that it stays on top of them, and
                // the pen is disposed even if drawing throws.
                g.DrawRectangle(framePen, statsX, yLabelHeight, plotW, plotYSize);
                GC.KeepAlive(this);
            }
            finally { IDisposable disposeable = framePen; disposeable.Dispose(); }
        }

        public virtual Point GetPosition(Point position, Size size)
        {
            // The position and size arguments are not used; the result is always Point.Empty.
            return Point.Empty;
        }

        #endregion

        #region Private Controller Functions

        /// <summary>
        /// Just sets the minimum width of the Y axis label area to 75 pixels and the max width 150 
        /// if the width of the plot is large enough
        /// </summary>
        protected void TimeSeriesPanel_Resize(object sender, EventArgs e)
        {
            // Clamps the y-label column to 75..150 px, using the same fraction as the percent
            // style in the last branch. Width 400 gives about 61, so 75 px absolute; 1200 gives
            // about 182, so 150 px; 700 gives about 106, so it stays proportional.
            if (((float)this.Width * 0.15164829790592194) < 75.0)
            {
                tableLayoutPanel2.ColumnStyles[0] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 75f);
            }
            else if (((float)this.Width * 0.15164829790592194) > 150.0)
            {
                tableLayoutPanel2.ColumnStyles[0] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150f);
            }
            else
            {
                tableLayoutPanel2.ColumnStyles[0] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 15.16483f);
            }
            GC.KeepAlive(this);
        }

        protected void UpdateStatisticsDisplay()
        {
            // The panel is created lazily the first time statistics are shown and data or the
            // setting is refreshed.
            if (this.ShowStatistics)
            {
                if (null == this.statisticsPanel)
                {
                    CreateStatisticsPanel();
                }

                statisticsPanel.DisplayString(m_controller.FormatStatistics());
                GraphAxes.GraphAxesControl yAxis = this.yAxisCtrl;
                // The y-axis control is passed with the histogram to the statistics panel.
                statisticsPanel.UpdateDisplay(m_controller.GetDataHistogram(), yAxis);
            }
            else
            {
                TimeSeriesStatisticsPanel toDispose = statisticsPanel;
                if (null != toDispose)
                {
                    // The panel is taken out of the table and the field is cleared, so enabling
                    // statistics again builds a new one.
                    tableLayoutPanel2.Controls.Remove(toDispose);
                    statisticsPanel = null;
                }
            }
        }

        protected void CreateStatisticsPanel()
        {
            // Whether a histogram is shown is read only at creation time.
            statisticsPanel = new TimeSeriesStatisticsPanel(m_controller.ShouldDisplayHistogram());
            statisticsPanel.BackColor = System.Drawing.SystemColors.Control;
            statisticsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            statisticsPanel.Location = new System.Drawing.Point(0, 0);
            statisticsPanel.Name = "statisticsPanel";
            statisticsPanel.Size = new System.Drawing.Size(394, 25);
            statisticsPanel.TabIndex = 12;
            tableLayoutPanel2.Controls.Add(statisticsPanel, 2, 0);
            // Spanning two rows lets the statistics also cover the time-axis row when that row
            // exists.
            tableLayoutPanel2.SetRowSpan(statisticsPanel, 2);
            GC.KeepAlive(this);
        }
        #endregion

        #region Graph event handlers

        /// <summary>
        /// Plotting window X-Min/Max was changed
        /// </summary>
        protected void OnGraph_HorizontalDrag()
        {

            // The view counts as full only when both visible bounds are within float.Epsilon of
            // the full plot bounds; with a full range of 0..100, showing 0..100 gives true and
            // showing 0..99.5 gives false.
            m_controller.ShowingFullDisplay = ((Math.Abs(this.graphCtrl.MinX() - graphCtrl.FullPlotMinX) < float.Epsilon) && (Math.Abs(this.graphCtrl.MaxX() - graphCtrl.FullPlotMaxX) < float.Epsilon));
            if (null != HorizontalChanged)
                HorizontalChanged(this);
        }

        /// <summary>
        /// Graph's Y range was changed
        /// </summary>
        protected void OnGraph_VerticalChanged()
        {
            // The y-axis grid is recomputed from the visible range of series 0 only.
            double minY = graphCtrl.MinY(0);
            double maxY = graphCtrl.MaxY(0);
            yAxisCtrl.UpdateGridPoints(minY, maxY);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Subscribed in InitializeComponent and detached in CleanUp; bar moves cause no action
        /// here.
        /// </summary>
        protected void OnGraph_VBarChanged(int barNum, double xPos, double primaryValue, double secondaryValue)
        {
        }
        protected void OnGraph_HBarChanged(int barNum, double xPos, double primaryValue, double secondaryValue)
        {
        }        
        #endregion
    }
}
