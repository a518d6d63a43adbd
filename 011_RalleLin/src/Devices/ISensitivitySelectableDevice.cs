namespace RalleLin.Devices
{
    /// <summary>
    /// IMultipleChannel Spectrum Device whose sensitivity is selectable through software
    /// </summary>
    public interface ISensitivitySelectableDevice
    {
        /// <summary>
        /// Only a read access; the mode object itself handles selecting values.
        /// </summary>
        DiscreteSelectableDeviceMode SensitivityMode { get; }
    }
}
