using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;
using Thorlabs.ManagedDevice.Helpers;
using Thorlabs.ManagedDevice.Trace;
using Microsoft.Extensions.Logging;
using Thorlabs.SpectraData;

namespace Thorlabs.ManagedDevice.EthernetPortDriver.Connect
{
    /// <summary>
    /// The Ethernet Port device manager for interactions with the registered Ethernet Port device(s)
    /// </summary>
    public sealed class DmEthernetPort :
        IDmEthernetPort, IConnectDevices, IDisposable
    {

        #region Events: hardware status support

        /// <summary>
        /// Occurs when any devices detected
        /// </summary>
        public event EventHandler<string>? DeviceAttached;

        /// <summary>
        /// Sends event about device emerged
        /// </summary>
        /// <param name="deviceId">The device identifier</param>
        private void InvokeDeviceAttached(string deviceId)
        {
            DeviceAttached?.Invoke(this, deviceId);
        }

        /// <summary>
        /// Occurs when a device disappeared
        /// </summary>
        public event EventHandler<string>? DeviceDetached;

        /// <summary>
        /// Sends event about device disconnected
        /// </summary>
        /// <param name="deviceId">The device identifier</param>
        private void InvokeDeviceDetached(string deviceId)
        {
            DeviceDetached?.Invoke(this, deviceId);
        }

        /// <summary>
        /// Occurs when a device got open
        /// </summary>
        public event EventHandler<string>? DeviceOpen;

        /// <summary>
        /// Sends event about device item opened
        /// </summary>
        /// <param name="deviceId">The device identifier</param>
        private void InvokeDeviceOpen(string deviceId)
        {
            DeviceOpen?.Invoke(this, deviceId);
        }

        /// <summary>
        /// Occurs when a workable device got closed
        /// </summary>
        public event EventHandler<string>? DeviceClosed;

        /// <summary>
        /// Sends event about device item closed
        /// </summary>
        /// <param name="deviceId">The device identifier</param>
        private void InvokeDeviceClosed(string deviceId)
        {
            DeviceClosed?.Invoke(this, deviceId);
        }

        /// <summary>
        /// Occurs when the status of device has been changed
        /// </summary>
        public event EventHandler<DeviceConnectionStatusEventArgs>? DeviceChanged;

        /// <summary>
        /// Sends event about device statuses
        /// </summary>
        /// <param name="e">The device status arguments</param>
        private void InvokeDeviceChanged(DeviceConnectionStatusEventArgs e)
        {
            DeviceChanged?.Invoke(this, e);
        }
        #endregion Events: hardware status support

        /// <summary>
        /// Invokes if Device Attached or Detached 
        /// </summary>
        /// <param name="deviceID">The device identifier</param>
        /// <param name="isAttached">If it is attached - this is true, and along that Attached is sending, else - Detached is sending</param>
        private void Device_InvokeAttachedOrDetached(string deviceID, bool isAttached)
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

        /// <summary>
        /// The manager name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The manager description
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description => ToString() ?? "no description";

        /// <summary>
        /// Gets or sets the Ethernet Port mode if Shutter is expected then this mode has to be set before open LEDs devices  
        /// </summary>
        public SupportedMode Mode { get; set; } = SupportedMode.Jeti;

        /// <summary>
        /// Gets or sets a value indicating whether [with virtual].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [with virtual]; otherwise, <c>false</c>.
        /// </value>
        public bool WithVirtual { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether [with mock].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [with mock]; otherwise, <c>false</c>.
        /// </value>
        public bool WithMock { get; set; } = false;

        private readonly ILogger? _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DmEthernetPort"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public DmEthernetPort(ILogger logger) : this(SupportedMode.Jeti, logger)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DmEthernetPort"/> class.
        /// </summary>
        /// <param name="mode">The Ethernet Port mode.</param>
        /// <param name="logger">The logger.</param>
        public DmEthernetPort(SupportedMode mode, ILogger? logger)
        {
            Mode = mode;
            _logger = logger;
            Name = ConnectDevicesHelpers.GetInterfaceName(GetType());
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return "Device Manager for Ethernet Port devices in " + Mode.ToString() + " mode";
        }

        /// <summary>
        /// Gets the discovery ip addresses, which are planned to be attached
        /// </summary>
        /// <value>IP addresses.</value>
        public IEnumerable<string> DiscoveryIpAddresses => _discoveryIPAddresses.Where(kvp => kvp.Value).Select(item => item.Key);
        /// <summary>
        /// Registers the device ip address for this manager
        /// </summary>
        /// <param name="ipAddress">The IP Address.</param>
        /// <returns>
        /// <c>true</c> if there is an actual registration has happened ; otherwise, <c>false</c>.
        /// </returns>
        public bool RegisterDeviceIpAddress(string ipAddress)
        {
            // Null or empty input throws; anything else must parse as a dotted IPv4 address and is
            // stored in its parsed form.
            if (string.IsNullOrEmpty(ipAddress)) { throw new ArgumentNullException(nameof(ipAddress), "IP Address must be not empty"); }

            if (!TypeMaskIp.TryParseIntoAddress(ipAddress, out string ipChecked))
            {
                throw new TracedDeviceException(_logger, "Invalid IP Address format: expected to be " +
                    "'^(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\\.(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\\.(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\\.(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])$'");
                
            }

            return RegisterIPAddressTargetSilent(ipChecked);
        }

        /// <summary>
        /// Registers an IP address, doesn't check for malformed IP address
        /// </summary>
        /// <param name="ipAddress">The IP Address.</param>
        /// <returns>
        /// <c>true</c> if there is an actual registration has happened ; otherwise, <c>false</c>.
        /// </returns>
        private bool RegisterIPAddressTargetSilent(string? ipAddress)
        {
            // Config files may hold empty or missing addresses; these are skipped without error.
            if (ipAddress == null || string.IsNullOrEmpty(ipAddress))
            {
                return false;
            }

            lock (_discoveryIPAddressesLock)
            {
                if (_discoveryIPAddresses.ContainsKey(ipAddress))
                {
                    var lastStatus = _discoveryIPAddresses[ipAddress];
                    _discoveryIPAddresses[ipAddress] = true;

                    // Returns true only when the entry flips from a discovered-only address
                    // (false) to a target (true); re-registering an existing target returns false.
                    return !lastStatus;
                }

                _discoveryIPAddresses.Add(ipAddress, true);

                return true;
            }
        }

        /// <summary>
        /// Unregisters the device ip address for this manager
        /// </summary>
        /// <param name="ipAddress">The ip address of device.</param>
        /// <returns>
        ///   <c>true</c> if an actual unregistration has happened; otherwise, <c>false</c>.
        /// </returns>
        public bool UnregisterDeviceIpAddress(string ipAddress)
        {
            lock (_discoveryIPAddressesLock)
            {
                // The exact string is tried first, then its parsed form, so an address written
                // differently from the stored one can still be removed.
                if (_discoveryIPAddresses.ContainsKey(ipAddress))
                {
                    return _discoveryIPAddresses.Remove(ipAddress);
                }

                if (TypeMaskIp.TryParseIntoAddress(ipAddress, out var ipChecked))
                {
                    // Discovered-only entries (value false) are removed as well, though a later
                    // scan adds them back if the device answers.
                    return _discoveryIPAddresses.ContainsKey(ipChecked) && _discoveryIPAddresses.Remove(ipChecked);
                }

                return false;
            }
        }

        /// <summary>
        /// Uploads the configuration asynchronously
        /// </summary>
        /// <param name="configUri">The configuration source</param>
        /// <param name="cancellationToken">The cancellationToken is Token</param>
        /// <returns>
        /// The in boolean the result of operation
        /// </returns>
        public async Task<bool> UploadConfigurationAsync(string configUri, CancellationToken cancellationToken)
        {
            string issue = "Cannot upload configuration into " + Name + " from given file";

            try
            {
                var task = Task.Run(() => UploadConfiguration(configUri, issue), cancellationToken);
                var result = await task;

                // An awaited faulted task throws, so this branch does not run on failure; errors
                // and cancellation land in the catch below.
                if (task.Exception != null)
                {
                    _logger?.LogInformation(task.Exception, TracedDeviceException.CombineHeaderWithMessage(issue, "Cannot upload configuration from: " + configUri));
                    return false;
                }

                return result;
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, TracedDeviceException.CombineHeaderWithMessage(issue, "Cannot upload configuration from: " + configUri));
                return false;
            }
        }

        /// <summary>
        /// Performs configuration uploading
        /// </summary>
        /// <param name="configUri">The configuration source</param>
        /// <param name="header">The message header</param>
        /// <returns>The operation result</returns>
        private bool UploadConfiguration(string configUri, string header)
        {
            if (!ToolValidation.CheckInvalidCharsInStringForPath(configUri))
            {
                _logger?.LogInformation(TracedDeviceException.CombineHeaderWithMessage(header, "Invalid filename: " + configUri));
                return false;
            }

            if (!File.Exists(configUri))
            {
                _logger?.LogInformation(TracedDeviceException.CombineHeaderWithMessage(header, "File not found: " + configUri));
                return false;
            }

            ConnectSettings? settings = null;
            // Deserialization errors are not caught here; they reach the catch in
            // UploadConfigurationAsync and give false.
            using (XmlReader xr = XmlReader.Create(configUri))
            {
                settings =
                    new XmlSerializer(typeof(ConnectSettings))
                    .Deserialize(xr) as ConnectSettings;
            }

            // Addresses are merged into the existing ones; none are removed and Mode is not
            // changed.
            return UploadConfiguration(settings);
        }

        /// <summary>
        /// Performs configuration uploading
        /// </summary>
        /// <param name="config">The configuration settings</param>
        /// <returns>The operation result</returns>
        public bool UploadConfiguration(ConnectSettings? config)
        {
            if (config == null)
            {
                _logger?.LogInformation("Cannot upload Configuration, Given Config data are empty");
                return false;
            }

            // Each address is registered without format checks; invalid ones become targets too.
            foreach (var parameter in config.TargetAddressIp)
            {
                RegisterIPAddressTargetSilent(parameter?.Address);
            }

            return true;
        }

        /// <summary>
        /// Serializes the configuration asynchronous.
        /// </summary>
        /// <param name="configUri">The configuration destination</param>
        /// <param name="cancellationToken">The cancellationToken is Token</param>
        /// <returns>The in boolean the result of operation</returns>
        public async Task<bool> SerializeConfigurationAsync(string configUri, CancellationToken cancellationToken)
        {
            string issue = "Cannot serialize configuration of " + Name + " from given Uri";
            // The path stands in as the id in log messages, with "null" when none is given.
            string drvId = configUri ?? "null";
            try
            {
                var task = Task.Run(() => SerializeConfiguration(configUri, issue, drvId), cancellationToken);
                var result = await task;
                if (task.Exception != null)
                {
                    _logger?.LogInformation(task.Exception, TracedDeviceException.CombineHeaderWithMessage(issue, "For device '" + drvId + "' cannot serialize configuration"));
                    return false;
                }
                return result;
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, TracedDeviceException.CombineHeaderWithMessage(issue, "For device '" + drvId + "' cannot serialize configuration"));
                return false;
            }
        }

        /// <summary>
        /// Performs configuration serialization
        /// </summary>
        /// <param name="configUri">The configuration destination</param>
        /// <param name="header">The message header</param>
        /// <param name="deviceId">The device ID.</param>
        /// <returns>The operation result</returns>
        private bool SerializeConfiguration(string configUri, string header, string deviceId)
        {
            if (configUri == null || !ToolValidation.CheckInvalidCharsInStringForPath(configUri))
            {
                _logger?.LogInformation(TracedDeviceException.CombineHeaderWithMessage(header, "For device '" + deviceId + "' Invalid filename: " + configUri));
                return false;
            }

            string? folder = Path.GetDirectoryName(configUri);
            // GetDirectoryName gives null for a root path; a bare file name gives an empty string,
            // which stands for the current folder.
            if (folder == null)
            {
                _logger?.LogInformation(TracedDeviceException.CombineHeaderWithMessage(header, "For device '" + deviceId + "' recognize directory component in destination Uri: " + configUri));
                return false;
            }

            if (folder.Length == 0)
            {
                folder = ".";
            }

            Directory.CreateDirectory(folder);
            if (!Directory.Exists(folder))
            {
                _logger?.LogInformation(TracedDeviceException.CombineHeaderWithMessage(header, "For device '" + deviceId + "' cannot locate directory within destination Uri: " + folder));
                return false;
            }

            ConnectSettings settings = GetConfiguration();
            XmlSerializer ser = new XmlSerializer(typeof(ConnectSettings));
            // FileMode.Create truncates an existing file so a shorter document leaves no stale XML
            // behind.
            using (Stream fs = new FileStream(configUri, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            using (TextWriter tw = new StreamWriter(fs))
            {
                ser.Serialize(tw, settings);
            }

            return true;
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <returns>The configuration instance</returns>
        public ConnectSettings GetConfiguration()
        {
            // Only targets are saved: DiscoveryIpAddresses leaves out broadcast-only addresses,
            // and entries failing validation are dropped.
            ConnectSettings result = new ConnectSettings(Mode);
            foreach (string strIp in DiscoveryIpAddresses)
            {
                TypeMaskIp parameter = new TypeMaskIp(strIp);
                if (ConnectSettings.ValidateObject(parameter, out List<ValidationResult>? _))
                {
                    result.TargetAddressIp.Add(parameter);
                }
            }

            return result;
        }

        /// <summary>
        /// Validates the serializable settings.
        /// </summary>
        /// <param name="data">The settings to be validated.</param>
        /// <returns> <c>true</c> means that the settings are valid; otherwise, <c>false</c>. </returns>
        private bool ValidateSerializableSettings(IValidatableObject data)
        {
            if (!ConnectSettings.ValidateObject(data, out List<ValidationResult>? validationResults))
            {
                foreach (ValidationResult? result in validationResults)
                {
                    _logger?.LogInformation("Invalid Settings Dataset in '" + result?.MemberNames?.FirstOrDefault() + "': " + result?.ErrorMessage);
                }

                return false;
            }

            return true;
        }

        #region Ethernet Port discovery logic

        /// <summary>
        /// Gets the identifiers of the registered devices.
        /// </summary>
        /// <returns> the list of identifiers of registered devices. </returns>
        public System.Collections.Generic.IEnumerable<string> KnownDevices => _knownIds.Keys;

        /// <summary>
        /// Gets the device configuration by id
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns></returns>
        public IDeviceConnectionConfig? GetDeviceConfigById(string deviceId)
        {
            return GetEthernetPortConfig(deviceId);
        }

        /// <summary>
        /// Gets the EthernetPort configuration by id
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>The IConfigEthernetPortDriver</returns>
        public IConfigEthernetPortDriver? GetEthernetPortConfig(string deviceId)
        {
            // Returns null for unknown ids instead of throwing.
            return _knownIds.TryGetValue(deviceId, out var result) ? result : null;
        }

        /// <summary>
        /// Gets the device by identifier.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns></returns>
        public IManagedDevice? GetDeviceById(string deviceId)
        {
            return GetEthernetPortDriverById(deviceId);
        }

        /// <summary>
        /// Gets the EthernetPort driver by id
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>The IEthernetPortDriver</returns>
        public IEthernetPortDriver? GetEthernetPortDriverById(string deviceId)
        {
            return FactoryEthernetPortDriver.GetDeviceById(deviceId);
        }

        /// <summary>
        /// Gets the device hierarchy identifier with AICS
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>IDeviceHierarchy</returns>
        public IDeviceHierarchy<string>? GetDeviceHierarchyById(string deviceId)
        {
            // A hierarchy is built only for ids this manager currently knows.
            if (string.IsNullOrEmpty(deviceId) || !_knownIds.ContainsKey(deviceId))
            {
                return null;
            }

            return new DeviceIdHierarchy(this, deviceId);
        }

        #region  LED Discovery Logic

        #region Implementation: CheckDevicesAttached

        /// <summary>
        /// Searching for Ethernet port devices connected to the system in the detected ip addresses
        /// extended by registered in ConnectSetting ips.
        /// </summary>
        /// <returns>List of virtual "EthernetPort configuration" instances created by discovering resources</returns>
        private Dictionary<string, ConfigEthernetPortDriver> CheckDevicesAttached()
        {
            // Keys are device ids, which for real devices are the IP address strings;
            // UpdateAttachedDevices treats any known id missing from this dictionary as detached.
            Dictionary<string, ConfigEthernetPortDriver> configurationsRealDevices = new Dictionary<string, ConfigEthernetPortDriver>();

            // find all Connected resources
            List<string> ipAddresses = GetDevicesList();

            lock (_discoveryIPAddressesLock)
            {
                // remember discovered addresses, not treated as targets
                foreach (string discoveredIp in ipAddresses)
                {
                    if (!string.IsNullOrEmpty(discoveredIp) && !_discoveryIPAddresses.ContainsKey(discoveredIp))
                    {
                        // Broadcast-found addresses are stored with false so they are not
                        // persisted as targets, yet they stay in the scan list on later ticks even
                        // if they stop answering.
                        _discoveryIPAddresses.Add(discoveredIp, false);
                    }
                }

                // extend by all known addresses
                foreach (string knownIp in _discoveryIPAddresses.Keys)
                {
                    // Every address ever seen or registered is probed, so a device found once by
                    // broadcast keeps its entry in the returned dictionary and is not reported as
                    // detached when it goes quiet.
                    if (!ipAddresses.Contains(knownIp))
                    {
                        ipAddresses.Add(knownIp);
                    }
                }
            }

            foreach (string ip in ipAddresses)
            {
                if (!configurationsRealDevices.ContainsKey(ip))
                {
                    configurationsRealDevices.Add(ip, new ConfigEthernetPortDriver(ip, true, Mode));
                }
            }

            string virtDevID = VirtualDeviceID;
            if (WithVirtual)
            {
                virtDevID = VirtualDeviceDefaultID;
                // Dictionary.Add throws on a duplicate key, so this relies on the fixed virtual id
                // never matching an address already in the dictionary.
                configurationsRealDevices.Add(virtDevID, new ConfigEthernetPortDriver(virtDevID, true, Mode) // add Virtual resource for testing
                {
                    IsVirtual = true,
                });
                VirtualDeviceID = virtDevID;
            }

            string mockDevID = MockDeviceID;
            if (WithMock)
            {
                mockDevID = MockDeviceDefaultID;

                // Same duplicate-key rule as the virtual entry: the mock id must not collide with
                // a discovered or registered address.
                configurationsRealDevices.Add(mockDevID, new ConfigEthernetPortDriver(mockDevID, true, Mode) // add Mock resource for testing
                {
                    IsMock = true,
                });
                MockDeviceID = mockDevID;
            }

            return configurationsRealDevices;
        }

        /// <summary>
        /// Gets the EthernetPort devices identifiers.
        /// </summary>
        /// <returns>Listed identifiers (ip addresses) of devices</returns>
        public List<string> GetDevicesList()
        {
            List<string> result = new List<string>();
            // A mode with no positive TCP port skips the broadcast entirely and yields an empty
            // list; registered targets are still added by the caller.
            if (SupportedModeReference.PortTcpByMode(Mode) <= 0)
            {
                return result;
            }

            try
            {
                _logger?.LogDebug("UDP discovery started");
                using (UdpClient udpClass = new UdpClient())
                {
                    udpClass.EnableBroadcast = true;

                    //try to discover Ethernet Port Device by UDP using key phases
                    var endPoint = new IPEndPoint(DiscoveryAddress, BROADCAST_PORT);
                    var message = Encoding.ASCII.GetBytes(DISCOVERY_MESSAGE);
                    udpClass.Send(message, message.Length, endPoint);

                    // Receive blocks up to 500 ms per datagram; the loop below ends only through
                    // the timeout exception, so a scan lasts at least that long after the last
                    // reply.
                    udpClass.Client.ReceiveTimeout = 500;

                    try
                    {
                        while (true)
                        {
                            // endPoint is overwritten with the sender of each reply, which is how
                            // the responding device's address is learned.
                            var serverResponseData = udpClass.Receive(ref endPoint);
                            var serverResponse = Encoding.ASCII.GetString(serverResponseData);
                            // Only the first characters, up to the prefix length, are logged;
                            // shorter replies are logged whole and then skipped below.
                            _logger?.LogDebug("UDP discovery: responce " + serverResponse.Substring(0, Math.Min(serverResponse.Length, DISCOVERY_RESPONSE_PREFIX.Length)));
                            if (serverResponse.StartsWith(DISCOVERY_RESPONSE_PREFIX, StringComparison.OrdinalIgnoreCase))
                            {
                                // Use the IP address and port that you already have
                                var connectTo = new IPEndPoint(endPoint.Address, TCP_PORT);
                                _logger?.LogDebug("UDP discovery: IP " + connectTo.Address.ToString());
                                result.Add(connectTo.Address.ToString());
                            }
                        }
                    }
                    catch (SocketException se)
                    {
                        // The timeout is the normal end of discovery; any other socket error
                        // aborts the whole scan.
                        if (se.SocketErrorCode == SocketError.TimedOut)
                        {
                            _logger?.LogDebug(se, "UDP discovery timeout");
                            // No problem if the socket timed out while waiting for a response.
                        }
                        else
                        {
                            throw new TracedDeviceException(_logger, "Socket error: " + se.Message, se);
                        }
                    }
                    _logger?.LogDebug("UDP discovery finished");
                }
            }
            catch (Exception e)
            {
                // Every failure, including the rethrown socket error, is wrapped again here, so
                // callers of TickTimerScanResources see a TracedDeviceException and no partial
                // list.
                throw new TracedDeviceException(_logger, "Cannot enumerate system Ethernet Ports", e);
            }

            return result;
        }
        #endregion Implementation: CheckDevicesAttached

        #region Implementation: UpdateAttachedDevices
        /// <summary> 
        /// Updates the device handling from the device attached devices Dictionary
        /// </summary>
        /// <param name="devicesDiscovered">The currently discovered ip addresses (or other interface modality).</param>
        private void UpdateAttachedDevices(Dictionary<string, ConfigEthernetPortDriver> devicesDiscovered)
        {
            // Detached ids are collected first because removing from _knownIds while enumerating
            // it would throw.
            List<string> detachedDevices = new List<string>(); // the list of deviceIds, disappeared

            foreach (KeyValuePair<string, ConfigEthernetPortDriver> kvp in _knownIds.ToList())
            {
                string key = kvp.Key;
                if (!devicesDiscovered.ContainsKey(key))
                {
                    detachedDevices.Add(key);
                }
            }

            // Process detachment any inaccessible device
            foreach (string key in detachedDevices)
            {
                // The status is marked detached and announced before the driver is unregistered
                // and the entry dropped, so handlers can still look the device up by id.
                _knownIds[key].IsAttached = false;
                InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(key, _knownIds[key]));
                InvokeDeviceDetached(key);

                FactoryEthernetPortDriver.UnregisterDriver(key);

                _knownIds.Remove(key);
            }

            // Process attachment of new device
            foreach (KeyValuePair<string, ConfigEthernetPortDriver> kvp in devicesDiscovered)
            {
                string key = kvp.Key;
                ConfigEthernetPortDriver newStatus = kvp.Value;

                // Events fire only for new ids or a change of the attached flag, so repeated scans
                // of an unchanged device stay silent.
                if (Device_AddedOrReplaced(key, newStatus))
                {
                    InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(key, newStatus));
                    Device_InvokeAttachedOrDetached(key, newStatus.IsAttached);
                }
            }
        }

        /// <summary>
        /// Device_AddedOrReplaced
        /// </summary>
        /// <param name="key">The device Id.</param>
        /// <param name="newStatus">The new status of device.</param>
        /// <returns></returns>
        private bool Device_AddedOrReplaced(string key, ConfigEthernetPortDriver newStatus)
        {
            if (_knownIds.TryGetValue(key, out ConfigEthernetPortDriver? value))
            {
                // Replacing the status object discards open and online state held in the old
                // instance; the driver registered for the key is kept.
                if (value == null || value.IsAttached != newStatus.IsAttached)
                {
                    _knownIds[key] = newStatus;
                    return true;
                }

                return false;
            }

            // The driver is registered before the id becomes known, so GetEthernetPortDriverById
            // resolves as soon as the attach event fires.
            FactoryEthernetPortDriver.RegisterEthernetPortDriver(key, newStatus, _logger);

            _knownIds.Add(key, newStatus);

            return true;
        }
        #endregion Implementation: UpdateAttachedDevices
        #endregion LED Discovery Logic

        /// <summary>
        /// This method is called by timer to check actual connection status.  
        /// </summary>
        public void TickTimerScanResources()
        {
            var devicesAvailable = CheckDevicesAttached();
            UpdateAttachedDevices(devicesAvailable);
        }

        /// <summary>
        /// This method is called by timer to connect SourceLayers on startup
        /// </summary>
        public async Task TickTimerConnectResourcesAsync()
        {
            // A snapshot of the keys is taken because the awaits below let a scan tick change
            // _knownIds meanwhile; an id removed meanwhile makes the indexer below throw.
            var deviceIds = _knownIds.Keys.ToList();

            // now connect all possible devices
            foreach (string deviceId in deviceIds)
            {
                ConfigEthernetPortDriver status = _knownIds[deviceId];
                IEthernetPortDriver? device = FactoryEthernetPortDriver.GetDeviceById(deviceId);

                if (device != null && status != null)
                {
                    if (status.IsOpen && device.IsOpen)
                    {
                        // Online is derived from the later of the two timestamps: the last
                        // handshake after the last offline mark means online.
                        bool wasOnline = status.HandshakingTimestamp > status.OfflineTimestamp;
                        var isOnline = await device.ControlOnlineModeAsync(offlineMode: status.IsDisconnected);
                        SyncOnlineStatus(wasOnline, isOnline, deviceId, device, status);
                    }
                    else if (status.IsAttached && !status.IsDisconnected)
                    {
                        // Devices the user disconnected are not reopened here; only
                        // SetDeviceDisconnectedByIdAsync with connectBack clears that flag.
                        if (!status.IsOpen)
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
            }
        }

        private async Task<bool> TryOpenDevice(IEthernetPortDriver device, ConfigEthernetPortDriver status)
        {
            try
            {
                if (device == null || status == null || !status.IsAttached)
                {
                    return false;
                }

                // A known vendor id means the device was already identified, so no mode switch or
                // reopen is tried and the current open state is reported.
                if (!string.IsNullOrEmpty(status.VendorId))
                {
                    return device.IsOpen;
                }

                // The mode has to be switched before opening, as the Mode property notes for
                // shutter use.
                FactoryEthernetPortDriver.SwitchOperationMode(device, Mode);

                bool isOpen = await device.OpenAsync(new string[0]);
                if (isOpen)
                {
                    if (Mode == SupportedMode.Shutter)
                    {
                        // Shutter mode waits one second after opening before talking to the
                        // device, so the port is not shut while the mode changes.
                        await Task.Delay(1000);            // delay for preventing shutting port when switching modes
                    }
                    isOpen = await status.ExtractVendorIdAsync(device, CancellationToken.None);
                }

                // automatic switching to jeti mode and retry
                if (!isOpen && Mode == SupportedMode.Shutter)
                {
                    FactoryEthernetPortDriver.SwitchOperationMode(device, SupportedMode.Jeti);
                    status.Mode = SupportedMode.Jeti;
                    isOpen = await status.ExtractVendorIdAsync(device, CancellationToken.None);
                }

                // A device left open without a vendor id would be skipped by the vendor-id
                // shortcut above, so a failed identification closes it again.
                if (!isOpen)
                {
                    await device.CloseAsync();
                }

                return isOpen;
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, $"Cannot open Ethernet Port '{device?.DeviceId}' in mode '{Mode}'");
                return false;
            }
        }

        /// <summary>
        /// syncs the status of device.
        /// </summary>
        /// <param name="wasOnline"> The device was online: <c>true</c> means yes </param>
        /// <param name="device"> The device to be synchronized. </param>
        /// <param name="deviceId"> The device identifier for the given device. </param>
        /// <param name="connected">The connection result status</param>
        /// <param name="status">The device status object</param>
        /// <returns>
        /// <c>true</c> if an actual status change has happened; otherwise, <c>false</c>.
        /// </returns>
        private bool SyncOnlineStatus(bool wasOnline, bool connected, string deviceId, IManagedDevice? device, ConfigEthernetPortDriver status)
        {
            // Only transitions raise events: open when going online from offline, closed when
            // going offline from online.
            bool changed = false;
            if (connected)
            {
                // The device's timestamps are copied into the status, and these copies drive the
                // wasOnline test on the next tick; device must be non-null here.
                status.HandshakingTimestamp = device!.HandshakingTimestamp;
                if (!wasOnline)
                {
                    try
                    {
                        InvokeDeviceOpen(deviceId);
                        InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, status));
                    }
                    catch
                    { }

                    changed = true;
                }
            }
            else
            {
                status.OfflineTimestamp = device!.OfflineTimestamp;
                if (wasOnline)
                {
                    try
                    {
                        InvokeDeviceClosed(deviceId);
                        InvokeDeviceChanged(new DeviceConnectionStatusEventArgs(deviceId, status));
                    }
                    catch { }

                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Sets the device with the indicated device id for disconnected.
        /// </summary>
        /// <param name="deviceId">The device uid.</param>
        /// <param name="connectBack">Connect back the device if <c>true</c>; otherwise, <c>false</c>.</param>
        /// <returns><c>true</c> if connect operation succeeded; otherwise, <c>false</c>.</returns>
        public async Task<bool> SetDeviceDisconnectedByIdAsync(string deviceId, bool connectBack = false)
        {
            if (_knownIds.TryGetValue(deviceId, out ConfigEthernetPortDriver? status) && status != null)
            {
                // The flag is set first so the connect timer stops reopening this device while the
                // disconnect below runs.
                status.IsDisconnected = !connectBack;
            }
            else
            {
                return false;
            }

            // Reconnecting only clears the flag; the next TickTimerConnectResourcesAsync call
            // reopens the device.
            if (connectBack)
            {
                return true;
            }

            IManagedDevice? device = GetDeviceById(deviceId);

            bool isInState = device == null; // if there is no device in service - return true

            string issue = "Cannot disconnect device: '" + deviceId + "'";

            try
            {
                // Cascade disconnect component devices
                List<IDeviceHierarchy<string>>? attachedDevices = GetDeviceHierarchyById(deviceId)?.ComponentDevices?.ToList();
                if (attachedDevices != null && attachedDevices.Any())
                {
                    // Disconnect components of the device
                    foreach (IDeviceHierarchy<string> hierarchy in attachedDevices)
                    {
                        IConnectDevices? connector = hierarchy?.Manager;
                        string? componentId = hierarchy?.Device;

                        if (connector != null && componentId != null)
                        {
                            bool result = await connector.SetDeviceDisconnectedByIdAsync(componentId);
                            if (!result)
                            {
                                _logger?.LogInformation("Cannot disconnect component device: '" + componentId + "' - of device '" + deviceId + "'");
                            }
                        }
                    }
                }

                // No driver registered - return by now
                if (device == null)
                {
                    return true;
                }

                bool wasOnline = status.HandshakingTimestamp > status.OfflineTimestamp;
                // With offlineMode set from the disconnected flag, this call is
                // expected to take the device offline.
                bool isOnline = await device.ControlOnlineModeAsync(offlineMode: status.IsDisconnected);
                SyncOnlineStatus(wasOnline, isOnline, deviceId, device, status);
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, issue);
            }
            finally
            {
                if (device != null)
                {
                    // The final flag follows the device's real offline state, so a device that
                    // stays online is reported as not disconnected.
                    status.IsDisconnected = device.IsOffline;
                }

                // The result is true only when the flag ended up matching the request; connectBack
                // is always false by this point.
                isInState = status.IsDisconnected == !connectBack;

                issue = isInState ? "Device '" + deviceId + "' was disconnected" : issue;

                _logger?.LogDebug(issue);
            }

            return isInState;
        }

        #endregion Ethernet Port discovery logic

        #region Disposition
        private readonly Dictionary<string, ConfigEthernetPortDriver> _knownIds = new Dictionary<string, ConfigEthernetPortDriver>();

        internal string VirtualDeviceID { get; set; } = string.Empty;

        internal string MockDeviceID { get; set; } = string.Empty;

        /// <summary>
        /// Default virtual device ID
        /// </summary>
        private const string VirtualDeviceDefaultID = "VIRTUAL_EthernetPort";

        /// <summary>
        /// Default mock device ID
        /// </summary>
        private const string MockDeviceDefaultID = "MOCK_EthernetPort";

        /// <summary>
        /// Port number for searching Port in the network
        /// </summary>
        private const int BROADCAST_PORT = 2362;

        /// <summary>
        /// Port number for connect to the Port in the network
        /// </summary>
        private const int TCP_PORT = 2101;

        /// <summary>
        /// Message for searching Port in the network
        /// </summary>
        private const string DISCOVERY_MESSAGE = "JETI";

        /// <summary>
        /// Filter for response message from Port in the network
        /// </summary>
        private const string DISCOVERY_RESPONSE_PREFIX = "JETI";

        /// <summary>
        /// Environment variable naming the address the discovery message is sent to instead of the
        /// broadcast address, e.g. 127.0.0.1
        /// </summary>
        public const string DiscoveryAddressVariable = "THORLABS_ETHERNET_DISCOVERY_ADDRESS";

        /// <summary>
        /// Address the discovery message is sent to
        /// </summary>
        public IPAddress DiscoveryAddress { get; } =
            IPAddress.TryParse(Environment.GetEnvironmentVariable(DiscoveryAddressVariable) ?? string.Empty, out IPAddress? address) ? address : IPAddress.Broadcast;

        /// <summary>
        /// The dictionary : ip address -> is this IP address should be treated as target device
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<string, bool> _discoveryIPAddresses = new System.Collections.Generic.Dictionary<string, bool>();
        private readonly object _discoveryIPAddressesLock = new object();
        /// <summary>
        /// Disposes the unmanaged objects.
        /// </summary>
        /// <param name="bDisposing">if set to <c>true</c> [b disposing].</param>
        private void Dispose(bool bDisposing)
        {
            // Nothing is done from a finalizer, since other managed objects may already be
            // finalized.
            if (!bDisposing) /* if disposing == false, it is called in destructor */
            {
                return;
            }

            /* if incoming parameter - disposing == true, it is called from the method */
            try
            {
                using (var waitEndRead = new ManualResetEvent(false))
                {
                    // Each driver is unregistered before its id is dropped, mirroring detachment,
                    // though no detach events are raised.
                    foreach (string key in _knownIds.Keys.ToList())
                    {
                        FactoryEthernetPortDriver.UnregisterDriver(key);

                        _knownIds.Remove(key);
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, "Exception occurred at disposing of IDmEthernetPort");
            }
        }
        /// <summary>
        /// Releases all resources used by this <see cref="DmEthernetPort" />.
        /// Frees any unmanaged objects created with <see cref="DmEthernetPort" />.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Disposition
    }
}
