/*
 * Plain struct pairing an enabled flag and one position with a VerticalBar.
 */
using LinePlot;

namespace DataPlot
{
    public struct LineMarkerValue
    {
        public bool enabled;
        public double position;

        public VerticalBar marker;
    }
}
