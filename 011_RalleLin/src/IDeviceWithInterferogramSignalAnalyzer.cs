/*
 * Combines the spectrum, base and auto power-down device contracts and exposes channels that carry
 * interferogram signal analysis.
 */
namespace RalleLin
{
    public interface IDeviceWithInterferogramSignalAnalyzer: ISpectrumDevice, IDevice, IAutoPowerDownDevice
    {
        IChannelWithInterferogramSignalAnalyzer[] InterferogramSignalAnalyzerChannels { get; }
    }
}
