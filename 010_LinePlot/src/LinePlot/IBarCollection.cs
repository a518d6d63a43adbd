/*
 * Groups bars under one color and gives access by index and count. It signals position changes and
 * finds the nearest enabled bar to a pixel.
 */
using System.Drawing;
using System.Runtime.CompilerServices;

namespace LinePlot
{
    public interface IBarCollection
    {
        event OnBarPositionChanged BarPositionChange;

        Color Color { get; set; }

        IBar GetBar(int idx);

        [SpecialName]
        IBar op_Subscript(int idx);

        int Count();

        IBar GetClosestEnabledBar(int pixelPosition, double maxDistance);
    }
}
