using System.Drawing;
using System.Linq;

namespace RalleLin.Analysis
{
    static class DrawableAnalysisHelper
    {
        /// <summary>
        /// Generates a horizontal <see cref="DrawableLine"/>
        /// </summary>
        /// 
        /// <param name="from">Starting x value</param>
        /// <param name="to">Ending x value</param>
        /// <param name="position">The y value of the line</param>
        /// <param name="axis">The axis in which the line will be drawn</param>
        /// <param name="color">The line color</param> 
        /// <param name="tooltip">The tooltip</param>
        /// 
        /// <returns>A drawable line</returns>
        public static DrawableLine CreateHorizontalLine(double from, double to, double position, PlotAxis axis,
                                                        Color color, string tooltip)
        {
            // Start and end y are equal, so the line is horizontal.
            return new DrawableLine
                       {
                           StartX = from, 
                           EndX = to, 
                           StartY = position,
                           EndY = position,
                           Axis = axis, 
                           ForegroundColor = color,
                           Tooltip = tooltip
                       };
        }


        /// <summary>
        /// Generates a vertical <see cref="DrawableLine"/>
        /// </summary>
        /// 
        /// <param name="position">The x value of the line</param>
        /// <param name="from">Starting y value</param>
        /// <param name="to">Ending y value</param>
        /// <param name="axis">The axis in which the line will be drawn</param>
        /// <param name="color">The line color</param> 
        /// <param name="tooltip">The tooltip</param>
        /// 
        /// <returns>A drawable line</returns>
        public static DrawableLine CreateVerticalLine(double position, double from, double to, PlotAxis axis,
                                                      Color color, string tooltip)
        {
            // Start and end x are equal, so the line is vertical.
            return new DrawableLine
            {
                StartX = position,
                EndX = position,
                StartY = from,
                EndY = to,
                Axis = axis,
                ForegroundColor = color,
                Tooltip = tooltip
            };
        }
    }
}
