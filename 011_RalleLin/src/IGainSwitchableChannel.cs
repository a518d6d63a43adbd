/*
 * Extends IChannel with gain state: a gain-change event, automatic gain status, the current gain,
 * and the gain level and index of the last measurement.
 */
using RalleLin;
using RalleLin.Devices;
using System;

namespace RalleLin
{
    public interface IGainSwitchableChannel: IChannel
    {
        event EventHandler OnChangeGainLevel;

        AutomaticGainStatus AutoGainStatus { get; }

        ChannelGain Gain { get; }

        double LastMeasurementGainLevel { get; }
        double LastMeasurementGainIndex { get; }

        IChannelStatusOSA Status { get; }
    }
}
