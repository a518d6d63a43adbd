/*
 * Extends raw interferogram acquisition with an array of channels that each read out raw data.
 */
using RalleLin.Plugins;
namespace RalleLin
{
    public interface IMultipleChannelRawInterferogramAcquiringDevice: IRawInterferogramAcquiringDevice
    {
        IRawInterferogramAcquiringChannel[] Channels { get; }
    }
}
