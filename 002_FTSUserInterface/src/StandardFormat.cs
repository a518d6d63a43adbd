/*
 * Formats device display names as the model followed by the serial in parentheses, adding a colon
 * and a channel identifier when a spectrum device has more than one channel.
 */
using RalleLin;

namespace FTSUserInterface
{
  public static class StandardFormat
  {
    public static string DeviceName(IDevice device)
    {
      return device.GetDeviceModel() + "(" + device.GetSerial() + ")";
    }

    public static string DeviceName(IDevice device, ushort channelIndex)
    {
      var channelNameSuffix = (device as ISpectrumDevice).NumberOfChannels > 1 ? ":" + (device as ISpectrumDevice).GetChannelIdentifier(channelIndex) : string.Empty;
      return device.GetDeviceModel() + "(" + device.GetSerial() + channelNameSuffix + ")";
    }
  }
}
