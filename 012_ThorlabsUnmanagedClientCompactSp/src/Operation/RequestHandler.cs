using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Endpoint;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph.Operation;

/// <summary>
/// Top most, standalone case
/// </summary>
public class RequestHandler: IRequestHandler
{

    /// <summary>
    /// A null value reserves an ID while its handle is being built, so no two handles are created
    /// for the same device.
    /// </summary>
    private readonly ConcurrentDictionary<string, ISpectrometerHandle?> _discoveredDevices = new();
    private readonly StartupHelperCompactSpectrometer _startupHelperCct;
    private readonly ILogger? _logger;

    /// <summary>
    /// All handles, registered by driver
    /// </summary>
    public int[] RegisteredDevices => _discoveredDevices
        .Where(s=>s.Value!= null)
        .Select(d => d.Value?.Handle ?? 0)
        .ToArray();

    /// <summary>
    /// Handles start at 1 and are only ever incremented, so 0 never identifies a device.
    /// </summary>
    private int _nextId;

    /// <summary>
    /// ctor with DI
    /// </summary>
    /// <param name="startupHelper">Startup helper for device access</param>
    /// <param name="logger">Logger</param>
    public RequestHandler(StartupHelperCompactSpectrometer startupHelper, ILogger<RequestHandler> logger)
    {
        _startupHelperCct = startupHelper;
        _logger = logger;
    }

    /// <summary>
    /// ctor for testing purposes
    /// </summary>
    /// <param name="startupHelper">Startup helper for device access</param>
    /// <param name="logger">Logger</param>
    internal RequestHandler(StartupHelperCompactSpectrometer startupHelper, ILogger logger)
    {
        _startupHelperCct = startupHelper;
        _logger = logger;
    }

    /// <summary>
    /// Get spectrometer handle by its key
    /// </summary>
    /// <param name="key">Device handle key</param>
    /// <param name="handle">Found spectrometer handle</param>
    /// <returns>True if found</returns>
    public bool TryGetDeviceById(int key, out ISpectrometerHandle? handle)
    {
        // The search is linear over all devices; entries that are still reserved (null) never
        // match.
        handle = _discoveredDevices
            .Where(d => d.Value != null && (d.Value.Handle == key))
            .Select(d => d.Value)
            .FirstOrDefault();
        return handle != null;
    }

    /// <summary>
    /// Run device discovery mechanism
    /// </summary>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>Amount of discovered devices</returns>
    public async Task<int> GetKnownDevicesAmountAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Devices found in earlier runs are kept; the count below includes them.
            var devIds = await _startupHelperCct.GetKnownDevicesAsync(cancellationToken);
            foreach (var devId in devIds)
            {
                try
                {
                    var device = _startupHelperCct.GetCompactSpectrographById(devId);
                    // check device existence from its ID
                    if (string.IsNullOrEmpty(devId) || device == null)
                    {
                        _logger?.LogError("Cannot obtain Spectrometer reference: " + devId);
                        continue;
                    }

                    // add device through its unique ID
                    if (_discoveredDevices.TryAdd(devId, null))
                    {
                        // If the handle constructor throws, the null reservation is removed, so later
                        // discoveries can try that ID again.
                        try
                        {
                            var newHandle = new SpectrometerHandle(Interlocked.Increment(ref _nextId), device);
                            _discoveredDevices[devId] = newHandle;
                        }
                        catch
                        {
                            _discoveredDevices.TryRemove(devId, out _);
                            throw;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Cannot process discovered device ID '" + devId + "'");
                }
            }
            // On failure an HResult is returned, which is negative, so callers can tell it apart
            // from a count.
            return _discoveredDevices.Count();
        } catch (Exception ex)
        {
            _logger?.LogError(ex,
                "Cannot run device discovery");
            return ex.HResult;
        }
    }

    /// <summary>
    /// Instruct driver to allow virtual devices discovery
    /// </summary>
    public void EnableVirtualDevice()
    {
        _startupHelperCct.WithVirtual = true;
    }

    /// <summary>
    /// Disconnect ot connect back device
    /// </summary>
    /// <param name="key">Device key</param>
    /// <param name="connectBack">Connect device back otherwise disconnect</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>0 if success</returns>
    public async Task<int> SetSpectrometerDisconnectedStateAsync(int key, bool connectBack, CancellationToken cancellationToken)
    {
        var id = _discoveredDevices
            .Where(d => d.Value != null && (d.Value.Handle == key))
            .Select(d => d.Key)
            .FirstOrDefault();
        // -100 means no device is registered under this handle.
        if (id == null || string.IsNullOrEmpty(id)) return UnmanagedCallersService.InvalidDeviceHandleErrorCode;
        
        // -103 means the driver refused the state change.
        return await _startupHelperCct.SetSpectrometerDisconnectedByIdAsync(id, connectBack) ? UnmanagedCallersService.SuccessCode : UnmanagedCallersService.InvalidSpectrometerOperationErrorCode;
    }

    /// <summary>
    /// Register Ethernet IP address
    /// </summary>
    /// <param name="ipAddress">Address string</param>
    /// <returns>True if the discovery task started</returns>
    public bool RegisterEthernetIpAddress(string ipAddress)
    {
        return _startupHelperCct.RegisterEthernetIpAddress(ipAddress);
    }
}
