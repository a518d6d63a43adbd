// Replacement of the DynamicDataDisplay chart library (Microsoft.Research.DynamicDataDisplay), which
// no package serves: a graph of one data source, its pen and its description.
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Draws the points of its data source in the plot area, joined by its pen, with its marker
    /// (if any) at each point.
    /// </summary>
    public class LineGraph : FrameworkElement
    {
        private readonly ChartPlotter plotter;

        public LineGraph(ChartPlotter plotter, IPointDataSource dataSource, Pen linePen, PointMarker marker, PenDescription description)
        {
            this.plotter = plotter;
            DataSource = dataSource;
            LinePen = linePen;
            Marker = marker;
            Description = description;
            ClipToBounds = true;
        }

        public IPointDataSource DataSource { get; }

        public Pen LinePen { get; }

        public PointMarker Marker { get; }

        public PenDescription Description { get; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = new Size(ActualWidth, ActualHeight);
            var screenPoints = DataSource.GetPoints().Select(p => plotter.Viewport.DataToScreen(p, size)).ToList();

            if (LinePen != null && LinePen.Thickness > 0)
            {
                for (int i = 1; i < screenPoints.Count; i++)
                    drawingContext.DrawLine(LinePen, screenPoints[i - 1], screenPoints[i]);
            }
            if (Marker != null)
            {
                foreach (var point in screenPoints)
                    Marker.Render(drawingContext, point);
            }
        }
    }

    /// <summary>The text that names a graph in a legend.</summary>
    public class PenDescription
    {
        public PenDescription(string description)
        {
            Text = description;
        }

        public string Text { get; }

        public override string ToString()
        {
            return Text ?? string.Empty;
        }
    }
}
