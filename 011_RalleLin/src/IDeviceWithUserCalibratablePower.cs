using RalleLin.Devices;

namespace RalleLin
{
    /// <summary>
    /// Must be implemented by any device that provides power calibration of its readouts.
    /// </summary>
    public interface IDeviceWithUserCalibratablePower: IAcquisitionDevice
    {
        /// <summary>
        /// Returns whether reading the power calibration coefficients succeeded.
        /// </summary>
        bool ReadPowerCalibrationCoefficients();
    }
}
