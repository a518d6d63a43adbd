/*
 * Tracks Jeti boards behind serial and Ethernet port managers and keeps their drivers and
 * connection state in step through two timer ticks. TickTimerScanResources keeps only attached
 * Jeti-mode ports that report a vendor id and uses that vendor id as the board id. It records each
 * board's port and then registers or retires drivers through FactoryJetiBoardDriver.
 * TickTimerConnectResourcesAsync handles only boards already in _knownIds: it opens them and
 * follows their online state through timestamps on the stored configs. A board gets a driver only
 * after a scan accepts it, so the scan must run before the connect tick can act on it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using Thorlabs.ManagedDevice.Connect;

using SerialPortDriverConnect = Thorlabs.ManagedDevice.SerialPortDriver.Connect;
using EthernetPortDriverConnect = Thorlabs.ManagedDevice.EthernetPortDriver.Connect;

using Thorlabs.ManagedDevice.Helpers;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;

namespace Thorlabs.ManagedDevice.JetiBoardDriver.Connect
{
    /// <summary>
    /// Device Manager for Jeti Board devices.
    /// </summary>
    public sealed class DmJetiBoard : IDmJetiBoard
    {
        #region Private Fields

        /// <summary>
        /// Holds boards accepted by Device_AddedOrReplaced, keyed by vendor id or by the virtual or
        /// mock default id. A board leaves this map when a scan no longer finds it, and on Dispose.
        /// The stored config objects are the status that the connect tick and
        /// SetDeviceDisconnectedByIdAsync read and change in place.
        /// </summary>
        readonly Dictionary<string, ConfigJetiBoardDriver> _knownIds = new Dictionary<string, ConfigJetiBoardDriver>();
        /// <summary>
        /// Maps a board id to the serial port device id it was found on. Entries are updated on
        /// each scan, so a vendor id maps only to the port it is seen on now.
        /// </summary>
        readonly ConcurrentDictionary<string, string> _hierarchySerial = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Same mapping as _hierarchySerial, for boards seen on Ethernet ports;
        /// GetDevicesList_Ethernet rewrites it on each scan.
        /// </summary>
        readonly ConcurrentDictionary<string, string> _hierarchyEthernet = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Required source of serial ports; it is also handed to the factory for virtual and mock
        /// boards, which take no port.
        /// </summary>
        readonly SerialPortDriverConnect.IDmSerialPort _resourceManagerSerial;
        readonly EthernetPortDriverConnect.IDmEthernetPort _resourceManagerEthernet;

        /// <summary>
        /// May be null: the log calls in this class use ?., so they are skipped then.
        /// </summary>
        readonly ILogger _logger;
        #endregion

        #region constants

        /// <summary>
        /// Fixed id of the single virtual board that CheckDevicesAttached adds while WithVirtual is
        /// set.
        /// </summary>
        const string VirtualDeviceDefaultID = "VIRTUAL_JetiBoard";
        /// <summary>
        /// Fixed id of the single mock board that CheckDevicesAttached adds while WithMock is set.
        /// </summary>
        const string MockDeviceDefaultID = "MOCK_JetiBoard";
        #endregion

        #region IConnectDevices properties
        /// <inheritdoc/>
        public IEnumerable<string> KnownDevices
        {
            // This is the live key view of _knownIds, so it follows later scans rather than
            // holding a snapshot.
            get => _knownIds.Keys;
        }

        /// <inheritdoc/>
        public IDeviceConnectionConfig GetDeviceConfigById(string deviceId)
        {
            return GetJetiBoardConfig(deviceId);
        }

        /// <inheritdoc/>
        public IConfigJetiBoardDriver GetJetiBoardConfig(string deviceId)
        {
            // Unknown ids give null rather than throwing; the returned object is the same instance
            // the ticks update.
            if (!_knownIds.ContainsKey(deviceId))
                return null;

            return _knownIds[deviceId];
        }

        /// <inheritdoc/>
        public IManagedDevice GetDeviceById(string deviceId)
        {
            return GetJetiBoardDriverById(deviceId);
        }

        /// <inheritdoc/>
        public IJetiBoardDriver GetJetiBoardDriverById(string deviceId)
        {
            // Reads the shared factory registry. It returns a driver only after
            // Device_AddedOrReplaced registered one, and null once the board is unregistered.
            return FactoryJetiBoardDriver.GetDeviceById(deviceId);
        }

        /// <inheritdoc/>
        public IDeviceHierarchy<string> GetDeviceHierarchyById(string deviceId)
        {
            // Null, empty or unknown ids give null.
            if (string.IsNullOrEmpty(deviceId))
                return null;

            if (!_knownIds.ContainsKey(deviceId))
                return null;

            // The root names this manager and the board id. The port hierarchies found in the
            // mappings are attached as its components, which SetDeviceDisconnectedByIdAsync walks
            // to take the ports offline before the board.
            var root = new DeviceIdHierarchy(this, deviceId);

            // A mapping exists only if the latest scan saw the board on that port type; a board
            // seen on both types gets both children.
            if (_hierarchySerial.TryGetValue(deviceId, out string serialChildId) && !string.IsNullOrEmpty(serialChildId))
            {
                var serialDeviceManagerChild = _resourceManagerSerial.GetDeviceHierarchyById(serialChildId);
                root.RegisterComponent(serialDeviceManagerChild);
            }
            if (_hierarchyEthernet.TryGetValue(deviceId, out string ethernetChildId) && !string.IsNullOrEmpty(ethernetChildId))
            {
                var ethernetDeviceMangerChild = _resourceManagerEthernet.GetDeviceHierarchyById(ethernetChildId);
                root.RegisterComponent(ethernetDeviceMangerChild);
            }
            return root;
        }

        /// <inheritdoc/>
        public bool DeviceIsAttached(string deviceId)
        {
            bool result = false;
            if (_knownIds.ContainsKey(deviceId))
            {
                // Unknown ids count as not attached; the flag is cleared on the stored config just
                // before a detached board is removed.
                result = _knownIds[deviceId].IsAttached;
            }
            return result;
        }

        /// <inheritdoc/>
        public bool DeviceIsOpen(string deviceId)
        {
            bool result = false;
            if (_knownIds.ContainsKey(deviceId))
            {
                var status = _knownIds[deviceId];
                // Open counts only while still attached, so a stored IsOpen on a detached entry
                // reads as closed.
                result = status.IsAttached && status.IsOpen;
            }
            return result;
        }

        #endregion

        #region Events raising

        /// <inheritdoc/>
        public event EventHandler<string> DeviceAttached;

        void InvokeDeviceAttached(string deviceId)
        {
            DeviceAttached?.Invoke(this, deviceId);
        }

        /// <inheritdoc/>
        public event EventHandler<string> DeviceDetached;

        void InvokeDeviceDetached(string deviceId)
        {
            DeviceDetached?.Invoke(this, deviceId);
        }
        /// <inheritdoc/>
        public event EventHandler<string> DeviceOpen;

        void InvokeDeviceOpen(string deviceId)
        {
            DeviceOpen?.Invoke(this, deviceId);
        }
        /// <inheritdoc/>
        public event EventHandler<string> DeviceClosed;

        void InvokeDeviceClosed(string deviceId)
        {
            DeviceClosed?.Invoke(this, deviceId);
        }

        /// <inheritdoc/>
        public event EventHandler<DeviceConnectionStatusEventArgs> DeviceChanged;

        void InvokeDeviceChanged(DeviceConnectionStatusEventArgs e)
        {
            DeviceChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Routes a change to DeviceAttached or DeviceDetached according to the attach flag of the
        /// discovered config.
        /// </summary>
        void Device_InvokeAttachedOrDetached(string deviceID, bool isAttached)
        {
            if (isAttached)
            {
                InvokeDeviceAttached(deviceID);
            }
            else
            {
                InvokeDeviceDetached(deviceID);
            }
        }


        #endregion

        #region public Properties

        /// <inheritdoc/>
        public string Name { get; private set; }

        /// <inheritdoc/>
        public string Description
        {
            get => ToString() ?? "no description";
        }

        /// <inheritdoc/>
        public bool WithVirtual { get; set; }

        /// <inheritdoc/>
        public bool WithMock { get; set; }

        /// <inheritdoc/>
        public SerialPortDriverConnect.IDmSerialPort ResourceManagerSerial
        {
            get => _resourceManagerSerial;
        }

        /// <inheritdoc/>
        public EthernetPortDriverConnect.IDmEthernetPort ResourceManagerEthernet
        {
            get => _resourceManagerEthernet;
        }

        /// <inheritdoc/>
        public bool IgnoreEmptyVendorId { get; set; }

        internal string VirtualDeviceID { get; set; } = string.Empty;

        internal string MockDeviceID { get; set; } = string.Empty;

        #endregion

        /// <summary>
        /// Constructor of the Device Manager for Jeti Boards.
        /// </summary>
        /// <param name="resourceManagerSerial">Resource Device Manager for the related Serial Ports the boards are connected  to.</param>
        /// <param name="resourceManagerEthernet">Resource Device Manager for the related Ethernet Ports the boards are connected to.</param>
        /// <param name="logger"></param>
        public DmJetiBoard(SerialPortDriverConnect.IDmSerialPort resourceManagerSerial, EthernetPortDriverConnect.IDmEthernetPort resourceManagerEthernet, ILogger logger)
        {
            // Both port managers are required: a null one makes construction fail with
            // JetiBoardDriverException.
            _resourceManagerSerial = resourceManagerSerial ?? throw new JetiBoardDriverException("Cannot instantiate connection Manager for Jeti Boards without resource Connection Manager of related Serial Ports");
            _resourceManagerEthernet = resourceManagerEthernet ?? throw new JetiBoardDriverException("Cannot instantiate connection Manager for Jeti Boards without resource Connection Manager of related Ethernet Ports");

            _logger = logger;

            // Name is set only here, from the helper applied to this type.
            Name = ConnectDevicesHelpers.GetInterfaceName(GetType());
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $@"Device Manager for Jeti Boards, {(WithVirtual ? "with" : "without")} Virtual Device";
        }

        /// <inheritdoc/>
        public Task<bool> UploadConfigurationAsync(string configUri, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <inheritdoc/>
        public Task<bool> SerializeConfigurationAsync(string configUri, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <inheritdoc/>
        public void TickTimerScanResources()
        {
            // Order matters: the scan refreshes the port mappings that UpdateAttachedDevices then
            // uses to register drivers. Exceptions from port enumeration or driver creation leave
            // this method.
            var devicesDiscovered = CheckDevicesAttached();
            UpdateAttachedDevices(devicesDiscovered);
        }

        /// <summary>
        /// Builds this scan's view of attached boards from the union of vendor ids on both port
        /// types, plus the default virtual and mock entries when enabled. Example: serial reports
        /// {A, B} and Ethernet reports {B}. A gets a serial-based config, and B gets an
        /// Ethernet-based one because the Ethernet check runs second and overwrites status.
        /// </summary>
        Dictionary<string, ConfigJetiBoardDriver> CheckDevicesAttached()
        {
            Dictionary<string, ConfigJetiBoardDriver> devices = new Dictionary<string, ConfigJetiBoardDriver>();
            var serialDevices = GetDevicesList_Serial();
            var ethernetDevices = GetDevicesList_Ethernet();

            var unionDeviceIds = serialDevices.Keys.Union(ethernetDevices.Keys);

            foreach (string deviceId in unionDeviceIds)
            {
                ConfigJetiBoardDriver status = null;

                // A port only counts if its hierarchy mapping exists. The mapping holds the port
                // the vendor id is seen on in this scan.
                if (serialDevices.TryGetValue(deviceId, out bool withFirmware) && _hierarchySerial.TryGetValue(deviceId, out string hierarchyId))
                {
                    // The fourth argument is the flag from the port list, which is false for
                    // serial entries.
                    status = new ConfigJetiBoardDriver(deviceId, true, SupportedMode.Default, withFirmware, hierarchyId ?? string.Empty);
                }

                // When both port types report the id, this config replaces the serial one, so the
                // Ethernet port and its true flag win.
                if (ethernetDevices.TryGetValue(deviceId, out bool withFirmwareEthernet) && _hierarchyEthernet.TryGetValue(deviceId, out string hierarchyIdEthernet))
                {
                    status = new ConfigJetiBoardDriver(deviceId, true, SupportedMode.Default, withFirmwareEthernet, hierarchyIdEthernet ?? string.Empty);
                }

                if (status != null)
                {
                    devices.Add(deviceId, status);
                }
            }
            // Each scan starts from an empty dictionary, so the virtual entry is added on every
            // scan while WithVirtual is set, unless a port entry is already flagged virtual.
            // Without it, UpdateAttachedDevices would treat the virtual board as detached.
            if (WithVirtual)
            {
                if (!devices.Values.Any(x => x != null && x.IsVirtual))
                {
                    var status_v = new ConfigJetiBoardDriver(VirtualDeviceDefaultID, true, SupportedMode.Default, false, string.Empty) { IsVirtual = true };
                    devices.Add(VirtualDeviceDefaultID, status_v);
                }
            }
            // Same rule for the mock board under WithMock.
            if (WithMock)
            {
                if (!devices.Values.Any(x => x != null && x.IsMock))
                {
                    var status_m = new ConfigJetiBoardDriver(MockDeviceDefaultID, true, SupportedMode.Default, false, string.Empty) { IsMock = true };
                    devices.Add(MockDeviceDefaultID, status_m);
                }
            }
            return devices;
        }

        /// <summary>
        /// Maps each qualifying serial port's vendor id to false and, as a side effect, rewrites
        /// _hierarchySerial for this scan.
        /// </summary>
        Dictionary<string, bool> GetDevicesList_Serial()
        {
            Dictionary<string, bool> serialDevices = new Dictionary<string, bool>();

            try
            {
                var sourceManagerIds = _resourceManagerSerial.KnownDevices;
                if (sourceManagerIds != null && sourceManagerIds.Any())
                {
                    foreach (var sourceId in sourceManagerIds)
                    {
                        var sourceConfig = _resourceManagerSerial.GetSerialPortConfig(sourceId);

                        // Only attached ports in the Jeti mode that report both a
                        // device id and a vendor id qualify. The vendor id becomes the board id.
                        if (sourceConfig is not null &&
                            !string.IsNullOrEmpty(sourceConfig.DeviceId) && // hierarchy path shall not be empty
                            !string.IsNullOrEmpty(sourceConfig.VendorId) &&
                            sourceConfig.IsAttached &&
                            sourceConfig.Mode == SerialPortDriverConnect.SupportedMode.Jeti)
                        {
                            // Add throws if two qualifying ports report the same vendor id. The
                            // catch below rethrows it wrapped, so the scan stops before
                            // UpdateAttachedDevices runs.
                            serialDevices.Add(sourceConfig.VendorId, false);
                            _hierarchySerial[sourceConfig.VendorId] = sourceConfig.DeviceId;
                        }
                    }
                }
                // Drops mappings for vendor ids not seen in this scan, so a board that vanished
                // keeps no port. ToList copies the keys before removal.
                foreach (var staleId in _hierarchySerial.Keys.Except(serialDevices.Keys).ToList())
                    _hierarchySerial.TryRemove(staleId, out _);
            }
            catch (Exception ex)
            {
                // Any failure, including one from the port manager, is rethrown as a
                // TracedDeviceException that is given the logger.
                throw new Trace.TracedDeviceException(_logger, "Cannot enumerate system Serial Ports", ex);
            }
            return serialDevices;
        }

        /// <summary>
        /// Ethernet counterpart of GetDevicesList_Serial: it applies the same filter and mapping
        /// upkeep, but its entries carry true.
        /// </summary>
        Dictionary<string, bool> GetDevicesList_Ethernet()
        {
            Dictionary<string, bool> ethernetDevices = new Dictionary<string, bool>();

            try
            {
                var sourceManagerIds = _resourceManagerEthernet.KnownDevices;
                if (sourceManagerIds != null && sourceManagerIds.Any())
                {
                    foreach (var sourceId in sourceManagerIds)
                    {
                        var sourceConfig = _resourceManagerEthernet.GetEthernetPortConfig(sourceId);

                        if (sourceConfig is not null &&
                            !string.IsNullOrEmpty(sourceConfig.DeviceId) && // hierarchy path shall not be empty
                            !string.IsNullOrEmpty(sourceConfig.VendorId) &&
                            sourceConfig.IsAttached &&
                            sourceConfig.Mode == EthernetPortDriver.Config.Storage.SupportedMode.Jeti)
                        {
                            ethernetDevices.Add(sourceConfig.VendorId, true);
                            _hierarchyEthernet[sourceConfig.VendorId] = sourceConfig.DeviceId;
                        }
                    }
                }
                foreach (var staleId in _hierarchyEthernet.Keys.Except(ethernetDevices.Keys).ToList())
                    _hierarchyEthernet.TryRemove(staleId, out _);
            }
            catch (Exception ex)
            {
                throw new Trace.TracedDeviceException(_logger, "Cannot enumerate Ethernet connections", ex);
            }
            return ethernetDevices;
        }

        /// <summary>
        /// Applies a scan result in two passes. First, every known board missing from the scan is
        /// detached. Then each discovered board is added or updated. Detaching first means old
        /// drivers are unregistered and disposed before new ones are registered.
        /// </summary>
        void UpdateAttachedDevices(Dictionary<string, ConfigJetiBoardDriver> devicesDiscovered)
        {
            List<string> detachedDevices = new List<string>();

            var knownList = _knownIds.ToList();

            foreach (var dev in knownList)
            {
                string deviceId = dev.Key;

                // detached?
                if (!devicesDiscovered.ContainsKey(deviceId))
                {
                    detachedDevices.Add(deviceId);
                    continue;
                }
            }
            foreach (string deviceId in detachedDevices)
            {
                // Events fire while the entry still exists with IsAttached false, so handlers can
                // still look it up. The driver is then disposed through the factory and the entry
                // removed.
                _knownIds[deviceId].IsAttached = false;
                InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, _knownIds[deviceId]));
                InvokeDeviceDetached(deviceId);
                FactoryJetiBoardDriver.UnregisterDriver(deviceId);
                _knownIds.Remove(deviceId);
            }

            foreach (var kvp in devicesDiscovered) // attached or replaced
            {
                // Events are raised only when Device_AddedOrReplaced reports a new board or a
                // changed attach flag, so an unchanged board raises nothing on repeated scans.
                if (Device_AddedOrReplaced(kvp))
                {
                    InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(kvp.Key, kvp.Value));
                    Device_InvokeAttachedOrDetached(kvp.Key, kvp.Value.IsAttached);
                }
            }
        }

        /// <summary>
        /// Returns true when _knownIds gained or replaced an entry. A known board is replaced only
        /// if its stored config is null or its IsAttached differs; otherwise the stored object
        /// keeps its open and timestamp state. A new board needs a driver registered first; if
        /// registration returns false, it stays out of _knownIds and is tried again next scan.
        /// </summary>
        bool Device_AddedOrReplaced(KeyValuePair<string, ConfigJetiBoardDriver> kvp)
        {
            string deviceId = kvp.Key;
            // Get discovered status
            ConfigJetiBoardDriver statusDiscovered = kvp.Value;

            if (statusDiscovered is null)
                return false;

            // previously known  status
            if (_knownIds.TryGetValue(deviceId, out ConfigJetiBoardDriver currentStatus))
            {
                // Example: stored IsAttached false and discovered true gives same = false, so the
                // discovered config replaces the stored one and true is returned.
                bool same = currentStatus is not null && currentStatus.IsAttached == statusDiscovered.IsAttached;
                if (!same)
                {
                    _knownIds[deviceId] = statusDiscovered;
                    return true;
                }
                return false;
            }

            // Virtual or mock configs are refused while the matching flag is off.
            if (!WithVirtual && statusDiscovered.IsVirtual)
                return false;
            if (!WithMock && statusDiscovered.IsMock)
                return false;

            // A virtual or mock board has no port mapping; its driver is built without a port.
            bool hasResource = false;
            if (statusDiscovered.IsVirtual || statusDiscovered.IsMock)
            {
                hasResource = FactoryJetiBoardDriver.RegisterJetiBoard(statusDiscovered, string.Empty, _resourceManagerSerial, _logger);
            }
            else if (
                _hierarchySerial.TryGetValue(deviceId, out string serialResourceId) &&
                !string.IsNullOrEmpty(serialResourceId)
                )
            {
                // The serial mapping is checked before the Ethernet one. A board seen on both port
                // types therefore gets a serial-based driver, even though CheckDevicesAttached
                // built its config from the Ethernet side.
                hasResource = FactoryJetiBoardDriver.RegisterJetiBoard(statusDiscovered, serialResourceId, _resourceManagerSerial, _logger);
            }
            else if (
                _hierarchyEthernet.TryGetValue(deviceId, out string ethernetResourceId) &&
                !string.IsNullOrEmpty(ethernetResourceId)
                )
            {
                hasResource = FactoryJetiBoardDriver.RegisterJetiBoard(statusDiscovered, ethernetResourceId, _resourceManagerEthernet, _logger);
            }
            // This is false when no mapping exists or when the factory already holds a non-null
            // driver for the id. A port driver that cannot be found makes the factory throw
            // instead, and that exception leaves TickTimerScanResources.
            if (!hasResource)
            {
                return false;
            }

            // reappear or up
            _knownIds.Add(deviceId, statusDiscovered);
            return true;
        }

        /// <inheritdoc/>
        public async Task TickTimerConnectResourcesAsync()
        {
            // Works on a copy of the keys. A board is handled only if it has both a stored config
            // and a registered driver; otherwise it is skipped until a later tick.
            var keys = _knownIds.Keys.ToList();

            foreach (var deviceId in keys)
            {
                var status = _knownIds[deviceId];
                var device = FactoryJetiBoardDriver.GetDeviceById(deviceId);

                if (device is null || status is null)
                    continue;

                // For open boards, wasOnline comes from whichever timestamp is newer. Example:
                // handshake at 10:00:05 and offline at 10:00:02 gives oldStateFlag true.
                if (device.IsOpen && status.IsOpen)
                {
                    bool oldStateFlag = status.HandshakingTimestamp > status.OfflineTimestamp;

                    bool newStateFlag = !device.IsOffline; // while initialisation phase do not check the handshakes

                    if (newStateFlag == false)
                    {
                        bool shallDisconnect = status.IsDisconnected; // check: external command to disconnect

                        // An offline device is asked to change its online mode with the stored
                        // disconnect request, and its result becomes the new online state.
                        newStateFlag = await device.ControlOnlineModeAsync(shallDisconnect);
                    }

                    // Open or closed events are raised only if the two flags differ.
                    SyncOnlineStatus(oldStateFlag, newStateFlag, deviceId, device, status);
                }
                else if (status.IsAttached && !status.IsDisconnected && !status.IsOpen)
                {
                    // Only attached boards not put offline by SetDeviceDisconnectedByIdAsync are
                    // opened; a failed open is tried again on each later tick.
                    bool ok = await TryOpenDevice(device, status);
                    if (ok)
                    {
                        // IsOpen and the handshake stamp are set before the events, so handlers
                        // see the board as open, and the next tick reads it as online.
                        status.IsOpen = true;
                        status.HandshakingTimestamp = DateTime.UtcNow; // set initial value
                        InvokeDeviceOpen(deviceId);
                        InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, status));
                    }
                    else
                    {
                        // Records the time of the failed attempt; the board stays not open and is
                        // tried again next tick.
                        status.OfflineTimestamp = DateTime.UtcNow; // set initial value
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the board is usable. If the config already holds both vendor id and
        /// firmware version, nothing is opened and the device's own IsOpen is returned. Otherwise
        /// it opens the device, reads firmware and vendor id into the config, and needs the
        /// firmware read plus a vendor id or IgnoreEmptyVendorId. Example: firmware true, vendor id
        /// false, IgnoreEmptyVendorId false gives ok false and the device is closed.
        /// </summary>
        async Task<bool> TryOpenDevice(IJetiBoardDriver device, ConfigJetiBoardDriver status)
        {
            try
            {
                if (device is null || status is null || !status.IsAttached)
                    return false;

                if (!string.IsNullOrEmpty(status.VendorId) && !string.IsNullOrEmpty(status.FirmwareVersion))
                    return device.IsOpen;

                // The device is opened with no arguments.
                bool ok = await device.OpenAsync(new string[0]);

                if (ok)
                {
                    ok &= await status.ExtractFirmwareVersionAsync(device, CancellationToken.None);
                    var newStatus = await status.ExtractVendorIdAsync(device, CancellationToken.None);
                    ok &= newStatus || IgnoreEmptyVendorId;
                }
                // Any failure after opening closes the device, so the next attempt starts from a
                // closed device.
                if (!ok)
                {
                    await device.CloseAsync();  // closing not failed devices more efficicent than just release resources
                }

                return ok;
            }
            catch (Exception ex)
            {
                // Exceptions, including one from CloseAsync, are logged and reported as a failed
                // open.
                _logger?.LogWarning(ex, $"Cannot open Jeti Board '{device?.DeviceId}'");

                return false;
            }

        }

        /// <summary>
        /// Sync online status of the driver with the related status
        /// </summary>
        /// <param name="wasOnline"></param>
        /// <param name="connected"></param>
        /// <param name="deviceId"></param>
        /// <param name="device"></param>
        /// <param name="status"></param>
        /// <returns>true of transition state happening</returns>
        bool SyncOnlineStatus(bool wasOnline, bool connected, string deviceId, IManagedDevice device, ConfigJetiBoardDriver status)
        {
            // Copying the device's timestamp into the stored config sets wasOnline for the next
            // call: a handshake newer than the offline stamp reads as online. Events are raised
            // only on a transition. Any exception from a handler is swallowed so the caller's loop
            // continues.
            bool transitioned = false;
            if (connected)
            {
                status.HandshakingTimestamp = device.HandshakingTimestamp;

                if (!wasOnline)
                {
                    try
                    {
                        InvokeDeviceOpen(deviceId);
                        InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, status));
                    }
                    catch { }
                    transitioned = true;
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
                    catch { }
                    transitioned = true;
                }
            }
            return transitioned;
        }

        /// <inheritdoc/>
        public async Task<bool> SetDeviceDisconnectedByIdAsync(string deviceId, bool connectBack = false)
        {
            // update status
            if (_knownIds.TryGetValue(deviceId, out var status) && status != null)
            {
                // The request is stored first. True keeps the connect tick from reopening the
                // board and is what ControlOnlineModeAsync receives; false lets the next tick
                // bring the board back.
                status.IsDisconnected = !connectBack;
            }
            else
                return false; // device unknown

            // Reconnection is left to TickTimerConnectResourcesAsync, so this returns true at once
            // without touching the device.
            if (connectBack) // no need set connected back?
                return true;

            // Even without a driver, the port components below are still disconnected.
            var device = GetDeviceById(deviceId);

            bool disconnected = device is null;

            string issueMessage = $"Cannot disconnect device: '{deviceId}'";
            try
            {
                // find children, disconnect childern prior to disconnecting parent
                var hierarchy = GetDeviceHierarchyById(deviceId);
                // Components are the serial and Ethernet port entries from GetDeviceHierarchyById.
                // A failure on one is only logged, and the rest are still tried.
                var components = hierarchy?.ComponentDevices?.ToList();

                if (components is not null && components.Any())
                {
                    foreach (var component in components)
                    {
                        var mgrComponent = component?.Manager;
                        string componentId = component?.Device;

                        if ((mgrComponent is not null) && (componentId is not null))
                        {
                            bool ok = await mgrComponent.SetDeviceDisconnectedByIdAsync(componentId, false);// disconnect

                            if (!ok)
                            {
                                _logger?.LogInformation($"Cannot disconnect component device: '{componentId}' - of device '{deviceId}'");
                            }
                        }
                    }
                }

                // disconnect the device itself
                if (device is null)
                    return true; // nothing to do

                // wasOnline is derived as in the connect tick. ControlOnlineModeAsync receives
                // true here because IsDisconnected was just set. When the device is null, the
                // method returns true, although finally still runs and logs.
                bool oldStateFlag = status.HandshakingTimestamp > status.OfflineTimestamp;

                bool newStateFlag = await device.ControlOnlineModeAsync(status.IsDisconnected);

                SyncOnlineStatus(oldStateFlag, newStateFlag, deviceId, device, status);
            }
            catch (Exception ex)
            {
                // Failures are only logged; the outcome is decided in finally from the device
                // state.
                _logger?.LogWarning(ex, issueMessage);
            }
            finally
            {
                // The stored request is overwritten by what the device reports. A device that
                // could not go offline therefore ends with IsDisconnected false, and the method
                // returns false.
                if (device != null)
                    status.IsDisconnected = device.IsOffline; // maybe it could not be left online

                disconnected = (status.IsDisconnected == !connectBack);

                issueMessage = disconnected ? $"Device '{deviceId}' was disconnected" : issueMessage;

                _logger?.LogDebug(issueMessage);
            }
            return disconnected;
        }

        #region Dispose

        /// <summary>
        /// Unregisters and disposes the driver of every known board and empties _knownIds. The port
        /// mappings and the port managers are left as they are.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool bDisposing)
        {
            if (!bDisposing)
                return;

            try
            {
                using (var cacelSource = new ManualResetEvent(false))
                {
                    // Keys are copied because entries are removed inside the loop. An exception
                    // stops the loop and is logged, leaving the remaining boards registered.
                    foreach (var deviceId in _knownIds.Keys.ToList())
                    {
                        FactoryJetiBoardDriver.UnregisterDriver(deviceId);
                        _knownIds.Remove(deviceId);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, $"Exception occurred at disposing of '{nameof(IDmJetiBoard)}'");
            }
        }
        #endregion
    }
}
