/*
 * Configures the CIE 1976 plot the same way as the other CIE19XXPlot subclasses; the base
 * constructor runs implicitly. It uses the same ten label values as the 1960 plot with its own
 * positions, and it allocates the result array before createCIE19NmPlot fills it.
 */
using System;
using System.Linq;
using System.Windows;

namespace FTSUserInterface.Colors
{
    /// <summary>
    /// Defines the plot CIE 1976
    /// </summary>
    public class CIE1976Plot : CIE19XXPlot
    {
        public CIE1976Plot()
        {
            NrOfVerticalLines = 6;
            NrOfHorizontalLines = 5;

            MaxXAxis = 0.7;
            MaxYAxis = 0.6;

            XAxisOffset = 100;
            YAxisOffset = 60;

            BackgroundImageOffsetWidth = 78;
            BackgroundImageOffsetHeight = 8;

            setNmToPlot(new int[10] { 460, 470, 480, 490, 520, 560, 580, 600, 620, 680 });
            setXAxisPosition(new double[10] { 0.14, 0.095, 0.049, 0.025, 0.0142, 0.129, 0.225, 0.334, 0.429, 0.52 });
            setYAxisPosition(new double[10] { 0.610, 0.514, 0.389, 0.199, 0.03, 0.035, 0.055, 0.04, 0.056, 0.08 });
            setCIE19XXNmPlot(new CIE19XXNmPlot[getNmToPlot().Count()]);
            createCIE19NmPlot();

            GrayLineHeight = 82;
            GrayLineWidth = 300;
            GrayLineCanvasLeft = 210;
            GrayLineCanvasTop = 46;
            // Like the other plots, this passes four corner points. They are stored as given and
            // read back through getGrayLinePoint.
            setGrayLinePoint(new Point[4] {new Point(150, 300), new Point(200, 40), new Point(400, 105), new Point(470, 100)});
        }
    }
}
