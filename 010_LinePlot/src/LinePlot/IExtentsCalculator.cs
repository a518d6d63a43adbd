/*
 * Receives a scale calculator and plot properties, then computes full and per-axis extents and an
 * X index range. Every method returns void, so no result comes back directly.
 */
using System.Runtime.InteropServices;
using DortaTo;

namespace LinePlot
{
    public interface IExtentsCalculator
    {
        void SetPlotScaleCalculator(PlotScaleCalculator calculator);
        void SetPlotProperties(PlotProperties properties);
        void GetFullVerticalExtent();
        void GetFullHorizontalExtent();
        void GetCurrentVerticalExtent(VerticalAxis axis);
        void CalculateXIndexRange(DataSet xAxisData, uint channel, [MarshalAs(UnmanagedType.U1)] bool checkXaxisMinAndMaxValue);
    }
}
