/*
 * Resamples a 101-point ramp by a factor of 2 through the resample window's view model, as Math ▸
 * Resample would. It then checks that the trace now holds the length the window predicted, still
 * ends at the original upper x limit, and keeps its values on the ramp.
 */
using FTSUserInterface.Data;
using FTSUserInterface.Dialogs.MathOperations;
using RalleLin;
using RalleLin.Data;
using Xunit;

namespace Program.Tests.FTSUserInterfaceTests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, never in parallel with each other.
    /// </summary>
    [Collection("RalleLin")]
    public class ResampleTraceWindowTests
    {
        [Fact]
        public void ResamplingByAFactorGivesTheLengthTheWindowShows()
        {
            // A ramp of 101 points over 6000 to 7000 cm-1 whose value is (x - 6000) / 10.
            var spectrum = new FTSpectrum(101, false, false);
            spectrum.Length = 101;
            spectrum.xAxisUnit = new Wavenumbers();
            spectrum.yAxisUnit = new MilliWatt();
            spectrum.XMin = 6000;
            spectrum.XMax = 7000;
            // Value i sits at x = 6000 + 10 i, since 100 steps span 1000 cm-1, so each value
            // equals (x - 6000) / 10.
            for (int i = 0; i < 101; i++)
                spectrum.Value[i] = i;
            ITraceCollection traces = new DataCollection(4, new SoftwareSettings()).GetTracesInView(DisplayView.Spectrum);
            traces.SetData(0, TraceDataWithArray.Wrap(spectrum));

            // As Math ▸ Resample opens its window for the active trace, and the user types factor 2.
            var viewModel = new ResampleTraceWindowViewModel(traces, 0, null);
            viewModel.ResamplingFactor = 2.0;
            // 101 points times factor 2 gives 202.
            Assert.Equal(202, viewModel.FinalSpectrumLength);
            viewModel.RunResampling();

            ISpectrum resampled = traces[0].data.GetSpectrum();
            // The resampled spectrum replaces the data of trace 0, the index the view model was
            // opened for.
            Assert.Equal((uint)viewModel.FinalSpectrumLength, resampled.Length);
            Assert.Equal(7000.0, resampled.GetXAtIndex(201), 2);
            // If the 202 points run evenly from 6000, index 57 lies near 6283.6, so its value
            // should be about 28.36.
            Assert.Equal((resampled.GetXAtIndex(57) - 6000) / 10, resampled.Value[57], 3);
        }
    }
}
