namespace RalleLin
{
    /// <summary>
    /// Describes the public accessible functions of a device with one integrated attenuator.
    /// </summary>
    public interface IAttenuatorSingleChannelDevice : IAttenuatorDevice
    {
        /// <summary>
        /// Whether the attenuator is switched on.
        /// </summary>
        bool IsAttenuatorOn { get; set; }
         /// <summary>
         /// Whether the attenuator is switched automatically.
         /// </summary>
         bool IsAttenuatorAutomatic { get; set; }
    }

}
