namespace RalleLin.Devices
{
    using System;
    using System.Collections.Generic;
    using SelteTia;

    /// <summary>
    /// Device-level error event. ErrorMessages is never null after construction, and the caller's
    /// list is stored without copying.
    /// </summary>
    public class DeviceExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="DeviceExceptionEventArgs"/> class
        /// when the device has not been removed.
        /// </summary>
        public DeviceExceptionEventArgs(IDevice device, List<ErrorMessage> errorMessages)
        {
            this.Device = device;
            SetErrorMessages(errorMessages);
            // This overload always reports the device as present.
            DeviceRemoved = false;
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="DeviceExceptionEventArgs"/> class
        /// when the device has been or will be removed.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="deviceRemoved"></param>
        /// <param name="errorMessages"></param>
        public DeviceExceptionEventArgs(IDevice device, bool deviceRemoved, List<ErrorMessage> errorMessages)
        {
            this.Device = device;
            SetErrorMessages(errorMessages);
            this.DeviceRemoved = deviceRemoved;
        }

        /// <summary>
        /// The device to which this exception refers.
        /// </summary>
        public IDevice Device { get; set; }

        /// <summary>
        /// A combination of the individual error messages from the device.
        /// </summary>
        public List<ErrorMessage> ErrorMessages { get; set; }

        /// <summary>
        /// Indicates whether the device has been removed.
        /// </summary>
        public bool DeviceRemoved { get; set; }

        private void SetErrorMessages(List<ErrorMessage> value)
        {
            if (value == null)
            {
                ErrorMessages = new List<ErrorMessage>();
            }
            else
            {
                ErrorMessages = value;
            }
        }
    }
}
