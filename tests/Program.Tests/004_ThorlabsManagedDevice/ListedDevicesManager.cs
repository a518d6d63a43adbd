/*
 * Stands in for a device manager in the tests. KnownDevices yields the listed ids as given, while
 * GetDeviceById resolves only ids that match the DeviceId of a passed device, so an id can be
 * listed and still resolve to null. The configuration, disconnection and upload calls do nothing
 * and answer false or null. The timer ticks are empty and the events drop their handlers, so the
 * only state is the id list and the lookup built once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.Helpers;

namespace Program.Tests.ManagedDeviceTests
{
    /// <summary>
    /// Device manager that lists the given ids in order and resolves only those with a device, as a
    /// manager does whose device went away between listing and lookup.
    /// </summary>
    internal sealed class ListedDevicesManager : IConnectDevices
    {
        private readonly string[] _listed;
        private readonly Dictionary<string, IManagedDevice> _devices;

        public ListedDevicesManager(string name, string[] listed, params IManagedDevice[] devices)
        {
            Name = name;
            _listed = listed;
            // Keyed by each device's DeviceId, so two devices with the same id make ToDictionary
            // throw. With no devices passed the lookup is empty and every listed id resolves to
            // null.
            _devices = devices.ToDictionary(device => device.DeviceId);
        }

        public string Name { get; }
        public string Description => "Listed devices";
        public bool WithVirtual { get; set; }
        public bool WithMock { get; set; }
        /// <summary>
        /// Returns the constructor's array itself, so ids without a device stay in the list and
        /// keep their order.
        /// </summary>
        public IEnumerable<string> KnownDevices => _listed;

        public IDeviceConnectionConfig GetDeviceConfigById(string deviceId) => null;
        public Task<bool> SetDeviceDisconnectedByIdAsync(string deviceId, bool connectBack = false) => Task.FromResult(false);
        public IManagedDevice GetDeviceById(string deviceId) => _devices.TryGetValue(deviceId, out var device) ? device : null;
        public IDeviceHierarchy<string> GetDeviceHierarchyById(string deviceId) => new DeviceIdHierarchy(this, deviceId);
        public Task<bool> UploadConfigurationAsync(string configUri, CancellationToken cancellationToken) => Task.FromResult(false);
        public Task<bool> SerializeConfigurationAsync(string configUri, CancellationToken cancellationToken) => Task.FromResult(false);
        public void TickTimerScanResources() { }
        public Task TickTimerConnectResourcesAsync() => Task.CompletedTask;

        /// <summary>
        /// Handlers are neither stored nor raised, so subscribers never hear from this manager.
        /// </summary>
        public event EventHandler<string> DeviceAttached { add { } remove { } }
        public event EventHandler<string> DeviceDetached { add { } remove { } }
        public event EventHandler<string> DeviceOpen { add { } remove { } }
        public event EventHandler<string> DeviceClosed { add { } remove { } }
        public event EventHandler<DeviceConnectionStatusEventArgs> DeviceChanged { add { } remove { } }

        public void Dispose() { }
    }
}
