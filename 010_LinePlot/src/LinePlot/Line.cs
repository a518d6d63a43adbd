using System;
using System.Drawing;

namespace LinePlot {
    /// <summary>
    /// Represents a vertical, horizontal or angled line from a start point to an end point.
    /// </summary>
    public class Line : BasicShape {
        private float[] m_pattern;

        /// <summary>
        /// Create a line with a tooltip add a given start end end point.
        /// </summary>
        /// <param name="start">Start point in meters</param>
        /// <param name="end">End point in meters</param>
        /// <param name="tooltip">Tooltip to be shown to the user in extended GUIs. (Ignored by default implementations)</param>
        public Line(PointD start, PointD end, string tooltip)
            : base(tooltip) {
            // A single-element dash pattern of 1 draws a solid line.
            m_pattern = new float[] { 1.0F };
            Setup(start, end);
            LineWidth = 1.0f;
        }

        /// <summary>
        /// Create a line with the given start and end end point.
        /// </summary>
        /// <param name="start">Start point in meters</param>
        /// <param name="end">End point in meters</param>
        public Line(PointD start, PointD end) {
            m_pattern = new float[] { 1.0F };
            Setup(start, end);
            LineWidth = 1.0f;
        }

        /// <inherit />
        public Line() {
            m_pattern = new float[] { 1.0F };
            LineWidth = 1.0f;
        }

        private static bool DoesRayIntersectSlab(double origin, double direction, double min, double max, ref double TNear, double TFar) {
            // Slab test: gives the ray parameters where it crosses min and max on one axis and
            // narrows the TNear to TFar interval. A zero direction divides to infinity rather than
            // throwing, as doubles do.
            double tAtMin = (min - origin) / direction;
            double tAtMax = (max - origin) / direction;
            double tEnter = Math.Min(tAtMin, tAtMax);
            double tExit = Math.Max(tAtMin, tAtMax);
            if (tEnter > TNear) {
                TNear = tEnter;
            }
            if (tExit < TFar) {
                TFar = tExit;
            }
            if (TNear > TFar) {
                return false;
            }
            return (TFar >= 0.0);
        }

        /// <summary>
        /// This method has the same implementation as the constructor. It exists as legacy API.
        /// </summary>
        /// <param name="start">Start of the line in meters</param>
        /// <param name="end">End Der Linie in Metern</param>
        public void Setup(PointD start, PointD end) {
            SetLocation(start.X, start.Y);
            // Size holds the signed offset from start to end, not a length, so width or height can
            // be negative. Example: start (2, 5), end (1, 9) gives size (-1, 4).
            SetSize(end.X - start.X, end.Y - start.Y);
        }

        /// <summary>
        /// Sets the pattern of the line. By default a straight line is provided.
        /// </summary>
        /// <param name="pattern">Pattern of the line. The array must be comprised of positive isze informations.</param>
        public void SetPattern(float[] pattern) {
            // The array is stored as given and handed to the pen on each Draw.
            m_pattern = pattern;
        }

        /// <summary>
        /// Test if this line is vertical.
        /// </summary>
        /// <returns>True or false depending on if the line is exactly vertical (no deviations at all permitted)</returns>
        public bool IsVertical() {
            // Single-precision epsilon is a very small tolerance, so only a width of zero or
            // almost zero counts as vertical.
            return (Math.Abs(Size.Width) < float.Epsilon);
        }

        /// <summary>
        /// Test if the line is horizontal.
        /// </summary>
        /// <returns>True or false depending on if the line is exactly horizontal (no deviations at all permitted)</returns>
        public bool IsHorizontal() {
            return (Math.Abs(Size.Height) < float.Epsilon);
        }

        /// <inherit />
        /// <intended-use>Used to obtain information if the shape is visible.</intended-use>
        public override bool IsVisible(double xMin, double xMax, double yMin, double yMax) {
            // A vertical or horizontal line counts as visible if its fixed coordinate lies in
            // range, whatever its length.
            if (IsVertical()) {
                return ((Location.X >= xMin) &&
                        (Location.X <= xMax));
            } else if (IsHorizontal()) {
                return ((Location.Y >= yMin) &&
                        (Location.Y <= yMax));
            } else if ((((Location.X >= xMin) &&
                        (Location.X <= xMax)) &&
                        (Location.Y >= yMin)) &&
                        (Location.Y <= yMax)) {
                return true;
            } else {
                // The second test checks the end point, start plus signed size.
                if ((((Location.X + Size.Width) >= xMin) &&
                            ((Location.X + Size.Width) <= xMax)) && (
                            ((Location.Y + Size.Height) >= yMin) &&
                            ((Location.Y + Size.Height) <= yMax))) {
                    return true;
                } else {
                    // If neither end point is inside, the segment is treated as a ray from the
                    // start and clipped against the X slab, then the Y slab, as in
                    // DoesRayIntersectSlab. Intervals are not capped at parameter 1, so a segment
                    // that stops short of the range can still count as visible.
                    double tNear = double.NegativeInfinity;
                    double tFarX = double.PositiveInfinity;
                    double width = Size.Width;
                    double startX = Location.X;
                    double tAtXMin = (xMin - startX) / width;
                    double tAtXMax = (xMax - startX) / width;
                    double tEnterX = Math.Min(tAtXMin, tAtXMax);
                    double tExitX = Math.Max(tAtXMin, tAtXMax);
                    if (tEnterX > double.NegativeInfinity) {
                        tNear = tEnterX;
                    }
                    if (tExitX < double.PositiveInfinity) {
                        tFarX = tExitX;
                    }
                    if (((tNear > tFarX) || (tFarX < 0.0))) {
                        return false;
                    } else {
                        double tFarY = double.PositiveInfinity;
                        double height = Size.Height;
                        double startY = Location.Y;
                        double tAtYMin = (yMin - startY) / height;
                        double tAtYMax = (yMax - startY) / height;
                        double tEnterY = Math.Min(tAtYMin, tAtYMax);
                        double tExitY = Math.Max(tAtYMin, tAtYMax);
                        if (tEnterY > tNear) {
                            tNear = tEnterY;
                        }
                        if (tExitY < double.PositiveInfinity) {
                            tFarY = tExitY;
                        }
                        return (!(tNear > tFarY) && !(tFarY < 0.0));
                    }

                }


            }
        }

        /// <inherit />
        public override RectangleD GetArea() {
            // Unlike the base class, the area starts at the start point and keeps the signed size,
            // so width or height may be negative.
            return new RectangleD(Location.X, Location.Y, Size.Width, Size.Height);
        }

        /// <inherit />
        public override void Draw(Graphics destination, Brush interiorBrush, Pen outlinePen, RectangleF boundingRect, Size screenSize) {
            // Skipped only when the box is under a pixel in both directions; a thin vertical or
            // horizontal line still draws.
            if ((boundingRect.Height < 1.0f) && (boundingRect.Width < 1.0f)) {
                return;
            }
            // Drawn from bottom-left to top-right of the box, so the slant direction comes from
            // the box and not from the signed size.
            PointF[] points = new PointF[] { new PointF(boundingRect.Left, boundingRect.Bottom), new PointF(boundingRect.Right, boundingRect.Top) };
            // This sets the dash pattern on the caller's pen, which keeps it for later use.
            outlinePen.DashPattern = m_pattern;
            destination.DrawLine(outlinePen, points[0], points[1]);
        }
    }
}
