/*
 * Per-channel access to power calibration data and to the x-axis range of that calibration.
 */
using RalleLin;
using RalleLin.Devices;

namespace RalleLin
{
    public interface IPowerCalibratedChannel
    {
        CalibrationData GetPowerCalibration();
        XAxisRange PowerCalibraterRange { get; }
    }
}
