using System;
using System.IO;
using RalleLin.Data;
using RalleLin.FileIO;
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

    [Collection("RalleLin")]
    public class ReplayFileLoaderTests
    {
        [Fact]
        public void TimeSeriesWithADatedPrefixIsFoundAndTheNextFileIsNotSkippedAtTheEnd()
        {
            string folder = Path.Combine(Path.GetTempPath(), "TimeSeries" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Func<int, string> name = index => string.Format("SCN20240115_001_{0:D9}.spf2", index);
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    File.WriteAllText(Path.Combine(folder, name(i)), string.Empty);
                }
                var loader = new AutoFileLoader_TimeSeries();
                Assert.True(loader.Initialize(folder));
                Assert.EndsWith(name(0), loader.GetNextFileName());
                Assert.EndsWith(name(1), loader.GetNextFileName());

                // Asking again at the end stays at the last file, so the file written next is
                // the one that follows.
                Assert.False(File.Exists(loader.GetNextFileName()));
                Assert.False(File.Exists(loader.GetNextFileName()));
                File.WriteAllText(Path.Combine(folder, name(2)), string.Empty);
                Assert.EndsWith(name(2), loader.GetNextFileName());
                Assert.Equal(2u, loader.CurrentFileIndex);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
