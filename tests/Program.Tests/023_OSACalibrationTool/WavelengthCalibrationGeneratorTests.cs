/*
 * Tests how the wavelength calibration generator turns laser-line readings into a new device
 * calibration, and how the calibration models store and apply their parameters. Each test builds a
 * measurement with LaserReadings and may also build an existing calibration with
 * CreateCalibration. It then checks parameters 33 and 34 of the generated calibration, or the
 * round trip between ActualWavelength and CorrectWavelength.
 */
using System;
using OSACalibrationTool.WavelengthCalibration;
using Xunit;

namespace Program.Tests.OSACalibrationToolTests
{
    public class WavelengthCalibrationGeneratorTests
    {
        /// <summary>
        /// Reads the arguments in pairs: a nominal wavelength, then the wavelength the OSA read for
        /// it. The array length must therefore be even. For example, (1550.0, 1550.0310, 1310.0,
        /// 1310.0131) inserts two readings.
        /// </summary>
        private static UserWavlengthCalibrationMeasurement LaserReadings(params double[] nominalAndOsaWavelengths)
        {
            var measurement = new UserWavlengthCalibrationMeasurement();
            for (int i = 0; i < nominalAndOsaWavelengths.Length; i += 2)
            {
                measurement.InsertCalibrationPoint(new WavelengthCalibrationReading
                {
                    NominalWavelength_nm_vac = nominalAndOsaWavelengths[i],
                    OSAWavelength_nm_vac = nominalAndOsaWavelengths[i + 1],
                    TimeStamp = DateTime.Now
                });
            }
            return measurement;
        }

        [Fact]
        public void LinearOffsetCalibrationIsReplacedByTheScalingThatMovesTheLowestLaserLineOntoItsWavelength()
        {
            // An even parameter 33 is the linear offset model.
            DeviceWavelengthCalibration existing = DeviceWavelengthCalibration.CreateCalibration("M00412345", 600.0, 1700.0, 24, 2500, 0, 0);
            // The 1310 nm line, read 13.1 pm too long, is the lowest and is the one used.
            var generator = new OSA20X_WavelengthCalibrationGenerator(existing, LaserReadings(1550.0, 1550.0310, 1310.0, 1310.0131));

            DeviceWavelengthCalibration generated = generator.GenerateNewCalibration();

            // The result is a scaling calibration even though the existing one used the offset
            // model.
            Assert.IsType<OSA20XWavelengthCalibration_WavelengthScaling>(generated);
            // C1 = 1310 / 1310.0131 = 1 - 1000e-8, stored as 1 + 2 * 1000.
            Assert.Equal(2001, generated.ParameterValue(33));
            // The old offset of 2500 in parameter 34 is not carried over, and the new calibration
            // has no offset.
            Assert.Equal(0, generated.ParameterValue(34));
            // The new factor maps the reading back to 1310 nm: 1310.0131 × (1 − 1e-5) =
            // 1309.99999987, which is 1310.0 to four decimals.
            Assert.Equal(1310.0, generated.CorrectWavelength(1310.0131), 4);
            // The generated calibration is marked as not read out from a device, but it keeps the
            // serial and wavelength range of the existing calibration.
            Assert.False(generated.IsReadOut);
            Assert.Equal("M00412345", generated.Serial);
            Assert.Equal(600.0, generated.MinimumWavelength);
            Assert.Equal(1700.0, generated.MaximumWavelength);
        }

        [Fact]
        public void ScalingCalibrationIsCorrectedForTheScaleTheLaserLineWasReadThrough()
        {
            // Parameter 33 = 2001 (odd) is a scaling of C1 = 1 - 1000e-8, under which the OSA shows
            // a 1550 nm line at 1549.9845 nm: the old scaling already accounts for the error.
            DeviceWavelengthCalibration existing = DeviceWavelengthCalibration.CreateCalibration("M00412345", 600.0, 1700.0, 2001, 0, 0, 0);
            var generator = new OSA20X_WavelengthCalibrationGenerator(existing, LaserReadings(1550.0, 1549.9845));

            DeviceWavelengthCalibration generated = generator.GenerateNewCalibration();

            // Undoing the old factor gives 1549.9845 / (1 − 1e-5) ≈ 1550.0, which already matches
            // the nominal line. The new scaling is therefore k = 0, stored as 1 + 2 × 0 = 1.
            Assert.Equal(1, generated.ParameterValue(33));
        }

        [Fact]
        public void VirtualDeviceWithoutStoredCalibrationGetsTheScalingOfItsLaserLine()
        {
            // The main page leaves the existing calibration null for a virtual device.
            var generator = new OSA20X_WavelengthCalibrationGenerator(null, LaserReadings(1310.0, 1310.0131));

            // With no existing calibration, the result is the same 2001 as the offset-replacement
            // case for the same 1310.0131 reading.
            DeviceWavelengthCalibration generated = generator.GenerateNewCalibration();

            Assert.Equal(2001, generated.ParameterValue(33));
        }

        [Fact]
        public void ExpectedReadingOfAScalingWithOffsetIsCorrectedBackToTheNominalWavelength()
        {
            // Parameter 34 = 500 is an offset of 0.5 nm on top of the scaling.
            DeviceWavelengthCalibration calibration = DeviceWavelengthCalibration.CreateCalibration("M00412345", 600.0, 1700.0, 2001, 500, 0, 0);

            double reading = calibration.ActualWavelength(1550.0);

            // CorrectWavelength has to invert ActualWavelength to four decimals when both the
            // scaling and the 0.5 nm offset are set.
            Assert.Equal(1550.0, calibration.CorrectWavelength(reading), 4);
        }

        [Fact]
        public void NoLaserReadingGivesNoCalibration()
        {
            DeviceWavelengthCalibration existing = DeviceWavelengthCalibration.CreateCalibration("M00412345", 600.0, 1700.0, 24, 2500, 0, 0);
            var generator = new OSA20X_WavelengthCalibrationGenerator(existing, new UserWavlengthCalibrationMeasurement());

            // An empty measurement has no laser line to work from, so generation throws instead of
            // returning a calibration.
            Assert.Throws<InvalidOperationException>(() => generator.GenerateNewCalibration());
        }
    }
}
