/*
 * Callback signature delivering the single new value of a line marker.
 */
namespace DataPlot
{
    public delegate void MovableLineMarkerValueChanged(double newValue);
}
