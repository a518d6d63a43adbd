/*
 * Lets a line plot and an axis control be drawn onto a Graphics supplied by the caller through
 * RalleLin.IPrintableUserControl. Each wrapper stores the control given to its constructor and
 * forwards PrintDisplay to it, casting the unsigned sizes to int. Both wrappers return Point.Empty
 * from GetPosition.
 */
using System;
using GraphAxes;
using LinePlot;

namespace FTSGUI
{
    /// <summary>
    /// This class wraps a line plot so that it can be printed to a
    /// bitmap (in memory).
    /// </summary>
    #region Class PrintableLinePlot

    internal class PrintableLinePlot
        : RalleLin.IPrintableUserControl
    {
        #region Constructor

        /// <summary>
        /// The plot is stored without a null check, so a null plot fails only on the first
        /// PrintDisplay call.
        /// </summary>
        public PrintableLinePlot(LinePlot.GeneralLinePlot plot)
        {
            m_plot = plot;
        }
        #endregion

        #region Interface implementation
        public virtual void PrintDisplay(System.Drawing.Graphics graphics,
            uint plotWidth, uint plotHeight,
            RalleLin.ScreenShotOptions screenshotOptions)
        {
            // In an unchecked context, sizes above int.MaxValue wrap to negative: 3000000000
            // becomes -1294967296.
            m_plot.PrintDisplay(graphics, (int)plotWidth, (int)plotHeight,
                screenshotOptions);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Both arguments are ignored, and the result is always (0,0).
        /// </summary>
        public virtual System.Drawing.Point GetPosition(
            System.Drawing.Point position, System.Drawing.Size size)
        {

            return System.Drawing.Point.Empty;
        }
        #endregion

        #region Private member
        private GeneralLinePlot m_plot;
        #endregion
    }

    #endregion

    ///////////////////////////////////////////////////////////////////
    #region Class PrintableAxis
    /// <summary>
    /// This class is identical to class PrintableLinePlot, but 
    /// substitutes the LinePlot class with a y-axis.
    /// </summary>
    internal class PrintableAxis
        : RalleLin.IPrintableUserControl

    {
        #region Constructor
        public PrintableAxis(GraphAxes.GraphAxesControl axis)
        {
            m_axis = axis;
        }

        #endregion

        #region Interface implementation
        public virtual void PrintDisplay(System.Drawing.Graphics graphics,
            uint plotWidth, uint plotHeight, RalleLin.ScreenShotOptions screenshotOptions)
        {
            // The axis gets only the graphics and the size, so screenshotOptions has no effect
            // here.
            m_axis.PrintDisplay(graphics, (int)plotWidth, (int)plotHeight);

            GC.KeepAlive(this);
        }

        public virtual System.Drawing.Point GetPosition(
            System.Drawing.Point position, System.Drawing.Size size)
        {

            return System.Drawing.Point.Empty;
        }
        #endregion

        #region Private member variables
        private GraphAxesControl m_axis;
        #endregion
    }
    #endregion
}
