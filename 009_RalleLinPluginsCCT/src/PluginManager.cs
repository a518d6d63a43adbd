/*
 * Acts as the host's entry point for compact spectrometers. At construction it builds one logger,
 * one oversampling resampler and one startup helper, then discovers devices on request and wraps
 * each open driver in a plugin device. Detected hardware goes into a connected map. Virtual
 * devices and the Ethernet discovery entry wait in a separate map until AddVirtualDevice copies
 * them across, and one lock guards both maps. Configuration is a static CommonSettings that every
 * instance shares under its own lock, and exit events trigger Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ITS = RalleLin;
using ITSa = RalleLin.Plugins.CCT.Properties.Attributes;

using Thorlabs.ManagedClient.CompactSpectrograph.Config;
using Thorlabs.ManagedClient.CompactSpectrograph;
using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Connect;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.ManagedDevice.Trace;
using Thorlabs.SpectraData;
using Thorlabs.Deconvolution.RBF;
using Thorlabs.Deconvolution.Resampling;
using Thorlabs.Deconvolution.Resampling.Ringing;
using Thorlabs.FTSLib.Statics;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.OSA.Interop;
using Thorlabs.SharedUtils.TraceLog;

namespace RalleLin.Plugins.CCT
{
    public class PluginManager : ISpectrumDevicePlugin
    {
        internal const int SuccessCode = 0;
        private readonly StartupHelperCompactSpectrometer _startupHelperCct;
        private readonly ILinearResample<double> _resample;
        /// <summary>
        /// _logger and _loggerTl come from the same DeviceLogger; _loggerTl is its file logger,
        /// which is handed to each SpectrometerCore.
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        private readonly ILogger _loggerTl;
        /// <summary>
        /// Static, so every PluginManager instance reads and writes the same settings; each access
        /// in this class happens under _configurationLock.
        /// </summary>
        private static CommonSettings _configuration;
        /// <summary>
        /// Logs go under the user temp folder in a fixed subfolder named after the plugin; the
        /// constructor opens one log per instance there.
        /// </summary>
        public static readonly string DefaultLogsDestination = Path.Combine(Path.GetTempPath(), "Thorlabs", "ThorSpectra", "Plugin", ITSa.Default.PluginName);
        #region cfg
        internal static readonly string DeviceModel = ITSa.Default.DeviceModelDefault;
        internal static string OperatorName { get; set; }
        #endregion
        #region Atmospheric Environment

        /// <summary>
        /// A default-constructed environment shared across the process, since the field is static
        /// and not readonly.
        /// </summary>
        internal static ITS.AtmosphericEnvironment StandardAir = new ITS.AtmosphericEnvironment();
        #endregion ATMOS

        #region device specific buttons
        /// <summary>
        /// Returned unchanged for every series identifier; every entry is Hidden except ShutDown,
        /// which is Enabled.
        /// </summary>
        private readonly List<KeyValuePair<ButtonHideIdentifier, ButtonState>> _buttonList = new List<KeyValuePair<ButtonHideIdentifier, ButtonState>>()
        {
            GenerateKeyValuePair(ButtonHideIdentifier.PreviewStart, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.AcquisitionStart, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.AcquisitionAbort, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.ZoomToFit, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.RetrieveLastMeasurement, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.LoadMeasurement, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.NextMeasurement, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.PreviousMeasurement, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.StartAlignment, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.StopAlignment, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Restart, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.ShutDown, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_ChoppingSetup, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_WlMeasurements, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_DisplayUnits, ButtonState.Hidden),
            //Optical spectrum analyzer parameters
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_params, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_params_TLB, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_MinWl, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_MaxWl, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_ResRangeMax, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_ResRangeMin, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_Resolution, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_ApplyResolution, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_AvgTlb, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_AvgTlb_Num, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_AvgTlb_W, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_AvgTlb_mW, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_AvgTlb_W_dbm, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_AvgChoppingSpinner, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.UiOSA_AvgSampling_num, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Align, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Measure, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_TempInfos, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Door, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Calibration, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Settings, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Export, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Import, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Reference, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Dark, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Averaging, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Trigger, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Integration, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Gain, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Shutter, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Lamp, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Log, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Info, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Uix_Lamp, ButtonState.Hidden)
        };

        #endregion device specific buttons
        /// <summary>
        /// Holds every value of the enum, so GetTraceInfoFieldConfiguration exposes all trace info
        /// fields for any series.
        /// </summary>
        private readonly List<TraceInfoFieldIdentifier> _traceInfoFields = Enum.GetValues(typeof(TraceInfoFieldIdentifier)).Cast<TraceInfoFieldIdentifier>().ToList();
        /// <summary>
        /// Static readonly fields are initialized before any instance constructor runs, so the
        /// _buttonList initializer above can already call this delegate.
        /// </summary>
        private static readonly Func<ButtonHideIdentifier, ButtonState, KeyValuePair<ButtonHideIdentifier, ButtonState>> GenerateKeyValuePair =
            delegate (ButtonHideIdentifier identifier, ButtonState state)
            {
                return new KeyValuePair<ButtonHideIdentifier, ButtonState>(identifier, state);
            };

        /// <summary>
        /// Timeout for the discovery run in InitializeDevices; a configured value of zero or less
        /// falls back to 300000 ms, that is five minutes.
        /// </summary>
        internal static readonly int MaxInitializationRun_ms = ITSa.Default.DefaultMaxInitializationRun_ms > 0
          ? ITSa.Default.DefaultMaxInitializationRun_ms
          : 300000;

        /// <summary>
        /// Recreated on each InitializeDevices call with MaxInitializationRun_ms as its
        /// cancel-after delay; Dispose cancels it.
        /// </summary>
        private CancellationTokenSource _ctsWorkflow;
        /// <summary>
        /// Guards _connectedDevices and _connectedVirtualDevices in CheckDeviceInCollection and
        /// CollectionConnected_AddDevice.
        /// </summary>
        private readonly object _lockCollection = new object();

        /// <summary>
        /// Keyed by device id; GetAllConnectedDevices, GetDeviceNum and UpdateDevicesConfiguration
        /// all read from here through OpenDevices.
        /// </summary>
        private readonly Dictionary<string, ICompactSpectrometerPlugin> _connectedDevices = new Dictionary<string, ICompactSpectrometerPlugin>();
        /// <summary>
        /// Holds virtual spectrometers and the Ethernet discovery entry; entries stay here after
        /// AddVirtualDevice copies them to the connected map.
        /// </summary>
        private readonly Dictionary<string, ICompactSpectrometerPlugin> _connectedVirtualDevices = new Dictionary<string, ICompactSpectrometerPlugin>();
        private readonly EthernetDiscovery _ethernetDiscoveryDevice;

        private static readonly object _configurationLock = new();
        private bool _disposedValue;

        /// <summary>
        /// Builds a new list on each access, so callers get a snapshot that later additions do not
        /// change.
        /// </summary>
        internal IReadOnlyList<ICompactSpectrometerPlugin> OpenDevices => _connectedDevices.Values.ToList();
        #region PLUGIN Meta Informations
        /// <summary>
        /// Returns the name of the plugin as specified in the plugins desription-xml
        /// </summary>
        public string Name => ITSa.Default.PluginName;
        /// <summary>
        /// Returns the icon of the plugin as specified in the plugins desription-xml
        /// </summary>
        public Image Icon => Properties.ResourceImages.CCT_look_32x32;
        /// <summary>
        /// Returns the description of the plugin as specified in the plugins desription-xml
        /// </summary>
        public string Description => ITSa.Default.PluginDescription;
        /// <summary>
        /// Returns the group of the plugin as specified in the plugins desription-xml
        /// </summary>
        public string Group => ITSa.Default.PluginGroup;
        /// <summary>
        /// Returns the sub-group of the plugin
        /// </summary>
        public string SubGroup => null;
        /// <summary>
        /// Returns a list of identifiers which are used in RalleLin for supporting loading of this file.
        /// </summary>
        public List<string> SeriesIdentifiers => new List<string>() { ITSa.Default.SeriesIdentifier };
        #endregion PLUGIN Meta Informations
        /// <summary>
        /// Subscribes to both exit events so the plugin disposes itself even if the host never
        /// calls Dispose.
        /// </summary>
        public PluginManager()
        {
            AppDomain.CurrentDomain.ProcessExit += AppDomain_ProcessExit;
            Application.ApplicationExit += Application_ProcessExit;
            // Names the log by the local start time in yyyyMMdd-HHmmss form, giving each plugin
            // instance its own file.
            var logFileMask = string.Format("{0:yyyyMMdd-HHmmss}", DateTime.Now);
            var baseLogger = new DeviceLogger(DefaultLogsDestination, logFileMask, Microsoft.Extensions.Logging.LogLevel.Trace);
            _logger = baseLogger;
            _loggerTl = baseLogger.LoggerIntoFile;
            IExportFFT transitFFT = new TransitFFT();
            // The resampler combines the FFT adapter, linear interpolation, peak wing detection
            // and a Gaussian radial basis kernel; this one instance is shared by every
            // SpectrometerCore created later.
            _resample = new OversamplingDouble(transitFFT, new InterpolateLinearDouble(_logger), new PeakWingsDetectorDouble(_logger), KernelRBF.Gauss, _logger);
            // WithVirtual lets discovery report virtual spectrometers, which
            // CheckDeviceInCollection then routes into the virtual map.
            _startupHelperCct = new StartupHelperCompactSpectrometer(_logger)
            {
                WithVirtual = true
            };
            _ethernetDiscoveryDevice = new EthernetDiscovery(new EthernetConnectivity("CCT Search-List", "Ethernet Discovery Settings", _startupHelperCct));
            // Registers discovery as a potential virtual device under its own serial, so the host
            // can add it through AddVirtualDevice like any other virtual entry.
            _connectedVirtualDevices.Add(_ethernetDiscoveryDevice.GetSerial(), _ethernetDiscoveryDevice);


        }

        public override string ToString()
        {
            return string.Concat(ITSa.Default.PluginName, " (", ITSa.Default.PluginNameDescription, ")");
        }
        public IReadOnlyList<ISpectrumDevice> GetAllConnectedDevices()
        {
            return OpenDevices;
        }
        public IReadOnlyList<ISpectrumDevice> GetAllPotentialVirtualDevices()
        {
            return _connectedVirtualDevices.Values.ToList();
        }

        /// <summary>
        /// A null device or an unknown serial gives false. A serial found in the virtual map is
        /// copied to the connected map and activated; calling again with the same serial activates
        /// it again and returns true without adding a duplicate.
        /// </summary>
        public bool AddVirtualDevice(ISpectrumDevice specDevice)
        {
            var deviceSerial = specDevice?.GetSerial();
            var dev = CollectionConnected_AddDevice(deviceSerial);
            if (dev is not null)
            {
                dev.Activate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every path returns a new empty list, so this plugin adds no custom trace info fields.
        /// </summary>
        public IReadOnlyList<KeyValuePair<string, string>> GetCustomTraceInfoFields(ISpectrum spectrum)
        {
            if (spectrum != null && !string.IsNullOrEmpty(spectrum.SeriesIdentifier))
            {
                _ = spectrum.SeriesIdentifier.Equals(ITSa.Default.SeriesIdentifier);
                return new List<KeyValuePair<string, string>>();
            }
            else
            {
                return new List<KeyValuePair<string, string>>();
            }
        }
        /// <summary>
        /// Counts the connected map, which includes virtual devices added through AddVirtualDevice.
        /// </summary>
        public uint GetDeviceNum()
        {
            return (uint)OpenDevices.Count();
        }
        /// <summary>
        /// Returns the device specific button states
        /// see  <see cref="ButtonHideIdentifier"/>
        /// and see  <see cref="ButtonState"/>
        /// </summary>
        /// <param name="seriesIdentifier"></param>
        /// <returns></returns>
        public IReadOnlyList<KeyValuePair<ButtonHideIdentifier, ButtonState>> GetDeviceSpecificButtons(string seriesIdentifier)
        {
            return _buttonList;
        }
        /// <summary>
        /// Provides a List with paths to the help- and manual data
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, string>> GetHelpFiles()
        {
            return new List<KeyValuePair<string, string>>()
            {
              new KeyValuePair<string, string>(ITSa.Default.FileManual, ITSa.Default.FileManualDescription),
              new KeyValuePair<string, string>(ITSa.Default.FileManualSdk, ITSa.Default.FileManualSdkDescription)
            };
        }
        /// <summary>
        /// Specifies which fields of the settings page should be visible and available for editing
        /// for a given series identifier
        /// </summary>
        /// <param name="seriesIdentifier"></param>
        /// <returns></returns>
        public IReadOnlyList<TraceInfoFieldIdentifier> GetTraceInfoFieldConfiguration(string seriesIdentifier)
        {
            return _traceInfoFields;
        }
        /// <summary>
        /// Registers the shared Ethernet address, then blocks while the startup helper searches for
        /// known devices under the timeout; the detected spectrometers are wrapped and activated
        /// only if that search returns something.
        /// </summary>
        public uint InitializeDevices()
        {
            try
            {
                NeedUpdateFromSettingsEthernet();
                // The previous source is disposed before being replaced, so each run gets a fresh
                // timeout.
                _ctsWorkflow?.Dispose();
                _ctsWorkflow = new CancellationTokenSource(MaxInitializationRun_ms);
                var task = Task.Run(async () => { return await _startupHelperCct.GetKnownDevicesAsync(_ctsWorkflow.Token); }, _ctsWorkflow.Token);
                // Blocks the calling thread; when the timeout cancels the search, Wait throws and
                // the catch below absorbs it.
                task.Wait();
                if (task.Result.Any())
                {
                    SyncDevicesList();
                }
            }
            catch { }
            // Any failure, including the timeout, ends here, and the method still reports how many
            // devices are already connected.
            return GetDeviceNum();
        }
        /// <summary>
        /// Getter merges live devices and Ethernet settings into the shared configuration before
        /// serializing. Setter registers the saved Ethernet addresses for discovery, and falls back
        /// to keeping or creating the existing configuration when parsing fails.
        /// </summary>
        public System.Xml.Linq.XElement Configuration
        {
            get
            {
                // Gets or creates the shared settings, fills in live serials and Ethernet
                // settings, then serializes the result.
                var commonSettings = InitConfiguration();
                UpdateDevicesConfiguration(commonSettings);
                return GenerateConfiguration.GetConfiguration(commonSettings);
            }
            set
            {
                // Parsed settings replace the shared instance whole, and their Ethernet settings
                // are then pushed to the startup helper for discovery.
                if (GenerateConfiguration.SetConfiguration(value, out CommonSettings config) && config is not null)
                {
                    lock (_configurationLock)
                    {
                        _configuration = config;
                    }
                    _startupHelperCct.UploadEthernetConfiguration(config.EthernetSettings);
                }
                else
                {
                    // On a parse failure the current shared settings are kept, or a fresh default
                    // is created if none exists yet.
                    InitConfiguration();
                }
            }
        }

        /// <summary>
        /// Copy all devices to the configuration
        /// </summary>
        private void UpdateDevicesConfiguration(CommonSettings config)
        {
            // Null settings leave both the argument and the shared field untouched.
            if (config is null) { return; }
            // Only spectrometers are registered. EthernetDiscovery can enter the connected map via
            // AddVirtualDevice.
            foreach (CompactSpectrometerDevice dev in OpenDevices.OfType<CompactSpectrometerDevice>())
            {
                config.RegisterDevice(dev?.GetSerial());
            }
            // Ethernet settings are taken from the startup helper and overwrite whatever the
            // settings object held.
            config.EthernetSettings = _startupHelperCct.GetEthernetConfiguration();
            lock (_configurationLock)
            {
                _configuration = config;
            }
        }

        /// <summary>
        /// Creates the shared settings lazily under the lock, so concurrent first callers end up
        /// with the same instance.
        /// </summary>
        private CommonSettings InitConfiguration()
        {
            CommonSettings settings = null;
            lock (_configurationLock)
            {
                if (_configuration is null)
                {
                    settings = new CommonSettings();
                    _configuration = settings;
                }
                else
                {
                    settings = _configuration;
                }
            }
            return settings;
        }

        /// <summary>
        /// Returns true only when the helper registers a non-empty shared address; an empty
        /// address, a refused registration or any exception gives false.
        /// </summary>
        private bool NeedUpdateFromSettingsEthernet()
        {
            try
            {
                var addr = ITS.SoftwareSettings.EthernetAddressShared;
                if (!string.IsNullOrEmpty(addr))
                {
                    if (_startupHelperCct.RegisterEthernetIpAddress(addr)) { return true; }
                }
            }
            catch { }
            return false;
        }
        private void AppDomain_ProcessExit(object sender, EventArgs e)
        {
            // Both handlers detach both events before disposing, so whichever exit event fires
            // first disposes once and the other handler no longer runs.
            AppDomain.CurrentDomain.ProcessExit -= AppDomain_ProcessExit;
            Application.ApplicationExit -= Application_ProcessExit;
            Dispose();
        }


        private void Application_ProcessExit(object sender, EventArgs e)
        {
            // Same teardown as AppDomain_ProcessExit, reached through the WinForms exit event.
            AppDomain.CurrentDomain.ProcessExit -= AppDomain_ProcessExit;
            Application.ApplicationExit -= Application_ProcessExit;
            Dispose();
        }
        /// <summary>
        /// Wraps each detected spectrometer id and activates it; devices that are already known are
        /// activated again.
        /// </summary>
        private void SyncDevicesList()
        {
            var detectedSpectrometers = _startupHelperCct.DetectedSpectrometers.ToList();
            if (detectedSpectrometers is null || !detectedSpectrometers.Any())
            {
                return;
            }

            foreach (var spectrometerDeviceId in detectedSpectrometers)
            {
                try
                {
                    // A failure for one device skips only that device, so the remaining ones are
                    // still added.
                    var compactSpectrograph = _startupHelperCct.GetCompactSpectrographById(spectrometerDeviceId);
                    var dev = CheckDeviceInCollection(compactSpectrograph);
                    if (dev is not null)
                    {
                        dev.Activate();
                    }
                }
                catch { continue; }
            }
        }

        /// <summary>
        /// Returns null unless the driver has a non-empty id, is open and is not offline. An id
        /// already in the connected map returns that wrapper. Otherwise a new wrapper is built with
        /// the virtual flag and hardware address from the helper's connection config, then stored
        /// in the virtual or connected map.
        /// </summary>
        private ICompactSpectrometerPlugin CheckDeviceInCollection(ICompactSpectrographDriver spectrometer)
        {
            ICompactSpectrometerPlugin pluginDevice = null;
            var deviceId = spectrometer?.DeviceId;
            if (!string.IsNullOrEmpty(deviceId) && spectrometer != null && spectrometer.IsOpen && !spectrometer.IsOffline)
            {
                lock (_lockCollection)
                {
                    if (!_connectedDevices.TryGetValue(deviceId, out pluginDevice))
                    {
                        var config = _startupHelperCct.GetSpectrometerConnectionConfigById(deviceId);
                        // A missing connection config counts as a real device.
                        var isVirtual = config is not null && config.IsVirtual;
                        pluginDevice = new CompactSpectrometerDevice(new SpectrometerCore(spectrometer, _resample, _startupHelperCct, isVirtual, config?.HardwareAddress, _loggerTl));
                        if (isVirtual)
                        {
                            // Virtual spectrometers stay out of the connected count until
                            // AddVirtualDevice copies them over.
                            _connectedVirtualDevices.Add(deviceId, pluginDevice);
                        }
                        else _connectedDevices.Add(deviceId, pluginDevice);

                    }
                }
            }
            return pluginDevice;
        }
        /// <summary>
        /// Returns the virtual entry whether or not it was just added, or null for an empty or
        /// unknown id.
        /// </summary>
        private ICompactSpectrometerPlugin CollectionConnected_AddDevice(string deviceId)
        {
            // Moves a known virtual device into the connected devices
            if (string.IsNullOrEmpty(deviceId)) { return null; }
            ICompactSpectrometerPlugin pluginDevice = null;
            lock (_lockCollection)
            {
                // The ContainsKey check keeps a second add of the same id from throwing a
                // duplicate-key exception.
                if (_connectedVirtualDevices.TryGetValue(deviceId, out pluginDevice) && pluginDevice != null && !_connectedDevices.ContainsKey(deviceId))
                {
                    _connectedDevices.Add(deviceId, pluginDevice);
                }
            }
            return pluginDevice;
        }

        #region Dispose
        /// <summary>
        /// Stops the startup helper before disposing it, then cancels any running discovery and
        /// disposes every connected device. An exception at any step skips the steps after it, but
        /// the instance is still marked disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    try
                    {
                        // StopAsync runs on the thread pool and Wait blocks until it ends, so the
                        // helper is stopped before it is disposed.
                        Task.Run(async () => { await _startupHelperCct.StopAsync(CancellationToken.None); }).Wait();
                        _startupHelperCct.Dispose();
                        _ctsWorkflow?.Cancel();
                        _ctsWorkflow?.Dispose();
                        // Iterates a copy of the values rather than the live dictionary.
                        foreach (var pluginDev in _connectedDevices.Values.ToList())
                        {
                            pluginDev?.Dispose();
                        }
                    }
                    catch { }
                }
                // Set even when disposing is false or a step failed, so later calls do nothing.
                _disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion Dispose
    }
}
