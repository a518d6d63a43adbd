using SelteTia;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Holds the implementation of signal offset of an OSA30X-type spectrometer.
    /// </summary>
    internal class OSA30XSignalOffset : ChannelSignalOffset
    {
        /// <summary>
        /// Indirect interface to the instrument, used to communicate with it independently of its type.
        /// </summary>
        private IChannelInterface _channelInterface;

        /// <summary>
        /// Constructor method, initializes a signal offset object through a reference to a channel
        /// interface.
        /// </summary>
        /// <param name="channelInterface">The interface to communicate with the device</param>
        public OSA30XSignalOffset(IChannelInterface channelInterface)
        {
            // Every member reads through this interface, so a null is rejected at construction.
            if (channelInterface == null)
            {
                throw new System.ArgumentNullException("channelInterface",
                    "Cannot create a Device gain object from a null device interface.");
            }

            _channelInterface = channelInterface;
        }

        /// <summary>
        /// Implements the value of the signal offset value for an OSA30X-type instrument.
        /// </summary>
        public int CurrentSignalOffset
        {
            // No value is cached here; reads and writes go straight to the channel's acquisition
            // settings.
            get { return _channelInterface.AcquisitionSettings.CurrentSignalOffset; }
            set { _channelInterface.AcquisitionSettings.CurrentSignalOffset = value; }
        }

        /// <summary>
        /// Indicates if the DC value is up to date in these settings.
        /// </summary>
        public bool DCSignalIsUpToDate
        {
            // CurrentDCSignal should be read only when this is true.
            get { return _channelInterface.AcquisitionSettings.DCSignalIsUpToDate; }
        }

        /// <summary>
        /// Reports the DC value in dark, after a signal offset was applied.
        /// </summary>
        public double CurrentDCSignal
        {
            get { return _channelInterface.AcquisitionSettings.CurrentDCSignal; }
        }
    }
}
