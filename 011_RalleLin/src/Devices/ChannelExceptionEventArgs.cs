namespace RalleLin.Devices
{
    using System;

    /// <summary>
    /// Error event for one channel. ErrorMessage is never null after construction.
    /// </summary>
    public class ChannelExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="ChannelExceptionEventArgs"/> class
        /// when the device has not been removed.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="errorMessage"></param>
        /// <param name="errorCode"></param>
        public ChannelExceptionEventArgs(IChannel channel, string errorMessage, int errorCode)
        {
            this.Channel = channel;
            SetErrorMessage(errorMessage);
            // This constructor always reports the channel as still present.
            this.ChannelRemoved = false;
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ChannelExceptionEventArgs"/> class
        /// when the device has been removed.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="deviceRemoved"></param>
        /// <param name="errorMessage"></param>
        /// <param name="errorCode"></param>
        public ChannelExceptionEventArgs(IChannel channel, bool deviceRemoved, string errorMessage, int errorCode)
        {
            this.Channel = channel;
            SetErrorMessage(errorMessage);
            this.ChannelRemoved = deviceRemoved;
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// The device to which this exception refers.
        /// </summary>
        public IChannel Channel { get; set; }

        /// <summary>
        /// The error message.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// The error code.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Indicates whether the device has been removed.
        /// </summary>
        public bool ChannelRemoved { get; set; }

        private void SetErrorMessage(string value)
        {
            if (value == null)
            {
                this.ErrorMessage = string.Empty;
            }
            else
            {
                this.ErrorMessage = value;
            }
        }
    }
}
