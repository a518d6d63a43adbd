/*
 * Reports how an open or close ended: its result, an error, or cancellation.
 */
using System;

namespace Thorlabs.ManagedDevice.SerialPortDriver
{
    internal class OpenCloseEventArgs : EventArgs
    {
        public bool Result;
        public SerialPortDriverTracedException Error;
        public bool Cancelled;
    }
}
