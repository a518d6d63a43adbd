/*
 * Builds the preview chart as a plot control over a ten-trace collection, with line width 2, no
 * secondary Y axis and InitView(0). Its back colour follows the owner window's background when
 * that background is a solid brush.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Forms;
using DataPlot;
using RalleLin;
using RalleLin.Data;
using Color = System.Drawing.Color;

namespace FTSUserInterface.Controllers.Helpers
{
    internal sealed class GraphFactory
    {
        public static DataPlotControl CreateDefaultGraph(Window owner)
        {
            var traces = new TraceCollection(10);
            var settings = new SoftwareSettings();
            settings.Graph.LineWidth = 2;

            var graph = new DataPlotControl(settings, traces);
            graph.ShowSecondaryY = false;
            graph.InitView(0);
            graph.Name = "Preview_Chart";

            //Figure out what color we want for the background
            var backColor = System.Drawing.Color.White;

            // Any other brush type leaves the colour white; owner must not be null.
            if(owner.Background is SolidColorBrush)
            {
                var brush = owner.Background as SolidColorBrush;
                backColor = System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
            }

            settings.Graph.BackgroundColor = backColor;
            // Only BackColor and the settings take the owner's colour; BackgroundColor stays
            // white.
            graph.BackgroundColor = Color.White;
            graph.BackColor = backColor;

            return graph;
        }

        public GraphFactory()
        {
        }
    }
}
