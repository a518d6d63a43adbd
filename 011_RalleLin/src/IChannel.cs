using System;

namespace RalleLin
{
    /// <summary>
    /// Common channel identity shared by all channel kinds. ChannelIndex distinguishes the channels
    /// of one multi-channel device.
    /// </summary>
    public interface IChannel
    {
        // Gets the time of the last device calibration of the channel sensor unit
        DateTime GetCalibrationDate();

        /// <summary>
        /// True for the channel that serves as the device's reference rather than a measuring
        /// channel.
        /// </summary>
        bool IsReferenceChannel();

        string GetSerial();

        ushort ChannelIndex { get; }
    }
}
