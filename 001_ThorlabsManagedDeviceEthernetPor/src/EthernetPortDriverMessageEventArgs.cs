/*
 * Event argument types that carry the outcome of open, close and line-read operations: the result
 * or reply data, an error, and a cancellation flag.
 */
using System;

namespace Thorlabs.ManagedDevice.EthernetPortDriver
{
	internal class OpenCloseEventArgs : EventArgs
	{
		public bool Result;
		public EthernetPortDriverException Error;
		public bool Cancelled;
	}
	internal class ReadLineEventArgs : EventArgs
	{
		public byte[] Binary { get; set; }
		public string Reply { get; set; }
		public Exception Error { get; set; }
		public bool Cancelled { get; set; }
	}
}
