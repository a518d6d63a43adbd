/*
 * Drives a compact toolbar of five drop-down selectors for an OSA device: apodization, zero fill,
 * sensitivity, resolution and detector temperature. RegisterDevice stores the device, and each
 * RegisterCombo_* call fills one selector with menu entries whose Tag holds the option value, then
 * syncs its check mark and caption. Clicking an entry writes that value to the device. Apodization
 * and zero fill are set directly, while the three device modes first pass VerifyNewModeIsAllowed
 * and are then set asynchronously, with a spinner that stays until a later update sees the new
 * value. Update refreshes every selector, and per-selector last-value caches let unchanged ones be
 * skipped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleLin.UserInterface;

namespace RalleLin.Devices.OSA20X.Configuration
{
    class OSA20XSmallSetupPanelViewModel
    {
        #region Variables
        /// <summary>
        /// Set only through RegisterDevice and null until then; every Update_* method disables its
        /// selector while it is null.
        /// </summary>
        private OSA _device;

        /// <summary>
        /// One spinner image shared by the mode selectors; AddSpinnerToSelector assigns it and
        /// RemoveSpinnerFromSelector clears it.
        /// </summary>
        private readonly SpinnerImage _spinnerImage;

        /// <summary>
        /// Last device values written into each selector, compared by the Update_* methods so a
        /// selector is only rechecked and recaptioned when its value moved.
        /// </summary>
        private int _lastUpdatedApodizationType;
        private int _lastUpdatedZeroFill;
        private int _lastUpdatedResolutionMode;
        private int _lastUpdatedSensitivityMode;
        private int _lastUpdatedDetectorTemperatureMode;
        private bool _oscilloscopeMasterSwitchEnabled;

        // user interface
        private ToolStripDropDownButton combo_Apodization;
        private ToolStripDropDownButton combo_ZeroFill;
        private ToolStripDropDownButton combo_Sensitivity;
        private ToolStripDropDownButton combo_Resolution;
        private ToolStripDropDownButton combo_DetectorTemperature;

        private const ushort DEFAULT_WRITE_CHANNEL = 0;
        #endregion

        #region Constructor
        /// <summary>
        /// Seeds every last-value cache with int.MaxValue so the first update after registration
        /// writes the check marks and caption, unless the device reports that very value.
        /// </summary>
        public OSA20XSmallSetupPanelViewModel()
        {
            // We need to be able to detect the first update and write in the combo box.
            _lastUpdatedApodizationType = int.MaxValue;
            _lastUpdatedZeroFill = int.MaxValue;
            _lastUpdatedSensitivityMode = int.MaxValue;
            _lastUpdatedResolutionMode = int.MaxValue;
            _lastUpdatedDetectorTemperatureMode = int.MaxValue;

            _spinnerImage = new SpinnerImage();
            ReadOnly = false;
        }

        public bool OscillscopeMasterSwitchEnabled
        {
            get => _oscilloscopeMasterSwitchEnabled;
            set => _oscilloscopeMasterSwitchEnabled = value;
        }
        #endregion

        #region Initialization code
        /// <summary>
        /// Accepts only an OSA instance: null raises ArgumentNullException and any other
        /// ISpectrumDevice raises ArgumentException, leaving the previous device in place. Call it
        /// before the mode RegisterCombo_* methods, since they only add entries when a device is
        /// present.
        /// </summary>
        public void RegisterDevice(ISpectrumDevice newDevice)
        {
            if (null == newDevice)
            {
                throw new ArgumentNullException("newDevice", "Cannot configure a null device.");
            }
            OSA osaDevice = newDevice as OSA;
            if (null == osaDevice)
            {
                throw new ArgumentException("Cannot configure a non-OSA device in the OSA small setup panel", "newDevice");
            }
            _device = osaDevice;
        }

        /// <summary>
        /// Builds one entry per value from ApodizationType.ListAll, each tagged with its
        /// ApodizationType so UserChangeApodizationType can read the choice back; the list does not
        /// come from the device, so entries are added even before RegisterDevice.
        /// </summary>
        public void RegisterCombo_Apodization(ToolStripDropDownButton selector)
        {
            combo_Apodization = selector;
            // Populate the combo box according to the available options
            foreach (var type in ApodizationType.ListAll())
            {
                string name = type.ToString();
                ToolStripMenuItem newEntry = new ToolStripMenuItem
                   {
                      Name = "tsbd_QuickSelect_" + name,
                      Text = name,
                   };
                newEntry.Click += UserChangeApodizationType;
                newEntry.Tag = type;
                selector.DropDownItems.Add(newEntry);
            }
            selector.ToolTipText = TooltipForApodizationSelector;
            Update_Apodization();
        }

        /// <summary>
        /// Offers zero-fill factors 0, 1 and 2, each tagged with the int itself, which
        /// UserChangeZeroFill casts back from Tag.
        /// </summary>
        public void RegisterCombo_ZeroFill(ToolStripDropDownButton selector)
        {
            combo_ZeroFill = selector;
            for (int i = 0; i < 3; i++)
            {
                string name = i.ToString();
                ToolStripMenuItem newEntry = new ToolStripMenuItem
                {
                    Name = "Zero Fill: " + name,
                    Text = name,
                };
                newEntry.Click += UserChangeZeroFill;
                newEntry.Tag = i;
                selector.DropDownItems.Add(newEntry);
            }
            selector.ToolTipText = TooltipForZeroFillSelector;
            Update_ZeroFill();
        }

        /// <summary>
        /// Entries come from the registered device's sensitivity mode list; without a device the
        /// selector gets no entries and Update_SensitivityMode disables it.
        /// </summary>
        public void RegisterCombo_SensitivityMode(ToolStripDropDownButton selector)
        {
            combo_Sensitivity = selector;
            if (null != _device)
            {
                PopulateCombo(selector, OnUserChangeDeviceMode, _device.SensitivityMode.ListAll());
            }
            selector.ToolTipText = TooltipForSensitivityModeSelector;
            Update_SensitivityMode();
        }

        /// <summary>
        /// Same pattern as RegisterCombo_SensitivityMode, using the device's resolution mode list.
        /// </summary>
        public void RegisterCombo_ResolutionMode(ToolStripDropDownButton selector)
        {
            combo_Resolution = selector;
            if (null != _device)
            {
                PopulateCombo(selector, OnUserChangeDeviceMode, _device.ResolutionMode.ListAll());
            }
            selector.ToolTipText = TooltipForResolutionModeSelector;
            Update_ResolutionMode();
        }

        /// <summary>
        /// Same pattern as RegisterCombo_SensitivityMode, using the device's detector temperature
        /// mode list.
        /// </summary>
        public void RegisterCombo_DetectorTemperatureMode(ToolStripDropDownButton selector)
        {
            combo_DetectorTemperature = selector;
            if (null != _device)
            {
                PopulateCombo(selector, OnUserChangeDeviceMode, _device.DetectorTemperatureMode.ListAll());
            }
            selector.ToolTipText = TooltipForDetectorTemperatureModeSelector;
            Update_DetectorTemperatureMode();
        }

        public bool ReadOnly { get; set; }
        #endregion

        #region Event callbacks
        /// <summary>
        /// Skips the write when the chosen value already matches the device's current value, so
        /// reselecting the checked entry neither shows a spinner nor contacts the device. Otherwise
        /// the spinner goes on the owning selector and stays until UpdateModeSelectionCombo sees a
        /// different value. Exceptions from the set are logged, not rethrown.
        /// </summary>
        private void SetDeviceMode(ToolStripItem selector, SingleDeviceMode newMode)
        {
            DiscreteSelectableDeviceMode mode = newMode.type;
            if (newMode.value == mode.CurrentValue())
            {
                // Nothing to change
                return;
            }
            try
            {
                AddSpinnerToSelector(selector);
                // We use 'Async' version to not interrupt the progress bar.
                mode.SetAsync((int)newMode);
            }
            catch (Exception)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, $"Failed to set the OSA to {newMode:D}");
            }
        }

        // User Controls
        private void OnUserChangeDeviceMode(object sender, EventArgs e)
        {
            // Shared click handler for all three mode selectors: the clicked entry's OwnerItem is
            // the selector that gets the spinner, and its Tag is the SingleDeviceMode stored by
            // PopulateCombo. The zero-fill check runs first, so a conflicting zero fill is cleared
            // before the mode is set.
            ToolStripDropDownItem sourceBtn = sender as ToolStripDropDownItem;
            ToolStripItem selector = sourceBtn.OwnerItem;
            SingleDeviceMode mode = (SingleDeviceMode)sourceBtn.Tag;
            VerifyNewModeIsAllowed(mode);
            SetDeviceMode(selector, mode);
        }

        /// <summary>
        /// Writes the tagged ApodizationType to the device and redraws the selector at once from
        /// the device's value, with no spinner; with no device it only logs.
        /// </summary>
        private void UserChangeApodizationType(object sender, EventArgs e)
        {
            ToolStripDropDownItem sourceBtn = sender as ToolStripDropDownItem;

            if (null == _device)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, $"The device has become null when calling {nameof(OSASmallDeviceSetupPanel)}::{nameof(UserChangeApodizationType)}.");
                return;
            }

            _device.Apodization = (ApodizationType)sourceBtn.Tag;
            Update_Apodization();
        }

        /// <summary>
        /// Same flow as UserChangeApodizationType for the integer zero-fill factor.
        /// </summary>
        private void UserChangeZeroFill(object sender, EventArgs e)
        {
            ToolStripDropDownItem sourceBtn = sender as ToolStripDropDownItem;

            if (null == _device)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, $"The device has become null when calling {nameof(OSASmallDeviceSetupPanel)}::{nameof(UserChangeZeroFill)}.");
                return;
            }

            _device.ZeroFill = (int)sourceBtn.Tag;
            Update_ZeroFill();
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// True when pointers are 4 bytes, that is, when the process runs as 32-bit.
        /// </summary>
        private static bool Is32BitMode => (IntPtr.Size != 8);

        /// <summary>
        /// Acts only when a sensitivity mode is chosen in a 32-bit process with zero fill above 0
        /// and the expected interferogram point count, for the current resolution and the chosen
        /// sensitivity, is 4194304 or more. Then the user is told and zero fill is forced to 0, and
        /// the mode change still goes ahead. The zero-fill selector shows the reset at its next
        /// Update_ZeroFill call.
        /// </summary>
        private void VerifyNewModeIsAllowed(SingleDeviceMode selectedMode)
        {
            if (selectedMode.type.GetType() == typeof(OSA20XSensitivityMode) 
                && Is32BitMode
                && OSADeviceBase.GetExpectedNumberOfPointsInInterferogram(_device.ResolutionMode.Current.value, (int)selectedMode) >= 4194304u
                && _device.ZeroFill > 0)
            {
                MessageBox.Show(Resources.OSA200_MSG_CannotUseZeroFillWithThisOption, Resources.Error_IncompatibleSettings, MessageBoxButtons.OK);
                _device.ZeroFill = 0;
            }
        }
        #endregion
        
        #region Public Properties and methods

        /// <summary>
        /// Static tooltip texts assigned by the RegisterCombo_* methods.
        /// </summary>
        public static string TooltipForApodizationSelector => "Change Type of Apodization Applied to Interferograms";

        public static string TooltipForZeroFillSelector => "Change Zero Fill Factor Applied to Interferograms";

        public static string TooltipForResolutionModeSelector => "Change Resolution mode of the Instrument";

        public static string TooltipForSensitivityModeSelector => "Sensitivity mode.\r\nLow Sensitivity means high update rate and low maximum detector gain.\r\nHigh Sensitivity means lower update rate and high maximum detector gain.";

        public static string TooltipForDetectorTemperatureModeSelector => "Change Detector Temperature of the Instrument";

        /// <summary>
        /// Matches devices by serial string rather than by reference, so it needs a registered
        /// device.
        /// </summary>
        public bool IsOurDevice(IDevice newDevice)
        {
            return _device.GetSerial().Equals(newDevice.GetSerial());
        }
        
        /// <summary>
        /// Refreshes all five selectors; thanks to the last-value caches, repeated calls only
        /// rewrite selectors whose value moved.
        /// </summary>
        public void Update()
        {
            Update_Apodization();
            Update_ZeroFill();
            Update_ResolutionMode();
            Update_SensitivityMode();
            Update_DetectorTemperatureMode();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Does nothing if the selector already shows an image, so repeated clicks keep a single
        /// spinner; the dimmed ForeColor marks a pending change.
        /// </summary>
        private void AddSpinnerToSelector(ToolStripItem selector)
        {
            if (null == selector.Image)
            {
                selector.Image = _spinnerImage.Image;
                selector.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                selector.ForeColor = SystemColors.ControlLight;
            }
        }

        /// <summary>
        /// Restores text-only display and the normal text color; a selector without an image is
        /// left untouched.
        /// </summary>
        private static void RemoveSpinnerFromSelector(ToolStripItem selector)
        {
            if (null != selector.Image)
            {
                selector.Image = null;
                selector.DisplayStyle = ToolStripItemDisplayStyle.Text;
                selector.ForeColor = SystemColors.ControlText;
            }
        }

        /// <summary>
        /// Used when no device is registered: disables the selector, blanks its caption and drops
        /// any spinner.
        /// </summary>
        private static void DisableCombo(ToolStripItem selector)
        {
            selector.Enabled = false;
            selector.Text = string.Empty;
            RemoveSpinnerFromSelector(selector);
        }
        
        /// <summary>
        /// Adds one menu entry per mode, named from mode.name and tagged with the SingleDeviceMode,
        /// all sharing the given click handler.
        /// </summary>
        private static void PopulateCombo(ToolStripDropDownItem selector, EventHandler selectionEvent, SingleDeviceMode[] modes)
        {
            foreach (var mode in modes)
            {
                var newEntry = new ToolStripMenuItem
                {
                    Name = "tsbd_QuickSelect_" + mode.name,
                    Text = mode.name,
                };
                newEntry.Click += selectionEvent;
                newEntry.Tag = mode;
                selector.DropDownItems.Add(newEntry);
            }
        }

        // Methods that update the current mode
        private void Update_Apodization()
        {
            // Returns if the selector was never registered and disables it when there is no
            // device. Otherwise it is re-enabled on every call, but entries are only rechecked
            // when the device value differs from the cache. Example: cache int.MaxValue, device
            // reports 2, so the cache becomes 2, the entry tagged 2 is checked, the others are
            // unchecked, and the caption becomes the Apodization resource text followed by that
            // entry's text.
            if (null == combo_Apodization)
            {
                return;
            }

            if (null == _device)
            {
                DisableCombo(combo_Apodization);
                return;
            }
            combo_Apodization.Enabled = true;

            if (_device.Apodization == _lastUpdatedApodizationType)
            {
                return; // Nothing to do.
            }

            ApodizationType newApodization = _device.Apodization;
            _lastUpdatedApodizationType = (int)_device.Apodization;
            foreach (ToolStripMenuItem modeEntry in combo_Apodization.DropDownItems)
            {
                if (((ApodizationType)modeEntry.Tag).Equals(newApodization))
                {
                    modeEntry.Checked = true;
                    combo_Apodization.Text = Resources.Apodization + modeEntry.Text;
                }
                else
                {
                    modeEntry.Checked = false;
                }
            }
        }

        /// <summary>
        /// Same steps as Update_Apodization, comparing the int Tag with the device zero fill. A
        /// device value outside 0 to 2 updates the cache but leaves every entry unchecked and the
        /// caption unchanged.
        /// </summary>
        private void Update_ZeroFill()
        {
            if (null == combo_ZeroFill)
            {
                return;
            }

            if (null == _device)
            {
                DisableCombo(combo_ZeroFill);
                return;
            }
            combo_ZeroFill.Enabled = true;

            if (_device.ZeroFill == _lastUpdatedZeroFill)
            {
                return; // Nothing to do.
            }

            int newZeroFill = _device.ZeroFill;
            _lastUpdatedZeroFill = _device.ZeroFill;
            foreach (ToolStripMenuItem modeEntry in combo_ZeroFill.DropDownItems)
            {
                if (((int)modeEntry.Tag).Equals(newZeroFill))
                {
                    modeEntry.Checked = true;
                    combo_ZeroFill.Text = "Zero Fill: " + modeEntry.Text;
                }
                else
                {
                    modeEntry.Checked = false;
                }
            }
        }

        /// <summary>
        /// The three mode updaters differ only in the selector, device mode and cache field they
        /// pass to UpdateModeSelectionCombo.
        /// </summary>
        private void Update_SensitivityMode()
        {
            if (null == combo_Sensitivity)
            {
                return;
            }
            if (null == _device)
            {
                DisableCombo(combo_Sensitivity);
                return;
            }
            UpdateModeSelectionCombo(combo_Sensitivity, _device.SensitivityMode, ref _lastUpdatedSensitivityMode);
        }

        private void Update_ResolutionMode()
        {
            if (null == combo_Resolution)
            {
                return;
            }
            if (null == _device)
            {
                DisableCombo(combo_Resolution);
                return;
            }
            UpdateModeSelectionCombo(combo_Resolution, _device.ResolutionMode, ref _lastUpdatedResolutionMode);
        }

        private void Update_DetectorTemperatureMode()
        {
            if (null == combo_DetectorTemperature)
            {
                return;
            }
            if (null == _device)
            {
                DisableCombo(combo_DetectorTemperature);
                return;
            }
            UpdateModeSelectionCombo(combo_DetectorTemperature, _device.DetectorTemperatureMode, ref _lastUpdatedDetectorTemperatureMode);
        }

        /// <summary>
        /// Hides the selector while the mode is not Enabled and stops there, leaving lastFlag
        /// unchanged. lastFlag is passed by ref so this one helper can update the caller's own
        /// cache field. On a new value it clears the spinner left by SetDeviceMode, checks the
        /// entry whose value equals the current one and copies that entry's text to the caption.
        /// Example: lastFlag 1 and device now 3 gives lastFlag 3, no spinner, and the value-3 entry
        /// checked. Exceptions are logged and swallowed, so one failing mode does not stop the
        /// other selectors' updates.
        /// </summary>
        private static void UpdateModeSelectionCombo(ToolStripDropDownButton combo, DiscreteSelectableDeviceMode mode, ref int lastFlag)
        {
            try
            {
                combo.Visible = mode.Enabled;
                if (!mode.Enabled)
                {
                    return;
                }
                combo.Enabled = true;
                // To prevent re-updating, compare with the last value.
                if (lastFlag == mode.CurrentValue())
                {
                    return; // Nothing to do.
                }
                lastFlag = mode.CurrentValue();
                RemoveSpinnerFromSelector(combo);

                foreach (ToolStripMenuItem modeEntry in combo.DropDownItems)
                {
                    var imageText = (SingleDeviceMode)modeEntry.Tag;
                    if (mode.CurrentValue() == imageText.value)
                    {
                        modeEntry.Checked = true;
                        combo.Text = modeEntry.Text;
                    }
                    else
                    {
                        modeEntry.Checked = false;
                    }
                }
            }
            catch (Exception e)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to update the device selection mode combo: '" + e.ToString() + "'");
            }
        }
        #endregion
    }

}
