using RalleLin;
using RalleLin.Devices;

namespace RalleLin
{
    public interface IMultipleChannelInterferogramAcquiringDevice: IInterferogramAcquiringDevice, ISpectrumDevice, IDevice
    {
        // Properties is accessible only if IsMultichannel() returns true and null otherwise
        IInterferogramAcquisitionChannel[] InterferogramAcquisitionChannels { get; }
    }
}
