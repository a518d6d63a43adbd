namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

/// <summary>
/// Storage spaces for calibration parameters: factory defaults, custom, or local to the host.
/// </summary>
public enum ParamSpace
{
    Factory,
    Custom,
    Local,
}
