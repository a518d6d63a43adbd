namespace RalleLin
{
    /// <summary>
    /// Attenuator control for a channel. Check IsAttenuatorAvailable before setting the other two
    /// properties.
    /// </summary>
    public interface IChannelWithAttenuator
    {
        /// Checks whether the channel supports attenuator.
        bool IsAttenuatorAvailable { get; }

        /// Gets or sets whether the attenuator in the channel is on.
        bool IsAttenuatorOn { get; set; }

        /// Gets or sets whether the attenuator in the channel is set to auto.
        /// If in auto mode then the attenuator is automatically set on and off 
        /// depending on the signal level.
        bool IsAttenuatorAutomatic { get; set; }
    }
}
