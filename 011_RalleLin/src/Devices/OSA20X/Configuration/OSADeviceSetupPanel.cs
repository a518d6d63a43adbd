/*
 * Hosts the OSA device configuration as a tab control whose pages depend on the user experience
 * level. RegisterDevice and RegisterUserSettings may arrive in either order, and the controllers
 * that need both the device and the settings are created by whichever call completes the pair. On
 * Load the panel adds either the basic page or the four advanced pages, and each visible page's
 * controller fills its controls from the device. ApplySettings pushes dialog values back through
 * the same controllers and prints their summaries to the console. OnAutoSetupDone marshals device
 * notifications onto the UI thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using RalleLin.Plugins;

namespace RalleLin.Devices.OSA20X.Configuration
{
    public partial class OSADeviceSetupPanel : UserControl, IDeviceSetupPanel
    {
        public OSADeviceSetupPanel()
        {
            InitializeComponent();
        }

        #region Public methods

        /// <summary>
        /// Accepts only an OSADeviceBase and throws otherwise. The basic and environment
        /// controllers need only the device. The spectrum-calculation and interferogram controllers
        /// and the acquisition oscilloscope flag also need settings, so without settings they are
        /// left for RegisterUserSettings.
        /// </summary>
        public void RegisterDevice(ISpectrumDevice newDevice)
        {
            if (newDevice == null)
            {
                throw new ArgumentNullException("newDevice", "OSADeviceSetupPanel.RegisterDevice called with a null device. ");
            }

            _device = newDevice as OSADeviceBase;
            if (_device == null)
            {
                throw new ArgumentException("OSADeviceSetupPanel.RegisterDevice called with a device which is not an OSADevice. ", nameof(newDevice));
            }
            settingsPanel_basicSettings.Controller = new OSA20XBasicSettingsPanelViewModel(settingsPanel_basicSettings, _device);
            if (_settings != null)
            {
                settingsPanel_spectrumCalculation.Controller = new OSA20XSpectrumCalculationSettingsPanelViewModel(settingsPanel_spectrumCalculation, _device, _settings);
                settingsPanel_acquisition.OscilloscopeMasterSwitchEnabled = _settings.OscilloscopeMasterSwitchEnabled;
            }
            if (_settings != null)
            {
                settingsPanel_interferogram.Controller = new OSA20XInterferogramProcessingSettingsPanelViewModel(settingsPanel_interferogram, _device, _settings);
            }
            settingsPanel_environment.Controller = new OSA20XEnvironmentSettingsPanelViewModel(settingsPanel_environment, _device);

            settingsPanel_acquisition.RegisterDevice(_device);

            _device.OnSetupDone -= OnAutoSetupDone;
        }

        /// <summary>
        /// Counterpart of RegisterDevice: when a device is already registered, it rebuilds the
        /// settings-dependent controllers with the new settings, replacing any built earlier.
        /// </summary>
        public void RegisterUserSettings(SoftwareSettings newSettings)
        {
            if (newSettings == null)
            {
                throw new ArgumentNullException("newSettings", "OSADeviceSetupPanel.RegisterUserSettings called with a null device. ");
            }
            _settings = newSettings;
            if (_device != null)
            {
                settingsPanel_spectrumCalculation.Controller = new OSA20XSpectrumCalculationSettingsPanelViewModel(settingsPanel_spectrumCalculation, _device, _settings);
                settingsPanel_acquisition.OscilloscopeMasterSwitchEnabled = _settings.OscilloscopeMasterSwitchEnabled;
            }
            if (_device != null)
            {
                settingsPanel_interferogram.Controller = new OSA20XInterferogramProcessingSettingsPanelViewModel(settingsPanel_interferogram, _device, _settings);
            }
        }

        public void Update()
        {
        }

        public void ApplySettings()
        {
            // Needs both the device and the settings registered. For each channel it builds an
            // acquisition-settings object from the device spec index and channel index, with
            // averaging set to one spectrum and no rolling average.
            foreach (var osaChannel in _device.OSAChannels)
            {
                var fts = new SelteTia.FTSChannelAcquisitionSettings((int)_device.SpecIndex, (int)osaChannel.ChannelIndex);
                fts.AverageSpecNum = 1;
                fts.RollingAverage = false;
            }

            // Only the pages shown for the current level are applied. Basic uses its single
            // controller, while the advanced path has the acquisition page read its dialog first
            // and then applies spectrum calculation, environment and interferogram in that order.
            if (_settings.UserExperienceLevel == Settings.UserExperienceLevel.Basic)
            {
                System.Console.WriteLine(settingsPanel_basicSettings.Controller.ApplySettings());
            }
            else
            {
                settingsPanel_acquisition.ReadValuesFromDialog();
                System.Console.WriteLine(settingsPanel_spectrumCalculation.Controller.ApplySettings());
                System.Console.WriteLine(settingsPanel_environment.Controller.ApplySettings());
                System.Console.WriteLine(settingsPanel_interferogram.Controller.ApplySettings());
            }
        }
        
        /// <summary>
        /// Rebuilds the tab set for the current experience level and reinitializes the visible
        /// pages' controllers from the device.
        /// </summary>
        public void ToggleUserXPLevel()
        {
            SetVisiblePages();
            SetupPages();
        }

        public bool ReadOnly { get; set; }

        public bool OscilloscopeMasterSwitchEnabled { get; set; }

        #endregion

        #region Events Callback 

        // Event triggered by the device.
        public void OnAutoSetupDone(object sender, DeviceSetupEventArgs e)
        {
            // Ignores senders that are not an OSA, and devices whose serial differs from the
            // registered one.
            OSA device = sender as OSA;
            if ((null == device) || (!_device.GetSerial().Equals(device.GetSerial())))
            {
                return;
            }

            // BeginInvoke needs a window handle, so when none exists yet Update runs directly on
            // the calling thread.
            if (IsHandleCreated && !Threading.ThreadUtils.IsUiThread)
            {
                // If the window handle (e.g. the raw native GUI element) has been created but we are in another thread,
                // use 'BeginInvoke' to perform the same.
                try
                {
                    MethodInvoker iv = Update;
                    BeginInvoke(iv);
                }
                catch (Exception)
                {
                    // We may lose the final update of 'Parent' but this is totally acceptable.
                }
            }
            else
            {
                Update();
            }
        }

        private void OSADeviceSetupPanel_Load(object sender, EventArgs e)
        {
            // Both registrations must have happened first. The designer creates the tab pages
            // without adding them to the tab control, so until this runs the panel shows no tabs.
            if (_device == null || _settings == null)
            {
                return;
            }
            SetVisiblePages();
            SetupPages();
        }
        #endregion

        #region Private methods
        private void LoadPages_Advanced()
        {
            tabControl.Controls.Add(tabPage_acquisition);
            tabControl.Controls.Add(tabPage_environment);
            tabControl.Controls.Add(tabPage_interferogram);
            tabControl.Controls.Add(tabPage_spectrumCalculation);
        }

        private void LoadPages_Basic()
        {
            tabControl.Controls.Add(tabPage_basicSettings);
        }

        private void SetVisiblePages()
        {
            // Clearing first means switching levels never leaves pages from the previous level
            // behind.
            tabControl.Controls.Clear();

            if (_settings.UserExperienceLevel == Settings.UserExperienceLevel.Basic)
            {
                LoadPages_Basic();
            }
            else
            {
                LoadPages_Advanced();
            }
        }

        /// <summary>
        /// The acquisition page is not set up here; it receives the device directly through
        /// RegisterDevice.
        /// </summary>
        private void SetupPages()
        {
            if (_settings.UserExperienceLevel == Settings.UserExperienceLevel.Basic)
            {
                settingsPanel_basicSettings.Controller.SetupUserInterface();
            }
            else
            {
                settingsPanel_spectrumCalculation.Controller.SetupUserInterface();
                settingsPanel_interferogram.Controller.SetupUserInterface();
                settingsPanel_environment.Controller.SetupUserInterface();
            }
        }

        #endregion

        #region Private member

        /// <summary>
        /// Held as OSADeviceBase; OnAutoSetupDone compares incoming serials against it.
        /// </summary>
        private OSADeviceBase _device;
        private SoftwareSettings _settings;
        #endregion
    }
}
