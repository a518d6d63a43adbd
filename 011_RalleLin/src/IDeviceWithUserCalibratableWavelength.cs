namespace RalleLin
{
    /// <summary>
    /// A device whose reference wavelength the user can calibrate.
    /// </summary>
    public interface IDeviceWithUserCalibratableWavelength : Devices.IAcquisitionDevice
    {
    }
}
