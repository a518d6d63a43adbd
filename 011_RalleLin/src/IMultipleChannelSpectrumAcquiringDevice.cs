/*
 * Spectrum-acquiring device that exposes its acquiring channels together with the last stitched
 * spectrum.
 */
using RalleLin.Plugins;

namespace RalleLin
{
    public interface IMultipleChannelSpectrumAcquiringDevice: ISpectrumAcquiringDevice
    {
        ISpectrumAcquiringChannel[] SpectrumAcquiringChannels { get; }

        ISpectrum LastStitchedSpectrum { get; }
    }
}
