namespace RalleLin
{
    /// <summary>
    /// Marks a device whose motor the user can calibrate.
    /// </summary>
    public interface IDeviceWithUserCalibratableMotor
    {
    }
}
