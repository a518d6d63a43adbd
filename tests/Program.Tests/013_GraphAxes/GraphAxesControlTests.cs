/*
 * Checks the end labels and the unit caption that the axis control produces for a range in three
 * label formats, and that drawing the axis puts dark pixels on a bitmap. Each case sets a unit or
 * the time format, passes a range to UpdateGridPoints and then reads the results back. The end
 * labels come from the control's private label generator, read by reflection. The pixel count
 * scans the image the control was drawn into.
 */
using System.Drawing;
using System.Reflection;
using GraphAxes;
using Xunit;

namespace Program.Tests.GraphAxesTests
{
    /// <summary>
    /// The labels that an axis control lays out for a range, in the three formats the plot uses:
    /// general numbers, SI prefixes and time.
    /// </summary>
    public class GraphAxesControlTests
    {
        /// <summary>
        /// The end labels the control's label generator gives for its current range.
        /// </summary>
        private static string[] EndLabels(GraphAxesControl axis)
        {
            // GetField returns null when no private instance field has this name, so renaming the
            // field makes this line throw a NullReferenceException instead of failing an
            // assertion.
            object generator = typeof(GraphAxesControl)
                .GetField("m_stringGenerator", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(axis);
            // Both methods are found on the generator's runtime type and called without arguments.
            // Their results are cast to string, so the returned array is always min first, then
            // max.
            string min = (string)generator.GetType().GetMethod("GetMinString").Invoke(generator, null);
            string max = (string)generator.GetType().GetMethod("GetMaxString").Invoke(generator, null);
            return new[] { min, max };
        }

        [Fact]
        public void GeneralFormatLabelsAWavelengthRange()
        {
            using (var axis = new GraphAxesControl(1) { IsHorizontal = true, Size = new Size(600, 30) })
            {
                axis.SetAxisUnit("nm", "Wavelength", false, 0);
                axis.UpdateGridPoints(1500, 1600);

                // In the general format a range of 1500 to 1600 needs no scaling, so the labels
                // are the plain integers and the caption is the label followed by the unit in
                // brackets.
                Assert.Equal(new[] { "1500", "1600" }, EndLabels(axis));
                Assert.Equal("Wavelength [nm]", axis.GetDisplayedUnitWithPrefix());

                // Beyond 100000 the labels are scaled by a power of ten shown with the unit.
                axis.UpdateGridPoints(0, 250000);
                // For example, the top of 250000 is above 100000, so it is divided by 10^5 to give
                // 2.50, shown with two decimals, and the exponent 5 moves into the caption.
                Assert.Equal(new[] { "0.00", "2.50" }, EndLabels(axis));
                Assert.Equal("Wavelength [ x 10^{5}nm]", axis.GetDisplayedUnitWithPrefix());

                using (var bitmap = new Bitmap(600, 30))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        // PrintDisplay draws into the given Graphics at the given width and
                        // height, here the whole 600 by 30 bitmap. The Graphics is disposed before
                        // the pixels are counted.
                        axis.PrintDisplay(graphics, 600, 30);
                    }
                    Assert.True(CountDarkPixels(bitmap) > 0, "the axis labels should be drawn");
                }
            }
        }

        [Fact]
        public void SIFormatPicksTheMilliPrefix()
        {
            using (var axis = new GraphAxesControl(0) { IsHorizontal = false, Size = new Size(76, 300) })
            {
                // Here the range is set before the unit. For example, the top of 0.004 W gives
                // prefix order -3, so the labels are 0.004 / 10^-3 = 4.00 and the caption carries
                // the milli prefix.
                axis.UpdateGridPoints(0, 0.004);
                axis.SetAxisUnit("W", "Power", true, 0);

                Assert.Equal(-3, axis.GetCurrentPrefixOrder());
                Assert.Equal(new[] { "0.00", "4.00" }, EndLabels(axis));
                Assert.Equal("Power [mW]", axis.GetDisplayedUnitWithPrefix());
            }
        }

        [Fact]
        public void TimeFormatShowsHoursOrMinutes()
        {
            using (var axis = new GraphAxesControl(1) { IsHorizontal = true, Size = new Size(600, 30) })
            {
                axis.SetAxisUnitToTime();
                // For example, 7200 seconds is two hours, so the end label reads 2:00 in hours and
                // minutes and the caption is H.
                axis.UpdateGridPoints(0, 7200);
                Assert.Equal(new[] { "0:00", "2:00" }, EndLabels(axis));
                Assert.Equal("H", axis.GetDisplayedUnitWithPrefix());

                // A range of 90 is under an hour, so the labels switch to minutes and seconds: 90
                // is one minute thirty, 1:30, and the caption is Min.
                axis.UpdateGridPoints(0, 90);
                Assert.Equal(new[] { "0:00", "1:30" }, EndLabels(axis));
                Assert.Equal("Min", axis.GetDisplayedUnitWithPrefix());
            }
        }

        [Fact]
        public void AxisDrawsWhenTheOrientationIsSetLast()
        {
            // The control already has its size when the orientation is set, so no resize follows.
            using (var axis = new GraphAxesControl(1) { IsHorizontal = true })
            {
                axis.SetAxisUnit("nm", "Wavelength", false, 0);
                axis.UpdateGridPoints(1500, 1600);

                // The bitmap takes the size the control has from construction, because the
                // initializer sets only the orientation. DrawToBitmap then renders the control
                // into that rectangle.
                using (var bitmap = new Bitmap(axis.Width, axis.Height))
                {
                    axis.DrawToBitmap(bitmap, new Rectangle(0, 0, axis.Width, axis.Height));
                    Assert.True(CountDarkPixels(bitmap) > 0, "the axis labels should be drawn");
                }
            }
        }

        /// <summary>
        /// Counts the pixels whose HSL brightness is below one half, visiting every pixel through
        /// GetPixel. Callers only check that the count is above zero.
        /// </summary>
        private static int CountDarkPixels(Bitmap bitmap)
        {
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
