using RalleLin.Data;
using Xunit;

namespace Program.Tests.RalleLinTests
{
    [Collection("RalleLin")]
    public class AveragingTests
    {
        /// <summary>
        /// Trace A set to "Average 5 and Fix" of a device takes in that device's spectra 1 ... 5
        /// (times 1, 2, ... 11) as the trace collection registers them.
        /// </summary>
        [Fact]
        public void AverageOfFiveSpectraIsTheirMeanAndAverageAndFixFixesAfterTheFifth()
        {
            var traces = new TraceCollection(4);
            traces.GetTrace(0).SetToAverage(5, true, "M00012345", 0, string.Empty, string.Empty);
            for (int k = 1; k <= 5; k++)
            {
                Assert.False(traces.GetTrace(0).IsFix());
                TraceDataWithArray spectrum = FTSUserInterfaceTests.Spectra.Line(k, 0);
                spectrum.GetSpectrum().InstrumentSerial = "M00012345";
                traces.RegisterNewData(spectrum.GetSpectrum());
            }

            Assert.True(traces.GetTrace(0).IsFix());
            Assert.Equal(5u, traces[0].Spectrum.AverageNum);
            // The mean of 1 ... 5 is 3, at the last point 3 * 11.
            Assert.Equal(3.0, traces[0].Spectrum.Value[0], 4);
            Assert.Equal(33.0, traces[0].Spectrum.Value[10], 4);
        }
    }
}
