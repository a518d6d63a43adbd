// Replacement of the DynamicDataDisplay chart library (Microsoft.Research.DynamicDataDisplay), which
// no package serves: the markers drawn at the points of a graph.
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    /// <summary>A shape drawn at each point of a graph.</summary>
    public abstract class PointMarker
    {
        /// <summary>Size of the shape in device-independent units.</summary>
        public double Size { get; set; } = 5;

        public Brush Fill { get; set; }

        public Pen Pen { get; set; }

        public abstract void Render(DrawingContext drawingContext, Point screenPoint);
    }

    /// <summary>A circle of diameter Size centred on the point.</summary>
    public class CirclePointMarker : PointMarker
    {
        public override void Render(DrawingContext drawingContext, Point screenPoint)
        {
            drawingContext.DrawEllipse(Fill, Pen, screenPoint, Size / 2, Size / 2);
        }
    }
}
