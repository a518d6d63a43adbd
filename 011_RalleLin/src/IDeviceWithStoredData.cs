/*
 * Declares clearing of collected data, either for the whole device or for one channel index.
 */
using RalleLin.TraceMath;
using SelteTia;
using RalleLin.Devices;

namespace RalleLin
{
    public interface IDeviceWithStoredData
    {
        void ClearCollectedData();
        void ClearCollectedData(ushort channelIndex);
    }
}
