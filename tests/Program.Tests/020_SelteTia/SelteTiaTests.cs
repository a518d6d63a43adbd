/*
 * Runs the SelteTia library through xUnit facts: converting a spectrum's x axis between units,
 * arithmetic on traces, smoothing and resampling, Gaussian and reference fits, CSV and SPF2 file
 * IO, error codes, and acquisition from a virtual spectrometer. Most facts start from
 * MakeSpectrum, an evenly spaced 6000–7000 cm-1 axis whose values count up from 1. Library calls
 * change the passed SpectrumStruct in place and report through a result's Success or ReturnCode.
 * The two device facts first register a virtual instrument with DeviceLocator and then open
 * LibDeviceInterface on the index it returns.
 */
using System;
using System.IO;
using SelteTia;
using Xunit;

namespace Program.Tests.SelteTiaTests
{
    public class SelteTiaTests
    {
        /// <summary>
        /// Integer unit codes that the tests compare with XAxisUnit and pass to UpdateFitRange;
        /// vacuum and air nanometres have separate codes.
        /// </summary>
        private const int WaveNumberUnit = 2, NanometerVacuumUnit = 4, NanometerAirUnit = 5, TeraHertzUnit = 3, ElectronVoltUnit = 6;

        /// <summary>
        /// A spectrum in cm-1 from 6000 to 7000 with values 1, 2, 3 ...
        /// </summary>
        private static SpectrumStruct MakeSpectrum(uint length)
        {
            SpectrumStruct spectrum = new SpectrumStruct(length);
            spectrum.Length = length;
            spectrum.XAxisUnit = WaveNumberUnit;
            // The axis is spaced evenly between x_min and x_max, so n points are 1000/(n-1) cm-1
            // apart: 100 for 11 points, 5 for 201.
            spectrum.x_min = 6000f;
            spectrum.x_max = 7000f;
            for (int i = 0; i < length; i++)
            {
                // Values run 1..n, so Value[0] is 1 and the last value equals the length, which
                // makes any reordering of points visible.
                spectrum.Value[i] = i + 1;
            }
            return spectrum;
        }

        [Fact]
        public void ConvertsASpectrumBetweenUnitsAndBack()
        {
            UnitConversions units = new UnitConversions();
            using (SpectrumStruct spectrum = MakeSpectrum(11))
            {
                // Vacuum wavelength is 1e7 divided by the wavenumber, so the highest wavenumber,
                // 7000, gives the shortest wavelength, 1428.57 nm.
                Assert.True(units.ConvertSpectrumToNanometerVac(spectrum, false).Success);
                Assert.Equal(NanometerVacuumUnit, spectrum.XAxisUnit);
                Assert.Equal(1.0e7 / 7000, spectrum.X[0], 2);
                // Value[0] is now 11, the value that sat at 7000 cm-1: the points are reversed so
                // that the new axis still ascends.
                Assert.Equal(11f, spectrum.Value[0]);
                Assert.True(units.ConvertSpectrumToNanometerAirPeckAndReeder(spectrum, false).Success);
                Assert.Equal(NanometerAirUnit, spectrum.XAxisUnit);
                // The air wavelength at about 1428.6 nm must come out 0.35–0.45 nm shorter than
                // the vacuum one.
                Assert.InRange(1.0e7 / 7000 - spectrum.X[0], 0.35, 0.45);
                Assert.True(units.ConvertSpectrumToTeraHertz(spectrum, false).Success);
                Assert.Equal(TeraHertzUnit, spectrum.XAxisUnit);
                // Frequency rises with wavenumber, so X[0] returns to the 6000 cm-1 point: 6000 ×
                // 0.0299792458 = 179.875 THz.
                Assert.Equal(6000 * 0.0299792458, spectrum.X[0], 3);
                Assert.True(units.ConvertSpectrumToElectronVolts(spectrum, false).Success);
                Assert.Equal(ElectronVoltUnit, spectrum.XAxisUnit);
                Assert.True(units.ConvertSpectrumToWaveNumber(spectrum, false).Success);
                Assert.Equal(WaveNumberUnit, spectrum.XAxisUnit);
                // After passing through air nanometres, THz and eV, the round trip must restore
                // both axis ends to within 0.05 cm-1 and the original order of the values.
                Assert.Equal(6000.0, spectrum.X[0], 1);
                Assert.Equal(7000.0, spectrum.X[10], 1);
                Assert.Equal(1f, spectrum.Value[0]);
            }
            // 1e7 / 1550 = 6451.6129 cm-1, checked to six decimals.
            Assert.Equal(1.0e7 / 1550.0, units.ConvertNanometerVacToWaveNumber(1550.0), 6);
            // The line at 633 nm in vacuum, converted with the Ciddor formula under the given air
            // conditions, must land 0.16–0.19 nm shorter in air.
            double air = units.ConvertWaveNumberToNanometerAirCiddor(1.0e7 / 633.0, 1013.25, 20.0, 50);
            Assert.InRange(633.0 - air, 0.16, 0.19);
        }

        [Fact]
        public void AirWavelengthAtGivenConditionsConvertsBackToItsWaveNumber()
        {
            UnitConversions units = new UnitConversions();
            double air = units.ConvertWaveNumberToNanometerAirCiddor(1.0e7 / 633.0, 900.0, 35.0, 80);
            // Converting to air and back under the same conditions (900, 35.0, 80) must give back
            // the starting wavenumber to three decimals, so the two calls invert each other.
            Assert.Equal(1.0e7 / 633.0, units.ConvertNanometerAirToWaveNumber(air, 900.0, 35.0, 80), 3);
        }

        [Fact]
        public void AddsLogsAndTakesMinimumAndMaximumOfTraces()
        {
            LibraryMath math = new LibraryMath();
            using (SpectrumStruct a = MakeSpectrum(5))
            using (SpectrumStruct b = MakeSpectrum(5))
            {
                // 1 + 9 = 10 at index 0.
                Assert.True(math.AddScalar(a, 9f).Success);
                Assert.Equal(10f, a.Value[0]);
                // Base-10 log of 10 is 1; a now holds log10 of 10..14, roughly 1.00 to 1.15.
                Assert.True(math.LogSpectrum(a, 10.0).Success);
                Assert.Equal(1f, a.Value[0], 5);
                // The pointwise maximum is written into a; b still holds 1..5, which is larger
                // everywhere, so a becomes exactly 1..5.
                Assert.True(math.MaxSpectrum(a, b).Success);
                Assert.Equal(new[] { 1f, 2f, 3f, 4f, 5f }, a.Value);
                Assert.True(math.AddScalar(b, -1.5f).Success);
                // b is now -0.5..3.5, so the minimum at index 4 is min(5, 3.5) = 3.5.
                Assert.True(math.MinSpectrum(a, b).Success);
                Assert.Equal(3.5f, a.Value[4]);
            }
        }

        [Fact]
        public void SmoothsAndResamplesASpectrum()
        {
            LibraryMath math = new LibraryMath();
            using (SpectrumStruct spectrum = MakeSpectrum(11))
            {
                spectrum.Value[5] = 100f;
                // The assertion below shows this call giving a three-point moving average: the
                // spike at index 5 becomes (5 + 100 + 7) / 3 = 37.33.
                Assert.True(math.SmoothSpectrum(spectrum, 4, 3, 0, 0, 10).Success);
                Assert.Equal((5f + 100f + 7f) / 3f, spectrum.Value[5], 4);
                Assert.True(math.ResampleSpectrum(spectrum, 2.0).Success);
                // Factor 2 doubles 11 points to 22, yet the axis still spans 6000–7000, so the
                // step becomes 1000/21.
                Assert.Equal(22u, spectrum.Length);
                Assert.Equal(6000.0 + 1000.0 / 21, spectrum.GetXAtIndex(1), 3);
                // The new point between two old ones is their mean, as linear interpolation gives.
                Assert.Equal((spectrum.Value[0] + spectrum.Value[2]) / 2f, spectrum.Value[1], 4);
            }
        }

        [Fact]
        public void FitsAGaussianToALine()
        {
            using (SpectrumStruct spectrum = MakeSpectrum(201))
            {
                for (int i = 0; i < 201; i++)
                {
                    double x = spectrum.GetXAtIndex(i);
                    // Offset 2, height 5, centre 6480 cm-1 and sigma 40 cm-1, sampled every 5
                    // cm-1.
                    spectrum.Value[i] = (float)(2.0 + 5.0 * Math.Exp(-0.5 * Math.Pow((x - 6480.0) / 40.0, 2)));
                }
                FunctionFit fit = new FunctionFit();
                // The starting guess is deliberately off (centre 6450, width 60); parameter 1 is
                // the centre and parameter 2 the width, as the assertions read them.
                using (FTSFunc model = fit.CreateGaussianFunction(4.0, 6450.0, 60.0, 1.0))
                {
                    // Indices 0..200 cover all 201 points.
                    FunctionFitOperationResult result = fit.DoFit(model, spectrum, 0, 200);
                    Assert.True(result.Success);
                    Assert.Equal(6480.0, result.fittedFunction.GetParameterValue(1), 2);
                    // The Gaussian depends only on the square of the width, so the fit may return
                    // it with either sign; only its magnitude is checked.
                    Assert.Equal(40.0, Math.Abs(result.fittedFunction.GetParameterValue(2)), 2);
                    Assert.True(result.RSquare > 0.999);
                }
                GaussianFitResult gaussian = new GaussianFitResult();
                // FitGaussian takes no starting guess and must still recover the same mean and
                // sigma.
                Assert.True(new LibraryMath().FitGaussian(spectrum, 0, 200, gaussian).Success);
                Assert.Equal(6480.0, gaussian.Mean, 2);
                Assert.Equal(40.0, gaussian.Sigma, 2);
            }
        }

        [Fact]
        public void FitsAReferenceToAMeasurement()
        {
            using (SpectrumStruct reference = MakeSpectrum(101))
            using (SpectrumStruct measured = MakeSpectrum(101))
            using (ReferenceFitting fit = new ReferenceFitting())
            {
                for (int i = 0; i < 101; i++)
                {
                    // The measurement is the reference scaled by 3 and shifted by 0.5.
                    measured.Value[i] = 3f * reference.Value[i] + 0.5f;
                }
                fit.SetMeasuredData(measured);
                // The reference's scale is left free and its second parameter is held fixed.
                fit.AddReferenceToFit(reference, ParameterOptionForFit.Free, ParameterOptionForFit.Fixed);
                // A degree-0 polynomial adds a constant term that absorbs the 0.5 offset.
                fit.AddPolynomial(0);
                // The fit range covers the whole axis, given in wavenumber units.
                fit.UpdateFitRange(6000, 7000, WaveNumberUnit);
                fit.DoFit(0);
                Assert.Equal(3.0, fit.GetFittedCoefficientForReference(0), 4);
                Assert.Equal(0.5, fit.GetFittedPolynomial()[0], 3);
            }
        }

        [Fact]
        public void WritesAndReadsCsvAndTheOwnContainer()
        {
            FileIOInterface files = new FileIOInterface();
            // A fresh folder name per run keeps runs apart; the finally block removes it whatever
            // happens.
            string folder = Path.Combine(Path.GetTempPath(), "SelteTiaTests" + Guid.NewGuid().ToString("N"));
            try
            {
                using (SpectrumStruct spectrum = MakeSpectrum(11))
                {
                    spectrum.Name = "Line";
                    foreach (FTSSpectrumFileFormat format in new[] { FTSSpectrumFileFormat.CSVFile, FTSSpectrumFileFormat.SPF2File })
                    {
                        // The enum name becomes the extension, for example "spectrum.CSVFile".
                        string path = Path.Combine(folder, "spectrum." + format);
                        Assert.True(files.WriteSpectrum(spectrum, path, (int)format).Success);
                        Assert.Equal(1, files.CountSpectraInFile(path));
                        // The target is created with a single point; the assertions below require
                        // ReadSpectrum to resize it to the 11 points in the file.
                        using (SpectrumStruct read = new SpectrumStruct(1))
                        {
                            Assert.True(files.ReadSpectrum(read, path, 0).Success);
                            Assert.Equal(11u, read.Length);
                            Assert.Equal("Line", read.Name);
                            Assert.Equal(WaveNumberUnit, read.XAxisUnit);
                            Assert.Equal(7000.0, read.GetXAtIndex(10), 2);
                            Assert.Equal(11f, read.Value[10]);
                        }
                    }
                    string two = Path.Combine(folder, "two.spf2");
                    // Writing the same spectrum twice must give a container that counts two
                    // spectra.
                    Assert.True(files.WriteSpectra(new[] { spectrum, spectrum }, two, (int)FTSSpectrumFileFormat.SPF2File).Success);
                    Assert.Equal(2, files.CountSpectraInFile(two));
                }
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void ReportsAMissingFileAndAMismatchedLength()
        {
            FileIOInterface files = new FileIOInterface();
            // A random name that is never created, so the file cannot exist.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // A negative count signals that the file could not be read.
            Assert.True(files.CountSpectraInFile(missing) < 0);
            using (SpectrumStruct spectrum = new SpectrumStruct(1))
            {
                Assert.Equal((int)FTSFlag.FileError, files.ReadSpectrum(spectrum, missing, 0).ReturnCode);
            }
            using (SpectrumStruct a = MakeSpectrum(5))
            using (SpectrumStruct b = MakeSpectrum(6))
            {
                // Five points against six must be refused as a dimension mismatch rather than
                // processed.
                Assert.Equal((int)FTSFlag.DimensionMismatch, new LibraryMath().MaxSpectrum(a, b).ReturnCode);
            }
        }
        [Fact]
        public void AcquiresASpectrumFromAVirtualSpectrometer()
        {
            int index = DeviceLocator.CreateVirtualSpectrometer(InstrumentModel.VirtualOSA202);
            Assert.True(index >= 0);
            // One emission line at 1310 nm with 1 nm FWHM and amplitude 1; peakNum must agree with
            // the one entry filled in.
            VirtualSpectrometerConfiguration source = new VirtualSpectrometerConfiguration(1);
            source.centerWavelength_nm[0] = 1310.0;
            source.fwhm_nm[0] = 1.0;
            source.peakAmplitude[0] = 1.0;
            source.peakNum = 1;
            Assert.True(DeviceLocator.ConfigureVirtualSpectrometer(index, source).Success);
            using (LibDeviceInterface device = new LibDeviceInterface((uint)index))
            using (System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false))
            {
                // Acquisition finishes asynchronously; the handler releases the wait only when the
                // update flag reports that acquisition has stopped.
                device.OnSingleAcquisition += (sender, args) =>
                {
                    if (AcquisitionUpdateFlag.AcquisitionStopped == args.CallbackMessage.LastDataTypeUpdateFlag)
                    {
                        done.Set();
                    }
                };
                Assert.True(device.AcquireSingleSpectrum().Success);
                // Gives the acquisition up to 10 s before the test fails.
                Assert.True(done.WaitOne(10000));
                using (SpectrumStruct spectrum = new SpectrumStruct(1))
                {
                    Assert.True(device.GetChannelInterface(0).GetLastSpectrum(spectrum).Success);
                    int peak = 0;
                    for (int i = 1; i < spectrum.Length; i++)
                    {
                        // Finds the index of the largest value; with equal values the earlier
                        // index is kept.
                        peak = spectrum.Value[i] > spectrum.Value[peak] ? i : peak;
                    }
                    // The peak must sit within 0.5 cm-1 of 1e7 / 1310 = 7633.6 cm-1, so the last
                    // spectrum comes back on a wavenumber axis.
                    Assert.Equal(1.0e7 / 1310.0, spectrum.GetXAtIndex(peak), 0);
                }
            }
        }

        [Fact]
        public void SmoothTypesAndParametersReachTheChannel()
        {
            int index = DeviceLocator.CreateVirtualSpectrometer(InstrumentModel.VirtualOSA202);
            Assert.True(index >= 0);
            using (LibDeviceInterface device = new LibDeviceInterface((uint)index))
            {
                try
                {
                    IChannelAcquisitionSettings settings = device.GetChannelInterface(0).AcquisitionSettings;
                    // Each smoothing type and parameter written to the channel settings must read
                    // back unchanged.
                    settings.SpectrumSmoothType = 2;
                    settings.SpectrumSmoothParameter0 = 7;
                    settings.InterferogramSmoothType = 4;
                    settings.InterferogramSmoothParameter0 = 5;
                    Assert.Equal(2, settings.SpectrumSmoothType);
                    Assert.Equal(7, settings.SpectrumSmoothParameter0);
                    Assert.Equal(4, settings.InterferogramSmoothType);
                    Assert.Equal(5, settings.InterferogramSmoothParameter0);
                }
                finally
                {
                    // Closing in finally releases the spectrometer even when an assertion fails.
                    device.CloseSpectrometer();
                }
            }
        }
    }
}
