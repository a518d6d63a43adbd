/*
 * Event payload that pairs a device id with its connection config; the constructor stores both as
 * given, without null checks.
 */
namespace Thorlabs.ManagedDevice.Connect
{
	using System;

	public class DeviceConnectionStatusEventArgs : EventArgs
	{
		public string Id { get; }

		public IDeviceConnectionConfig Config { get; }

		public DeviceConnectionStatusEventArgs(string id, IDeviceConnectionConfig deviceStatus)
		{
			Id = id;
			Config = deviceStatus;
		}
    }
}
