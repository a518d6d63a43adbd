/*
 * Contract for one disposable device: its id, open and offline state with timestamps, sync and
 * async open and close taking string arguments, and switching of the online mode.
 */
namespace Thorlabs.ManagedDevice
{
	using System;
	using System.Threading.Tasks;

	public interface IManagedDevice : IDisposable
	{
		string DeviceId { get; }

		bool IsOpen { get; }

		bool IsOffline { get; }

		DateTime OfflineTimestamp { get; }

		DateTime HandshakingTimestamp { get; }

		bool Open(string[] args);

		Task<bool> OpenAsync(string[] args);

		bool Close();

        Task<bool> CloseAsync();

        Task<bool> ControlOnlineModeAsync(bool offlineMode);
    }
}
