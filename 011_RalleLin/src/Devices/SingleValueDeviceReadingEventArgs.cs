using System;

namespace RalleLin.Devices {

    /// <summary>
    /// Represents the event arguments that are passed with the 'new data is available' event.
    /// </summary>
    public class SingleValueDeviceReadingEventArgs : EventArgs {

        /// <summary>
        /// Both references are stored as given; neither is checked for null.
        /// </summary>
        public SingleValueDeviceReadingEventArgs(ISingleValueDevice device,ISingleValueDeviceReading reading) {
            _device = device;
            _reading = reading;
        }

        public ISingleValueDevice Device { get { return _device; } }
        public ISingleValueDeviceReading ValueRead { get { return _reading; } }

        private ISingleValueDevice _device;
        private ISingleValueDeviceReading _reading;        
    }
}
