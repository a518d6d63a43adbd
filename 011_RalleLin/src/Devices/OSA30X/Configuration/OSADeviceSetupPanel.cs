/*
 * Shows an OSA device's settings as tab pages in a Windows Forms user control and links each page
 * to a view-model controller. RegisterDevice and RegisterUserSettings may be called in either
 * order. Controllers that need both the device and the settings are created by whichever call
 * finds the other already set, and SetupPages can also create the debug controller later. On Load,
 * and again when the experience level is toggled, the pages for that level are shown and their
 * controllers fill them. ApplySettings pushes each controller's values to the device and prints
 * the change text. The device's setup-done event refreshes the acquisition page on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelteTia;
using RalleLin.Devices.Configuration;
using RalleLin.Plugins;
using RalleLin.Settings;
using RalleLin.Threading;



namespace RalleLin.Devices.OSA30X.Configuration
{
    /// <summary>
    /// The tab pages are created once in InitializeComponent and are only added to or removed from
    /// the tab control by level. Hidden pages keep their panels and controllers.
    /// </summary>
    public class OSADeviceSetupPanel : UserControl, IDeviceSetupPanel
    {
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage_basicSettings;
        private System.Windows.Forms.TabPage tabPage_acquisition;
        private System.Windows.Forms.TabPage tabPage_environment;
        private System.Windows.Forms.TabPage tabPage_interferogram;
        private System.Windows.Forms.TabPage tabPage_spectrumCalculation;
        private System.Windows.Forms.TabPage tabPage_debugSettings;
        private SettingsPanel_BasicOSASettings settingsPanel_basicSettings;
        private SettingsPanel_Acquistion settingsPanel_acquisition;
        private SettingsPanel_Environment settingsPanel_environment;
        private SettingsPanel_InterferogramProcessing settingsPanel_interferogram;
        private SettingsPanel_SpectrumCalculation settingsPanel_spectrumCalculation;
        private SettingsPanel_DebugSettings settingsPanel_debugSettings;
        /// <summary>
        /// Null until registered. Load does nothing while this or _settings is missing, but
        /// ApplySettings and ToggleUserXPLevel use both without a check.
        /// </summary>
        private OSA _device;
        private SoftwareSettings _settings;
        private System.ComponentModel.IContainer components = null;

        public OSADeviceSetupPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws ArgumentNullException for null and ArgumentException for a device that is not an
        /// OSA. Controllers that need only the device are always created here. Those that also need
        /// the user settings are created only if RegisterUserSettings ran first.
        /// </summary>
        public void RegisterDevice(ISpectrumDevice newDevice)
        {
            if (newDevice == null)
                throw new ArgumentNullException("newDevice", @"OSADeviceSetupPanel.RegisterDevice called with a null device. ");

            _device = newDevice as OSA;
            if (_device == null)
                throw new ArgumentException("OSADeviceSetupPanel.RegisterDevice called with a device which is not an OSADevice. ", "newDevice");

            settingsPanel_basicSettings.Controller = new OSA30XBasicSettingsPanelViewModel(settingsPanel_basicSettings, _device);
            if (_settings != null)
            {
                settingsPanel_spectrumCalculation.Controller = new OSA30XSpectrumCalculationSettingsPanelViewModel(settingsPanel_spectrumCalculation, _device, _settings);
                settingsPanel_debugSettings.Controller = new OSA30XDebugSettingsPanelViewModel(settingsPanel_debugSettings, _settings);
            }
            if (_settings != null)
            {
                settingsPanel_interferogram.Controller = new OSA30XInterferogramProcessingSettingsPanelViewModel(settingsPanel_interferogram, _device, _settings);
            }
            settingsPanel_environment.Controller = new OSA30XEnvironmentSettingsPanelViewModel(settingsPanel_environment, _device);

            // The acquisition panel has no controller and takes the device directly.
            settingsPanel_acquisition.RegisterDevice(_device);
            // The auto setup handler is removed before it is added, so registering again does not
            // subscribe it twice.
            _device.OnSetupDone -= OnAutoSetupDone;
            _device.OnSetupDone += OnAutoSetupDone;
        }

        /// <summary>
        /// Throws ArgumentNullException for null. When a device is already registered, the
        /// spectrum-calculation and interferogram controllers are rebuilt with the new settings.
        /// The debug controller is left to SetupPages.
        /// </summary>
        public void RegisterUserSettings(SoftwareSettings newSettings)
        {
            if (newSettings == null)
                throw new ArgumentNullException("newSettings", @"OSADeviceSetupPanel.RegisterUserSettings called with a null device. ");
            _settings = newSettings;

            if (_device != null)
            {
                settingsPanel_spectrumCalculation.Controller = new OSA30XSpectrumCalculationSettingsPanelViewModel(settingsPanel_spectrumCalculation, _device, _settings);
                // The oscilloscope switch is copied into the acquisition panel only here, so only
                // when the device was registered first.
                settingsPanel_acquisition.OscilloscopeMasterSwitchEnabled = _settings.OscilloscopeMasterSwitchEnabled;
            }
            if (_device != null)
            {
                settingsPanel_interferogram.Controller = new OSA30XInterferogramProcessingSettingsPanelViewModel(settingsPanel_interferogram, _device, _settings);
            }
        }

        /// <summary>
        /// OnAutoSetupDone calls this when the registered device raises OnSetupDone.
        /// </summary>
        public void Update()
        {
            settingsPanel_acquisition.StoreValuesToDialog();
        }

        /// <summary>
        /// Hardware averaging is switched off on every channel first; each setter of the channel
        /// settings object sends its value to the device at once.
        /// </summary>
        public void ApplySettings()
        {
            foreach (var osaChannel in _device.OSAChannels)
            {
                var settings = new FTSChannelAcquisitionSettings(_device.SpecIndex, osaChannel.ChannelIndex);
                settings.AverageSpecNum = 1; // disable averaging by hardware
                settings.RollingAverage = false;
            }
            // At the Basic level only the basic page is applied before returning, so the other
            // controllers are not called even if they exist.
            if(_settings.UserExperienceLevel == UserExperienceLevel.Basic)
            {
                Console.WriteLine(settingsPanel_basicSettings.Controller.ApplySettings());
                return;
            }
            // The acquisition panel reads its dialog first. Each controller then applies its page
            // in turn, and these controllers must already have been set by registration or
            // SetupPages.
            settingsPanel_acquisition.ReadValuesFromDialog();
            
            Console.WriteLine(settingsPanel_spectrumCalculation.Controller.ApplySettings());
            
            Console.WriteLine(settingsPanel_environment.Controller.ApplySettings());
            
            Console.WriteLine(settingsPanel_interferogram.Controller.ApplySettings());

            Console.WriteLine(settingsPanel_debugSettings.Controller.ApplySettings());
        }

        /// <summary>
        /// Rebuilds the pages for the level now held in the settings. When that level is Basic,
        /// interferogram cropping is first switched off on the device with zero limits.
        /// </summary>
        public void ToggleUserXPLevel()
        {
            if (_settings.UserExperienceLevel == UserExperienceLevel.Basic)
            {
                _device.EnableCropInterferogram(false, 0.0, 0.0);
            }

            SetVisiblePages();
            SetupPages();            
        }

        public bool ReadOnly { get; set; }

        public bool OscilloscopeMasterSwitchEnabled
        {
            get { return settingsPanel_acquisition.OscilloscopeMasterSwitchEnabled; }
            set { settingsPanel_acquisition.OscilloscopeMasterSwitchEnabled = value; }
        }

        /// <summary>
        /// Events from any other device are ignored by comparing serial numbers. On a background
        /// thread, once a window handle exists, Update is queued to the UI thread with BeginInvoke
        /// and any exception from queuing is discarded. Otherwise Update runs on the calling
        /// thread, including when no handle exists yet.
        /// </summary>
        public void OnAutoSetupDone(object sender, DeviceSetupEventArgs e)
        {
            var dev = sender as OSA;

            if (dev == null || !_device.GetSerial().Equals(dev.GetSerial()))
                return;

            if (IsHandleCreated && !ThreadUtils.IsUiThread)
            {
                try
                {
                    MethodInvoker invoker = Update;
                    BeginInvoke(invoker);
                }
                catch (System.Exception)
                {
                }
            }
            else
            {
                Update();
            }
        }

        public SettingsPanel_Acquistion GetAcquisitionSettingsPanel()
        {
            return this.settingsPanel_acquisition;
        }

        #region Eventhandling
        /// <summary>
        /// Skipped until both the device and the settings are registered. Layout is suspended while
        /// the tabs are swapped and the pages filled.
        /// </summary>
        private void OSADeviceSetupPanel_Load(object sender, EventArgs e)
        {
            if (_device == null || _settings == null)
                return;
            SuspendLayout();
            SetVisiblePages();
            SetupPages();
            ResumeLayout();
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Tabs appear in the order of the Add calls. The Advanced level hides the
        /// reference-channel gain controls on the acquisition page.
        /// </summary>
        private void LoadPages_Advanced()
        {
            tabControl.Controls.Add(tabPage_acquisition);
            tabControl.Controls.Add(tabPage_environment);
            tabControl.Controls.Add(tabPage_interferogram);
            tabControl.Controls.Add(tabPage_spectrumCalculation);
            settingsPanel_acquisition.HideRefChannelGains();
        }

        /// <summary>
        /// The Service level adds the debug page and leaves the reference-channel gains shown.
        /// </summary>
        private void LoadPages_Service()
        {
            tabControl.Controls.Add(tabPage_acquisition);
            tabControl.Controls.Add(tabPage_environment);
            tabControl.Controls.Add(tabPage_interferogram);
            tabControl.Controls.Add(tabPage_spectrumCalculation);
            tabControl.Controls.Add(tabPage_debugSettings);
        }

        private void LoadPages_Basic()
        {
            tabControl.Controls.Add(tabPage_basicSettings);
        }

        /// <summary>
        /// Clears every tab and adds the set for the current level; any level other than Basic or
        /// Advanced gets the Service set. For a virtual device all gain and offset controls on the
        /// acquisition page are hidden.
        /// </summary>
        private void SetVisiblePages()
        {
            SuspendLayout();
            tabControl.Controls.Clear();
            if (_settings.UserExperienceLevel == UserExperienceLevel.Basic)
                LoadPages_Basic();
            else if (_settings.UserExperienceLevel == UserExperienceLevel.Advanced)
                LoadPages_Advanced();
            else
                LoadPages_Service();
            if(_device.IsVirtual)
            {
                settingsPanel_acquisition.HideAllGainAndOffset();
            }
            ResumeLayout();
        }

        /// <summary>
        /// At the Basic level only the basic controller is set up. Otherwise the debug controller
        /// is created here if registration left it null, which happens when the settings were
        /// registered after the device.
        /// </summary>
        private void SetupPages()
        {
            if (_settings.UserExperienceLevel == UserExperienceLevel.Basic)
            {
                settingsPanel_basicSettings.Controller.SetupUserInterface();
            }
            else
            {
                settingsPanel_spectrumCalculation.Controller.SetupUserInterface();
                settingsPanel_interferogram.Controller.SetupUserInterface();
                settingsPanel_environment.Controller.SetupUserInterface();
                if (settingsPanel_debugSettings.Controller == null && _settings != null)
                    settingsPanel_debugSettings.Controller = new OSA30XDebugSettingsPanelViewModel(settingsPanel_debugSettings, _settings);
                if (settingsPanel_debugSettings.Controller != null)
                    settingsPanel_debugSettings.Controller.SetupUserInterface();
            }
        }
        #endregion

        #region Dispose Pattern
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            
            // The setup-done handler is detached whatever the value of disposing, so the device no
            // longer references this panel.
            if (_device != null)
                _device.OnSetupDone -= OnAutoSetupDone;
            
            // Three of the settings panels are disposed and cleared here explicitly, whether or
            // not disposing is true.
            if (settingsPanel_acquisition != null)
            {
                settingsPanel_acquisition.Dispose();
                settingsPanel_acquisition = null;
            }
            if (settingsPanel_environment != null)
            {
                settingsPanel_environment.Dispose();
                settingsPanel_environment = null;
            }
            if (settingsPanel_debugSettings != null)
            {
                settingsPanel_debugSettings.Dispose();
                settingsPanel_debugSettings = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage_basicSettings = new System.Windows.Forms.TabPage();
            this.tabPage_acquisition = new System.Windows.Forms.TabPage();
            this.tabPage_environment = new System.Windows.Forms.TabPage();
            this.tabPage_interferogram = new System.Windows.Forms.TabPage();
            this.tabPage_spectrumCalculation = new System.Windows.Forms.TabPage();
            this.tabPage_debugSettings = new System.Windows.Forms.TabPage();
            this.settingsPanel_basicSettings = new RalleLin.Devices.OSA30X.Configuration.SettingsPanel_BasicOSASettings();
            this.settingsPanel_acquisition = new RalleLin.Devices.OSA30X.Configuration.SettingsPanel_Acquistion();
            this.settingsPanel_environment = new RalleLin.Devices.OSA30X.Configuration.SettingsPanel_Environment();
            this.settingsPanel_interferogram = new RalleLin.Devices.OSA30X.Configuration.SettingsPanel_InterferogramProcessing();
            this.settingsPanel_spectrumCalculation = new RalleLin.Devices.OSA30X.Configuration.SettingsPanel_SpectrumCalculation();
            this.settingsPanel_debugSettings = new RalleLin.Devices.OSA30X.Configuration.SettingsPanel_DebugSettings();
            this.tabControl.SuspendLayout();
            this.tabPage_basicSettings.SuspendLayout();
            this.tabPage_acquisition.SuspendLayout();
            this.tabPage_environment.SuspendLayout();
            this.tabPage_interferogram.SuspendLayout();
            this.tabPage_spectrumCalculation.SuspendLayout();
            this.tabPage_debugSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.ItemSize = new System.Drawing.Size(70, 50);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Normal;
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Multiline = true;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(596, 380);
            this.tabControl.TabIndex = 0;
            this.tabControl.ShowToolTips = true;
            // 
            // tabPage_basicSettings
            // 
            this.tabPage_basicSettings.Controls.Add(this.settingsPanel_basicSettings);
            this.tabPage_basicSettings.Location = new System.Drawing.Point(4, 64);
            this.tabPage_basicSettings.Name = "tabPage_basicSettings";
            this.tabPage_basicSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_basicSettings.Size = new System.Drawing.Size(600, 310);
            this.tabPage_basicSettings.TabIndex = 2;
            this.tabPage_basicSettings.Text = Resources.TXT_Spectrum;
            this.tabPage_basicSettings.UseVisualStyleBackColor = true;
            this.tabPage_basicSettings.ToolTipText = Resources.OSA200_Configuration_SpectrumSettingsTooltip;
            // 
            // tabPage_acquisition
            // 
            this.tabPage_acquisition.Controls.Add(this.settingsPanel_acquisition);
            this.tabPage_acquisition.Location = new System.Drawing.Point(4, 64);
            this.tabPage_acquisition.Name = "tabPage_acquisition";
            this.tabPage_acquisition.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_acquisition.Size = new System.Drawing.Size(600, 310);
            this.tabPage_acquisition.TabIndex = 2;
            this.tabPage_acquisition.Text = Resources.TXT_Acquisition;
            this.tabPage_acquisition.UseVisualStyleBackColor = true;
            this.tabPage_acquisition.ToolTipText = Resources.OSA200_Configuration_InterferogramSettingsTooltip;
            // 
            // tabPage_environment
            // 
            this.tabPage_environment.Controls.Add(this.settingsPanel_environment);
            this.tabPage_environment.Location = new System.Drawing.Point(4, 64);
            this.tabPage_environment.Name = "tabPage_environment";
            this.tabPage_environment.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_environment.Size = new System.Drawing.Size(600, 310);
            this.tabPage_environment.TabIndex = 4;
            this.tabPage_environment.Text = Resources.TXT_Environment;
            this.tabPage_environment.UseVisualStyleBackColor = true;
            this.tabPage_environment.ToolTipText = Resources.OSA200_Configuration_EnvironmentSetupTooltip;
            // 
            // tabPage_interferogram
            // 
            this.tabPage_interferogram.Controls.Add(this.settingsPanel_interferogram);
            this.tabPage_interferogram.Location = new System.Drawing.Point(4, 64);
            this.tabPage_interferogram.Name = "tabPage_interferogram";
            this.tabPage_interferogram.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_interferogram.Size = new System.Drawing.Size(600, 310);
            this.tabPage_interferogram.TabIndex = 2;
            this.tabPage_interferogram.Text = Resources.TXT_Interferogram;
            this.tabPage_interferogram.UseVisualStyleBackColor = true;
            this.tabPage_interferogram.ToolTipText = Resources.OSA200_Configuration_InterferogramProcessingTooltip;
            // 
            // tabPage_spectrumCalculation
            // 
            this.tabPage_spectrumCalculation.Controls.Add(this.settingsPanel_spectrumCalculation);
            this.tabPage_spectrumCalculation.Location = new System.Drawing.Point(4, 64);
            this.tabPage_spectrumCalculation.Name = "tabPage_spectrumCalculation";
            this.tabPage_spectrumCalculation.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_spectrumCalculation.Size = new System.Drawing.Size(600, 310);
            this.tabPage_spectrumCalculation.TabIndex = 2;
            this.tabPage_spectrumCalculation.Text = Resources.TXT_Spectrum;
            this.tabPage_spectrumCalculation.UseVisualStyleBackColor = true;
            this.tabPage_spectrumCalculation.ToolTipText = Resources.OSA200_Configuration_SpectrumCalculationTooltip;
            // 
            // tabPage_debugSettings
            // 
            this.tabPage_debugSettings.Controls.Add(this.settingsPanel_debugSettings);
            this.tabPage_debugSettings.Location = new System.Drawing.Point(4, 64);
            this.tabPage_debugSettings.Name = "tabPage_debugSettings";
            this.tabPage_debugSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_debugSettings.Size = new System.Drawing.Size(600, 310);
            this.tabPage_debugSettings.TabIndex = 4;
            this.tabPage_debugSettings.Text = Resources.TXT_DebugSettings;
            this.tabPage_debugSettings.UseVisualStyleBackColor = true;
            this.tabPage_debugSettings.ToolTipText = Resources.OSA200_Configuration_DebugSettingsSetupTooltip;
            // 
            // settingsPanel_basicSettings
            // 
            this.settingsPanel_basicSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // settingsPanel_acquisition
            // 
            this.settingsPanel_acquisition.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // settingsPanel_environment
            // 
            this.settingsPanel_environment.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // settingsPanel_interferogram
            // 
            this.settingsPanel_interferogram.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // settingsPanel_spectrumCalculation
            // 
            this.settingsPanel_spectrumCalculation.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // settingsPanel_debugSettings
            // 
            this.settingsPanel_debugSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // OSADeviceSetupPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "OSADeviceSetupPanel";
            this.Size = new System.Drawing.Size(596, 380);
            this.Load += new System.EventHandler(this.OSADeviceSetupPanel_Load);
            this.tabPage_basicSettings.ResumeLayout(false);
            this.tabPage_basicSettings.PerformLayout();
            this.tabPage_acquisition.ResumeLayout(false);
            this.tabPage_acquisition.PerformLayout();
            this.tabPage_environment.ResumeLayout(false);
            this.tabPage_environment.PerformLayout();
            this.tabPage_interferogram.ResumeLayout(false);
            this.tabPage_spectrumCalculation.ResumeLayout(false);
            this.tabPage_spectrumCalculation.PerformLayout();
            this.tabPage_debugSettings.ResumeLayout(false);
            this.tabPage_debugSettings.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
