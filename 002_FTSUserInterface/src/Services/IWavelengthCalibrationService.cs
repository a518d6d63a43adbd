/*
 * Declares wavelength calibration for a device: reading the existing calibration, computing a new
 * one from it together with a user measurement, and writing the new calibration back.
 */
using OSACalibrationTool.WavelengthCalibration;

namespace FTSUserInterface.Services
{
    public interface IWavelengthCalibrationService
    {
        DeviceWavelengthCalibration ReadExistingCalibration();
        DeviceWavelengthCalibration Calibrate(DeviceWavelengthCalibration deviceCallibration, UserWavlengthCalibrationMeasurement userMeasurement);
        void WriteWavelengthCalibration(DeviceWavelengthCalibration newCalibration);
    }
}
