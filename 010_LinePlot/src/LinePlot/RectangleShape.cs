using System.Drawing;

namespace LinePlot {
    /// <summary>
    /// Represents a simple rectangle or square at a given location with a given size in meters
    /// </summary>
    public class RectangleShape : BasicShape {
        /// <summary>
        /// Create a RectangleShape at a given location (in meters) with a given size in meters.
        /// </summary>
        /// <param name="x">X Coordinate of the bottom left corner in meters.</param>
        /// <param name="y">Y Coordinate of the bottom left corner in meters</param>
        /// <param name="width">Width of the rectangle in meters.</param>
        /// <param name="height">Height of the rectangle in meters.</param>
        public RectangleShape(double x, double y, double width, double height) {
            SetLocation(x, y);
            SetSize(width, height);
        }

        /// <inherit />
        public override void Draw(Graphics destination, Brush interiorBrush, Pen outlinePen, RectangleF boundingRect, Size screenSize) {
            destination.FillRectangle(interiorBrush, boundingRect);
        }

        /// <inherit />
        public override bool IsVisible(double xMin, double xMax, double yMin, double yMax) {
            PointD location = Location;
            double left = location.X - (Size.Width * 0.5);
            double right = location.X + (Size.Width * 0.5);
            if (!(left > xMax) && !(right < xMin)) {
                double bottom = location.Y;
                // The rectangle is centred on X but Y is the bottom edge, so the top is Y plus
                // height.
                double top = Size.Height + location.Y;
                if (!(bottom > yMax) && !(top < yMin)) {
                    return true;
                }
            }
            return false;
        }

        /// <inherit />
        public override RectangleD GetArea() {
            double left = Location.X - Size.Width * 0.5;
            // Same mixed anchoring as IsVisible: X is shifted left by half the width, Y is kept as
            // the bottom. Example: location (10, 2), size 4 by 3 gives a rectangle from (8, 2), 4
            // wide and 3 high.
            return new RectangleD(left, Location.Y, Size.Width, Size.Height);
        }
    }
}
