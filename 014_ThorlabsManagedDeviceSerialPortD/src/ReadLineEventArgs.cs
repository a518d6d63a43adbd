/*
 * Event data for one read reply: a binary form, a text reply, any error and whether the read was
 * cancelled; every property is freely settable.
 */
using System;

namespace Thorlabs.ManagedDevice.SerialPortDriver
{
    internal class ReadLineEventArgs : EventArgs
    {
        public byte[] Binary 
        {
            get;
            set;
        }

        public string Reply
        {
            get;
            set;
        }

        public Exception Error
        {
            get;
            set;
        }

        public bool Cancelled
        {
            get;
            set;
        }
    }
}
