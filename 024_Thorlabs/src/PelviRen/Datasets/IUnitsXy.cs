/*
 * Axis units inherited by the XY spectrum interfaces: XUnit for X, YUnit for Y.
 */
namespace PelviRen.Datasets
{
    using Scale;

    public interface IUnitsXy
    {
        XUnit XAxisUnit { get; }
        YUnit YAxisUnit { get; }
    }
}
