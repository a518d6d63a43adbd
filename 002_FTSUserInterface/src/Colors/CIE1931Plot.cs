/*
 * Configures the CIE 1931 plot by assigning the settings it inherits from CIE19XXPlot: grid line
 * counts, axis maxima and offsets, background image offsets, gray line geometry and nine labels.
 * The label arrays are set first. A result array of the same length is then allocated, and only
 * after that can createCIE19NmPlot fill it.
 */
using System;
using System.Linq;
using System.Windows;

namespace FTSUserInterface.Colors
{
    /// <summary>
    /// Defines the plot CIE 1931
    /// </summary>
    public class CIE1931Plot : CIE19XXPlot
    {
        public CIE1931Plot() : base()
        {
            NrOfVerticalLines = 7;
            NrOfHorizontalLines = 8;

            MaxXAxis = 0.8;
            MaxYAxis = 0.9;

            XAxisOffset = 88;
            YAxisOffset = 37;

            BackgroundImageOffsetWidth = 65;
            BackgroundImageOffsetHeight = 28;

            setNmToPlot(new int[9] {480, 490, 500, 520, 540, 560, 580, 600, 700});
            // Entry i here and in the next array gives the placement of label i.
            setXAxisPosition(new double[9] {0.1, 0.05, 0.01, 0.06, 0.23, 0.38, 0.53, 0.64, 0.74});
            setYAxisPosition(new double[9] {0.75, 0.6, 0.34, 0.01, 0.1, 0.24, 0.38, 0.49, 0.61});
            setCIE19XXNmPlot(new CIE19XXNmPlot[getNmToPlot().Count()]);
            createCIE19NmPlot();

            GrayLineHeight = 77.764;
            GrayLineWidth = 389.872;
            GrayLineCanvasLeft = 254.064;
            GrayLineCanvasTop = 209.164;
            setGrayLinePoint(new Point[4] {new Point(130, 300), new Point(290, 140), new Point(370, 120), new Point(470, 226)});

        }
    }
}
