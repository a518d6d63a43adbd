using System;

namespace RalleLin
{
    /// <summary>
    /// The additional information passed in an Message event.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="message">The message to pass.</param>
        public MessageEventArgs(string message)
        {
            // The message may be null or empty; nothing here checks it, and the setter stays
            // public, so handlers may replace it.
            Message = message;
        }

        /// <summary>
        /// A message passed with the event.
        /// </summary>
        public string Message { get; set; }
    }
}
