/*
 * Event arguments carrying a numeric result code and a message that is never empty, falling back
 * to a fixed text when none is given.
 */
using System;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Config
{
    public class OperationResultNotify : EventArgs
    {
        public const string DefaultEmptyMessage = "No additional information available.";

        public int ResultCode { get; private set; }

        public string ResultMessage { get; private set; }

        /// <summary>
        /// A message-only notification gets code 101, while an exception-only one gets code 100.
        /// </summary>
        public OperationResultNotify(string message) : this(101, message) {}

        public OperationResultNotify(int result, string message)
        {
            ResultCode = result;
            if (String.IsNullOrEmpty(message))
            {
                message = DefaultEmptyMessage;
            }

            ResultMessage = message;
        }

        public OperationResultNotify(Exception ex) : this(100, ex) {}

        /// <summary>
        /// Takes the exception's message when there is one; a null exception or an empty message
        /// yields DefaultEmptyMessage.
        /// </summary>
        public OperationResultNotify(int result, Exception ex)
        {
            ResultCode = result;
            var message = DefaultEmptyMessage;
            if (ex != null && !string.IsNullOrEmpty(ex.Message))
            {
                message = ex.Message;
            }

            ResultMessage = message;
        }

        public override string ToString()
        {
            // Example: code 100 with message "Timeout" gives "Error 100 occurred: Timeout".
            return $"Error {ResultCode:D} occurred: {ResultMessage}";
        }
    }
}
