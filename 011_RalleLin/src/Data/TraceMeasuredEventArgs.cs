using System;
using RalleLin.Data;


namespace RalleLin.Data
{
    /// <summary>
    /// This data structure is used to pass information to event receipients,
    /// when a trace has been measured by a device.
    /// </summary>
    public class TraceMeasuredEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// This property specifies the device via the device driver
        /// that recorded the measurement.
        /// </summary>
        public ISpectrumDevice Device { get; private set; }

        /// <summary>
        /// Index of the device channel that produced the measurement.
        /// </summary>
        public ushort ChannelIndex { get; private set; }

        /// <summary>
        /// This property specifies the type of view (spectrum, interferogram, power)
        /// in which the measurement has been done.
        /// </summary>
        public DisplayView View { get; private set; }

        #endregion Properties

        /// <summary>
        /// Carries the device, channel and view of one finished measurement to event handlers.
        /// </summary>
        public TraceMeasuredEventArgs(ISpectrumDevice measuringDevice, ushort channelIndex, DisplayView view)
        {
            Device = measuringDevice;
            View = view;
            ChannelIndex = channelIndex;
        }
    }
}
