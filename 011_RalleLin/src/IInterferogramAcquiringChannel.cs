/*
 * Exposes the most recent interferogram of a channel, typed as a generic ISpectrum.
 */
namespace RalleLin
{
    public interface IInterferogramAcquiringChannel
    {
        ISpectrum LastInterferogram { get; }
    }
}
