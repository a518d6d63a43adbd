/*
 * Pulsed measuring device: a multichannel spectrum acquisition device with selectable sensitivity
 * that also exposes a synchronous spectrum collector.
 */
namespace RalleLin.Devices
{
    public interface IPulsedMeasuringDevice : ISensitivitySelectableDevice, IMultipleChannelSpectrumDevice, IMultipleChannelDevice, ISpectrumDevice, IDevice, IAcquisitionDevice
    {
        ISynchronousSpectrumCollection SynchronousSpectrumCollector { get; }
    }
}
