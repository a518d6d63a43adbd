using System;
using System.Collections.Generic;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Imaging;


namespace FTSUserInterface.Controls
{
    /// <summary>
    /// Plain value pair used as the element type of the plot data source.
    /// </summary>
    public struct BasicPoint
    {
        #region Member variables

        private double _x;
        private double _y;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of the <see cref="BasicPoint"/> struct.
        /// </summary>
        public BasicPoint(double x, double y)
        {
            _x = x;
            _y = y;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the x-coordinate of the point.
        /// </summary>
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        /// Gets or sets the y-coordinate of the point.
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }
        #endregion

        #region Methods


        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> that represents the hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is the product of the coordinates, truncated toward zero. For example,
            // (2.5, 4) gives 10 and (0.3, 0.3) gives 0. Equal points always get equal hashes.
            return (int)(_x * _y);
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="obj">Another object to compare to.</param>
        /// <returns>
        /// true if obj and this instance are the same type and represent the same 
        /// value; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (!(obj is BasicPoint))
            {
                return false;
            }

            return Equals((BasicPoint)obj);
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="other">Another object to compare to.</param>
        /// <returns>
        /// true if other and this instance represent the same value; otherwise, false.
        /// </returns>
        public bool Equals(BasicPoint other)
        {
            // Coordinates are compared exactly, with no tolerance. A NaN coordinate makes a point
            // unequal even to itself.
            if (_x != other._x)
            {
                return false;
            }

            return _y == other._y;
        }

        /// <summary>
        /// Returns a value that indicates if two points are equal.
        /// </summary>
        /// <param name="point1">Point 1.</param>
        /// <param name="point2">Point 2.</param>
        /// <returns>Compare result.</returns>
        public static bool operator ==(BasicPoint point1, BasicPoint point2)
        {
            return point1.Equals(point2);
        }

        /// <summary>
        /// Returns a value that indicates if two points are not equal.
        /// </summary>
        /// <param name="point1">Point 1.</param>
        /// <param name="point2">Point 2.</param>
        /// <returns>Compare result.</returns>
        public static bool operator !=(BasicPoint point1, BasicPoint point2)
        {
            return !point1.Equals(point2);
        }
        #endregion
    }

    /// <summary>
    /// Interaction logic for BasicLinePlot.xaml
    /// </summary>
    public partial class BasicLinePlot
    {
        public BasicLinePlot()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return (string)d3Title.Content; }
            set { d3Title.Content = value; }
        }

        public string YAxisLabel
        {
            get { return (string)d3YAxisLabel.Content; }
            set { d3YAxisLabel.Content = value; }
        }

        public string XAxisLabel
        {
            get { return (string)d3XAxisLabel.Content; }
            set { d3XAxisLabel.Content = value; }
        }

        public void AddLine(IEnumerable<BasicPoint> points, System.Windows.Media.Color color, double lineThickness, string description)
        {

            // The X and Y mappings tell the data source which BasicPoint members feed the plot
            // axes.
            var s = new EnumerableDataSource<BasicPoint>(points);
            s.SetXMapping(p => p.X);
            s.SetYMapping(p => p.Y);

            plotter.AddLineGraph(s, color, lineThickness, description);

            // The view is refitted after every added line, so it spans all lines drawn so far.
            plotter.Viewport.FitToView();
        }

        /// <summary>
        /// Same as the overload above, but the line is added without a description.
        /// </summary>
        public void AddLine(IEnumerable<BasicPoint> points, System.Windows.Media.Color color, double lineThickness)
        {

            var s = new EnumerableDataSource<BasicPoint>(points);
            s.SetXMapping(p => p.X);
            s.SetYMapping(p => p.Y);

            plotter.AddLineGraph(s, color, lineThickness);

            plotter.Viewport.FitToView();
        }
    }
}
