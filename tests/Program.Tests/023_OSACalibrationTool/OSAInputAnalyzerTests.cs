using System;
using OSACalibrationTool;
using Program.Tests.RalleLinTests;
using RalleLin;
using RalleLin.Data;
using Xunit;

namespace Program.Tests.OSACalibrationToolTests
{
    public class OSAInputAnalyzerTests
    {
        [Fact]
        public void WavemeterReadingFarBelowTheLineMakesTheInputInvalid()
        {
            // An interferogram of a 1500 nm line under a Gaussian envelope, sampled every 1e-5 cm.
            const uint length = 8192;
            const double step = 1e-5;
            FTSpectrum interferogram = AnalysisTraces.Spectrum(new Centimeter(), new NoUnit(), SpectrumType.Interferogram, -step * length / 2, step * (length / 2 - 1), length,
                i => Math.Cos(2 * Math.PI * 1e7 / 1500 * step * (i - length / 2)) * AnalysisTraces.Line(i, length / 2, 0.02 / step));
            interferogram.SamplingDistance_cm_vac = step;
            // 0.01 nm steps from 1530 to 1570 nm: a line of 2 mW at 1550 nm, 0.1 nm wide.
            FTSpectrum spectrum = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1530, 1570, 4001,
                i => 1e-4 + 2.0 * AnalysisTraces.Line(i, 2000, 10));
            var analyzer = new OSAInputAnalyzer();

            analyzer.SetInterferogramData(interferogram);
            analyzer.SetSpectrumData(spectrum);

            Assert.False(analyzer.IsValidInput());
        }
    }
}
