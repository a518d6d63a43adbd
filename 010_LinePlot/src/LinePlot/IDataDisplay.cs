/*
 * Contract for a plot view with full-plot X and Y limits and a grid density given as a point. It
 * has per-axis range setters that take an update flag, a clear call with a keepDisplayRange flag,
 * and min and max queries where Y takes an axis number.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace LinePlot
{
    public interface IDataDisplay
    {
        double FullPlotMinX { get; set; }

        double FullPlotMaxX { get; set; }

        double FullPlotMinY { get; set; }

        double FullPlotMaxY { get; set; }

        Point GridDensity { get; set; }

        void SetLeftAxis(double lmin, double lmax, [MarshalAs(UnmanagedType.U1)] bool bUpdate);

        void SetRightAxis(double rmin, double rmax, [MarshalAs(UnmanagedType.U1)] bool bUpdate);

        void SetBottomAxis(double bmin, double bmax, [MarshalAs(UnmanagedType.U1)] bool bUpdate);

        void ClearGraph([MarshalAs(UnmanagedType.U1)] bool keepDisplayRange);

        double MinX();

        double MaxX();

        double MinY(uint axis);

        double MaxY(uint axis);
    }
}
