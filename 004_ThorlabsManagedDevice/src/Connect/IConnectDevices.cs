/*
 * Contract for a device manager that tracks known device ids and exposes each device's connection
 * config, managed object and component hierarchy. It also loads or saves configuration at a URI
 * and raises attach, detach, open, close and change events, while scanning and connecting are
 * driven from outside through the two tick methods.
 */
namespace Thorlabs.ManagedDevice.Connect
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
    using System.Threading.Tasks;

	public interface IConnectDevices : IDisposable
	{
		string Name { get; }

		string Description { get; }

		// Option: use Virtual Devices (like Virtual Peripherals instead of real ones)
		bool WithVirtual { get; set; }

		// Option: use Mock Devices instead of real ones
		bool WithMock { get; set; }

		IEnumerable<string> KnownDevices { get; }

		IDeviceConnectionConfig GetDeviceConfigById(string deviceId);

        Task<bool> SetDeviceDisconnectedByIdAsync(string deviceId, bool connectBack = false);

        IManagedDevice GetDeviceById(string deviceId);

        /// <summary>
        /// ConnectDevicesHelpers walks these id trees and matches each component to the wrapper of
        /// the same id under the same manager to build IManagedDevice trees.
        /// </summary>
        IDeviceHierarchy<string> GetDeviceHierarchyById(string deviceId);

        Task<bool> UploadConfigurationAsync(string configUri, CancellationToken cancellationToken);

        Task<bool> SerializeConfigurationAsync(string configUri, CancellationToken cancellationToken);

        void TickTimerScanResources();

        Task TickTimerConnectResourcesAsync();

        event EventHandler<string> DeviceAttached;

		event EventHandler<string> DeviceDetached;

		event EventHandler<string> DeviceOpen;

		event EventHandler<string> DeviceClosed;

		event EventHandler<DeviceConnectionStatusEventArgs> DeviceChanged;
	}
}
