/*
 * Tracks compact spectrographs that hang off Jeti boards and drives their lifecycle from two timer
 * ticks. TickTimerScanResources reads the board manager's known devices into _hierarchy, which
 * maps a spectrograph id to its parent board id. It then reconciles _knownIds against that map,
 * creating configs, registering drivers in the static FactoryCompactSpectrographDriver and raising
 * attach, detach and change events. TickTimerConnectResourcesAsync opens attached devices and
 * tracks their online or offline state through handshake and offline timestamps, raising open,
 * closed and change events on each transition. SetDeviceDisconnectedByIdAsync lets a caller take a
 * device offline or allow it back, and Dispose unregisters the drivers.
 */
using System.Collections.Concurrent;

using Microsoft.Extensions.Logging;

using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.Helpers;
using Thorlabs.ManagedDevice.JetiBoardDriver.Connect;
using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Connect;

public sealed class DmCompactSpectrograph : IDmCompactSpectrograph
{
    #region Fields

    /// <summary>
    /// Hierarchy key for the virtual spectrograph. It is added while WithVirtual is set and removed
    /// otherwise. Device_AddedOrReplaced compares ids with it to mark a config virtual, which makes
    /// the factory build a CctVirtual.
    /// </summary>
    internal const string VirtualDeviceDefaultID = "CCT10-VIRTUAL";

    private const string MockDeviceDefaultID = "CCT10-MOCK";

    /// <summary>
    /// known devices
    /// </summary>
    private readonly ConcurrentDictionary<string, ConfigCompactSpectrographDriver> _knownIds = new();

    /// <summary>
    ///  key is the device id, and its value is its parent resource id for device hierarchy 
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _hierarchy = new();
    private readonly IDmJetiBoard _resourceManager;
    private readonly SupportedMode _operationMode;
    private readonly ILogger? _logger;

    internal string VirtualDeviceID { get; set; } = string.Empty;

    internal string MockDeviceID { get; set; } = string.Empty;

    #endregion

    #region Construction

    public DmCompactSpectrograph(IDmJetiBoard resourceManager, ILogger? logger)
    {
        // A board manager is required because scanning reads its device list and board-backed
        // drivers are built from the board drivers it returns.
        _resourceManager =
            resourceManager ?? throw new CompactSpectrographDriverException("Cannot instantiate connection Manager for Compact Spectrographs without resource Connection Manager of related Jeti Boards");
        _logger = logger;
        Name = GetType().GetInterfaceName();
    }

    #endregion

    /// <summary>
    /// library configuration
    /// </summary>
    public IEnumerable<string> KnownDevices => _knownIds.Keys;

    #region ConnectDevices

    public IDeviceConnectionConfig? GetDeviceConfigById(string deviceId) => GetCompactSpectrographConfigById(deviceId);

    public ICompactSpectrographConnectionConfig? GetCompactSpectrographConfigById(string deviceId) => _knownIds.ContainsKey(deviceId) ? _knownIds[deviceId] : null;

    public IManagedDevice? GetDeviceById(string deviceId) => GetCompactSpectrographDriverById(deviceId);

    /// <summary>
    /// Drivers live in the static factory, not in _knownIds. An id can therefore have a config here
    /// but a null driver, for example when driver instantiation threw.
    /// </summary>
    public ICompactSpectrographDriver? GetCompactSpectrographDriverById(string deviceId) => FactoryCompactSpectrographDriver.GetDeviceById(deviceId);

    /// <summary>
    /// Builds a new hierarchy on every call for a known id. When _hierarchy records a non-empty
    /// parent board id, that board's hierarchy from the resource manager is registered as a
    /// component. Unknown or empty ids give null, and the virtual device, whose parent is empty,
    /// gets no component.
    /// </summary>
    public IDeviceHierarchy<string>? GetDeviceHierarchyById(string deviceId)
    {
        if (!string.IsNullOrEmpty(deviceId) && _knownIds.ContainsKey(deviceId))
        {
            DeviceIdHierarchy result = new DeviceIdHierarchy(this, deviceId);
            if (_hierarchy.TryGetValue(deviceId, out var parentId) && !string.IsNullOrEmpty(parentId))
            {
                var parent = _resourceManager.GetDeviceHierarchyById(parentId);
                result.RegisterComponent(parent);
            }

            return result;
        }

        return null;
    }

    public bool DeviceIsAttached(string deviceId)
    {
        var result = false;

        if (_knownIds.ContainsKey(deviceId))
            result = _knownIds[deviceId].IsAttached;

        return result;
    }

    public bool DeviceIsOpen(string deviceId)
    {
        var result = false;

        if (_knownIds.ContainsKey(deviceId))
        {
            var config = _knownIds[deviceId];
            // An open flag on a detached device still reports closed.
            result = config.IsAttached && config.IsOpen;
        }

        return result;
    }

    public event EventHandler<string>? DeviceAttached;

    private void InvokeDeviceAttached(string deviceId) => DeviceAttached?.Invoke(this, deviceId);

    public event EventHandler<string>? DeviceDetached;

    private void InvokeDeviceDetached(string deviceId) => DeviceDetached?.Invoke(this, deviceId);

    public event EventHandler<string>? DeviceOpen;

    private void InvokeDeviceOpen(string deviceId) => DeviceOpen?.Invoke(this, deviceId);

    public event EventHandler<string>? DeviceClosed;

    private void InvokeDeviceClosed(string deviceId) => DeviceClosed?.Invoke(this, deviceId);

    public event EventHandler<DeviceConnectionStatusEventArgs>? DeviceChanged;

    private void InvokeDeviceChanged(DeviceConnectionStatusEventArgs e) => DeviceChanged?.Invoke(this, e);

    /// <summary>
    /// Maps the attach state to the matching event. It is used after a config was added or
    /// re-attached.
    /// </summary>
    private void Device_InvokeAttachedOrDetached(string deviceID, bool isAttached)
    {
        if (isAttached)
            InvokeDeviceAttached(deviceID);
        else
            InvokeDeviceDetached(deviceID);
    }

    public string Name { get; private set; }

    public string Description => ToString() ?? "no description";

    public bool WithVirtual { get; set; }

    public bool WithMock { get; set; }

    public IDmJetiBoard ResourceManager => _resourceManager;

    #endregion

    public override string ToString() => "Device Manager for Compact Spectrometers in " + _operationMode + " mode";

    public Task<bool> UploadConfigurationAsync(string configUri, CancellationToken cancellationToken) => Task.FromResult(false);

    public Task<bool> SerializeConfigurationAsync(string configUri, CancellationToken cancellationToken) => Task.FromResult(false);

    /// <summary>
    /// The refresh must run first so that ids found in this tick get a config and a driver in the
    /// same call.
    /// </summary>
    public void TickTimerScanResources()
    {
        RefreshDevicesList();

        UpdateAttachedDevices();
    }

    /// <summary>
    /// Adds newly seen board-backed spectrographs and the virtual one to _hierarchy, and returns
    /// true if any entry was added or removed. Only the virtual entry is ever removed here.
    /// Exceptions are logged as warnings and keep the entries added so far.
    /// </summary>
    private bool RefreshDevicesList()
    {
        var result = false;

        try
        {
            var resourceDevices = _resourceManager.KnownDevices;

            if (resourceDevices?.Any() ?? false)
                foreach (var resourceDeviceId in resourceDevices)
                {
                    var config = _resourceManager.GetDeviceConfigById(resourceDeviceId);
                    // A board qualifies only when its config has both ids, is attached and is not
                    // marked disconnected. Its VendorId becomes the spectrograph key and its
                    // DeviceId the parent, so VendorId "S1" on board "B1" gives _hierarchy["S1"] =
                    // "B1". TryAdd keeps the first parent seen for a key and returns false for
                    // repeats.
                    if (config != null
                        && !string.IsNullOrEmpty(config.DeviceId)
                        && !string.IsNullOrEmpty(config.VendorId)
                        && config.IsAttached
                        && !config.IsDisconnected)
                        result |= _hierarchy.TryAdd(config.VendorId, config.DeviceId);
                }

            // A change to WithVirtual takes effect on the next scan tick, when
            // UpdateAttachedDevices then adds or detaches the virtual device.
            if (WithVirtual)
                result |= _hierarchy.TryAdd(VirtualDeviceDefaultID, string.Empty);
            else
                result |= _hierarchy.TryRemove(VirtualDeviceDefaultID, out var virtualDevice);
        }
        catch (Exception e)
        {
            _logger?.LogWarning(e, "Cannot enumerate system Serial Ports");
        }

        return result;
    }

    /// <summary>
    /// Reconciles _knownIds with _hierarchy in two passes. Ids no longer in the hierarchy are
    /// detached and forgotten, then each hierarchy entry is added or re-attached. Only entries that
    /// changed raise DeviceChanged followed by DeviceAttached or DeviceDetached.
    /// </summary>
    private void UpdateAttachedDevices()
    {
        var removedIds = new List<string>();
        // The key list is copied so that removals below do not disturb the enumeration.
        foreach (var deviceId in _knownIds.Keys.ToList())
            if (string.IsNullOrEmpty(deviceId) || !_hierarchy.ContainsKey(deviceId))
                removedIds.Add(deviceId);

        // not attached anymore devices
        foreach (var removedId in removedIds)
        {
            // IsAttached is cleared before the events so that handlers see the detached state.
            // Unregistering disposes the driver, and the config is dropped last so it can still be
            // looked up while the events run.
            _knownIds[removedId].IsAttached = false;

            InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(removedId, _knownIds[removedId]));

            InvokeDeviceDetached(removedId);

            FactoryCompactSpectrographDriver.UnregisterDriver(removedId);

            _knownIds.TryRemove(removedId, out var _);
        }

        foreach (var entry in _hierarchy.ToList())
        {
            var deviceId = entry.Key;
            var boardId = entry.Value;
            // A null parent is skipped, but an empty one, as for the virtual device, passes.
            if (!string.IsNullOrEmpty(deviceId)
                && boardId != null
                && Device_AddedOrReplaced(deviceId, boardId, out var status))
            {
                InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, status));
                Device_InvokeAttachedOrDetached(deviceId, status.IsAttached);
            }
        }
    }

    /// <summary>
    /// Adds a new attached config or re-attaches an existing one, then makes sure a driver is
    /// registered. Returns true when an existing config went from detached to attached or when the
    /// factory created a driver. A brand-new id therefore reports true through registration, while
    /// an already attached id with a driver reports false and raises no events.
    /// </summary>
    private bool Device_AddedOrReplaced(string deviceId, string boardId, out ConfigCompactSpectrographDriver newStatus)
    {
        var changed = false;

        // The add value, including its board port lookup, is built on every call, even when the
        // key exists and only the update delegate runs.
        newStatus = _knownIds.AddOrUpdate(deviceId,
            new ConfigCompactSpectrographDriver(deviceId, true, hwPort: _resourceManager.GetJetiBoardConfig(boardId)?.HardwarePortName)
            {
                IsVirtual = VirtualDeviceDefaultID.Equals(deviceId)
            },
            (key, oldStatus) =>
            {
                if (!oldStatus.IsAttached)
                {
                    oldStatus.IsAttached = true;
                    changed = true;
                }

                return oldStatus;
            });

        // If driver creation throws, for example because no board driver is found, the exception
        // leaves this method and the scan tick. The config then stays in _knownIds without a
        // driver.
        changed |= FactoryCompactSpectrographDriver.RegisterCompactSpectrograph(
            newStatus, boardId, _resourceManager, _logger);

        return changed;
    }

    /// <summary>
    /// Works on a snapshot of known ids and skips ids without a driver. Open devices get an online
    /// check. Devices that are attached, not disconnected and not yet open get an open attempt,
    /// whose result sets IsOpen and is reported as a transition from offline.
    /// </summary>
    public async Task TickTimerConnectResourcesAsync()
    {
        // do not touch on devices that are outside of knownlist
        var knownDevicesIDs = _knownIds.Keys.ToList();

        foreach (var deviceId in knownDevicesIDs)
        {
            var status = _knownIds[deviceId];
            var device = FactoryCompactSpectrographDriver.GetDeviceById(deviceId);
            if (device == null || status == null)
                continue;

            // handshake online-offline
            if (device.IsOpen
                && status.IsOpen)
            {
                // The later of the two timestamps gives the last recorded state: a handshake newer
                // than the last offline time means the device was online at the previous tick.
                var wasOnline = status.HandshakingTimestamp > status.OfflineTimestamp;
                var connected = !device.IsOffline;
                // Only a device that reports offline is asked to change mode, with the user's
                // disconnected flag passed in. The bool it returns becomes the new online state.
                if (!connected)
                    connected = await device.ControlOnlineModeAsync(status.IsDisconnected);

                SyncOnlineStatus(wasOnline, connected, deviceId, device, status);
            }
            else if (status.IsAttached
                     && !status.IsDisconnected
                     && !status.IsOpen)
            {
                if (await TryOpenDevice(device, status))
                {
                    status.IsOpen = true;
                    SyncOnlineStatus(false, true, deviceId, device, status);
                }
                else
                {
                    status.IsOpen = false;
                    SyncOnlineStatus(false, false, deviceId, device, status);
                }
            }
        }
    }

    /// <summary>
    ///  open by actual id found in status collection
    /// </summary>
    /// <param name="device"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    private async Task<bool> TryOpenDevice(ICompactSpectrographDriver? device, ConfigCompactSpectrographDriver status)
    {
        try
        {
            if (device == null || status == null || !status.IsAttached)
                return false;

            // A config with a VendorId is not opened here; the driver's current open state is
            // returned as it is.
            if (!string.IsNullOrEmpty(status.VendorId))
                return device.IsOpen;

            // Succeeds only when the driver opens and the firmware version can be read. On either
            // failure the driver is closed again, so the next tick retries from the closed state.
            // Exceptions are logged and give false.
            var result = await device.OpenAsync(new string[0]);
            if (result)
                result = await status.ExtractFirmwareVersionAsync(device, CancellationToken.None);

            if (!result)
                await device.CloseAsync();

            return result;
        }
        catch (Exception e)
        {
            _logger?.LogWarning(e, $"Cannot open Compact Spectrograph '{device?.DeviceId}' in mode '{_operationMode}'");
        }

        return false;
    }

    /// <summary>
    /// Copies the driver's handshake or offline timestamp onto the config so that the next
    /// wasOnline comparison sees the new state. DeviceOpen or DeviceClosed, plus DeviceChanged, are
    /// raised only on a transition, and the method then returns true.
    /// </summary>
    private bool SyncOnlineStatus(bool wasOnline, bool connected, string deviceId, IManagedDevice device, ConfigCompactSpectrographDriver status)
    {
        var changed = false;

        if (connected)
        {
            status.HandshakingTimestamp = device.HandshakingTimestamp;

            if (!wasOnline)
            {
                // Exceptions from event handlers are swallowed so that one subscriber cannot abort
                // the tick.
                try
                {
                    InvokeDeviceOpen(deviceId);
                    InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, status));
                }
                catch
                {
                }

                changed = true;
            }
        }
        else
        {
            status.OfflineTimestamp = device.OfflineTimestamp;

            if (wasOnline)
            {
                try
                {
                    InvokeDeviceClosed(deviceId);
                    InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, status));
                }
                catch
                {
                }

                changed = true;
            }
        }

        return changed;
    }

    /// <summary>
    /// With connectBack, only the disconnected flag is cleared and true is returned; the next
    /// connect tick then passes the cleared flag on or reopens the device. Otherwise the flag is
    /// set, the indicator LED is switched off if the device is online, component devices are
    /// disconnected through their own managers, and the driver is asked to go offline. Unknown ids
    /// return false.
    /// </summary>
    public async Task<bool> SetDeviceDisconnectedByIdAsync(string deviceId, bool connectBack = false)
    {
        if (_knownIds.TryGetValue(deviceId, out var status)
            && status != null)
            status.IsDisconnected = !connectBack;
        else
            return false;

        if (connectBack)
            return true;

        var device = GetCompactSpectrographDriverById(deviceId);
        var result = device == null;
        var issueMessage = "Cannot disconnect device: '" + deviceId + "'";
        try
        {
            if (device != null
                && !device.IsOffline)
                await device.SetLedIndicatorAsync(false, CancellationToken.None);

            // component device of this one are disconnected as first, and then disconnect the device itself
            var deviceHierarchy = GetDeviceHierarchyById(deviceId);
            // Components are disconnected before the device itself. A refusal is only logged and
            // does not stop the loop or change the result.
            var components = deviceHierarchy?.ComponentDevices?.ToList();
            if (components?.Any() ?? false)
                foreach (var component in components)
                {
                    var manager = component?.Manager;
                    var componentId = component?.Device;
                    if (manager != null && componentId != null)
                    {
                        var managerStatus = await manager.SetDeviceDisconnectedByIdAsync(componentId);
                        if (!managerStatus)
                        {
                            _logger?.LogInformation("Cannot disconnect component device: '" + componentId + "' - of device '" + deviceId + "'");
                        }
                    }
                }

            // Without a driver only the flag changes, and true is returned.
            if (device == null)
                return true;

            var wasOnline = status.HandshakingTimestamp > status.OfflineTimestamp;

            // The driver gets the now-set IsDisconnected flag, and the state it returns goes
            // through the same transition handling as in the connect tick.
            var connected = await device.ControlOnlineModeAsync(status.IsDisconnected);

            SyncOnlineStatus(wasOnline, connected, deviceId, device, status);
        }
        catch (Exception e)
        {
            _logger?.LogWarning(e, issueMessage);
        }
        finally
        {
            // The flag is finally taken from the driver's real offline state, so a driver that
            // stays online clears it again. The result is true only when the device ended up
            // disconnected.
            if (device != null)
                status.IsDisconnected = device.IsOffline;
            result = status.IsDisconnected == !connectBack;

            issueMessage = result
                ? "Device '" + deviceId + "' was disconnected"
                : issueMessage;
            _logger?.LogDebug(issueMessage);
        }

        return result;
    }

    #region Disposable

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Unregisters and disposes every driver this manager knows and empties _knownIds, leaving
    /// _hierarchy as it is. Exceptions are logged. Because the factory is static, each such id is
    /// removed from it for every caller.
    /// </summary>
    private void Dispose(bool bDisposing)
    {
        if (!bDisposing)
            return;
        try
        {
            using (new ManualResetEvent(false))
            {
                var allIds = _knownIds.Keys.ToList();
                foreach (var deviceId in allIds)
                {
                    FactoryCompactSpectrographDriver.UnregisterDriver(deviceId);

                    _knownIds.TryRemove(deviceId, out var _);
                }
            }
        }
        catch (Exception e)
        {
            _logger?.LogWarning(e, "Exception occurred at disposing of IDmCompactSpectrograph");
        }
    }

    #endregion
}
