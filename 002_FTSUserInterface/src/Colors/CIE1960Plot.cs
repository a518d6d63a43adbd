/*
 * Configures the CIE 1960 plot through the inherited CIE19XXPlot settings, with ten labels instead
 * of nine. The call order matters: first the labels and positions, then an allocation sized from
 * getNmToPlot, then createCIE19NmPlot, which writes into that allocated array.
 */
using System;
using System.Linq;
using System.Windows;

namespace FTSUserInterface.Colors
{
    /// <summary>
    /// Defines the plot CIE 1960
    /// </summary>
    public class CIE1960Plot : CIE19XXPlot
    {
        public CIE1960Plot() : base()
        {
            NrOfVerticalLines = 6;
            NrOfHorizontalLines = 3;

            MaxXAxis = 0.7;
            MaxYAxis = 0.4;

            XAxisOffset = 100;
            YAxisOffset = 94;

            BackgroundImageOffsetWidth = 80;
            BackgroundImageOffsetHeight = 6;

            setNmToPlot(new int[10] { 460, 470, 480, 490, 520, 560, 580, 600, 620, 680 });
            // Both position arrays hold ten entries that match the label array index for index. If
            // either were shorter, createCIE19NmPlot would index past its end.
            setXAxisPosition(new double[10] { 0.094, 0.063, 0.034, 0.017, 0.010, 0.085, 0.15, 0.223, 0.286, 0.349 });
            setYAxisPosition(new double[10] { 0.61, 0.515, 0.39, 0.2, 0.03, 0.035, 0.055, 0.04, 0.056, 0.08 });
            setCIE19XXNmPlot(new CIE19XXNmPlot[getNmToPlot().Count()]);
            createCIE19NmPlot();

            GrayLineHeight = 85;
            GrayLineWidth = 305;
            GrayLineCanvasLeft = 207;
            GrayLineCanvasTop = 45;
            setGrayLinePoint(new Point[4] { new Point(150, 300), new Point(200, 30), new Point(400, 105), new Point(470, 100) });
        }
    }
}
