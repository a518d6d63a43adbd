/*
 * Top-level view model of the Measurement Assistant window. The constructor bundles the page
 * factory, graph, a device selector around the device manager and the UI synchronization context
 * into one shared resources object, builds the background and sample sub view models on it, and
 * then restores saved settings. Commands delegate to those sub view models, the wavelength range
 * lives in the shared resources, and the Configuration property maps settings to and from XML. The
 * window calls OnWindowClosing before Dispose, so running collections are cancelled while the
 * resources still exist.
 */
using System;
using System.Windows.Input;
using System.Threading;
using RalleLin;
using System.Runtime.CompilerServices;
using FTSUserInterface.Controllers.Helpers;
using RalleLin.XML;
using System.Xml.Linq;
using RalleLin.Plugins;
using System.Data;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    /// <summary>
    /// The top level view model associated with the Measurement Assistant
    /// </summary>
    internal sealed class MeasurementAssistantViewModel 
        : SimplePageBrowser, IConfigurableComponent, IDisposable
    {
        ////////////////
        // FIELDS:
        ////////////////

        private MeasurementAssistantResources _resources;

        ////////////////////
        // CONSTRUCTOR
        ////////////////////
        /// <summary>
        /// Initializes the instance if following parameters are valid: not null
        /// </summary>
        public MeasurementAssistantViewModel(IDeviceManagerWithPlugins deviceManager, 
                                             IPageFactory pageFactory, 
                                             DataPlot.DataPlotControl graph, 
                                             SynchronizationContext uiContext)
        {
            // Validation of the constructor arguments:
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager", "The device manager must not be null.");
            }

            if (pageFactory == null)
            {
                throw new ArgumentNullException("pageFactory", "The page factory must not be null.");
            }

            // Create the resources:
            _resources = new MeasurementAssistantResources(pageFactory, graph, new DeviceSelector(deviceManager), uiContext);

            // Create the sub view models that are used for the two collection operations:
            Background = new BackgroundCollectionViewModel(this, _resources);

            // Background is created first because the sample view model is handed that instance.
            // Settings are loaded only after both exist, since the Configuration setter writes
            // into them.
            Sample = new SampleCollectionViewModel(this, _resources, Background, deviceManager);

            // We'll load the settings configurations:
            DialogConfiguration.Load(this);
        }







        ////////////////////////
        // XML NODE NAMES:
        ////////////////////////

        private const string XML_AveragesInBackground = "NumberOfAveragesInBackground";
        /// <summary>
        /// These names are the keys of the saved XML. Renaming one means a previously saved value
        /// is no longer found by ContainsValue and the current default is kept instead.
        /// </summary>
        private const string XML_XAxisUnit = "XAxisUnit";
        private const string XML_RunAutoSetup = "RunAutoSetup";
        private const string XML_OutputSpectrumType = "OutputSpectrumType";

        ////////////////////
        // ICommands
        ////////////////////

        public ICommand StartCollectingBackground
        {
            // Each get returns a new RelayCommand. Whether the button is enabled comes from the
            // background view model's CanCollectSpectrum.
            get { return new RelayCommand(Background.CollectSpectrum, Background.CanCollectSpectrum); }
        }

        public ICommand ShowBackgroundCollectionPage
        {
            get { return new RelayCommand(GotoBackgroundCollectinPage); }
        }

        public ICommand ContinueFromCollectingBackground
        {
            // Continuing past the background step starts sample collection, gated by the sample
            // view model's own CanCollectSpectrum.
            get { return new RelayCommand(Sample.CollectSpectrum, Sample.CanCollectSpectrum); }
        }

        public ICommand EditWavelengthRange
        {
            get { return new RelayCommand(LetUserEditWavelengthRange, CanUserEditWavelengthRange); }
        }

        public ICommand EditDeviceSettings
        {
            get { return new RelayCommand(LetUserEditDeviceSettings); }
        }

        /////////////////////
        // UI INTERFACE
        /////////////////////

        public DeviceSelector Devices
        {
            get
            {
                // _resources is set to null by Dispose, so after disposal this property returns
                // null instead of throwing.
                if (_resources != null)
                {
                    return _resources.Devices;
                }

                return null;
            }
        }

        public BackgroundCollectionViewModel Background { get; private set; }

        public void GotoBackgroundCollectinPage()
        {
            // The factory hands back the cached page for this name, creating it on first use, and
            // throws ArgumentException for a name it does not know.
            GotoNextPage(_resources.PageFactory.Get(Background.ViewName));
        }

        public SampleCollectionViewModel Sample { get; private set; }

        public bool CanGotoSampleCollectionPage()
        {
            return Sample.CanCollectSpectrum();
        }

        public void LetUserEditDeviceSettings()
        {
            var deviceSetup = new Dialogs.Devices.DeviceSetupWindow(Devices.SelectedDevice);
            deviceSetup.ShowDialog();
        }

        public bool CanUserEditWavelengthRange()
        {
            // Also covers the disposed state, where Devices is null.
            return (Devices != null && Devices.SelectedDevice != null);
        }

        public string DisplayedWavelengthRange
        {
            get 
            {
                // On first read with no stored range, the getter stores a default built from the
                // selected device's minimum and maximum wavelength in vacuum nanometers. A
                // selected device must exist at that point, since it is dereferenced without a
                // check.
                if (_resources.XAxisRange == null)
                {
                    // The default wavelength range depends on the device that is chosen:
                    _resources.XAxisRange = new XAxisRange(_resources.Devices.SelectedDevice.MinimumWavelength(),
                                                           _resources.Devices.SelectedDevice.MaximumWavelength(),
                                                           new NanometersVacuum());
                }

                return _resources.XAxisRange.ToString();
            }
        }

        public void LetUserEditWavelengthRange()
        {
            // Checked again here because the method is public and can be called without going
            // through the command's can-execute check.
            if (Devices.SelectedDevice == null)
            {
                return;
            }

            EditWavelengthRangeDialog dialog = new EditWavelengthRangeDialog();

            if (_resources.XAxisRange != null)
            {
                // The stored range is nullable, so the cast unwraps it for the dialog.
                dialog.Range = (XAxisRange)_resources.XAxisRange;
            }
            else
            {
                ISpectrumDevice device = Devices.SelectedDevice;
                // With no stored range yet, the dialog starts from a range built from the device
                // itself.
                dialog.Range = new XAxisRange(device);
            }

            dialog.Explanation = string.Empty;

            // A null or false dialog result (cancelled) leaves the stored range untouched.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                // Collected spectra are cut to this range when they arrive. The displayed text is
                // refreshed, and the background is flagged because a new range affects its
                // spectra.
                _resources.XAxisRange = dialog.Range;
                NotifyPropertyChanged("DisplayedWavelengthRange");

                Background.SettingsHaveChanged = true;
            }
        }

        /// <summary>
        /// A Configuration to allow the Measurement Assistant to being saved and retrieved by the XML settings file.
        /// DO NOT USE PUBLIC FIELDS. ONLY USE PUBLIC PROPERTIES.
        /// </summary>
        public XElement Configuration
        {
            get
            {
                // The configuration element is named after the runtime type, here
                // MeasurementAssistantViewModel.
                RalleLin.XML.DialogConfiguration config = new RalleLin.XML.DialogConfiguration(GetType().Name);

                config.Add(XML_AveragesInBackground, Background.NumberOfAveragesToMakeInBackgroundSpectrum);
                // The unit is stored as its integer value, and the setter casts it back to Unit.
                config.Add(XML_XAxisUnit, (int)_resources.XAxisUnit);
                config.Add(XML_RunAutoSetup, Background.RunAutoSetup);
                config.Add(XML_OutputSpectrumType, Sample.OutputSpectrumType);

                return config;
            }

            set
            {
                // A null element leaves all current settings as they are.
                if (value == null)
                {
                    return;
                }

                RalleLin.XML.DialogConfiguration config = new RalleLin.XML.DialogConfiguration(value);

                // Every key is optional, and a missing key keeps the current value.
                if (config.ContainsValue(XML_AveragesInBackground))
                {
                    // Clamped so at least one average is made. For example, a saved 0 or -3
                    // becomes 1.
                    Background.NumberOfAveragesToMakeInBackgroundSpectrum = Math.Max(1, config.GetValue<int>(XML_AveragesInBackground));
                }

                if (config.ContainsValue(XML_XAxisUnit))
                {
                    _resources.XAxisUnit = (Unit)config.GetValue<int>(XML_XAxisUnit);
                }

                if (config.ContainsValue(XML_RunAutoSetup))
                {
                    Background.RunAutoSetup = config.GetValue<bool>(XML_RunAutoSetup);
                }

                if (config.ContainsValue(XML_OutputSpectrumType))
                {
                    Sample.OutputSpectrumType = config.GetValue<int>(XML_OutputSpectrumType);
                }
            }
        }

        public void OnWindowClosing()
        {
            // Cancelling measurements:
            if (Sample != null)
            {
                // Sample is cancelled before background. Each one cancels and unregisters from
                // device events only if its selected device is running.
                Sample.OnWindowClosing();
            }

            if (Background != null)
            {
                Background.OnWindowClosing();
            }
        }
        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);   
        }

        ~MeasurementAssistantViewModel()
        {
            // Passes false, so the finalizer does not touch the managed resources object.
            Dispose(false);
        }

        #endregion

        #region Disposing code

        // Pattern on how to implement disposable objects: http://msdn.microsoft.com/en-us/library/b1yfkh5e%28v=vs.110%29.aspx
        private bool isDisposed = false;

        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops.
            if (!isDisposed)
            {
                if (disposing)
                {
                    // delete resources here which need to be deleted (unmanaged and managed)
                    if (_resources != null)
                    {
                        _resources.Dispose();
                        // Nulling the field is what makes Devices return null after disposal.
                        _resources = null;
                    }
                }

                // set the flag to 'true' to signal that the object has been disposed:
                isDisposed = true;
            }
        }

        #endregion
    }
}
