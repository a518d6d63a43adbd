using System;
using System.Linq;
using SelteTia;
using Xunit;

namespace Program.Tests.SelteTiaTests
{
    public class LibraryMathTests
    {
        /// <summary>
        /// Fourier smoothing (type 3) keeping half the frequencies: the second parameter picks the
        /// filter, 0 a sharp cut, 1 sinc, 2 three-term Blackman-Harris; there is no fourth.
        /// </summary>
        [Fact]
        public void FourierSmoothingAppliesItsFilterType()
        {
            double[] spike = Enumerable.Range(0, 32).Select(i => i == 16 ? 11.0 : 1.0).ToArray();
            var math = new LibraryMath();

            double[][] filtered = Enumerable.Range(0, 3).Select(type => math.SmoothData(spike, 3, 50, type)).ToArray();

            // The gentler the filter, the less of the spike stays on its point.
            Assert.True(filtered[0][16] > filtered[1][16]);
            Assert.True(filtered[1][16] > filtered[2][16]);
            Assert.All(filtered, smoothed => Assert.Equal(spike.Sum(), smoothed.Sum(), 6));
            Assert.Throws<ArgumentException>(() => math.SmoothData(spike, 3, 50, 3));
        }
    }
}
