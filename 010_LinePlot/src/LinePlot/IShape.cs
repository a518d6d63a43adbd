/*
 * Contract for anything drawn on the plot. It covers colors, line width, axis, data-space location
 * and size, screen rectangle, tag, name and tooltip, plus area, visibility and drawing calls.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace LinePlot
{
    public interface IShape
    {
        Color BackgroundColor { get; set; }

        VerticalAxis Axis { get; set; }

        PointD Location
        {
            get;
            set;
        }

        SizeD Size
        {
            get;
            set;
        }

        /// <summary>
        /// The FixedSize flag is marshaled as a single byte for both reading and writing.
        /// </summary>
        bool FixedSize
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        Color ForegroundColor
        {
            get;
            set;
        }

        float LineWidth
        {
            get;
            set;
        }

        RectangleF ScreenCoordinates
        {
            get;
            set;
        }

        object Tag
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        string Tooltip
        {
            get;
            set;
        }

        RectangleD GetArea();

        /// <summary>
        /// Takes the visible data range as four separate bounds, and the bool result is marshaled
        /// as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsVisible(double xMin, double xMax, double yMin, double yMax);

        void Draw(Graphics destination, Brush interiorBrush, Pen outlinePen, RectangleF boundingRect, Size screenSize);
    }
}
