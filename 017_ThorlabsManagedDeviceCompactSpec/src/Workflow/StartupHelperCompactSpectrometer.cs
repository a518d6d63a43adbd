using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Thorlabs.ManagedDevice.Workflow;

using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.Helpers;

using Thorlabs.ManagedDevice.SerialPortDriver.Connect;
using Thorlabs.ManagedDevice.EthernetPortDriver.Connect;

using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

using Thorlabs.ManagedDevice.JetiBoardDriver;
using Thorlabs.ManagedDevice.JetiBoardDriver.Connect;

using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Connect;

using SerialMode = Thorlabs.ManagedDevice.SerialPortDriver.Connect.SupportedMode;
using EthernetMode = Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage.SupportedMode;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow
{
    /// <summary> Startup Helper and Resource Factory </summary>
    public sealed class StartupHelperCompactSpectrometer : IHostedService, IDisposable
    {
        /// <summary>
        /// May be null when built through the parameterless constructor; every use goes through a
        /// null-conditional call.
        /// </summary>
        private readonly ILogger _logger;

        private readonly IStartupHelper _helperWithCycles;

        private readonly IDmCompactSpectrograph _resourceManager;
        private readonly IDmEthernetPort _ethernetManager;

        private bool _disposed = false;

        /// <summary> List of pertinent User-provided Ethernet IP Addresses to search Spectrometer at </summary>
        public IEnumerable<string> EthernetDiscoveryIpAddresses => _ethernetManager.DiscoveryIpAddresses;

        /// <summary> List of discovered Spectrometers </summary>
        /// <remarks> returns DeviceId </remarks>
        public IEnumerable<string> DetectedSpectrometers => _resourceManager.KnownDevices;

        /// <summary> Include Emulators in search, if True </summary>
        public bool WithVirtual { get => _resourceManager.WithVirtual; set => _resourceManager.WithVirtual = value; }

        /// <summary> List of discovered Connection Managers <br/>
        /// there is a parent-child relation between them, used for connection: if parent is disconnected, 
        /// then its children are disconnected as well, while children can survive parent's reconnection </summary>
        public IEnumerable<IDeviceHierarchy<IManagedDevice>> BuildDetectedSpectrometersHierarchy()
               => _helperWithCycles.RegisteredManagers.BuildAllConnectedDevicesHierarchy();

        /// <summary> Main Constructor when Started not via DI </summary>
        /// <remarks> Run <see cref="GetKnownDevicesAsync"/> first to start discovery workflow </remarks>
        public StartupHelperCompactSpectrometer() : this(null)
        { }

        /// <summary> Main constructor, used for DI </summary>
        /// <remarks> Run <see cref="GetKnownDevicesAsync"/> first to start discovery workflow </remarks>
        public StartupHelperCompactSpectrometer(ILogger logger)
        {
            _logger = logger;

            _helperWithCycles = new StartupHelperWithCycles(null);

            // Managers are built bottom-up: serial and network first, then the board manager that
            // takes both, then the spectrograph manager that takes the board manager. Each
            // constructor needs the ones above it, so this order cannot change without reworking
            // those arguments.
            IDmSerialPort connectionManagerSer = new DmSerialPort(SerialMode.Jeti, logger);
            _helperWithCycles.RegisterConnectionManager(connectionManagerSer);

            // Kept in a field, unlike the serial and board managers, because the IP address list,
            // IP registration and network settings members read it directly.
            _ethernetManager = new DmEthernetPort(EthernetMode.Jeti, logger);
            _helperWithCycles.RegisterConnectionManager(_ethernetManager);

            IDmJetiBoard connectionManagerJet = new DmJetiBoard(connectionManagerSer, _ethernetManager, logger);
            _helperWithCycles.RegisterConnectionManager(connectionManagerJet);

            _resourceManager = new DmCompactSpectrograph(connectionManagerJet, logger);
            _helperWithCycles.RegisterConnectionManager(_resourceManager);
        }

        /// <summary> Returns DeviceIds, after search is performed and detected devices are reported in Log </summary>
        public async Task<IEnumerable<string>> GetKnownDevicesAsync(CancellationToken cancellationToken)
        {
            bool found = await _helperWithCycles.RunDeviceDiscoveryWorkflowAsync(cancellationToken);
            // A fresh empty list, so callers never get null when discovery reports nothing.
            if (!found) return new List<string>();

            // The report walks every registered manager, so it is built only when Debug output is
            // on; the comparison with true also covers a null logger.
            if (_logger?.IsEnabled(LogLevel.Debug) == true)
                ReportDetectedSpectrometersHierarchy(_logger);

            return _resourceManager.KnownDevices;
        }

        /// <summary> Return <see cref="ICompactSpectrographDriver"/> of detected / virtual Spectrometer, or null </summary>
        public ICompactSpectrographDriver GetCompactSpectrographById(string deviceId)
            => _resourceManager.GetCompactSpectrographDriverById(deviceId);

        /// <summary> Return <see cref="ICompactSpectrographConnectionConfig"/> of detected / virtual Spectrometer, or null </summary>
        public ICompactSpectrographConnectionConfig GetSpectrometerConnectionConfigById(string deviceId)
            => _resourceManager.GetCompactSpectrographConfigById(deviceId);

        /// <summary> Register a Device IP Address to search Spectrometer at </summary>
        /// <param name="ipAddress">IP Address string</param>
        /// <returns> True, if IP Address is valid and is added to list </returns>
        public bool RegisterEthernetIpAddress(string ipAddress) => _ethernetManager.RegisterDeviceIpAddress(ipAddress);

        /// <summary> Unregister a Device IP Address, so Spectrometer is no longer searched at </summary>
        /// <param name="ipAddress">IP Address string</param>
        /// <returns> True, if IP Address was in list and is removed </returns>
        public bool UnregisterEthernetIpAddress(string ipAddress) => _ethernetManager.UnregisterDeviceIpAddress(ipAddress);

        /// <summary> get Ethernet connect settings </summary>
        public ConnectSettings GetEthernetConfiguration() => _ethernetManager.GetConfiguration();

        /// <summary> set Ethernet connect settings: their IP Addresses are added to search Spectrometer at </summary>
        public bool UploadEthernetConfiguration(ConnectSettings settings) => _ethernetManager.UploadConfiguration(settings);

        /// <summary> Stop connection with indicated device and optionally re-run it in Recover mode </summary>
        /// <param name="deviceId"> Id of the Spectrometer </param>
        /// <param name="connectBack"> if Id detected, then connect it again, 
        /// or connect any (left) Spectrometer in current mode </param>
        public Task<bool> SetSpectrometerDisconnectedByIdAsync(string deviceId, bool connectBack = false)
            => _resourceManager.SetDeviceDisconnectedByIdAsync(deviceId, connectBack);

        /// <summary> print detected Hierarchy with indetation, and return result </summary>
        public string ReportDetectedSpectrometersHierarchy(ILogger logger = null)
        {
            // Returned as is when the hierarchy is empty.
            string msg = "No Spectrometers discovered";
            try
            {
                IEnumerable<IDeviceHierarchy<IManagedDevice>> result = BuildDetectedSpectrometersHierarchy();
                if (result.Any())
                {
                    msg = string.Join("\n", result.Select(dev => dev.ToString()));
                    logger?.LogDebug("Detected Spectrometers:\n" + msg);
                }
                else logger?.LogDebug(msg);
            }
            catch (Exception ex)
            {
                // Failures are returned as text rather than thrown, and they are not logged. With
                // no inner exception only a trailing line break is added, since concatenating null
                // adds nothing.
                msg = "Cannot build report on detected Spectrometers: " + ex.Message + "\n" + ex.InnerException?.Message;
            }
            return msg;
        }

        /// <summary>
        /// Runs the same discovery as GetKnownDevicesAsync, but drops its result and writes no
        /// report.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
            => _helperWithCycles.RunDeviceDiscoveryWorkflowAsync(cancellationToken);

        /// <summary> Stop Device </summary>
        public Task StopAsync(CancellationToken cancellationToken) => _helperWithCycles.StopAsync(cancellationToken);

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool bDisposing)
        {
            // Only Dispose() reaches this with true; repeat calls after a successful dispose do
            // nothing.
            if (!bDisposing || _disposed) return;

            try
            {
                using var reset = new ManualResetEvent(false);
                _helperWithCycles.Dispose();

                // Set only after the helper disposed without throwing, so a failed attempt is
                // tried again on the next call.
                _disposed = true;
            }
            catch (Exception ex)
            {
                // The exception is swallowed; with no logger it leaves no trace.
                _logger?.LogWarning(ex, "Error Disposing StartupHelperCompactSpectrometer");
            }
        }
        #endregion
    }
}
