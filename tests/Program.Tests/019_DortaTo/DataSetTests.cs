/*
 * Pins a descending array and checks that the data set reports its last sample, 1500, as the
 * minimum rather than its first. The fixed block keeps the pointer valid while the data set reads
 * through it.
 */
using DortaTo;
using Xunit;

namespace Program.Tests.DortaToTests
{
    public class DataSetTests
    {
        [Fact]
        public unsafe void MinimumOfADescendingAxisIsItsLastSample()
        {
            double[] axis = { 1700.0, 1600.0, 1500.0 };
            fixed (double* values = axis)
            {
                var data = new DataSet_DoubleArray(values, (uint)axis.Length);
                Assert.Equal(1500.0, data.GetMinValue());
            }
        }
    }
}
