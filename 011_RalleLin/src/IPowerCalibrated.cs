/*
 * Reports whether power calibration is present and returns the PowerCalibration object.
 */
namespace RalleLin
{
    public interface IPowerCalibrated
    {
        bool IsPowerCalibrated { get; }
        PowerCalibration GetPowerCalibration();
    }
}
