/*
 * A WPF user control that wraps a DynamicDataDisplay plotter. Callers set the title and axis
 * labels through string properties, then add any number of series from arrays of CalibrationPoint,
 * drawn either as lines or as circle markers. Each add call wraps the array in a data source with
 * X and Y mappings and then refits the viewport, so every series added so far stays in view.
 */
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OSACalibrationTool
{
    /// <summary>
    /// Double-valued point that AddLine and AddCircles plot; their mappings read X for the
    /// horizontal axis and Y for the vertical one.
    /// </summary>
    public struct CalibrationPoint
    {
        public double X;
        public double Y;
        public CalibrationPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
    public struct CalibrationIntegerPoint
    {
        public int X;
        public int Y;
        public CalibrationIntegerPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Interaction logic for LinePlot.xaml
    /// </summary>
    public partial class LinePlot : UserControl
    {
        public LinePlot()
        {
            InitializeComponent();
        }
        public string Title
        {
            // The cast expects the label's Content to hold a string, as the setter stores; any
            // other content type would throw on read.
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

        public void AddLine(CalibrationPoint[] points, Color color, double lineThickness, string description)
        {
            EnumerableDataSource<CalibrationPoint> source = new EnumerableDataSource<CalibrationPoint>(points);
            source.SetXMapping(p => p.X);
            source.SetYMapping(p => p.Y);
            plotter.AddLineGraph(source, color, lineThickness, description);
            plotter.Viewport.FitToView();
        }
        public void AddCircles(CalibrationPoint[] points, Color color, int size, string description)
        {
            EnumerableDataSource<CalibrationPoint> source = new EnumerableDataSource<CalibrationPoint>(points);
            source.SetXMapping(p => p.X);
            source.SetYMapping(p => p.Y);
            SolidColorBrush brush = new SolidColorBrush(color);
            // The pen has zero thickness, so the series shows only as filled circles of the given
            // size and the points are not joined by a visible line.
            Pen pen = new Pen(brush, 0);
            var markerGraph = new Microsoft.Research.DynamicDataDisplay.PointMarkers.CirclePointMarker { Size = size, Fill = brush };
            var penDescription = new PenDescription(description);
            plotter.AddLineGraph(source, pen, markerGraph, penDescription);
            plotter.Viewport.FitToView();
        }
    }
}
