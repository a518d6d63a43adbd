/*
 * Counterpart of IGainSwitchableChannel at device level, with the gain-change event, automatic
 * gain status and current gain on the device itself.
 */
using RalleLin;
using RalleLin.Devices;
using System;

namespace RalleLin
{
    public interface ISingleChannelGainSwitchableDevice: IGainSwitchableDevice, ISpectrumDevice, IDevice
    {
        event EventHandler OnChangeGainLevel;

        AutomaticGainStatus AutoGainStatus { get; }

        ChannelGain Gain { get; }
    }
}
