/*
 * Keeps the lists of spectrum and single-value devices gathered from registered device plugins,
 * tracks which spectrum device is active, and answers lookup, channel and configuration queries
 * over them. The spectrum plugin given to the constructor sits at index 0 of the spectrum plugin
 * list, and the Register methods only append after it. InitializeDevices or InitializeDeviceList
 * then make the plugins initialize and rebuild the device lists from what they report. The active
 * device is held as an index into the spectrum list, so each spectrum rebuild clamps it and raises
 * the list and selection events. Plugin initialization and rebuilding through those two methods
 * happen only when the manager was created as the first software instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using SelteTia;

using RalleLin.Settings;
using RalleLin.Plugins;

namespace RalleLin.Devices
{
    public class DeviceManager : IDeviceManagerWithPlugins, IDeviceManager
    {
        #region Event Handling

        // The OnActiveInstrumentOrChannelChanged event is raised when a new spectrum instrument or channel has been chosen.
        // Included with the event is the selected instrument.
        public event EventHandler<SelectedDeviceEventArgs> OnActiveInstrumentOrChannelChanged = delegate { };

        // The OnInstrumentInitializationStarted event is raised when the software starts initializing the device.
        public event EventHandler<DeviceInitializationEventArgs> OnInstrumentInitializationStarted = delegate { };

        // The OnInstrumentInitializationProgress event is raised when the software progresses through the initialization of the device.
        public event EventHandler<DeviceInitializationEventArgs> OnInstrumentInitializationProgress = delegate { };

        // The OnInstrumentInitializationDone event is raised when the software has finished initializing the device.
        public event EventHandler<DeviceInitializationEventArgs> OnInstrumentInitializationDone = delegate { };

        // The OnDeviceListChanged event is raised when the device list of the device manager has changed its entries.
        public event EventHandler OnDeviceListChanged = delegate { };

        #endregion

        #region Instance variables
        /// <summary>
        /// Messages about plugins that failed to load; the PluginLoadFailures setter appends to
        /// this list and the getter removes duplicates.
        /// </summary>
        private List<string> _pluginLoadFailures = new List<string>();
        /// <summary>
        /// Set once in the constructor; when false, InitializeDevices and InitializeDeviceList skip
        /// all plugin work, AddVirtualDevice returns false and
        /// GetAllAvailableVirtualSpectrumDevices returns an empty list.
        /// </summary>
        private bool _isFirstInstance;
        /// <summary>
        /// Index of the selected device within _spectrumDevices, not a serial; it can go stale when
        /// the list is replaced, so RebuildSpectrumDeviceList resets it to 0 when it is past the
        /// end, and GetActive returns null for any out-of-range value.
        /// </summary>
        private int _activeDevice;
        /// <summary>
        /// Both device lists are built by concatenating each plugin's connected devices in plugin
        /// order and are replaced, not updated, on each rebuild.
        /// </summary>
        private List<ISingleValueDevice> _valueDevices;
        private List<ISpectrumDevice> _spectrumDevices;
        private List<ISingleValueDevicePlugin> _singleValueDevicePlugins;
        /// <summary>
        /// Index 0 always holds the plugin given to the constructor, because registration only
        /// appends; the virtual OSA methods address that plugin by this position.
        /// </summary>
        private List<ISpectrumDevicePlugin> _spectrumDevicePlugins;
        #endregion

        /// <summary>
        /// Uses a new OSADevicePlugin as the required spectrum plugin, so its initialization events
        /// are forwarded.
        /// </summary>
        public DeviceManager(bool isFirstInstance): this(new OSADevicePlugin(), isFirstInstance)
        {
        }

        /// <summary>
        /// Throws ArgumentNullException before any state is set when no plugin is given.
        /// </summary>
        public DeviceManager(ISpectrumDevicePlugin osaDevicePlugin, bool isFirstInstance)
        {
            if (osaDevicePlugin == null)
                throw new ArgumentNullException("osaDevicePlugin", "Cannot create a Device Manager without an OSA plugin.");

            _activeDevice = 0;
            _valueDevices = new List<ISingleValueDevice>();
            _spectrumDevices = new List<ISpectrumDevice>();
            _isFirstInstance = isFirstInstance;
            _spectrumDevicePlugins = new List<ISpectrumDevicePlugin>();
            _spectrumDevicePlugins.Add(osaDevicePlugin);

            // Cast up to subtypes if appropriate.
            OSADevicePlugin osaplug = osaDevicePlugin as OSADevicePlugin;
            // Initialization events are forwarded only when the plugin is an OSADevicePlugin; any
            // other spectrum plugin reports no initialization start, progress or completion
            // through this manager.
            if (osaplug != null)
            {
                // Start and Done are re-raised with the plugin's own sender, while progress goes
                // through OnInstrumentInitializationProgressCB, which reports this manager as
                // sender.
                osaplug.OnInitializationDone += (sender, args) => OnInstrumentInitializationDone(sender, args);
                osaplug.OnInitializationProgress += OnInstrumentInitializationProgressCB;
                osaplug.OnInitializationStart += (sender, args) => OnInstrumentInitializationStarted(sender, args);
            }
            _singleValueDevicePlugins = new List<ISingleValueDevicePlugin>();
            _pluginLoadFailures = new List<string>() { };
        }

        /// <summary>
        /// Re-raises plugin progress with the manager as sender and the plugin's arguments
        /// unchanged.
        /// </summary>
        private void OnInstrumentInitializationProgressCB(object sender, DeviceInitializationEventArgs args)
        {
            OnInstrumentInitializationProgress(this, args);
        }

        /// <summary>
        /// Spectrum plugins are initialized and their list rebuilt before the single-value plugins,
        /// so the events from the spectrum rebuild fire before any single-value device is listed.
        /// </summary>
        public void InitializeDevices()
        {
            if (IsFirstSoftwareInstance)
            {
                InitializeDevicesOnEachPlugin(_spectrumDevicePlugins); 
                RebuildSpectrumDeviceList();
                InitializeDevicesOnEachPlugin(_singleValueDevicePlugins);
                RebuildSingleValueDeviceList();
            }
        }

        #region Device Management Properties
        public uint SingleValueDeviceNum
        {
            get
            {
                return (uint)_valueDevices.Count;
            }
        }

        public uint SpectrumDeviceNum
        {
            get 
            { 
                return (uint)_spectrumDevices.Count;
            }
        }

        public uint ActiveDeviceChannelNum
        {
            get
            {
                if (_spectrumDevices != null && _spectrumDevices.Capacity > 0)
                {
                    return _spectrumDevices[_activeDevice].NumberOfChannels;
                }

                // No valid device, no channels
                return 0;
            }
        }

        /// <summary>
        /// This and SpectrumDeviceTypeNum count registered plugins, one per device type, rather
        /// than devices.
        /// </summary>
        public uint SingleValueDeviceTypeNum
        {
            get
            {
                return (uint)_singleValueDevicePlugins.Count;
            }
        }

        public uint SpectrumDeviceTypeNum
        {
            get
            {
                return (uint)_spectrumDevicePlugins.Count;
            }
        }

        public bool IsFirstSoftwareInstance
        {
            get 
            {
                return _isFirstInstance; 
            } 
        }
        #endregion 

        #region IDeviceManager implementation

        /// <summary>
        /// Filters both lists by runtime type, spectrum devices first, then single-value devices,
        /// so an index into the result follows that order: with two spectrum devices and one
        /// single-value device all matching T, indices 0 and 1 are the spectrum devices and 2 is
        /// the single-value one.
        /// </summary>
        public virtual T[] ListAll<T>() where T : class
        {
            List<T> result = new List<T>();
            result.AddRange(Select<T>(_spectrumDevices));
            result.AddRange(Select<T>(_valueDevices));
            return result.ToArray();
        }

        /// <summary>
        /// The index counts only devices matching T, in ListAll order; an index outside 0..count-1
        /// gives null instead of an exception. The filtered list is built twice, once for the range
        /// check and once to read the entry.
        /// </summary>
        public virtual T GetDevice<T>(int index) where T : class
        {
            if (index < 0 || index >= this.ListAll<T>().ToArray().Length)
            {
                return null;
            }

            return this.ListAll<T>()[index];
        }

        /// <summary>
        /// A null or empty serial gives null. Spectrum devices are searched first, so when both
        /// lists hold a device of type T with the same serial, the spectrum device is returned.
        /// </summary>
        public virtual T GetDevice<T>(String serial) where T : class
        {
            if(String.IsNullOrEmpty(serial))
            {
                return null;
            }

            T result = FindDeviceWithSerial<T>(serial, _spectrumDevices);
            if (result != null)
            {
                return result;
            }
            else
            {
                return FindDeviceWithSerial<T>(serial, _valueDevices);
            }
        }

        /// <summary>
        /// Linear scan returning the first device whose runtime type is assignable to T and whose
        /// serial equals the given one by ordinal, case-sensitive String.Equals; null when none
        /// matches.
        /// </summary>
        private static T FindDeviceWithSerial<T>(String serial, IEnumerable<IDevice> haystack) where T : class
        {
            Type searchType = typeof(T);
            foreach (IDevice spec in haystack)
            {
                if (searchType.IsAssignableFrom(spec.GetType()) && serial.Equals(spec.GetSerial()))
                {
                    return spec as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the device at _activeDevice only if the index is in range, the entry is non-null
        /// and its runtime type is assignable to T; any failed check yields null, which is how the
        /// channel methods below test what kind of device is active.
        /// </summary>
        public virtual T GetActive<T>() where T : class
        {
            if (_spectrumDevices == null || SpectrumDeviceNum <= _activeDevice || _activeDevice < 0)
            {
                return null;
            }

            ISpectrumDevice active = _spectrumDevices[_activeDevice];
            if (active == null)
            {
                return null;
            }

            if (typeof(T).IsAssignableFrom(active.GetType()))
            {
                return active as T;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// A multi-channel device reports its own NumberOfChannels, a single-channel spectrum
        /// device counts as 1, and no active device or one of neither kind gives 0.
        /// </summary>
        public int GetNumberOfTotalChannels()
        {
            if (GetActive<IMultipleChannelDevice>() != null) // multiple channel devices
            {
                return GetActive<IMultipleChannelDevice>().NumberOfChannels;
            }
            else if (GetActive<ISingleChannelSpectrumDevice>() != null) // single channel devices
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// For a multi-channel device only selected indices below the total channel count are kept,
        /// e.g. IndicesOfChannels {0, 2, 5} on a 4-channel device gives {0, 2}. A single-channel
        /// device processes channel 0, and anything else gives null.
        /// </summary>
        public List<ushort> GetChannelsToProcess()
        {
            if (GetActive<IMultipleChannelSpectrumDevice>() != null) // multiple channel devices
            {
                return GetActive<IMultipleChannelDevice>().IndicesOfChannels.FindAll(x => x < GetNumberOfTotalChannels());
            }
            else if (GetActive<ISingleChannelSpectrumDevice>() != null) // single channel devices
            {
                return new List<ushort> { 0 };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Counts the indices 0..total-1 that appear in GetChannelsToProcess, so repeated entries
        /// count once: a selection {0, 0, 2} on a 4-channel device gives 2. With a total of 0 the
        /// loop never runs and the result is 0. The channel list is recomputed for every index.
        /// </summary>
        public int GetNumberOfChannelsToProcess()
        {
            int count = 0;
            for (int i = 0; i < GetNumberOfTotalChannels(); i++)
            {
                if (IsChannelProcessed((ushort)i))
                {
                    count++;
                }
            }
            return count;
        }

        public bool IsChannelProcessed(ushort channelIndex)
        {
            return GetChannelsToProcess().Contains(channelIndex);
        }
        #endregion

        #region IDeviceManagerWithPlugins implementation

        /// <summary>
        /// Appends without removing duplicates; the new plugins' devices appear only after the next
        /// initialization and rebuild.
        /// </summary>
        public void RegisterSingleValueDevicePlugins(IEnumerable<ISingleValueDevicePlugin> newList)
        {
            if (newList == null)
            {
                throw new ArgumentNullException("newList", "The single value device plugin list must not be null.");
            }
            _singleValueDevicePlugins.AddRange(newList);
        }

        /// <summary>
        /// Appended after the constructor's plugin, so index 0 is unchanged and these plugins'
        /// devices follow its devices in the rebuilt list.
        /// </summary>
        public void RegisterSpectrumDevicePlugins(IEnumerable<ISpectrumDevicePlugin> newList)
        {
            if (newList == null)
            {
                throw new ArgumentNullException("newList", "The spectrum device plugin list must not be null.");
            }
            _spectrumDevicePlugins.AddRange(newList);
        }
        #endregion

        #region Device Manager specific methods
        /// <summary>
        /// Refuses to run while any spectrum device reports a running acquisition, because the
        /// rebuild replaces the device lists. On the first instance, single-value plugins are
        /// initialized and listed, then UpdateSpectrumDeviceList initializes spectrum plugins,
        /// applies saved settings and rebuilds. On other instances it returns the unchanged current
        /// spectrum count.
        /// </summary>
        public UInt32 InitializeDeviceList(PluginsSettings settings)
        {
            // Since the callers might be multi threaded we need to make sure that we do not to disturb an ongoing acquisition.
            if (AnyExistingDeviceIsRunningAcquisition())
            {
                throw new Exception("Cannot initialize the Device List while an acquisition is running. Please stop the acquisition and try again");
            }

            if (IsFirstSoftwareInstance)
            {
                InitializeDevicesOnEachPlugin(_singleValueDevicePlugins);
                RebuildSingleValueDeviceList();
                UpdateSpectrumDeviceList(settings);
            }

            return SpectrumDeviceNum;
        }

        /// <summary>
        /// Disposes each device in both lists that implements IDisposable but leaves the lists in
        /// place, then raises OnDeviceListChanged carrying a ProgramShutdownEventArgs instead of
        /// plain EventArgs.
        /// </summary>
        public void CleanupAllDevices()
        {
            DisposeItems(_spectrumDevices);
            DisposeItems(_valueDevices);
            OnDeviceListChanged(this, new ProgramShutdownEventArgs(true));
        }

        /// <summary>
        /// Matches by serial and model through AreSameDevice, not by reference, so an equivalent
        /// object selects the listed instance, and the event carries that listed device. The first
        /// match wins; with no match an ArgumentException is thrown and the selection is unchanged.
        /// </summary>
        public void SetActiveInstrument(ISpectrumDevice newActiveDevice)
        {
            if (newActiveDevice == null)
            {
                throw new ArgumentNullException("newActiveDevice", "An error has occurred, the new device to set as active was null. ");
            }

            for (int i = 0; i < SpectrumDeviceNum; i++)
            {
                if (AreSameDevice(newActiveDevice, _spectrumDevices[i]))
                {
                    _activeDevice = i;
                    OnActiveInstrumentOrChannelChanged(this, new SelectedDeviceEventArgs(_spectrumDevices[_activeDevice]));
                    return;
                }
            }
            throw new ArgumentException("Error in input device provided to DeviceManager.SetActiveInstrument cannot be found in the list of spectrum devices.");
        }

        /// <summary>
        /// Matches on serial alone with case-sensitive String.Equals; if two listed devices share a
        /// serial, the earlier one is chosen.
        /// </summary>
        public void SetActiveInstrument(string serialNumberOfNewActiveDevice)
        {
            if (serialNumberOfNewActiveDevice == null)
            {
                throw new ArgumentNullException("serialNumberOfNewActiveDevice", "An error has occurred, the serial-number of the device to set as active was null. ");
            }

            for (int i = 0; i < SpectrumDeviceNum; i++)
            {
                if (_spectrumDevices[i].GetSerial().Equals(serialNumberOfNewActiveDevice))
                {
                    _activeDevice = i;
                    OnActiveInstrumentOrChannelChanged(this, new SelectedDeviceEventArgs(_spectrumDevices[_activeDevice]));
                    return;
                }
            }

            throw new ArgumentException("Error in input device provided to DeviceManager.SetActiveInstrument cannot be found in the list of spectrum devices.");
        }

        /// <summary>
        /// Collects each spectrum plugin's Configuration keyed by the plugin's full type name; a
        /// plugin whose Configuration getter or AddConfiguration call throws is silently left out.
        /// Single-value plugins are not included.
        /// </summary>
        public PluginsSettings GetConfigurationOfPlugins()
        {
            PluginsSettings settings = new PluginsSettings();
            foreach (var plugin in _spectrumDevicePlugins)
            {
                try
                {
                    XElement pluginSettings = plugin.Configuration;
                    string pluginName = plugin.GetType().FullName;
                    settings.AddConfiguration(pluginName, pluginSettings);
                }
                catch (Exception)
                {
                }
            }

            return settings;
        }

        /// <summary>
        /// Applies only entries whose key is a spectrum plugin's full type name; plugins without an
        /// entry keep their configuration, and null settings change nothing.
        /// </summary>
        public void UpdatePluginConfigurations(PluginsSettings settings)
        {
            if(settings != null)
            {
                foreach (var plugin in _spectrumDevicePlugins)
                {
                   String pluginName = plugin.GetType().FullName;
                   if(settings.ContainsConfigurationFor(pluginName))
                    {
                        plugin.Configuration = settings.GetConfiguration(pluginName);
                    }
                }
            }            
        }

        /// <summary>
        /// Delegates to the plugin at index 0 and stores the index it returns as the active device
        /// before rebuilding, so the rebuild's selection event reports that position; if it lies
        /// beyond the rebuilt list, the rebuild falls back to 0.
        /// </summary>
        public UInt32 CreateVirtualOSA(InstrumentModel model, Series series)
        {
            int specIndex = (_spectrumDevicePlugins[0] as OSADevicePlugin).CreateVirtualOSA(model, series);
            _activeDevice = specIndex;
            RebuildSpectrumDeviceList();

            return (UInt32)specIndex;
        }

        /// <summary>
        /// This and the two ConfigureVirtualOSA300 methods forward to the plugin at index 0,
        /// casting specIndex back to int, such as the value CreateVirtualOSA returned.
        /// </summary>
        public void ConfigureVirtualOSA(UInt32 specIndex, VirtualSpectrometerConfiguration conf)
        {
            (_spectrumDevicePlugins[0] as OSADevicePlugin).ConfigureVirtualOSA((int)specIndex, conf);
        }

        public void ConfigureVirtualOSA300(UInt32 specIndex, String sourceType)
        {
            (_spectrumDevicePlugins[0] as OSADevicePlugin).ConfigureVirtualOSA300((int)specIndex, sourceType);
        }

        public void ConfigureVirtualOSA300FromSPF2(UInt32 specIndex, String fileFullPath)
        {
            (_spectrumDevicePlugins[0] as OSADevicePlugin).ConfigureVirtualOSA300FromSPF2((int)specIndex, fileFullPath);
        }

        /// <summary>
        /// Static lookup on DeviceLocator that uses no manager or plugin state.
        /// </summary>
        public String ValidateAndGetModelNameFromRawInterferogramsInSPF2(String fileFullPath)
        {
            return DeviceLocator.ValidateAndGetModelNameFromRawInterferogramsInSPF2(fileFullPath);
        }

        /// <summary>
        /// Searches each spectrum plugin's potential virtual devices for this exact object by
        /// reference; the first plugin that offers it and accepts it triggers a rebuild, after
        /// which that plugin's saved configuration, if present, is applied, so the list events fire
        /// before the configuration changes. A plugin that refuses lets the search go on to the
        /// next one. Returns false on a non-first instance or when no plugin accepts it.
        /// </summary>
        public bool AddVirtualDevice(ISpectrumDevice specDevice, PluginsSettings pluginsettings)
        {
            if (IsFirstSoftwareInstance)
            {
                foreach (var plugin in _spectrumDevicePlugins)
                {
                    foreach (ISpectrumDevice sDevice in plugin.GetAllPotentialVirtualDevices())
                    {
                        if (sDevice == specDevice)
                        {
                            if (plugin.AddVirtualDevice(sDevice))
                            {
                                RebuildSpectrumDeviceList();
                                String pluginName = plugin.GetType().FullName;
                                if (pluginsettings.ContainsConfigurationFor(pluginName))
                                {
                                    plugin.Configuration = pluginsettings.GetConfiguration(pluginName);
                                }
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The index is a plugin (device type) index, not a device index; anything at or past the
        /// plugin count throws ArgumentOutOfRangeException, and GetSpectrumDeviceType follows the
        /// same rule.
        /// </summary>
        public ISingleValueDevicePlugin GetSingleValueDeviceType(uint typeIdx)
        {
            if (typeIdx >= _singleValueDevicePlugins.Count)
            {
                throw new ArgumentOutOfRangeException("typeIdx", "Attempted to call DeviceManager.GetSingleValueDeviceType with an illegal type index.");
            }

            return _singleValueDevicePlugins[(int)typeIdx];
        }

        public ISpectrumDevicePlugin GetSpectrumDeviceType(uint typeIdx)
        {
            if (typeIdx >= _spectrumDevicePlugins.Count)
            {
                throw new ArgumentOutOfRangeException("typeIdx", "Attempted to call DeviceManager.GetSpectrumDeviceType with an illegal type index.");
            }

            return _spectrumDevicePlugins[(int)typeIdx];
        }

        /// <summary>
        /// Flattens every spectrum plugin's potential virtual devices in plugin order into a new
        /// list.
        /// </summary>
        public List<ISpectrumDevice> GetAllAvailableVirtualSpectrumDevices()
        {
            List<ISpectrumDevice> all = new List<ISpectrumDevice>();
            if (IsFirstSoftwareInstance)
            {
                foreach (var plugin in _spectrumDevicePlugins)
                {
                    foreach (ISpectrumDevice sDevice in plugin.GetAllPotentialVirtualDevices())
                    {
                        all.Add(sDevice);
                    }
                }
            }
            return all;
        }

        /// <summary>
        /// Checks spectrum devices only; model name and serial must both match by ordinal string
        /// equality.
        /// </summary>
        public bool IsSpectrumDeviceInList(string modelName, string serialNumber)
        {
            foreach (ISpectrumDevice spec in _spectrumDevices)
            {
                if (spec.GetDeviceModel() == modelName && spec.GetSerial() == serialNumber)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only spectrum devices implementing IAcquisitionDevice are asked; others are treated as
        /// idle, and the first running one ends the scan.
        /// </summary>
        public bool AnyExistingDeviceIsRunningAcquisition()
        {
            // The number of devices should always be quite small (no more than a handful at the most).
            // Hence, we aim for the most naive, linear search.
            foreach (var dev in _spectrumDevices)
            {
                IAcquisitionDevice acqDev = dev as IAcquisitionDevice;
                if (acqDev != null && acqDev.IsRunningAcquisition())
                {
                    return true;
                }
            }
            return false;
        }


        #region Private members

        /// <summary>
        /// With settings, each spectrum plugin is initialized (first instance only) and then given
        /// its saved configuration if one exists under its full type name, so configuration follows
        /// initialization. With null settings no plugin is initialized or configured, yet the list
        /// is still rebuilt on the first instance.
        /// </summary>
        private void UpdateSpectrumDeviceList(PluginsSettings settings)
        {
            if (settings != null)
            {
                foreach (var plugin in _spectrumDevicePlugins)
                {
                    if (IsFirstSoftwareInstance)
                    {
                        plugin.InitializeDevices();
                    }

                    String pluginName = plugin.GetType().FullName;
                    if (settings.ContainsConfigurationFor(pluginName))
                    {
                        plugin.Configuration = settings.GetConfiguration(pluginName);
                    }
                }
            }

            if (IsFirstSoftwareInstance)
            {
                RebuildSpectrumDeviceList();
            }
        }

        /// <summary>
        /// Replaces the spectrum list wholesale and clamps the selection, e.g. active index 2 with
        /// only 2 devices left becomes 0. It then raises OnDeviceListChanged followed by
        /// OnActiveInstrumentOrChannelChanged, passing the active device or null for an empty list,
        /// so a selection event follows every rebuild even when the selection is unchanged.
        /// </summary>
        private void RebuildSpectrumDeviceList()
        {
            _spectrumDevices = CreateSpectrumDeviceList(_spectrumDevicePlugins);

            if (SpectrumDeviceNum <= _activeDevice)
            {
                // The active device is no longer in the list, so the selection falls back to the first device.
                _activeDevice = 0;
            }

            OnDeviceListChanged(this, new EventArgs());
            if (SpectrumDeviceNum > 0)
            {
                OnActiveInstrumentOrChannelChanged(this, new SelectedDeviceEventArgs(_spectrumDevices[_activeDevice]));
            }
            else
            {
                OnActiveInstrumentOrChannelChanged(this, new SelectedDeviceEventArgs(null));
            }
        }

        /// <summary>
        /// Unlike the spectrum rebuild, raises no events and has no selection to adjust.
        /// </summary>
        private void RebuildSingleValueDeviceList()
        {
            _valueDevices = CreateSingleValueDeviceList(_singleValueDevicePlugins);
        }

        /// <summary>
        /// Sums GetDeviceNum over spectrum plugins, asking the plugins directly rather than reading
        /// _spectrumDevices.
        /// </summary>
        private UInt32 CountConnectedDevices()
        {
            UInt32 count = 0;

            foreach (ISpectrumDevicePlugin plugin in _spectrumDevicePlugins)
            {
                count += plugin.GetDeviceNum();
            }

            return count;
        }

        /// <summary>
        /// Both serial and model must be equal by String.Equals; the serial is compared first.
        /// </summary>
        private bool AreSameDevice(ISpectrumDevice device1, ISpectrumDevice device2)
        {
            if (!device1.GetSerial().Equals(device2.GetSerial()))
            {
                return false;
            }
            if (!device1.GetDeviceModel().Equals(device2.GetDeviceModel()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves a serial and channel identifier to a channel index for the view, throwing
        /// ArgumentException for each combination it rejects, including a serial that matches no
        /// spectrum device. Devices are visited by position in ListAll&lt;ISpectrumDevice&gt;, and
        /// the first serial match decides; channelIdentifier is both input and, in one case,
        /// output.
        /// </summary>
        public UInt16 VerifyDevice(DisplayView displayView, String serial, ref String channelIdentifier)
        {
            UInt32 nrDevices = SpectrumDeviceNum;
            for (int deviceIndex = 0; deviceIndex < nrDevices; deviceIndex++)
            {
                ISpectrumDevice device = GetDevice<ISpectrumDevice>(deviceIndex);
                if ((device != null) && serial.Equals(device.GetSerial()))
                {
                    // Interferogram and raw interferogram views are refused for devices not
                    // implementing IInterferogramAcquiringDevice.
                    bool isInterferogramMeasuring = (device is IInterferogramAcquiringDevice);
                    if (!isInterferogramMeasuring && (displayView == DisplayView.Interferogram || displayView == DisplayView.RawInterferogram))
                    {
                        throw new ArgumentException(String.Format("Instrument with serial number {0} does not measure interferograms", serial));
                    }

                    // A single-channel device accepts only the empty identifier, which always
                    // yields channel 0.
                    if (device is ISingleChannelSpectrumDevice)
                    {
                        if (channelIdentifier.Equals(String.Empty))
                        {
                            return 0;
                        }
                        throw new ArgumentException(String.Format("Invalid channel identifier {0}", channelIdentifier));
                    }
                    else if (device is IMultipleChannelSpectrumDevice)
                    {
                        IMultipleChannelSpectrumDevice det = device as IMultipleChannelSpectrumDevice;

                        // The device maps the identifier to an index for this view; the default
                        // write channel for the view is accepted without further checks.
                        ushort channelIndex = det.GetChannelIndexFromChannelIdentifer(channelIdentifier, displayView);
                        ushort defaultWriteChannel = det.GetDefaultWriteChannel(displayView);
                        if (channelIndex == defaultWriteChannel)
                        {
                            // An empty identifier that resolves to the default channel is replaced
                            // through the ref parameter with that channel's short identifier, so
                            // the caller gets a concrete name back.
                            if (channelIdentifier.Equals(String.Empty))
                            {
                                channelIdentifier = det.GetShortChannelIdentifier(channelIndex);
                                return channelIndex;
                            }
                            return channelIndex;
                        }
                        else if (channelIndex < det.OSAChannels.Length)
                        {
                            // Reference channels are allowed only in the raw interferogram and raw
                            // spectrum views.
                            if ((displayView != DisplayView.RawInterferogram) && (displayView != DisplayView.RawSpectrum) && det.OSAChannels[channelIndex].IsReferenceChannel())
                            {
                                throw new ArgumentException(String.Format("Invalid channel identifier {0}; Reference channels cannot be used", channelIdentifier));
                            }
                        }
                        else
                        {
                            throw new ArgumentException(String.Format("Unhandled case. We should not end up here!"));
                        }
                        return channelIndex;
                    }
                    else
                    {
                        throw new ArgumentException(String.Format("Unknown instrument series with serial number {0}", serial));
                    }
                }
            }

            throw new ArgumentException(String.Format("Device with serial {0} is not connected.", serial));
        }


        /// <summary>
        /// Clears both flags, then sets the single flag for any device with exactly one channel and
        /// the multi flag for any with more; devices reporting 0 channels set neither, and both
        /// flags can end up true.
        /// </summary>
        private void CheckWhatInstrumentsAreConnected(ref bool singleChannelInstrumentConnected, ref bool multiChannelInstrumentConnected)
        {
            singleChannelInstrumentConnected = false;
            multiChannelInstrumentConnected = false;
            UInt32 nrDevices = SpectrumDeviceNum;
            for (int deviceIndex = 0; deviceIndex < nrDevices; deviceIndex++)
            {
                ISpectrumDevice device = GetDevice<ISpectrumDevice>(deviceIndex);
                if (device != null)
                {
                    if (device.NumberOfChannels == 1)
                    {
                        singleChannelInstrumentConnected = true;
                    }
                    else if (device.NumberOfChannels > 1)
                    {
                        multiChannelInstrumentConnected = true;
                    }
                }
            }
        }

        /// <summary>
        /// True when at least one spectrum device has exactly one channel, whether or not
        /// multi-channel devices are also connected; IsTrulyMultiChannelInstrumentConnected mirrors
        /// this for more than one channel.
        /// </summary>
        public bool IsTrulySingleChannelInstrumentConnected()
        {
            bool singleChannelInstrumentConnected = false;
            bool multiChannelInstrumentConnected = false;

            CheckWhatInstrumentsAreConnected(ref singleChannelInstrumentConnected, ref multiChannelInstrumentConnected);

            return singleChannelInstrumentConnected;
        }

        public bool IsTrulyMultiChannelInstrumentConnected()
        {
            bool singleChannelInstrumentConnected = false;
            bool multiChannelInstrumentConnected = false;

            CheckWhatInstrumentsAreConnected(ref singleChannelInstrumentConnected, ref multiChannelInstrumentConnected);

            return multiChannelInstrumentConnected;
        }

        /// <summary>
        /// Throws ArgumentException rather than returning null when no active spectrum device
        /// exists.
        /// </summary>
        public string GetSerialForActiveDevice()
        {
            // returns the serial number of the active device
            ISpectrumDevice device = GetActive<ISpectrumDevice>();
            if (device == null)
            {
                throw new ArgumentException(String.Format("No connected instrument"));
            }
            return (device.GetSerial());
        }

        /// <summary>
        /// A multi-channel active device gives the short identifier of its default write channel
        /// for the view; a single-channel one gives the empty string, the only identifier
        /// VerifyDevice accepts for it.
        /// </summary>
        public string GetDefaultChannelIdentifierForActiveDevice(DisplayView displayedView)
        {
            // returns new channel identifier, based on default channel for device
            ISpectrumDevice device = GetActive<ISpectrumDevice>();
            if (device == null)
            {
                throw new ArgumentException(String.Format("No connected instrument"));
            }

            IMultipleChannelSpectrumDevice multiChannelInstrument = GetActive<IMultipleChannelSpectrumDevice>();
            if (multiChannelInstrument != null)
            {
                ushort channelIndex = this.GetDefaultChannelIndexForActiveDevice(displayedView);
                return (multiChannelInstrument.GetShortChannelIdentifier(channelIndex));
            }
            else
            {
                return (String.Empty);
            }

        }


        /// <summary>
        /// Falls back to 0 for an active device that is not multi-channel, the same index
        /// VerifyDevice returns for single-channel devices.
        /// </summary>
        public UInt16 GetDefaultChannelIndexForActiveDevice(DisplayView displayedView)
        {
            // returns the default channel index for the active device
            ISpectrumDevice device = GetActive<ISpectrumDevice>();
            if (device == null)
            {
                throw new ArgumentException(String.Format("No connected instrument"));
            }

            IMultipleChannelSpectrumDevice multiChannelInstrument = GetActive<IMultipleChannelSpectrumDevice>();
            if (multiChannelInstrument != null)
            {
                ushort channelIndex = multiChannelInstrument.GetDefaultWriteChannel(displayedView);
                return (channelIndex);
            }
            else
            {
                return (0);
            }
        }

        #endregion Private members

        #region Static members

        /// <summary>
        /// Initializes plugins in list order; an exception from one plugin stops the remaining
        /// ones.
        /// </summary>
        private static void InitializeDevicesOnEachPlugin(IEnumerable<IDevicePlugin> plugins)
        {
            foreach (IDevicePlugin plugin in plugins)
            {
                plugin.InitializeDevices();
            }
        }

        /// <summary>
        /// Same plugin-order concatenation as CreateSpectrumDeviceList, for single-value plugins.
        /// </summary>
        private static List<ISingleValueDevice> CreateSingleValueDeviceList(IEnumerable<ISingleValueDevicePlugin> plugins)
        {
            List<ISingleValueDevice> list = new List<ISingleValueDevice>();

            foreach (ISingleValueDevicePlugin plugin in plugins)
            {
                IEnumerable<ISingleValueDevice> devices = plugin.GetAllConnectedDevices();
                list.AddRange(devices);
            }

            return list;
        }

        /// <summary>
        /// Concatenates each plugin's connected devices in plugin order, so the constructor's
        /// plugin's devices always come first.
        /// </summary>
        private static List<ISpectrumDevice> CreateSpectrumDeviceList(IEnumerable<ISpectrumDevicePlugin> plugins)
        {
            List<ISpectrumDevice> list = new List<ISpectrumDevice>();

            foreach (ISpectrumDevicePlugin plugin in plugins)
            {
                IEnumerable<ISpectrumDevice> devices = plugin.GetAllConnectedDevices();
                list.AddRange(devices);
            }
            
            return list;
        }

        /// <summary>
        /// Only items implementing IDisposable are disposed; nothing is removed from the
        /// collection.
        /// </summary>
        private static void DisposeItems(IEnumerable<object> items)
        {
            foreach (object obj in items)
            {
                IDisposable disposable = obj as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Keeps items whose runtime type is assignable to T, in input order; items of other types
        /// are dropped instead of causing a cast failure.
        /// </summary>
        private static List<T> Select<T>(IEnumerable<object> items) where T : class
        {
            Type desiredItemType = typeof(T);
            List<T> result = new List<T>();
            foreach (object item in items)
            {
                Type itemType = item.GetType();
                if (desiredItemType.IsAssignableFrom(itemType))
                {
                    result.Add(item as T);
                }
            }
            return result;
        }

        #endregion

        #endregion

        #region Plugins methods

        /// <summary>
        /// Returns a new list, so callers may change it without altering the registered plugins.
        /// </summary>
        public List<ISpectrumDevicePlugin> GetAllLoadedSpectrumPluginInterfaces()
        {
            List<ISpectrumDevicePlugin> retval = new List<ISpectrumDevicePlugin>();
            foreach (ISpectrumDevicePlugin spectrumDp in _spectrumDevicePlugins)
            {
                retval.Add(spectrumDp);
            }
            return retval;
        }

        /// <summary>
        /// Spectrum plugins come first, then single-value plugins, in a new list.
        /// </summary>
        public List<IDevicePlugin> GetAllLoadedPluginInterfaces()
        {
            List<IDevicePlugin> retval = new List<IDevicePlugin>();
            foreach (ISpectrumDevicePlugin spectrumDp in _spectrumDevicePlugins)
            {
                retval.Add(spectrumDp);
            }
            foreach (ISingleValueDevicePlugin powerDp in _singleValueDevicePlugins)
            {
                retval.Add(powerDp);
            }
            return retval;
        }

        /// <summary>
        /// Setting appends to the existing failures instead of replacing them; reading removes
        /// duplicates, so a message reported twice is listed once.
        /// </summary>
        public IEnumerable<string> PluginLoadFailures
        {
            get 
            {
                return _pluginLoadFailures.Distinct();
            }
            set 
            {
                _pluginLoadFailures.AddRange(value);
            }
        }

        public string GetPluginsDirectory()
        {
            return PluginLoader.GetPluginsDirectory();
        }

        /// <summary>
        /// Returns the first spectrum plugin in registration order whose SeriesIdentifiers contains
        /// the identifier, or null if none does.
        /// </summary>
        public ISpectrumDevicePlugin GetSpectrumPluginForIdentifier(string seriesIdentifer)
        {
            // Linq expression
            return (GetAllLoadedSpectrumPluginInterfaces().FirstOrDefault(p => p.SeriesIdentifiers.Contains(seriesIdentifer)));
        }
        #endregion 
    }
}
