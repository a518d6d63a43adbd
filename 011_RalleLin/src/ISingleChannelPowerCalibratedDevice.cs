/*
 * Device-level power calibration data and range, mirroring IPowerCalibratedChannel for a single
 * channel.
 */
using RalleLin;
using RalleLin.Devices;

namespace RalleLin
{
    public interface ISingleChannelPowerCalibratedDevice
    {
        CalibrationData GetPowerCalibration();
        XAxisRange PowerCalibraterRange { get; }
    }
}
