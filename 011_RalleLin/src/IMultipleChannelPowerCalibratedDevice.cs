/*
 * Exposes the power-calibrated channels of a device as an array.
 */
namespace RalleLin
{
    public interface IMultipleChannelPowerCalibratedDevice
    {
        IPowerCalibratedChannel[] PowerCalibratedChannels { get; }
    }
}
