/*
 * Returns the wavelength calibration data of a device.
 */
using RalleLin;
using RalleLin.Devices;

namespace RalleLin
{
    public interface IWavelengthCalibratedDevice
    {
        CalibrationData GetWavelengthCalibration();
    }
}
