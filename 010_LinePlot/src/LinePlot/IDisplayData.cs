/*
 * Internal contract that tags displayed data with its vertical axis, point count and identifier.
 */
namespace LinePlot
{
    internal interface IDisplayData
    {
        VerticalAxis Axis { get; set; }

        uint NumberOfPoints { get; set; }

        uint Identifier { get; set; }
    }
}
