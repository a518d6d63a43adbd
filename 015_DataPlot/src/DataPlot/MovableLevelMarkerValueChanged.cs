/*
 * Callback signature delivering both new values of a two-value level marker.
 */
namespace DataPlot
{
    public delegate void MovableLevelMarkerValueChanged(double newValue1, double newValue2);
}
