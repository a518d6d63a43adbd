namespace RalleLin
{
    /// <summary>
    /// A channel of a device that acquires interferograms.
    /// </summary>
    public interface IInterferogramAcquisitionChannel : IChannel, IInterferogramAcquiringChannel
    {
        /// <summary>
        /// The wavelength range of the channel's detector, as text for the user.
        /// </summary>
        string GetWavelengthRange();
    }
}
