/*
 * Plain struct pairing an enabled flag and two values with a HorizontalBar.
 */
using LinePlot;

namespace DataPlot
{
    public struct LevelMarkerValue
    {
        public bool enabled;
        public double value1;
        public double value2;

        public HorizontalBar marker;
    }
}
