using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.Helpers;
using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.ManagedDevice.SerialPortDriver.Connect
{
    /// <summary>
    /// Device manager for serial ports: scanning adds and removes entries in _knownIds, and
    /// connecting opens, identifies and tracks online status for each known device.
    /// </summary>
    public sealed class DmSerialPort : IDmSerialPort
    {
        public const string DefaultFilterJetiVID = "1313";
        public const string DefaultFilterJetiPID = "8113";

        // Default virtual device
        private const string VirtualDeviceDefaultID = "VIRTUAL_SerialPort";
        // Default mock device
        private const string MockDeviceDefaultID = "MOCK_SerialPort";

        // flag indicating listing of available devices was changed in comparison to the previous one
        private bool _instancesChanged = false;

        // flag indicating instance IDs were validated or not
        private bool _instancesValidated = false;

        // Known devices and their connection configuration by device ID
        private readonly Dictionary<string, ConfigSerialPortDriver> _knownIds 
            = new Dictionary<string, ConfigSerialPortDriver>();

        // List of current Serial Ports Instances and their association to Serial port adapters
        private readonly Dictionary<string, string> _instanceIds
            = new Dictionary<string, string>();

        // Logs debug messages
        private readonly ILogger _logger;

        /// <summary>
        /// Complete list of known device IDs
        /// </summary>
        public IEnumerable<string> KnownDevices { get => _knownIds.Keys; }

        /// <summary>
        /// Gets device connection configuration data of specified devices by its <paramref name="deviceId"/> or null
        /// </summary>
        public IDeviceConnectionConfig GetDeviceConfigById(string deviceId)
        {
            return GetSerialPortConfig(deviceId);
        }

        /// <summary>
        /// Gets <see cref="IConfigSerialPortDriver"/> by specified <paramref name="deviceId"/> or null
        /// </summary>
        public IConfigSerialPortDriver GetSerialPortConfig(string deviceId)
        {
            // The key is used as given, so a null deviceId throws here.
            if (!_knownIds.ContainsKey(deviceId)) { return null; }
            return _knownIds[deviceId];
        }

        /// <summary>
        /// Gets <see cref="IManagedDevice"/> interface of the device by its unique <paramref name="deviceId"/>
        /// </summary>
        /// <returns>A <see cref="IManagedDevice "/> or null</returns>
        public IManagedDevice GetDeviceById(string deviceId)
        {
            return GetSerialPortDriverById(deviceId);
        }

        /// <summary>
        /// Gets <see cref="ISerialPortDriver"/> interface of device by its uniquie <paramref name="deviceId"/>
        /// </summary>
        public ISerialPortDriver GetSerialPortDriverById(string deviceId)
        {
            return FactorySerialPortDriver.GetDeviceById(deviceId);
        }

        /// <summary>
        /// Gets <see cref="IDeviceHierarchy{T}"/> for specified type. Typically, useful in devices containing 
        /// nested devices accessible via separate device IDs.
        /// </summary>
        public IDeviceHierarchy<string> GetDeviceHierarchyById(string deviceId)
        {
            if (!string.IsNullOrEmpty(deviceId) && _knownIds.ContainsKey(deviceId))
            {
                return new DeviceIdHierarchy(this, deviceId);
            }

            return null;
        }


        /// <summary>
        /// Event is raised, when a device is attached and available for communication
        /// </summary>
        public event EventHandler<string> DeviceAttached;

        /// <summary>
        /// Invokes event about physical device connected
        /// </summary>
        private void InvokeDeviceAttached(string deviceId)
        {
            DeviceAttached?.Invoke(this, deviceId);
        }

        /// <summary>
        /// Event is raised, when a device is removed
        /// </summary>
        public event EventHandler<string> DeviceDetached;

        /// <summary>
        /// Invokes event about physical device disconnected
        /// </summary>
        private void InvokeDeviceDetached(string deviceId)
        {
            DeviceDetached?.Invoke(this, deviceId);
        }

        /// <summary>
        /// Event is raised, when a device is open: e.g., connection to physical device is established and online
        /// </summary>
        public event EventHandler<string> DeviceOpen;

        /// <summary>
        /// Invokes event when physical device gets online
        /// </summary>
        private void InvokeDeviceOpen(string deviceId)
        {
            DeviceOpen?.Invoke(this, deviceId);
        }

        /// <summary>
        /// Event is raised, when a device is closed: e.g., connection to physical device is closed and offline
        /// </summary>
        public event EventHandler<string> DeviceClosed;

        /// <summary>
        /// Invokes event when physical device gets offline
        /// </summary>
        private void InvokeDeviceClosed(string deviceId)
        {
            DeviceClosed?.Invoke(this, deviceId);
        }

        /// <summary>
        /// Event occurs after device is attached or detached from the system or enabled/disabled
        /// </summary>
        public event EventHandler<DeviceConnectionStatusEventArgs> DeviceChanged;

        /// <summary>
        /// Invokes event notification that status of the device has changed.
        /// </summary>
        private void InvokeDeviceChanged(DeviceConnectionStatusEventArgs e)
        {
            DeviceChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Helper method for invoking "attached/detached" event notifications from event subscription
        /// </summary>
        private void Device_InvokeAttachedOrDetached(string deviceID, bool isAttached)
        {
            if (isAttached) { InvokeDeviceAttached(deviceID); }
            else { InvokeDeviceDetached(deviceID); }
        }

        /// <summary>
        /// Device Manager interface name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Informational description of objects behavior
        /// </summary>
        public string Description { get => ToString() ?? "no description"; }


        /// <summary>
        /// Identifies USB ID for Jeti devices: used as default value
        /// </summary>
        private readonly string _filterJetiVID;

        /// <summary>
        /// Identifies USB ID for Jeti devices: used as default value
        /// </summary>
        private readonly string _filterJetiPID;


        /// <summary>
        /// Operating Mode of COM Port Adapter
        /// </summary>
        public SupportedMode Mode { get; set; }


        /// <summary>
        /// Virtual Device ID
        /// </summary>
        internal string VirtualDeviceID { get; set; } = string.Empty;

        /// <summary>
        /// Include virtual devices?
        /// </summary>
        public bool WithVirtual { get; set; }


        /// <summary>
        /// Mock Device ID
        /// </summary>
        internal string MockDeviceID { get; set; } = string.Empty;

        /// <summary>
        /// Include mock devices?
        /// </summary>
        public bool WithMock { get; set; }


        public DmSerialPort(ILogger logger) : this(SupportedMode.Jeti, logger)
        {
        }

        public DmSerialPort(SupportedMode mode, ILogger logger = null)
        {
            // Assign specified values to public members:
            _logger = logger;
            Mode = mode;
            Name = ConnectDevicesHelpers.GetInterfaceName(GetType());

            // Set filters for Jeti VID and PID USB parameters
            string idVid = IsRuntimeWindowsOS ? "VID_" : string.Empty;
            string idPid = IsRuntimeWindowsOS ? "PID_" : string.Empty;
            _filterJetiVID = idVid + DefaultFilterJetiVID;
            _filterJetiPID = idPid + DefaultFilterJetiPID;
        }

        /// <summary>
        /// Informational description of objects behavior
        /// </summary>
        public override string ToString()
        {
            return "Device Manager for Serial Port devices in " + Mode + " mode";
        }

        public static readonly bool IsRuntimeWindowsOS = RuntimeInformation
            .IsOSPlatform(OSPlatform.Windows);

        /// <summary>
        /// Uploads composite configuration from file you choose or from string in memory
        /// </summary>
        public Task<bool> UploadConfigurationAsync(string configUri, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Serializes current state of all known devices as a composite configuration 
        /// to a file you choose or a string in memory
        /// </summary>
        /// <param name="configUri">Name of file or null</param>
        public Task<bool> SerializeConfigurationAsync(string configUri, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Discovers Serial Ports attached to the system and updates the list of known devices
        /// </summary>
        public void TickTimerScanResources()
        {
            Dictionary<string, ConfigSerialPortDriver> devicesDiscovered = CheckDevicesAttached();
            UpdateAttachedDevices(devicesDiscovered);
        }

        /// <summary>
        /// Update status of device discovery procedure
        /// </summary>
        private Dictionary<string, ConfigSerialPortDriver> CheckDevicesAttached()
        {
            Dictionary<string, ConfigSerialPortDriver> devicesDiscovered =
                new Dictionary<string, ConfigSerialPortDriver>();

            // Get List of Serial Port Names attached to the system:
            List<string> known = GetDevicesList();

            foreach (string deviceId in known)
            {
                // Port names were made distinct before this, so Add cannot hit a duplicate key
                // unless a port name equals a virtual or mock ID.
                devicesDiscovered.Add(deviceId, new ConfigSerialPortDriver(deviceId, true, Mode));
            }

            // Check if there is virtual device in the application now:
            string requiredID = VirtualDeviceID;
            if (WithVirtual)
            {
                // Choose or Generate "VIRTUAL" device name
                requiredID = VirtualDeviceDefaultID;
                // Add to the dictionary internally:
                devicesDiscovered.Add(requiredID, 
                    new ConfigSerialPortDriver(requiredID, true, Mode) { IsVirtual = true });
                // The chosen ID is saved so later scans report the same virtual device name.
                VirtualDeviceID = requiredID;
            }

            // Check if there is mock device in the application now:
            requiredID = MockDeviceID;
            if (WithMock)
            {
                // Choose or Generate "MOCK" device name:
                requiredID = MockDeviceDefaultID;
                // Add to the dictionary internally:
                devicesDiscovered.Add(requiredID,
                    new ConfigSerialPortDriver(requiredID, true, Mode) { IsMock = true });
                MockDeviceID = requiredID;
            }

            return devicesDiscovered;
        }

        /// <summary>
        /// Gets list of device IDs provided by hardware attached to the system
        /// </summary>
        public List<string> GetDevicesList()
        {
            List<string> found = new List<string>();

            // Call System.IO.Ports host API to search for active ports on the Host Adapter
            try
            {
                // List of Port names:
                IEnumerable<string> portNames = SerialPort.GetPortNames().Distinct();

                if (portNames != null && portNames.Any())
                {
                    // Order names in descending order
                    portNames = portNames.OrderByDescending(p => p);

                    found.AddRange(portNames);
                }
            }
            catch (Exception e)
            {
                // Medium anomaly when SerialPort fails to enumerate resources
                throw new TracedDeviceException(_logger, "Cannot enumerate system Serial Ports", e);
            }
            
            return found;
        }

        /// <summary>
        /// Update dictionary of devices attached to host OS according to 
        /// list of devices discovered by providers
        /// </summary>
        private void UpdateAttachedDevices(Dictionary<string, ConfigSerialPortDriver> devicesDiscovered)
        {
            List<string> detachedList = new List<string>();

            // Copied to a list so entries can be removed from _knownIds in the loop that follows.
            foreach (KeyValuePair<string, ConfigSerialPortDriver> item in _knownIds.ToList())
            {
                string deviceId = item.Key;
                // A port not listed in this scan is detached, even if a validated USB instance
                // once mapped to it: instance entries are kept for the life of the manager.
                if (!devicesDiscovered.ContainsKey(deviceId)) { detachedList.Add(deviceId); }
            }

            // Remove detached devices:
            foreach (string deviceId in detachedList)
            {
                // Attempt to remove the device from internal dictionary
                _knownIds[deviceId].IsAttached = false;

                // Invoke notification event up before removing entry from device database:
                InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, _knownIds[deviceId]));
                // Events are raised while the entry still exists, so handlers can still look up
                // its config.
                InvokeDeviceDetached(deviceId);

                // Mark the entry as detached in device factory also:
                FactorySerialPortDriver.UnregisterDriver(deviceId);

                // Removed only after the driver is unregistered, so a later scan can register it
                // again as a new device.
                _knownIds.Remove(deviceId);
            }

            // Attempt to find new devices in added ones:
            foreach (KeyValuePair<string, ConfigSerialPortDriver> kvp in devicesDiscovered)
            {
                // Only new devices, or known ones whose attached flag changed, raise events;
                // unchanged entries stay silent.
                if (Device_AddedOrReplaced(kvp))
                {
                    // Invoke notification event
                    InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(kvp.Key, kvp.Value));
                    Device_InvokeAttachedOrDetached(kvp.Key, kvp.Value.IsAttached);
                }
            }
        }

        /// <summary>
        /// Checks if device is attached/added to the system and returns true if yes
        /// </summary>
        /// <param name="kvp">A key/value pair of device identity</param>
        private bool Device_AddedOrReplaced(KeyValuePair<string, ConfigSerialPortDriver> kvp)
        {
            string deviceId = kvp.Key;
            ConfigSerialPortDriver status = kvp.Value;

            if (status == null) { return false; }

            ConfigSerialPortDriver known;
            if (_knownIds.TryGetValue(deviceId, out known))
            {
                // A known entry is replaced by the new config object, so flags such as IsOpen,
                // VendorId and IsDisconnected on the old one are lost.
                if (known == null || known.IsAttached != status.IsAttached)
                {
                    // As a result of this insertion, there will be replacement 
                    // in previous item with the same key (device ID)
                    _knownIds[deviceId] = status;
                    return true; 
                }

                return false;
            }

            if (!WithVirtual && status.IsVirtual) { return false; }
            if (!WithMock && status.IsMock) { return false; }

            // Attempt to create new type of COM device instance driver corresponding to the device
            if(!FactorySerialPortDriver.RegisterSerialPortDriver(deviceId, status, _logger))
            {
                // Don't add device ID/Status pair when device driver wasn't registered
                return false;
            }

            // Add new entry to dictionary (in the end because device registration may fail)
            _knownIds.Add(deviceId, status);
            // A newly added device causes USB instance validation to run again on the next connect
            // tick.
            _instancesChanged = true;
            return true;
        }

        /// <summary>
        /// Method is invoked by property individually obtained by every device at its location in hardware
        /// </summary>
        public async Task TickTimerConnectResourcesAsync()
        {
            // Validate USB instances of Serial Ports when the list of devices was changed
            await InstancesValidationAsync();

            // Snapshot of known device IDs
            List<string> availableDevices = _knownIds.Keys.ToList();

            foreach (string deviceId in availableDevices)
            {
                // The snapshot loop reads _knownIds directly, so it relies on no scan removing
                // entries while this method runs.
                ConfigSerialPortDriver status = _knownIds[deviceId];

                ISerialPortDriver device = FactorySerialPortDriver.GetDeviceById(deviceId);
                if (device != null && status != null)
                {
                    if (status.IsOpen && device.IsOpen)
                    {
                        // Read before the online check, because ControlOnlineModeAsync can move
                        // the device's timestamps.
                        bool wasOnline = status.HandshakingTimestamp > status.OfflineTimestamp;
                        // This device was recorded open: control its online mode
                        bool connected = await device.ControlOnlineModeAsync(status.IsDisconnected);

                        SyncOnlineStatus(wasOnline, connected, deviceId, device, status);
                    }
                    else if (status.IsAttached && !status.IsDisconnected && !status.IsOpen)
                    {
                        if (await TryOpenDeviceAsync(device, status))
                        {
                            status.IsOpen = true;
                            // Passing false as wasOnline makes a successful open always raise
                            // DeviceOpen.
                            SyncOnlineStatus(false, true, deviceId, device, status);
                        }
                        else
                        {
                            // Couldn't open the device
                            status.IsOpen = false;

                            SyncOnlineStatus(false, false, deviceId, device, status);

                            // Guard: don't disconnect the device when listing of Serial Port instances 
                            // was not conclusive (use Jeti mode to check if filtering was enabled by default)
                            if(string.IsNullOrEmpty(status.VendorId)
                                && (!_instancesValidated || Mode != SupportedMode.Jeti))
                            {
                                status.IsDisconnected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Note: you know that device is attached then attempt to open it if it is not yet open
        /// </summary>
        private async Task<bool> TryOpenDeviceAsync(ISerialPortDriver device, ConfigSerialPortDriver status)
        {
            try
            {
                // Make sure driver instance and status aren't closed or destroyed
                if (device == null || status == null || !status.IsAttached) { return false; }

                // The device was already identified: report its open status
                // -------------------------
                if (!string.IsNullOrEmpty(status.VendorId)) { return device.IsOpen; }

                // New connection: switch to mode operation
                // -------------------------
                FactorySerialPortDriver.SwitchOperationMode(device, Mode);

                // Pre-check if Instance ID of the device was found and validated:
                if (_instancesValidated && Mode == SupportedMode.Jeti)
                {
                    // Jeti devices on a validated instance list must be tied to a USB instance
                    // with the expected VID and PID before the port is opened.
                    string reqUsbVID = _filterJetiVID;
                    string reqUsbPID = _filterJetiPID;

                    // Verify VID and PID values pf Jeti adapter for Windows devices:
                    // ----------------------------
                    foreach (KeyValuePair<string, string> item in _instanceIds.ToList())
                    {
                        string deviceId = item.Value;
                        if (!string.IsNullOrEmpty(deviceId))
                        {
                            // On Linux, validated instance entries map the port name to itself, so
                            // this match only finds a device that passed the udevadm model and
                            // vendor check.
                            if (deviceId.Equals(device.DeviceId))
                            {
                                if(IsRuntimeWindowsOS)
                                {
                                    string instanceId = item.Key;
                                    bool verified = !string.IsNullOrEmpty(instanceId)
                                            && instanceId.Contains(reqUsbVID)
                                            && instanceId.Contains(reqUsbPID);

                                    // Windows: Mark status according to USB ID verification status:
                                    status.InstanceId = new KeyValuePair<string, bool>(instanceId, verified);
                                }
                                else
                                {
                                    // Other OS: consider the device instance verified by default
                                    string uniqueId = device.DeviceId;
                                    bool verified = true;
                                    status.InstanceId = new KeyValuePair<string, bool>(uniqueId, verified);
                                }
                            }
                        }
                    }

                    // Failing to find instance ID or USB ID verification is fatal error
                    if (!status.InstanceId.Value) { return false; }
                }

                // Perform connection: no device port configuration required except baudrate: which will be chosen automatically
                bool connected = await device.OpenAsync(new string[0]);
                if (connected)
                {
                    // In shutter mode the device is given one second after the port opens before
                    // it is queried.
                    if (Mode == SupportedMode.Shutter)
                    {
                        // Prolong after reopening the port in Shutter command: NECESSARY
                        await Task.Delay(1000);
                    }

                    // Check and download special identification from the device, e.g. find both Vendor ID and TimerSync
                    connected = await status.ExtractVendorIdAsync(device, CancellationToken.None);
                }

                // SPECIAL FALLBACK FOR SHUTTER COMMAND MODE:
                if (!connected && Mode == SupportedMode.Shutter)
                {
                    // Fallback: switch the adapter to Jeti mode
                    FactorySerialPortDriver.SwitchOperationMode(device, SupportedMode.Jeti);
                    status.Mode = SupportedMode.Jeti;

                    // Check and download special identification from the device, e.g. find both Vendor ID and TimerSync
                    connected = await status.ExtractVendorIdAsync(device, CancellationToken.None);
                }

                // The port is closed on failure so the next tick can open it again.
                if(!connected)
                {
                    // Connection failed - close port explicitly so re-connection on next time-lapse will be possible
                    await device.CloseAsync();
                }

                return connected;
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, $"Cannot open Serial Port '{device?.DeviceId}' in mode '{Mode}'");
                return false;
            }
        }

        /// <summary>
        /// Synchronizes status of online/offline upon opening or closure of device by another process: including system internal
        /// </summary>
        /// <returns>False means no change in internal status of online mode while true: was changed</returns>
        private bool SyncOnlineStatus(bool wasOnline, bool connected, string deviceId, IManagedDevice device, ConfigSerialPortDriver status)
        {
            // Raises open or closed events only when the online state actually changes, and always
            // copies the matching timestamp from the device.
            bool wasChanged = false;
            if (connected)
            {
                // Check if 'open' or (online) status was changed:
                status.HandshakingTimestamp = device.HandshakingTimestamp;
                if (!wasOnline)
                {
                    // From now: online mode active:
                    try
                    {
                        InvokeDeviceOpen(deviceId);
                        InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, status));
                    }
                    catch { }
                    wasChanged = true;
                }
            }
            else
            {
                status.OfflineTimestamp = device.OfflineTimestamp;
                if (wasOnline)
                {
                    // Invoke notification event
                    try
                    {
                        InvokeDeviceClosed(deviceId);
                        InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, status));
                    }
                    catch { }
                    wasChanged = true;
                }
            }
            return wasChanged;
        }

        /// <summary>
        /// Validate instances of Serial Port adapters to match the subject of search by its identifier
        /// </summary>
        private async Task<bool> InstancesValidationAsync()
        {
            // Validation runs only after new devices were added. Until then the previous result in
            // _instancesValidated is kept.
            if (!_instancesChanged)
            {
                return true;
            }

            // Outside Jeti mode no USB filtering applies, so the instances count as not validated
            // and no device is rejected by USB ID.
            if (Mode != SupportedMode.Jeti)
            {
                _instancesChanged = false;
                _instancesValidated = false;
                return true;
            }

            string filterVid = _filterJetiVID;
            string filterPid = _filterJetiPID;

            bool outcome = false;
            try
            {
                // Path to executable: we assume it is in system PATH variable
                string exePath = IsRuntimeWindowsOS ? Path.Combine("pnputil")
                    : Path.Combine("udevadm");

                // Enumerate USB: Port devices
                // -----------------------------
                // Windows OS: '/enum-devices /connected /class "Ports"': results may include multitude of USB devices
                List<string> serialPortInstances = await ListSerialPortDevices_AnyOS_Async(exePath);

                // Returning here skips the catch, but the finally block still marks validation as
                // failed.
                if (serialPortInstances.Count < 1) { return false; }

                // Enumerate all serial port instances to find COM port associations and check their VID/PID:
                // ------------------------
                foreach (string instance in serialPortInstances)
                {
                    // Instances already recorded are skipped, so each one is examined at most once
                    // for the life of the manager.
                    if (!_instanceIds.ContainsKey(instance))
                    {
                        if (IsRuntimeWindowsOS)
                        {
                            if (!(instance.Contains(filterVid) && instance.Contains(filterPid)))
                            {
                                // Set value an empty COM port for mismatching instance key
                                _instanceIds.Add(instance, string.Empty);

                                string issueMsg = "USB instance ID " + instance + " - filtered out: does not match VID and PID";
                                _logger?.LogDebug(issueMsg);
                                continue;
                            }
                        }
                        else
                        {
                            // Linux: add the instance key before its Model ID and Vendor ID are validated
                            _instanceIds.Add(instance, string.Empty);
                        }

                        // Get list of details for specific USB instance
                        string safeInstance = instance.Replace("\"", string.Empty);
                        string arguments = string.Empty;
                        if (IsRuntimeWindowsOS)
                        {
                            arguments = string.Join(" ", 
                                new string[] { @"/enum-devices /connected /instanceid """ + safeInstance + "\"" });
                        }
                        else
                        {
                            arguments = string.Join(" ",
                                new string[] { @"info -n """ + safeInstance + "\"" });
                        }

                        string output = await RunProcessAndExtractOutput(exePath, arguments, _logger);
                        _logger?.LogDebug("Detailed information on USB instance ID " + instance + ": \n" + output);

                        // SAMPLE: '\Device\USBPDO-12\VID_1313&PID_8113&MI_00#7&74f78d3&0&0000#{b85b7eda-cd35-43f1-9b8d-22b17a658e55} (COM12)'

                        // gets all details of device ID specified in response string and validate VID/PID 
                        string idModelKey = "ID_MODEL_ID";
                        string idVendorKey = "ID_VENDOR_ID";

                        // On Windows this captures the port name in parentheses; on Linux it
                        // captures the key name in group 2 and the value after '=' in group 3.
                        string regularExpression = IsRuntimeWindowsOS ? @"\((COM\d+)\)" : @"^(.*?(" + idModelKey + "|" + idVendorKey + ").*?=(.*?))$";

                        bool validModelId = false, validVendorId = false;
                        using (StringReader reader = new StringReader(output))
                        {
                            // Iterate the "output string" to find valid COM port association and VID/PID using regular expression
                            string textLine;
                            while ((textLine = reader.ReadLine()) != null)
                            {
                                // Search COM Port association with device instance ID:
                                Match associationMatch = Regex.Match(textLine, regularExpression);
                                if (associationMatch.Success)
                                {
                                    if (IsRuntimeWindowsOS)
                                    {
                                        string dedicatedCOM = associationMatch.Groups[1].Value;

                                        // Associate com adapterID to dedicated device on the instance ID:
                                        _instanceIds.Add(instance, dedicatedCOM);

                                        string msg = "USB instance ID " + instance + " - connected to Serial Port: " + dedicatedCOM;
                                        _logger?.LogDebug(msg);
                                    }
                                    else
                                    {
                                        string keyValue = associationMatch.Groups[2].Value;
                                        string istValue = associationMatch.Groups[3].Value;

                                        // Check for model is compatible:
                                        if (idModelKey.Equals(keyValue))
                                        {
                                            // Model and vendor flags are kept across lines, so the
                                            // two keys can appear in either order in the udevadm
                                            // output.
                                            validModelId = filterPid.Equals(istValue);
                                        }

                                        // Check for vendor is compatible:
                                        if (idVendorKey.Equals(keyValue))
                                        {
                                            validVendorId = filterVid.Equals(istValue);
                                        }

                                        // Both model and vendor ids are valid:
                                        // we consider instance key and port key as the same:
                                        if (validModelId && validVendorId)
                                        {
                                            _instanceIds[instance] = instance;

                                            string msg = "USB instance ID " + instance +
                                                " - validated by Model ID and Vendor ID using 'udevadm' tool";
                                            _logger?.LogDebug(msg);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // No exceptions were thrown before:
                outcome = true;
            }
            catch (Exception e)
            {
                // Medium severity issue means listing of Serial Ports instances cannot identify a specific device:
                _logger?.LogInformation(e, "Cannot run validation of Serial Port Devices by their USB descriptors");
            }
            finally
            {
                // Whatever the outcome, validation will not run again until a new device is added.
                _instancesChanged = false;
                _instancesValidated = outcome;
            }

            return outcome;
        }

        /// <summary>
        /// Enumerate Serial Ports instances for Windows OS
        /// </summary>
        /// <param name="exePath">USB tools path: e.g. 'pnputil' for Windows; 'udevadm' for Linux</param>
        private async Task<List<string>> ListSerialPortDevices_AnyOS_Async(string exePath)
        {
            // Linux OS: known serial port names are used as instances
            if (!IsRuntimeWindowsOS) { return _knownIds.Keys.ToList(); }

            // Windows OS:
            List<string> instances = new List<string>();

            string arguments = string.Join(" ",
                new string[] {"/enum-devices /connected /class \"Ports\""});

            string output = await RunProcessAndExtractOutput(exePath, arguments, _logger);
            if (string.IsNullOrEmpty(output))
            {
                // Setting this flag here is overwritten by the finally block of
                // InstancesValidationAsync.
                _instancesValidated = false;
                return instances;
            }

            _logger?.LogTrace("Listing of Serial Port Devices: " + output);

            // Find USB instance ID:
            // Note: the symbol '&' is not a special one in regular expression, do they are no need to be shielded
            string regularExpression = @"USB\\VID_[0-9]{4}&PID_[0-9]{4}\\[^\s]*$";

            // Iterate the "output string" to find valid COM port association and VID/PID using regular expression
            using (StringReader reader = new StringReader(output))
            {
                string textLine;
                while ((textLine = reader.ReadLine()) != null)
                {
                    Match instanceMatch = Regex.Match(textLine, regularExpression);
                    if (instanceMatch.Success)
                    {
                        string instanceValue = instanceMatch.Value;

                        instances.Add(instanceValue);
                    }
                }
            }

            return instances;
        }

        /// <summary>
        /// Runs external executable file to analyze its standard output
        /// </summary>
        private static async Task<string> RunProcessAndExtractOutput(string exePath, string arguments, ILogger logger)
        {
            // Failures of any kind yield an empty string, which callers treat as no data.
            if(string.IsNullOrEmpty(exePath) || string.IsNullOrEmpty(exePath))
            {
                return string.Empty;
            }

            ProcessStartInfo processStartInfo = new ProcessStartInfo()
            {
                FileName = exePath,
                RedirectStandardOutput = true, RedirectStandardError = true,
                UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true
            };

            if(!string.IsNullOrEmpty(arguments)) { processStartInfo.Arguments = arguments; }

            StringBuilder output = new StringBuilder(), error = new StringBuilder();

            try
            {
                using (Process process = Process.Start(processStartInfo))
                {
                    if(process == null) { throw new InvalidOperationException("Null process on start"); }

                    // Standard output is read completely before standard error.
                    output.Append(await process.StandardOutput.ReadToEndAsync());
                    error.Append(await process.StandardError.ReadToEndAsync());
                    process.WaitForExit();

                    // A non-zero exit code discards any output, so callers see the same result as
                    // a failed launch.
                    if (process.ExitCode != 0)
                    {
                        logger?.LogInformation("Issues in execution operation: " + exePath + " " + arguments);

                        logger?.LogInformation($"Standard Error output: {error}");
                        logger?.LogInformation($"Standard output: {output}");

                        return string.Empty;
                    }

                    return output.ToString();
                }
            }
            catch (Exception e)
            {
                logger?.LogWarning(e, "Cannot execute operation: " + exePath + " " + arguments);
                return string.Empty;
            }
        }

        /// <summary>
        /// Enable/disable hardware by its <paramref name="deviceId"/>: in asynchronous way
        /// </summary>
        /// <param name="deviceId">Unique device ID</param>
        /// <param name="connectBack">Enable command flag</param>
        /// <returns></returns>
        public async Task<bool> SetDeviceDisconnectedByIdAsync(string deviceId, bool connectBack = false)
        {
            ConfigSerialPortDriver status;
            if (_knownIds.TryGetValue(deviceId, out status) && status != null)
            {
                // The flag is set before any other work, so even an unknown driver or a failed
                // call leaves the request recorded.
                status.IsDisconnected = !connectBack;
            }
            else { return false; }


            // When connecting back -exit with no action because method offers disabling the device only:
            if (connectBack)
            {
                // Reconnecting only clears the flag; the next connect tick opens the device again.
                return true;
            }

            IManagedDevice device = GetDeviceById(deviceId);
            // With no driver, the device counts as disconnected once its flag is set.
            bool disconnected = device is null;
            string issueMessage = "Cannot disconnect device: '" + deviceId + "'";

            try
            {
                //Device hierarchy recursive disconnectivity
                //----------
                List<IDeviceHierarchy<string>> ich = GetDeviceHierarchyById(deviceId)
                    ?.ComponentDevices?.ToList();
                // Component devices are disconnected first; a failure is only logged and does not
                // change this method's result.
                if (ich != null && ich.Any())
                {
                    foreach (IDeviceHierarchy<string> component in ich)
                    {
                        IConnectDevices manager = component?.Manager;
                        string componentId = component?.Device;
                        if (manager != null && componentId != null)
                        {
                            if(!await manager.SetDeviceDisconnectedByIdAsync(componentId))
                            {
                                _logger?.LogInformation("Cannot disconnect component device: '" + componentId 
                                    + "' - of device '" + deviceId + "'");
                            }
                        }
                    }
                }


                if (device == null) { return true; }

                // First check the status of property
                bool wasOnline = status.HandshakingTimestamp > status.OfflineTimestamp;

                // Set/Reset "Offline" mode of device "IsOffline" property
                bool connected = await device.ControlOnlineModeAsync(status.IsDisconnected);

                // Detect if device status was changed and provide instant notification:
                SyncOnlineStatus(wasOnline, connected, deviceId, device, status);
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, issueMessage);
            }
            finally
            {
                // The final flag follows the device's own offline state, so the result shows
                // whether the device actually went offline.
                if (device != null) { status.IsDisconnected = device.IsOffline; }
                disconnected = status.IsDisconnected == !connectBack;

                // Update issue message
                issueMessage = disconnected ? "Device '" + deviceId + "' was disconnected" : issueMessage;

                // Informative message
                _logger?.LogDebug(issueMessage);
            }

            return disconnected;
        }

        /// <summary>
        /// Dispose all device instances
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases resources, including software objects and possibly hardware-allocated memory,
        /// depending on the <paramref name="bDisposing"/> value
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            if (!bDisposing) { return; }

            try
            {
                using (ManualResetEvent fncCompleted = new ManualResetEvent(false))
                {
                    // Dispose instances of connectivity class objects, drivers to devices:
                    List<string> disposable = _knownIds.Keys.ToList();
                    {
                        foreach (string deviceId in disposable)
                        {
                            FactorySerialPortDriver.UnregisterDriver(deviceId);
                            _knownIds.Remove(deviceId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, "Exception occurred at disposing of 'IDmSerialPort'");
            }
        }
    }
}
