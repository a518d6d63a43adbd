using System;

namespace RalleLin
{
    /// <summary>
    /// Inherits System.EventArgs
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class NewMeasurementEventArgs : EventArgs
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="device">The device</param>
        /// <param name="channelIndex">Index of the channel.</param>
        public NewMeasurementEventArgs(ISpectrumDevice device, UInt16 channelIndex)
        {
            // The device is held by reference, so handlers read its current state rather than a
            // snapshot from when the event was raised.
            Device = device;
            // ChannelIndex is unsigned 16-bit, so it never is negative and its range is 0 to
            // 65535.
            ChannelIndex = channelIndex;
        }

        /// <summary>
        /// Gets the device channel.
        /// </summary>
        /// <value>
        /// The index of the channel.
        /// </value>
        public UInt16 ChannelIndex { get; private set; }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>
        /// The device
        /// </value>
        public ISpectrumDevice Device { get; private set; }
    }
}
