/*
 * Names the device, by name, serial and channel index, that an operation reads data from.
 */
namespace RalleLin.TraceMath
{
    public interface IOperationWithDataFromDevice
    {
        string Name { get; }
        string Serial { get; }
        ushort ChannelIndex { get; }
    }
}
