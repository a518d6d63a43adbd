/*
 * Channel that describes a spectral range and also keeps its last acquired spectrum.
 */
namespace RalleLin
{
    public interface ISpectrumAcquiringChannel: ISpectrumChannel, IChannel
    {
        ISpectrum LastSpectrum { get; }
    }
}
