namespace RalleLin
{
    public interface IMultipleChannelGainSwitchableDevice: IGainSwitchableDevice, ISpectrumDevice, IDevice
    {
        // Properties must refer to valid instance if and only if IsMultichannel() returns true and null otherwise
        IGainSwitchableChannel[] GainSwitchableChannels { get; }
    }
}
