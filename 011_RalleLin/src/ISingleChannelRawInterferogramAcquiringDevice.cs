/*
 * Raw acquisition device that holds its last oscilloscope sampling, raw interferogram and raw
 * spectrum directly, without channel objects.
 */
namespace RalleLin
{
    public interface ISingleChannelRawInterferogramAcquiringDevice: IRawInterferogramAcquiringDevice
    {
        ISpectrum LastOscilloscopeSampling { get; }
        ISpectrum LastRawInterferogram { get; }
        ISpectrum LastRawSpectrum { get; }
    }
}
