using System.Drawing;
using LinePlot;
using Xunit;

namespace Program.Tests.LinePlotTests
{
    /// <summary>
    /// What the plot does when the user resizes its legend or grabs one of its markers.
    /// </summary>
    public class LinePlotInteractionTests
    {
        [Fact]
        public void LegendResizeWithinTheFontLimitsIsAppliedAndOneBeyondIsRejected()
        {
            // A 12 point legend, 0.2 of the plot high; the font may range from 10 to 20 points.
            var legend = new Legend();
            legend.RestoreLegendFontSizePoints(12f);
            legend.CurrentSize = new SizeF(0.2f, 0.2f);

            // Twice the height would need a 24 point font: nothing changes.
            legend.Resize(0.1f, 0.1f, 0.4f, 0.4f, true);
            Assert.Equal(0.2f, legend.CurrentSize.Height, 4);
            Assert.Equal(12.0, legend.LegendFontSizePointsTarget, 3);
            Assert.Equal(12f, legend.LegendFont.SizeInPoints, 3);

            // One and a half times the height gives an 18 point font.
            legend.Resize(0.1f, 0.1f, 0.3f, 0.3f, true);
            Assert.Equal(0.3f, legend.CurrentSize.Height, 4);
            Assert.Equal(18.0, legend.LegendFontSizePointsTarget, 3);
            Assert.Equal(18f, legend.LegendFont.SizeInPoints, 3);
        }

        [Fact]
        public void GrabbingBetweenTwoMarkersTakesTheNearerOne()
        {
            var bars = new VerticalBarCollection();
            bars[0].Enable();
            bars[0].Pixel = 100;
            bars[1].Enable();
            bars[1].Pixel = 108;

            // Both lie within the 10 pixel grab margin of the plot.
            Assert.Same(bars[0], bars.GetClosestEnabledBar(102, 10));
            Assert.Same(bars[1], bars.GetClosestEnabledBar(106, 10));
            Assert.Null(bars.GetClosestEnabledBar(130, 10));
        }
    }
}
