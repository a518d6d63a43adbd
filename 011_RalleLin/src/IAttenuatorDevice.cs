namespace RalleLin
{
    /// <summary>
    /// Describes the public accessible functions of a device with at least one integrated attenuator.
    /// </summary>
    public interface IAttenuatorDevice
    {
        /// <summary>
        /// Indicates whether the device has any attenuator.
        /// </summary>
        bool IsAttenuatorAvailable { get; }
    }

}
