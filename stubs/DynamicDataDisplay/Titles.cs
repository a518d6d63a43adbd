// Replacement of the DynamicDataDisplay chart library (Microsoft.Research.DynamicDataDisplay), which
// no package serves: the chart header and the axis titles, placed in their cells of the chart.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>The title above the plot area.</summary>
    public class Header : ContentControl
    {
        public Header()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            FontSize = 14;
            Grid.SetRow(this, ChartPlotter.HeaderRow);
            Grid.SetColumn(this, ChartPlotter.PlotColumn);
        }
    }

    /// <summary>The title below the horizontal axis.</summary>
    public class HorizontalAxisTitle : ContentControl
    {
        public HorizontalAxisTitle()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            Grid.SetRow(this, ChartPlotter.HorizontalTitleRow);
            Grid.SetColumn(this, ChartPlotter.PlotColumn);
        }
    }

    /// <summary>The title left of the vertical axis, turned to read upwards.</summary>
    public class VerticalAxisTitle : ContentControl
    {
        public VerticalAxisTitle()
        {
            VerticalAlignment = VerticalAlignment.Center;
            LayoutTransform = new RotateTransform(-90);
            Grid.SetRow(this, ChartPlotter.PlotRow);
            Grid.SetColumn(this, ChartPlotter.VerticalTitleColumn);
        }
    }
}
