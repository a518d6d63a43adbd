/*
 * Presents the located spectrometers to the plugin host as ISpectrumDevice objects. It builds a
 * list of OSA wrappers from DeviceLocator indices, using OSA200Device when the locator reports
 * series 0 and OSA300Device otherwise. InitializeDevices rebuilds the list from a scan,
 * GetDeviceNum grows or trims it to the locator's current count, and CreateVirtualOSA appends
 * virtual instruments. Locator progress and completion callbacks are raised again as plugin
 * events. The Configuration property passes the current list to OSADevicePluginSettings before
 * each read or write, so saved settings cover only the devices listed at that moment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

using SelteTia;

using RalleLin.Plugins;
using RalleLin.Devices.OSA20X;
using RalleLin.Devices.OSA30X;

namespace RalleLin.Devices
{
    internal class OSADevicePlugin : ISpectrumDevicePlugin
    {
        /// <summary>
        /// This instance is used only for scanning and for its two events; the other locator calls
        /// in this class are static.
        /// </summary>
        private DeviceLocator _deviceLocator;

        /// <summary>
        /// Kept for the plugin's lifetime. Configuration hands it the device list on each access
        /// because InitializeDevices replaces the list object.
        /// </summary>
        private OSADevicePluginSettings _settings;

        /// <summary>
        /// Null until InitializeDevices or CreateVirtualOSA runs. GetDeviceNum,
        /// GetAllConnectedDevices and Configuration all treat null as no devices.
        /// </summary>
        private List<OSA> _osaDevices;

        #region IPlugin Specific Functions

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when the
        /// host has not subscribed.
        /// </summary>
        public event EventHandler<DeviceInitializationEventArgs> OnInitializationDone = delegate { };
        public event EventHandler<DeviceInitializationEventArgs> OnInitializationStart = delegate { };
        public event EventHandler<DeviceInitializationEventArgs> OnInitializationProgress = delegate { };

        #endregion

        public OSADevicePlugin()
        {
            _deviceLocator = new DeviceLocator();
            // Locator progress and completion are forwarded through the callbacks below, with
            // their status and message unchanged.
            _deviceLocator.OnInitializationProgress += OnInitializationProgressCB;
            _deviceLocator.OnInitializationDone += OnInitializationDoneCB;
            _settings = new OSADevicePluginSettings();
        }

        /// <summary>
        /// The finalizer detaches the locator callbacks. It runs only when the garbage collector
        /// reclaims the plugin, not at any fixed point.
        /// </summary>
        ~OSADevicePlugin()
        {
            _deviceLocator.OnInitializationProgress -= OnInitializationProgressCB;
            _deviceLocator.OnInitializationDone -= OnInitializationDoneCB;
        }

        private void OnInitializationProgressCB(object sender, ContinuousProcessingCallbackWithMessageEventArgs args)
        {
            NotifyOfInitializationProgress(args.Status, args.Message);
        }

        private void OnInitializationDoneCB(object sender, ContinuousProcessingCallbackWithMessageEventArgs args)
        {
            NotifyOfSetupDone(args.Status, args.Message);
        }

        protected void NotifyOfInitializationStart(int status, string message)
        {
            OnInitializationStart(this, new DeviceInitializationEventArgs(status, message));
        }

        public string GetPluginUpdateURL()
        {
            return @"https://updates.vendor.example/api/software_pages/check_updates?ItemID=OSA";
        }

        public string GetPluginName()
        {
            return "OSA Device Plugin";
        }

        public string GetPluginVersion()
        {
            return "3.39";
        }
        public CoreVersion GetOSACoreCompatibilityVersion()
        {
            return CoreVersion.FirstRelease;
        }

        protected void NotifyOfInitializationProgress(int status, string message)
        {
            OnInitializationProgress(this, new DeviceInitializationEventArgs(status, message));
        }

        protected void NotifyOfSetupDone(int status, string message)
        {
            OnInitializationDone(this, new DeviceInitializationEventArgs(status, message));
        }

        #region ISpectrumDevicePlugin
        public string Name
        {
            get
            {
                return "OSA";
            }
        }

        public Image Icon
        {
            get
            {
                return null;
            }
        }

        public string Description
        {
            get
            {
                return "Thorlabs Optical Spectrum Analyzer";
            }
        }

        public string Group
        {
            get
            {
                return "OSA";
            }
        }

        public string SubGroup
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A new list is built on each read. GetTraceInfoFieldConfiguration and
        /// GetCustomTraceInfoFields test membership against it.
        /// </summary>
        public List<string> SeriesIdentifiers
        {
            get
            {
                return new List<string>{OSA200Device.SeriesIdentifier, OSA300Device.SeriesIdentifier};
            }
        }

        /// <summary>
        /// Reading hands the current list to the settings object and serializes it; before any scan
        /// the list is null and an empty "OSA" element comes back. Writing ignores null and
        /// otherwise applies values only to devices now in the list, matched by serial.
        /// </summary>
        public XElement Configuration
        {
            get
            {
                _settings.SetDeviceList(_osaDevices);
                return _settings.GetConfiguration();
            }

            set
            {
                if (value == null)
                {
                    return;
                }
                _settings.SetDeviceList(_osaDevices);
                _settings.SetConfiguration(value);
            }
        }

        /// <summary>
        /// Replaces the list with an empty one before scanning, so a failed scan leaves an empty
        /// list rather than the previous devices. A count of zero or less, or one at or above
        /// DeviceLocator.MaximumNumberOfInstruments, returns 0 and keeps that empty list. For a
        /// count of 2, indices 0 and 1 are wrapped and 2 is returned.
        /// </summary>
        public uint InitializeDevices()
        {
            _osaDevices = new List<OSA>();
            var count = _deviceLocator.InitializeSpectrometers();
            if(count <= 0 || count >= DeviceLocator.MaximumNumberOfInstruments)
            {
                return 0;
            }

            // Each index is the locator position passed to LibDeviceInterface, and, narrowed to
            // ushort, the key for the series lookup.
            for (uint idx = 0; idx < count; ++idx)
            {
                if (DeviceLocator.GetInstrumentSeries((ushort)idx) == 0)
                {
                    _osaDevices.Add(new OSA200Device(new LibDeviceInterface(idx)));
                } else
                {
                    _osaDevices.Add(new OSA300Device(new LibDeviceInterface(idx)));
                }
            }

            return (uint)count;
        }

        /// <summary>
        /// Reconciles the cached list with the locator's instrument count and returns the list's
        /// length. With 2 cached and 4 reported, indices 2 and 3 are added. With 3 cached and 1
        /// reported, the last two entries are dropped.
        /// </summary>
        public uint GetDeviceNum()
        {
            uint nInstruments = DeviceLocator.GetInstrumentNum();
            // Before any scan or virtual device creation the list is null and is left untouched.
            if (_osaDevices != null && nInstruments != _osaDevices.Count)
            {
                // New entries are wrapped by series as in InitializeDevices; idx
                // continues from the current list length.
                for(uint idx = (uint)_osaDevices.Count; nInstruments > _osaDevices.Count; ++idx)
                {
                    if (DeviceLocator.GetInstrumentSeries((ushort)idx) == 0)
                    {
                        _osaDevices.Add(new OSA200Device(new LibDeviceInterface(idx)));
                    } else
                    {
                        _osaDevices.Add(new OSA300Device(new LibDeviceInterface(idx)));
                    }
                }

                // Removal is from the end, so the surviving entries keep their positions.
                while(nInstruments < _osaDevices.Count)
                {
                    _osaDevices.Remove(_osaDevices[_osaDevices.Count - 1]);
                }
            }

            // A null list gives 0 even if the locator reports instruments.
            if(_osaDevices == null)
            {
                return 0;
            }

            return (uint)_osaDevices.Count;
        }

        /// <summary>
        /// Copies into a fresh list so the caller cannot add or remove entries in the plugin's own
        /// list; the device objects themselves are shared.
        /// </summary>
        public IReadOnlyList<ISpectrumDevice> GetAllConnectedDevices()
        {
            var spectrumList = new List<ISpectrumDevice>();

            if (_osaDevices != null)
            {
                foreach (var osa in _osaDevices)
                {
                    spectrumList.Add(osa);
                }
            }

            return spectrumList;
        }

        /// <summary>
        /// Matching uses ordinal string equality, so the identifier must match exactly. An unknown
        /// series gets an empty list, and a null argument throws NullReferenceException.
        /// </summary>
        public IReadOnlyList<KeyValuePair<ButtonHideIdentifier, ButtonState>> GetDeviceSpecificButtons(string deviceSeries)
        {
            if (deviceSeries.Equals(OSA200Device.SeriesIdentifier))
            {
                return OSA200Device.ButtonList;
            } else if (deviceSeries.Equals(OSA300Device.SeriesIdentifier))
            {
                return OSA300Device.ButtonList;
            }

            return new List<KeyValuePair<ButtonHideIdentifier, ButtonState>>();
        }

        /// <summary>
        /// No virtual devices are offered through this interface; CreateVirtualOSA creates them.
        /// </summary>
        public IReadOnlyList<ISpectrumDevice> GetAllPotentialVirtualDevices()
        {
            return new List<ISpectrumDevice>();
        }

        /// <summary>
        /// Always refuses: nothing is added and false is returned.
        /// </summary>
        public bool AddVirtualDevice(ISpectrumDevice specDevice)
        {
            return false;
        }
        #endregion ISpectrumDevicePlugin

        /// <summary>
        /// Asks the locator for a virtual spectrometer and returns its index. A negative index is
        /// logged and thrown as InstrumentGenerationException, with the model shown as its decimal
        /// enum value. The list is created here if no scan has run. A series other than OSA200 or
        /// OSA300 throws after the locator has already created the instrument, so that instrument
        /// is not added to the list here.
        /// </summary>
        public int CreateVirtualOSA(InstrumentModel model, Series series)
        {
            int specIndex = DeviceLocator.CreateVirtualSpectrometer(model);
            if (specIndex < 0)
            {
                string error = @"Failed to create virtual instrument of " +
                    $"type {model.ToString(@"D")}.";
                TraceLogGUI.AddTrace(TraceLogLevel.Error, error);
                throw new InstrumentGenerationException(
                    $"Failed to create virtual instrument of type " +
                    $"{model.ToString(@"D")}.");
            }

            if (_osaDevices == null)
            {
                _osaDevices = new List<OSA>();
            }

            if (series == Series.OSA200)
            {
                _osaDevices.Add(new OSA200Device(new LibDeviceInterface((uint)specIndex)));
            }
            else if (series == Series.OSA300)
            {
                _osaDevices.Add(new OSA300Device(new LibDeviceInterface((uint)specIndex)));
            }
            else
            {
                throw new ArgumentOutOfRangeException("The virtual instrument is missing series information");
            }

            return specIndex;
        }

        /// <summary>
        /// Applies conf to the virtual spectrometer at the locator index specIndex, as returned by
        /// CreateVirtualOSA. A failed result is logged at error level and then thrown, so callers
        /// get both the trace entry and the exception.
        /// </summary>
        public void ConfigureVirtualOSA(int specIndex, VirtualSpectrometerConfiguration conf)
        {
            var ret = DeviceLocator.ConfigureVirtualSpectrometer(
                specIndex, conf);
            if (ret.Failure)
            {
                string error = @"Failed to setup a virtual source for the instrument at " +
                    $"position {specIndex.ToString(@"D")}.";
                TraceLogGUI.AddTrace(TraceLogLevel.Error, error);
                throw new InstrumentGenerationException(
                    @"Failed to setup a virtual source for the instrument at " +
                    $"position {specIndex.ToString(@"D")}.");
            }
        }

        /// <summary>
        /// Same failure handling as ConfigureVirtualOSA, but the source is set up from a source
        /// type name, and the thrown exception carries the logged message.
        /// </summary>
        public void ConfigureVirtualOSA300(int specIndex, string sourceType)
        {
            var ret = DeviceLocator.ConfigureVirtualRedstoneSpectrometer(
                specIndex, sourceType);
            if (ret.Failure)
            {
                string error = @"Failed to setup a virtual Redstone source for the instrument at " +
                    $"position {specIndex.ToString(@"D")}.";
                TraceLogGUI.AddTrace(TraceLogLevel.Error, error);
                throw new InstrumentGenerationException(error);
            }
        }

        /// <summary>
        /// Like ConfigureVirtualOSA300, except the source comes from the file at fileFullPath. The
        /// failure message does not include the path.
        /// </summary>
        public void ConfigureVirtualOSA300FromSPF2(int specIndex, string fileFullPath)
        {
            var ret = DeviceLocator.ConfigureVirtualRedstoneSpectrometerFromSPF2(
                specIndex, fileFullPath);
            if (ret.Failure)
            {
                string error = @"Failed to setup a virtual Redstone source for the instrument at " +
                    $"position {specIndex.ToString(@"D")}.";
                TraceLogGUI.AddTrace(TraceLogLevel.Error, error);
                throw new InstrumentGenerationException(error);
            }
        }

        /// <summary>
        /// Each pair holds a relative file path first and the title to show second.
        /// </summary>
        public List<KeyValuePair<string, string>> GetHelpFiles()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(
                    "../Thorlabs Redstone OSA30x and OSA20xC Manual.pdf",
                    "Redstone OSA30x and OSA20xC Manual"),
                new KeyValuePair<string, string>(
                    "../Thorlabs Redstone Quick-start Guide.pdf",
                    "Redstone Quick-start Guide"),
                new KeyValuePair<string, string>(
                    "../Thorlabs Redstone Free-space Alignment Tutorial.pdf",
                    "Free-space Alignment Tutorial"),
                new KeyValuePair<string, string>(
                    "../Measuring a Pulsed Source with an OSA20X.pdf",
                    "Measuring a Pulsed Source with an OSA20X")
            };
        }

        #region OSATraceInfo
        /// <summary>
        /// Returns every defined TraceInfoFieldIdentifier value for either series identifier, and
        /// an empty list for any other series.
        /// </summary>
        public IReadOnlyList<TraceInfoFieldIdentifier> GetTraceInfoFieldConfiguration(string seriesIdentifier)
        {
            if (!SeriesIdentifiers.Contains(seriesIdentifier))
            {
                return new List<TraceInfoFieldIdentifier>();
            }

            return Enum.GetValues(typeof(TraceInfoFieldIdentifier)).Cast<TraceInfoFieldIdentifier>().ToList();
        }

        /// <summary>
        /// Both branches return an empty list, so no custom fields are supplied for any spectrum. A
        /// null spectrum throws when its SeriesIdentifier is read.
        /// </summary>
        public IReadOnlyList<KeyValuePair<string, string>> GetCustomTraceInfoFields(ISpectrum spectrum)
        {
            if (!SeriesIdentifiers.Contains(spectrum.SeriesIdentifier))
            {
                return new List<KeyValuePair<string, string>>();
            }


            return new List<KeyValuePair<string, string>>();
        }
        #endregion
    }
}
