/*
 * Keeps a plot control's axis units in step with the units set on this printable form. It routes
 * graph refresh and clear requests synchronously through a synchronization context. UpdateGraph
 * pushes the units and tick-mark settings to the plot and redraws it. It also remembers the last
 * displayed x range, so the same x window comes back when data reappears on an empty plot. For
 * printing, it renders a screenshot by clearing a bitmap, drawing a title band and then drawing
 * the plot into it.
 */
namespace FTSUserInterface.Dialogs.Spectroscopy
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Threading;
    using DataPlot;
    using RalleLin.Data;
    using FTSUserInterface.Printing;
    using RalleLin;

    public class GraphOwningResources : PrintableForm
    {
        /// <summary>
        /// Backing field for XAxisUnit; the property setter mirrors it into both x-unit slots of
        /// the plot's user settings.
        /// </summary>
        private Unit _xAxisUnit;

        /// <summary>
        /// Backing field for YAxisUnit; the setter mirrors it into the primary y-unit slots of the
        /// plot's user settings.
        /// </summary>
        private Unit _yAxisUnit;

        /// <summary>
        /// Null until set by the constructor or filled lazily by the UIContext getter.
        /// </summary>
        private SynchronizationContext _uiContext;

        public GraphOwningResources(DataPlotControl graph, SynchronizationContext context) : base()
        {
            // Graph is assigned before the units, so the default units set on the next two lines
            // are also pushed into the plot's user settings.
            this.Graph = graph;
            this.UIContext = context;
            this.XAxisUnit = new NanometersVacuum();
            this.YAxisUnit = new NoUnit();
        }

        public Unit XAxisUnit
        {
            get
            {
                return this._xAxisUnit;
            }

            set
            {
                // Assigning the unit already held skips the write to the plot settings.
                if (this._xAxisUnit != value)
                {
                    this._xAxisUnit = value;
                    if (this.Graph != null)
                    {
                        this.Graph.UserSettings.xAxisUnit = value;
                        this.Graph.UserSettings.SpectrumDisplay.XAxisUnit = value;
                    }
                }
            }
        }

        public Unit YAxisUnit
        {
            get
            {
                return this._yAxisUnit;
            }

            set
            {
                if (this._yAxisUnit != value)
                {
                    this._yAxisUnit = value;
                    if (this.Graph != null)
                    {
                        this.Graph.UserSettings.PrimaryYAxisUnit = value;
                        this.Graph.UserSettings.SpectrumDisplay.PrimaryYAxisUnit = value;
                    }
                }
            }
        }

        public ITraceCollection Traces
        {
            get
            {
                return Graph.Traces;
            }
        }

        public SynchronizationContext UIContext
        {
            get
            {
                // When the constructor received null, this captures the
                // SynchronizationContext.Current of the first thread that reads the property and
                // keeps it from then on.
                if (this._uiContext == null)
                {
                    this._uiContext = SynchronizationContext.Current;
                }

                return this._uiContext;
            }

            private set
            {
                this._uiContext = value;
            }
        }

        public DataPlotControl Graph { get; private set; }

        public void UpdateGraph()
        {
            // Send blocks the caller until UpdateGraph(object) has run on the context's thread, so
            // the refresh is complete when this returns.
            this.UIContext.Send(UpdateGraph, null);
        }

        public void ClearGraph()
        {
            this.UIContext.Send(ClearGraph, null);
        }

        /// <summary>
        /// Clears the plot and then runs the same refresh as UpdateGraph, still on the context's
        /// thread.
        /// </summary>
        private void ClearGraph(object state)
        {
            Graph.ClearGraph(false);
            UpdateGraph(state);
        }

        /// <summary>
        /// X range seen after the last redraw that had data; it is used to restore the x view once
        /// data returns to an empty plot.
        /// </summary>
        private ValueRange? lastDisplayedXAxisRange;

        private void UpdateGraph(object state)
        {
            DataPlotControl graph = this.Graph;
            graph.XAxisUnit = this.XAxisUnit;
            graph.set_YAxisUnit(PlotAxis.Left, this.YAxisUnit);
            graph.TickMarksX = true;
            graph.TickMarksY = true;

            // True only when the plot showed no arrays before this refresh; the one flag drives
            // the y fit and the overlay fit alike.
            bool shouldFixX = graph.DisplayedArrayNum == 0;
            bool shouldFixY = shouldFixX;
            bool shouldFixOverlay = shouldFixX;
            // Example: on an empty plot that gets data, this call fits y and the overlay, the next
            // call fits the overlay again, and the saved range resets the bottom axis. On a plot
            // that already had data, this call passes false twice and nothing after it runs.
            graph.UpdateDisplay(shouldFixY, shouldFixOverlay);
            if (shouldFixX && graph.DisplayedArrayNum > 0)
            {
                graph.UpdateDisplay(false, true);
            }

            if (shouldFixX && graph.DisplayedArrayNum > 0 && lastDisplayedXAxisRange.HasValue)
            {
                graph.SetBottomAxis(lastDisplayedXAxisRange.Value.Min, lastDisplayedXAxisRange.Value.Max, true);

            }

            graph.RedrawDisplay(true);

            // The range is stored only while data is shown, so clearing the plot keeps the last
            // range for later reuse.
            if (graph.DisplayedArrayNum > 0)
            {
                lastDisplayedXAxisRange = new ValueRange(graph.MinX(), graph.MaxX());
            }
        }

        protected override Bitmap RenderScreenShotToGraphics(uint width, uint height)
        {
            Bitmap screenshot = PrintableForm.CreateBitmap(width, height);
            Graphics gr = Graphics.FromImage(screenshot);
            ScreenShotOptions options = new ScreenShotOptions();
            ScreenshotUtil util = new ScreenshotUtil();
            util.Clear(gr, width, height);
            // A fixed 24-pixel band is drawn as the title before the plot is printed into the same
            // Graphics.
            uint titleHeight = 24;
            ScreenshotUtil.DrawTitle(gr, width, titleHeight);
            ((GeneralDataPlot)this.Graph).PrintDisplay(gr, width, height, options);

            return screenshot;
        }
    }
}
