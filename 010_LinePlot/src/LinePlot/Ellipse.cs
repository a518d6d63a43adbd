using System;
using System.Drawing;

namespace LinePlot {
    /// <summary>
    /// Represents a circle or ellipse of a given center, horizontal and vertical radii in meters.
    /// </summary>
    public class Ellipse : BasicShape {
        /// <summary>
        /// Create an ellipse.
        /// </summary>
        /// <param name="center">Ellipse center</param>
        /// <param name="horizontalRadius">Horizontal radius in meters</param>
        /// <param name="verticalRadius">Vertical radius in meters</param>
        public Ellipse(PointD center, double horizontalRadius, double verticalRadius) {
            SetLocation(center.X, center.Y);
            // Negative radii are clamped to zero. Size holds the radii, not the diameters, while
            // BasicShape.GetArea treats Size as full width and height.
            horizontalRadius = Math.Max(0, horizontalRadius);
            verticalRadius = Math.Max(0, verticalRadius);
            SetSize(horizontalRadius, verticalRadius);
        }

        /// <summary>
        /// Create a circle of the given radius at the given point.
        /// </summary>
        /// <param name="center">Circle center</param>
        /// <param name="radius">Circle radius in meters</param>
        public Ellipse(PointD center, double radius) {
            SetLocation(center.X, center.Y);
            radius = Math.Max(0, radius);
            SetSize(radius, radius);
        }

        /// <inherit />
        public Ellipse() {
        }

        /// <inherit />
        public override void Draw(Graphics destination, Brush interiorBrush, Pen outlinePen, RectangleF boundingRect, Size screenSize) {
            // Only the interior is filled; the outline pen and line width are not used.
            destination.FillEllipse(interiorBrush, boundingRect);
        }
    }
}
