/*
 * Read-only connection state of one device: identity strings, attach, open, disconnect, virtual
 * and mock flags, and two timestamps; ConnectDevicesHelpers reads IsDisconnected to leave devices
 * out of the connected roots.
 */
using System;

namespace Thorlabs.ManagedDevice.Connect
{
	public interface IDeviceConnectionConfig
	{
		string DeviceId { get; }

		string VendorId { get; }

		string DeviceType { get; }

		bool IsAttached { get; }

		bool IsOpen { get; }

        bool IsDisconnected { get; }

        bool IsVirtual { get; }

        bool IsMock { get; }

        DateTime OfflineTimestamp { get; }

		DateTime HandshakingTimestamp { get; }
    }
}
