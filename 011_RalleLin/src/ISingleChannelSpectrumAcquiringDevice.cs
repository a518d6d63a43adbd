/*
 * Exposes the last acquired spectrum of a single-channel spectrum-acquiring device.
 */
namespace RalleLin
{
    public interface ISingleChannelSpectrumAcquiringDevice: ISpectrumAcquiringDevice
    {
        ISpectrum LastSpectrum { get; }
    }
}
