/*
 * Carries one reading from a single-value device to event handlers, together with the device and
 * channel that produced it. All three values are fixed at construction and read-only afterwards.
 */
using System;

using RalleLin.Devices;

namespace RalleLin.Data
{
  public class SingleValueMeasuredEventArgs : EventArgs
  {
    public SingleValueMeasuredEventArgs( ISingleValueDevice device, ushort channelIndex, ISingleValueDeviceReading reading )
    {
      _device = device;
      _channelIndex = channelIndex;
      _value = reading;
    }

    public ISingleValueDevice Device
    {
      get { return _device; }
    }

    public ushort ChannelIndex
    {
      get { return _channelIndex; }
    }

    public ISingleValueDeviceReading Reading
    {
      get { return _value; }
    }

    private ISingleValueDevice _device;
    private ushort _channelIndex;
    private ISingleValueDeviceReading _value;
  }
}
