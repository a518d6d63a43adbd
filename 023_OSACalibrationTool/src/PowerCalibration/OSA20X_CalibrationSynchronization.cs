/*
 * Reads and writes calibration data kept on an OSA20X device, creating a fresh OSA20XCommunicator
 * from the device's SpecIndex on every call. Power calibration is only read: two tables and two
 * parameters are combined into an OSA20XPowerCalibration, and an interpolated curve built from
 * channel 0's calibration data is attached. Wavelength calibration goes both ways through the same
 * four signed device parameters, 33 to 36. Reading builds a DeviceWavelengthCalibration together
 * with the device serial and wavelength range. Writing takes each value from the calibration by
 * parameter number and sends it back to the device.
 */
using SelteTia;
using RalleLin;
using RalleLin.Devices.OSA20X;
using RalleLin.Formatting;
using OSACalibrationTool.WavelengthCalibration;

namespace OSACalibrationTool.PowerCalibration
{
    public class OSA20X_CalibrationSynchronization
    {
        /// <summary>
        /// Device parameter numbers for the wavelength calibration; WriteWavelengthCalibration uses
        /// the same numbers as keys into DeviceWavelengthCalibration.ParameterValue.
        /// </summary>
        private const ushort CalibrationMarkPositionParameter = 33;
        private const ushort WavelengthOffsetParameter = 34;
        private const ushort WavelengthOffset1Parameter = 35;
        private const ushort WavelengthOffset2Parameter = 36;

        OSA _osa;
        public OSA20X_CalibrationSynchronization(OSA device)
        {
            _osa = device;
        }

        public DevicePowerCalibration ReadPowerCalibration()
        {
            OSA20XCommunicator communicator = new OSA20XCommunicator(_osa.SpecIndex);

            ushort[] wavelengthArray = communicator.ReadTable(OSA20XInternalDefinitions.TableIndex_PowerCalibrationWavelengths);
            ushort[] coefficientArray = communicator.ReadTable(OSA20XInternalDefinitions.TableIndex_PowerCalibrationCoefficients);
            ushort offset = communicator.ReadParameter_Unsigned(OSA20XInternalDefinitions.Parameter_PowerCalibrationOffset);
            ushort date = communicator.ReadParameter_Unsigned(OSA20XInternalDefinitions.Parameter_DateOfPowerCalibration);
            OSA20XPowerCalibration calibration = new OSA20XPowerCalibration(wavelengthArray, coefficientArray, offset, date);

            // Always uses channel 0, whatever channel the caller works with; the cast throws
            // InvalidCastException if that channel does not implement IPowerCalibratedChannel.
            CalibrationData data = ((IPowerCalibratedChannel)_osa.OSAChannels[0]).GetPowerCalibration();
            var converter = new CalibrationDataConversion();
            calibration.InterpolatedCurve = converter.GetInterpolation(data);
            return calibration;
        }

        public DeviceWavelengthCalibration ReadWavelengthCalibration()
        {
            OSA20XCommunicator communicator = new OSA20XCommunicator(_osa.SpecIndex);
            // Each value is read as a signed 16-bit device parameter.
            short park_position = communicator.ReadParameter_Signed(CalibrationMarkPositionParameter);
            short wavelength_offset = communicator.ReadParameter_Signed(WavelengthOffsetParameter);
            short wavelength_offset_x = communicator.ReadParameter_Signed(WavelengthOffset1Parameter);
            short wavelength_offset_y = communicator.ReadParameter_Signed(WavelengthOffset2Parameter);

            return DeviceWavelengthCalibration.CreateCalibration(_osa.GetSerial(), _osa.MinimumWavelength(), _osa.MaximumWavelength(),
                park_position, wavelength_offset, wavelength_offset_x, wavelength_offset_y);
        }

        public void WriteWavelengthCalibration(DeviceWavelengthCalibration newCalibration)
        {
            OSA20XCommunicator communicator = new OSA20XCommunicator(_osa.SpecIndex);
            // Each value is narrowed to short to match WriteParameter_Signed, the same signed form
            // in which ReadWavelengthCalibration reads them.
            short park_position = (short) newCalibration.ParameterValue(CalibrationMarkPositionParameter);
            short wavelength_offset = (short)newCalibration.ParameterValue(WavelengthOffsetParameter);
            short wavelength_offset_x = (short)newCalibration.ParameterValue(WavelengthOffset1Parameter);
            short wavelength_offset_y = (short)newCalibration.ParameterValue(WavelengthOffset2Parameter);

            // The four writes are separate calls with no rollback, so if one throws, the
            // parameters written before it keep their new values.
            communicator.WriteParameter_Signed(CalibrationMarkPositionParameter, park_position);
            communicator.WriteParameter_Signed(WavelengthOffsetParameter, wavelength_offset);
            communicator.WriteParameter_Signed(WavelengthOffset1Parameter, wavelength_offset_x);
            communicator.WriteParameter_Signed(WavelengthOffset2Parameter, wavelength_offset_y);
        }
    }
}
