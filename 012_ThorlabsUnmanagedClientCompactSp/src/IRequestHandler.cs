/*
 * The contract the native entry points use to reach devices: the discovered device count, the list
 * of registered handles, lookup by integer key, enabling a virtual device, disconnecting or
 * reconnecting, and registering an Ethernet address.
 */
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Operation;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph;

///<summary>
/// Request OS-API HOST to Driver adapter
/// caches all devices
///</summary>
public interface IRequestHandler
{
    int[] RegisteredDevices { get; }
    void EnableVirtualDevice();
    bool TryGetDeviceById(int key, out ISpectrometerHandle? handle);

    Task<int> GetKnownDevicesAmountAsync(CancellationToken cancellationToken = default);
    Task<int> SetSpectrometerDisconnectedStateAsync(int key, bool connectBack, CancellationToken cancellationToken = default);

    bool RegisterEthernetIpAddress(string ipAddress);
}
