/*
 * Binds a toolbar of drop-down buttons, text boxes and labels to one OSA device. The host
 * registers the device, sets the oscilloscope master switch, and then registers each control. Each
 * control is filled with the device's modes, or hidden if it belongs to the other group. Menu
 * clicks send the chosen mode to the device, mostly as asynchronous requests, and show a spinner
 * on the button. The host calls Update periodically. Each Update_ method compares the device's
 * current value with a cached last value and repaints only on change, which also removes the
 * spinner. Resolution and sensitivity are coupled: changing either can queue a second sensitivity
 * request with a corrected sample rate, and the sensitivity menu is refiltered against the current
 * resolution.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using RalleLin.UserInterface;
using Resources = RalleLin.Resources;
using RalleLin.Settings;

namespace RalleLin.Devices.OSA30X.Configuration
{
    /// <summary>
    /// Every Update_ method returns early while its control is still null, so controls may be
    /// registered in any order. However, RegisterDevice and the master switch must be set before
    /// the controls are registered: registration alone decides whether a control is hidden and
    /// whether its menu gets any items.
    /// </summary>
    internal class OSA30XSmallSetupPanelViewModel
    {
        /// <summary>
        /// Set only by RegisterDevice. IsOurDevice, the trigger edge handler and PopulateSensCombo
        /// dereference it without a null check, so they need RegisterDevice to have run first.
        /// </summary>
        private OSA _device;
        private const ushort DEFAULT_WRITE_CHANNEL = 6;
        /// <summary>
        /// A single spinner image is shared by every selector that has a request pending.
        /// </summary>
        private SpinnerImage _spinnerImage;


        public OSA30XSmallSetupPanelViewModel(UserExperienceLevel userExpLevel)
        {
            // Int32.MaxValue acts as a "never painted" marker. Unless a device value happens to
            // equal it, the first Update of each combo sees a difference and paints the checked
            // item and the button text.
            _lastUpdatedApodizationType = Int32.MaxValue;
            _lastUpdatedZeroFill = Int32.MaxValue;
            _lastUpdatedSensitivityMode = Int32.MaxValue;
            _lastUpdatedResolutionMode = Int32.MaxValue;
            _lastUpdatedOscilloscopeAcquisitionTime = Int32.MaxValue;
            _lastUpdatedOscilloscopeSampleRate = Int32.MaxValue;
            _lastUpdatedOscilloscopeTriggerType = Int32.MaxValue;
            _lastUpdatedDetectorTemperatureMode = Int32.MaxValue;
            _oscilloscopeMasterSwitchEnabled = false;
            _displayView = DisplayView.Spectrum;
            // Unlike the other caches, this one is an index into the trigger edge menu items, so
            // it starts at 0 (the first item).
            _lastUpdatedOscilloscopeTriggerEdge = 0;
            _userExperienceLevel = userExpLevel;
            _spinnerImage = new SpinnerImage();
            ReadOnly = false;
        }

        /// <summary>
        /// Splits the controls into two groups: spectral controls (apodization, zero fill,
        /// resolution, sensitivity, detector temperature) and oscilloscope controls. It is read
        /// when each control is registered, to hide it and skip populating it, and on every Update,
        /// to disable it. Changing the value after registration therefore does not add menu items
        /// to controls that returned early.
        /// </summary>
        public bool OscillscopeMasterSwitchEnabled
        {
            get
            {
                return _oscilloscopeMasterSwitchEnabled;
            }
            set
            {
                _oscilloscopeMasterSwitchEnabled = value;
            }
        }

        /// <summary>
        /// RawSpectrum is the only value this class checks; it forces the zero fill display to 0
        /// and disables that combo.
        /// </summary>
        public DisplayView DisplayedView
        {
            get
            {
                return _displayView;
            }
            set
            {
                _displayView = value;
            }
        }

        /// <summary>
        /// Last device values painted into each combo. The Update_ methods compare against these to
        /// skip repainting when nothing changed. UpdateModeSelectionCombo writes them through its
        /// ref parameter.
        /// </summary>
        private int _lastUpdatedApodizationType, _lastUpdatedZeroFill, _lastUpdatedResolutionMode, _lastUpdatedSensitivityMode,
            _lastUpdatedDetectorTemperatureMode;

        private int _lastUpdatedOscilloscopeAcquisitionTime, _lastUpdatedOscilloscopeSampleRate, _lastUpdatedOscilloscopeTriggerType;
        /// <summary>
        /// Kept as ushort to match the type of AcquisitionSettings.OscilloscopeTriggerEdge, which
        /// it is copied to and from.
        /// </summary>
        private ushort _lastUpdatedOscilloscopeTriggerEdge;

        /// <summary>
        /// Passed to PopulateComboWithUXLevel when the resolution menu is built.
        /// </summary>
        private UserExperienceLevel _userExperienceLevel;
        private bool _oscilloscopeMasterSwitchEnabled;
        private DisplayView _displayView;

        public UserExperienceLevel UserExpLevel
        {
            get
            {
                return _userExperienceLevel;
            }
            set
            {
                _userExperienceLevel = value;
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for null and ArgumentException for any device that is not
        /// an OSA. The new device is only stored: combos registered earlier keep whatever items
        /// they already have, and their display changes on the next Update.
        /// </summary>
        public void RegisterDevice(ISpectrumDevice newDevice)
        {
            if (newDevice == null)
            {
                throw new ArgumentNullException("newDevice", "Cannot configure a null device.");
            }

            OSA d = newDevice as OSA;
            if (d == null)
            {
                throw new ArgumentException("Cannot configure a non-OSA device in the OSA small setup panel", "newDevice");
            }

            _device = d;
        }

        /// <summary>
        /// The apodization items come from ApodizationType.ListAll, so unlike the other combos they
        /// are built even before a device is registered. Each item carries its ApodizationType in
        /// Tag, which UserChangeApodizationType and Update_Apodization read back.
        /// </summary>
        public void RegisterCombo_Apodization(ToolStripDropDownButton selector)
        {
            combo_Apodization = selector;
            if (_oscilloscopeMasterSwitchEnabled)
            {
                combo_Apodization.Visible = false;
                return;
            }

            foreach (ApodizationType apodizationType in ApodizationType.ListAll())
            {
                string typeString = apodizationType.ToString();
                ToolStripMenuItem apodizationDropdownItem = new ToolStripMenuItem();
                apodizationDropdownItem.Name = "tsbd_QuickSelect_" + typeString;
                apodizationDropdownItem.Text = typeString;
                apodizationDropdownItem.Click += new EventHandler(UserChangeApodizationType);
                apodizationDropdownItem.Tag = apodizationType;

                selector.DropDownItems.Add(apodizationDropdownItem);
            }

            selector.ToolTipText = TooltipForApodizationSelector;
            Update_Apodization();
        }

        /// <summary>
        /// Builds exactly three items tagged with the ints 0, 1 and 2. Update_ZeroFill checks the
        /// item whose tag equals the device's ZeroFill, so a device value outside 0–2 leaves every
        /// item unchecked.
        /// </summary>
        public void RegisterCombo_ZeroFill(ToolStripDropDownButton selector)
        {
            combo_ZeroFill = selector;
            if (_oscilloscopeMasterSwitchEnabled)
            {
                combo_ZeroFill.Visible = false;
                return;
            }

            for (int i = 0; i < 3; i++)
            {
                string menuItemText = i.ToString();

                ToolStripMenuItem z_menuItem = new ToolStripMenuItem();
                z_menuItem.Name = "Zero Fill: " + menuItemText;
                z_menuItem.Text = menuItemText;
                z_menuItem.Click += new EventHandler(UserChangeZeroFill);
                z_menuItem.Tag = i;

                selector.DropDownItems.Add(z_menuItem);
            }

            selector.ToolTipText = TooltipForZeroFillSelector;
            Update_ZeroFill();
        }

        /// <summary>
        /// The menu lists only the sensitivity modes that IsAllowedSensitivityMode permits for the
        /// device's current resolution. If the device's SensitivityMode is not a
        /// Redstone30XSensitivityMode, the "as" cast yields null and PopulateSensCombo leaves the
        /// menu untouched. The menu is rebuilt later by UpdateModeSelectionCombo whenever a mode
        /// combo sees a change.
        /// </summary>
        public void RegisterCombo_SensitivityMode(ToolStripDropDownButton selector)
        {
            combo_Sensitivity = selector;
            if (_oscilloscopeMasterSwitchEnabled)
            {
                combo_Sensitivity.Visible = true;
                return;
            }
            if (_device != null)
            {
                ToolStripDropDownButton b = selector;
                EventHandler h = new EventHandler(OnUserChangeDeviceMode);
                // in 30X the sens mode is a Redstone30XSensitivityMode
                PopulateSensCombo(b, h, _device.SensitivityMode as Redstone30XSensitivityMode);
            }


            selector.ToolTipText = TooltipForSensitivityModeSelector;
            Update_SensitivityMode();
            combo_Sensitivity.Visible = true;
        }

        /// <summary>
        /// Test and Test2 resolution modes are left out of the menu. If the device is currently in
        /// Test mode, PopulateComboWithUXLevel switches it to Low while building the menu.
        /// </summary>
        public void RegisterCombo_ResolutionMode(ToolStripDropDownButton selector)
        {
            combo_Resolution = selector;
            if (_oscilloscopeMasterSwitchEnabled)
            {
                combo_Resolution.Visible = false;
                return;
            }
            if (_device != null)
            {
                // in 30X the resolution mode is a Redstone30xResolutionMode
                PopulateComboWithUXLevel(selector, new EventHandler(OnUserChangeDeviceMode),
                    _device.ResolutionMode as Redstone30XResolutionMode, _userExperienceLevel);
            }

            selector.ToolTipText = TooltipForResolutionModeSelector;
            Update_ResolutionMode();
        }

        /// <summary>
        /// Items are added only when the device exposes a detector temperature mode. Otherwise the
        /// menu stays empty, and UpdateModeSelectionCombo returns at once for the null mode.
        /// </summary>
        public void RegisterCombo_DetectorTemperatureMode(ToolStripDropDownButton selector)
        {
            combo_DetectorTemperature = selector;
            if (_oscilloscopeMasterSwitchEnabled)
            {
                combo_DetectorTemperature.Visible = false;
                return;
            }
            if (_device != null)
            {
                if (_device.DetectorTemperatureMode != null)
                {
                    PopulateCombo(selector, new EventHandler(OnUserChangeDeviceMode), _device.DetectorTemperatureMode.ListAll());
                }
            }

            selector.ToolTipText = TooltipForDetectorTemperatureModeSelector;
            Update_DetectorTemperatureMode();
        }

        /// <summary>
        /// The oscilloscope controls invert the check used by the spectral ones: they are hidden
        /// when the master switch is off. Menu clicks go through the same OnUserChangeDeviceMode
        /// path as the spectral mode combos.
        /// </summary>
        public void RegisterCombo_OscilloscopeAcquisitionTime(ToolStripDropDownButton selector)
        {
            combo_OscilloscopeAcquisitionTime = selector;
            if (!_oscilloscopeMasterSwitchEnabled)
            {
                combo_OscilloscopeAcquisitionTime.Visible = false;
                return;
            }
            if (_device != null)
            {
                PopulateCombo(selector, new EventHandler(OnUserChangeDeviceMode), _device.OscilloscopeAcquisitionTime.ListAll());
            }
            selector.ToolTipText = TooltipForOscilloscopeAcquisitionTime;
            Update_OscilloscopeAcquisitionTime();
        }

        /// <summary>
        /// Trigger edges are plain label strings, not device modes. PopulateSamplingRateCombo tags
        /// each item with its index, and a dedicated handler writes that index to the device's
        /// acquisition settings. The "as" cast gives null for any device that is not an
        /// OSA300Device, and calling through it then throws, so a registered device here must be of
        /// that type.
        /// </summary>
        public void RegisterCombo_OscilloscopeTriggerEdge(ToolStripDropDownButton selector)
        {
            combo_OscilloscopeTriggerEdge = selector;
            if (!_oscilloscopeMasterSwitchEnabled)
            {
                combo_OscilloscopeTriggerEdge.Visible = false;
                return;
            }
            if (_device != null)
            {
                string[] edgeLabels = (_device as OSA300Device).GetOscilloscopeTriggerEdges();
                PopulateSamplingRateCombo(selector, new EventHandler(OnUserChangeOscilloscopeTriggerEdge), edgeLabels);
            }
            selector.ToolTipText = TooltipForOscilloscopeTriggerEdge;
            Update_OscilloscopeTriggerEdge();
            if (_device != null)
            {
                // Re-applies the edge index that Update just read from the device: it writes it
                // back and checks its item through the normal click handler. The device's edge
                // value must be a valid index into the edge labels, or the DropDownItems indexer
                // throws.
                OnUserChangeOscilloscopeTriggerEdge(selector.DropDownItems[(int)_lastUpdatedOscilloscopeTriggerEdge], null);
            }
        }

        /// <summary>
        /// Only stores the label so that it can be hidden when the master switch is off; no text or
        /// handler is set here.
        /// </summary>
        public void RegisterLabel_OscilloscopeTrigLevel(ToolStripLabel selector)
        {
            lbl_OscilloscopeTrigLevel = selector;
            if (!_oscilloscopeMasterSwitchEnabled)
            {
                lbl_OscilloscopeTrigLevel.Visible = false;
                return;
            }
            return;
        }
        /// <summary>
        /// Same handling as the trigger level label: store it, and hide it when the master switch
        /// is off.
        /// </summary>
        public void RegisterLabel_OscilloscopeTrigPosition(ToolStripLabel selector)
        {
            lbl_OscilloscopeTrigPosition = selector;
            if (!_oscilloscopeMasterSwitchEnabled)
            {
                lbl_OscilloscopeTrigPosition.Visible = false;
                return;
            }

            return;
        }

        public void RegisterTextBox_OscilloscopeTrigPosition(ToolStripTextBox selector)
        {
            textBox_OscilloscopeTrigPosition = selector;
            if (!_oscilloscopeMasterSwitchEnabled)
            {
                textBox_OscilloscopeTrigPosition.Visible = false;
                return;
            }
            if (_device != null)
            {
                textBox_OscilloscopeTrigPosition.Text = 12345.ToString(CultureInfo.CurrentCulture);
            }
            // Both trigger text boxes share the same numeric key filter.
            textBox_OscilloscopeTrigPosition.KeyPress += new KeyPressEventHandler(TextBox_OscilloscopeTrigLevel_KeyPress);
        }

        public void RegisterTextBox_OscilloscopeTrigLevel(ToolStripTextBox selector)
        {
            textBox_OscilloscopeTrigLevel = selector;
            if (!_oscilloscopeMasterSwitchEnabled)
            {
                textBox_OscilloscopeTrigLevel.Visible = false;
                return;
            }
            if (_device != null)
            {
                textBox_OscilloscopeTrigLevel.Text = 54321.ToString(CultureInfo.CurrentCulture);
            }
            textBox_OscilloscopeTrigLevel.KeyPress += new KeyPressEventHandler(TextBox_OscilloscopeTrigLevel_KeyPress);
        }

        /// <summary>
        /// Filters typed characters so that the text stays a parseable number. For example, with
        /// "." as the decimal separator, "12" plus '5' gives "12.5"-style text that parses, so the
        /// key is kept; "12" plus 'x' gives "12x", which throws and is swallowed. A lone "-" or
        /// "-." is allowed explicitly, because it cannot parse yet but has to be typeable.
        /// </summary>
        private void TextBox_OscilloscopeTrigLevel_KeyPress(object sender, KeyPressEventArgs e)
        {
            ToolStripTextBox text = sender as ToolStripTextBox;
            try
            {
                // Control keys and the start of a signed or fractional number are accepted. Any
                // other key is accepted only if the text with that character added to the end still
                // parses as a double in the current culture. Otherwise it is swallowed.
                string candidate = text.Text + e.KeyChar.ToString(CultureInfo.CurrentCulture);
                NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
                if (char.IsControl(e.KeyChar) || candidate == nfi.NegativeSign || candidate == nfi.PositiveSign ||
                    candidate == nfi.NumberDecimalSeparator || candidate == nfi.NegativeSign + nfi.NumberDecimalSeparator)
                {
                    return;
                }
                // double.Parse(string) uses the current culture, which matches the
                // NumberFormatInfo checks above. The parsed value is not kept; only whether
                // parsing throws matters.
                double result = double.Parse(candidate);
            }
            catch
            {
                // Marking the event handled keeps the rejected character out of the text box.
                e.Handled = true;
            }
            finally
            {
                // The candidate text is built by appending at the end, so the caret is always
                // moved to the end; this keeps the next key's real insertion point the same as the
                // one that was checked.
                text.Select(text.TextLength, 0);
            }
        }

        /// <summary>
        /// Built like the acquisition time combo: the device's sample rate modes are tagged on
        /// items that route through OnUserChangeDeviceMode.
        /// </summary>
        public void RegisterCombo_OscilloscopeSampleRate(ToolStripDropDownButton selector)
        {
            combo_OscilloscopeSampleRate = selector;
            if (!_oscilloscopeMasterSwitchEnabled)
            {
                combo_OscilloscopeSampleRate.Visible = false;
                return;
            }
            if (_device != null)
            {
                PopulateCombo(selector, new EventHandler(OnUserChangeDeviceMode), _device.OscilloscopeSampleRate.ListAll());
            }
            selector.ToolTipText = TooltipForOscilloscopeSampleRate;
            Update_OscilloscopeSampleRate();
        }

        /// <summary>
        /// The value this combo caches decides, in Update_OscilloscopeTriggerType, whether the
        /// trigger edge combo is enabled.
        /// </summary>
        public void RegisterCombo_OscilloscopeTriggerType(ToolStripDropDownButton selector)
        {
            combo_OscilloscopeTriggerType = selector;
            if (!_oscilloscopeMasterSwitchEnabled)
            {
                combo_OscilloscopeTriggerType.Visible = false;
                return;
            }
            if (_device != null)
            {
                PopulateCombo(selector, new EventHandler(OnUserChangeDeviceMode), _device.OscilloscopeTriggerType.ListAll());
            }
            selector.ToolTipText = TooltipForOscilloscopeTriggerType;
            Update_OscilloscopeTriggerType();
        }

        public bool ReadOnly { get; set; }


        /// <summary>
        /// Set resolution with check to see that we don't allow incompatible modes
        /// </summary>
        /// <param name="osaDevice">the device</param>
        /// <param name="newMode">the mode to set</param>
        public static void SetAsyncResolutionModeWithCheckForAllowedModes(OSA osaDevice, SingleDeviceMode newMode)
        {
            // Motor speed and sample rate are decoded from the current sensitivity before any
            // request is sent. For a Redstone resolution mode there are two corrections.
            // Requesting High while the motor speed is Low queues a sensitivity of (Low, VeryLow).
            // Requesting any other resolution while the sensitivity is (Low, VeryLow) queues (Low,
            // Medium). All other combinations send only the resolution request.
            DiscreteSelectableDeviceMode selectionMode = newMode.type;
            OSA30XMotorSpeedValue motorSpeed = OSA300Utility.GetMotorSpeed(osaDevice.SensitivityMode.Current.value);
            OSA30XSampleRateValue sampleRate = OSA300Utility.GetSampleRate(osaDevice.SensitivityMode.Current.value);
            OSA30XResolutionModeValue resolution = (OSA30XResolutionModeValue)newMode.value;
            // The resolution request is queued first and any sensitivity correction follows it.
            // Both are asynchronous, so neither has taken effect when this method returns.
            selectionMode.SetAsync((int)newMode);

            if (newMode.type is Redstone30XResolutionMode)
            {
                // check for compatibility with other modes
                if (resolution == OSA30XResolutionModeValue.High)
                {
                    if (motorSpeed == OSA30XMotorSpeedValue.Low)
                    {
                        osaDevice.SensitivityMode.SetAsync(OSA300Utility.GetSensitivityMode(motorSpeed, OSA30XSampleRateValue.VeryLow));
                        TraceLogGUI.AddTrace(TraceLogLevel.Information, string.Format("Setting res. Resolution {0} (motor speed {1}, sample rate {2})",
                            resolution.ToString(), motorSpeed.ToString(), OSA30XSampleRateValue.VeryLow));
                    }
                }
                else if (motorSpeed == OSA30XMotorSpeedValue.Low && sampleRate == OSA30XSampleRateValue.VeryLow)
                {
                    osaDevice.SensitivityMode.SetAsync(OSA300Utility.GetSensitivityMode(motorSpeed, OSA30XSampleRateValue.Medium));
                    TraceLogGUI.AddTrace(TraceLogLevel.Information, string.Format("Setting res. Resolution {0} (motor speed {1}, sample rate {2})",
                        resolution.ToString(), motorSpeed.ToString(), OSA30XSampleRateValue.Medium));
                }
            }
            // This trace reports the sample rate read before any correction, not the one that was
            // requested.
            TraceLogGUI.AddTrace(TraceLogLevel.Information, string.Format("After setting res. Resolution {0} (motor speed {1}, sample rate {2})",
                    resolution.ToString(), motorSpeed.ToString(), sampleRate.ToString()));
        }

        /// <summary>
        /// Set sensitivity with check to see that we don't allow incompatible modes
        /// </summary>
        /// <param name="osaDevice">the device</param>
        /// <param name="newMode">the mode to set</param>


        public static void SetAsyncSensitivityModeWithCheckForAllowedModes(OSA osaDevice, SingleDeviceMode newMode)
        {
            // The resolution is taken from the device, while motor speed and sample rate come from
            // the requested mode. When the resolution is High, the requested sensitivity is sent
            // and then a second request with the same motor speed follows. For example, (Low,
            // Medium) at High is followed by a request for (Low, VeryLow), and (Fast, anything) is
            // followed by (Fast, Medium). Below High, only the requested mode is sent.
            DiscreteSelectableDeviceMode selectionMode = newMode.type;
            OSA30XResolutionModeValue resolution = (OSA30XResolutionModeValue)osaDevice.ResolutionMode.Current.value;
            OSA30XMotorSpeedValue motorSpeed = OSA300Utility.GetMotorSpeed(newMode.value);
            OSA30XSampleRateValue sampleRate = OSA300Utility.GetSampleRate(newMode.value);
            selectionMode.SetAsync((int)newMode);
            if (newMode.type is Redstone30XSensitivityMode && resolution == OSA30XResolutionModeValue.High)
            {
                // check for compatibility with other modes
                if (motorSpeed == OSA30XMotorSpeedValue.Low)
                {
                    osaDevice.SensitivityMode.SetAsync(OSA300Utility.GetSensitivityMode(motorSpeed, OSA30XSampleRateValue.VeryLow));
                    TraceLogGUI.AddTrace(TraceLogLevel.Information, string.Format("Setting sens. Motor speed {0}, sample rate {1}. Resolution {2}",
                        motorSpeed.ToString(), OSA30XSampleRateValue.VeryLow.ToString(), resolution.ToString()));
                }
                else
                {
                    osaDevice.SensitivityMode.SetAsync(OSA300Utility.GetSensitivityMode(motorSpeed, OSA30XSampleRateValue.Medium));
                    TraceLogGUI.AddTrace(TraceLogLevel.Information, string.Format("Setting sens. Motor speed {0}, sample rate {1}. Resolution {2}",
                        motorSpeed.ToString(), OSA30XSampleRateValue.Medium.ToString(), resolution.ToString()));
                }
            }
            TraceLogGUI.AddTrace(TraceLogLevel.Information, string.Format("After setting sens. Motor speed {0}, sample rate {1}. Resolution {2}",
                    motorSpeed.ToString(), sampleRate.ToString(), resolution.ToString()));
        }
        /// <summary>
        /// Sends the requested mode unless it equals the mode's current value, so clicking the
        /// already-active item sends nothing and shows no spinner. The spinner goes on the owning
        /// button and stays until UpdateModeSelectionCombo sees a new current value. Exceptions
        /// from the request are logged rather than thrown to the UI event.
        /// </summary>
        private void SetDeviceMode(ToolStripItem selector, SingleDeviceMode newMode)
        {
            DiscreteSelectableDeviceMode mode = newMode.type;
            if (newMode.value != mode.CurrentValue())
            {
                try
                {
                    AddSpinnerToSelector(selector);

                    // Sensitivity and resolution go through the static helpers so that the other
                    // setting is corrected along with them. Every other mode type is set directly.
                    if (newMode.type is Redstone30XSensitivityMode)
                    {
                        SetAsyncSensitivityModeWithCheckForAllowedModes(_device, newMode);
                    }
                    else if (newMode.type is Redstone30XResolutionMode)
                    {
                        SetAsyncResolutionModeWithCheckForAllowedModes(_device, newMode);
                    }
                    else
                    {
                        mode.SetAsync((int)newMode);
                    }
                }
                catch (Exception)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, string.Format("Failed to set the OSA to {0:D}", newMode));
                }
            }
        }

        /// <summary>
        /// The item's Tag holds the SingleDeviceMode stored by PopulateCombo, PopulateSensCombo or
        /// PopulateComboWithUXLevel. The zero fill check runs before the request so that a
        /// conflicting zero fill is cleared first. OwnerItem is the drop-down button that receives
        /// the spinner.
        /// </summary>
        private void OnUserChangeDeviceMode(object sender, EventArgs e)
        {
            ToolStripDropDownItem userSelection = sender as ToolStripDropDownItem;
            SingleDeviceMode mode = (SingleDeviceMode)userSelection.Tag;

            VerifyNewModeIsAllowed(mode);
            
            SetDeviceMode(userSelection.OwnerItem, mode);
        }

        /// <summary>
        /// Apodization is set as a device property rather than through SetAsync, so no spinner is
        /// shown and the combo is repainted immediately.
        /// </summary>
        private void UserChangeApodizationType(object sender, EventArgs e)
        {
            if (_device == null)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "The device has become null when calling OSASmallDeviceSetupPanel::UserChangeApodizationType.");
                return;
            }

            ToolStripDropDownItem userSelection = sender as ToolStripDropDownItem;
            _device.Apodization = (ApodizationType)userSelection.Tag;
            Update_Apodization();
        }

        /// <summary>
        /// The tag is the int 0–2 set in RegisterCombo_ZeroFill. The device property is set
        /// directly and the combo repainted at once.
        /// </summary>
        private void UserChangeZeroFill(object sender, EventArgs e)
        {
            if (_device == null)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "The device has become null when calling OSASmallDeviceSetupPanel::UserChangeZeroFill.");
                return;
            }

            ToolStripDropDownItem userSelection = sender as ToolStripDropDownItem;
            _device.ZeroFill = (int)userSelection.Tag;
            Update_ZeroFill();
        }

        /// <summary>
        /// The tag is the item index set by PopulateSamplingRateCombo. It is written straight into
        /// the acquisition settings and the cache. All items are unchecked before the selected one
        /// is checked, and the follow-up Update reads the value back from the device.
        /// </summary>
        private void OnUserChangeOscilloscopeTriggerEdge(object sender, EventArgs e)
        {
            ToolStripMenuItem userSelection = sender as ToolStripMenuItem;
            _lastUpdatedOscilloscopeTriggerEdge = Convert.ToUInt16(userSelection.Tag);
            _device.GetDeviceInterface().AcquisitionSettings.OscilloscopeTriggerEdge = _lastUpdatedOscilloscopeTriggerEdge;
            foreach (ToolStripMenuItem menuItem in combo_OscilloscopeTriggerEdge.DropDownItems)
            {
                menuItem.Checked = false;
            }
            userSelection.Checked = true;
            Update_OscilloscopeTriggerEdge();
        }

        /// <summary>
        /// True whenever pointers are not 8 bytes, that is, in a 32-bit process.
        /// </summary>
        private static bool Is32BitMode
        {
            get { return (IntPtr.Size != 8); }
        }

        /// <summary>
        /// Vaerify that we don't have a compbination of resolution, sensitivity and zero fill that is not allowed
        /// </summary>
        /// <param name="selectedMode">Mode we are about to select</param>
        private void VerifyNewModeIsAllowed(SingleDeviceMode selectedMode)
        {
            // This uses an exact type match, so a subclass of Redstone30XSensitivityMode would
            // skip the check; elsewhere the code uses "is". The check applies only in a 32-bit
            // process. It triggers when the interferogram point count expected for the current
            // resolution and the selected sensitivity reaches 4194304 while zero fill is above 0.
            // The user is then told, and zero fill is reset to 0; the zero fill combo repaints on
            // the next Update because its cache no longer matches.
            if (selectedMode.type.GetType() == typeof(Redstone30XSensitivityMode))
            {
                if (Is32BitMode && OSADeviceBase.GetExpectedNumberOfPointsInInterferogram(_device.ResolutionMode.Current.value, (int)selectedMode) >= 4194304u)
                {
                    if (_device.ZeroFill > 0)
                    {
                        // dangerous: zerofill too
                        MessageBox.Show(Resources.OSA200_MSG_CannotUseZeroFillWithThisOption,
                            Resources.Error_IncompatibleSettings, MessageBoxButtons.OK);
                        _device.ZeroFill = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Each tooltip is assigned to its control when the control is registered.
        /// </summary>
        public static string TooltipForApodizationSelector { get { return "Change Type of Apodization Applied to Interferograms"; } }
        public static string TooltipForZeroFillSelector { get { return "Change Zero Fill Factor Applied to Interferograms"; } }
        public static string TooltipForResolutionModeSelector { get { return "Change Resolution Setting of the Instrument"; } }
        public static string TooltipForSensitivityModeSelector { get { return "Change Sensitivity mode of the Instrument"; } }
        public static string TooltipForDetectorTemperatureModeSelector { get { return "Change Detector Temperature of the Instrument"; } }
        public static string TooltipForOscilloscopeAcquisitionTime { get { return "Acquisition Time of an Oscilloscope Measurement"; } }
        public static string TooltipForOscilloscopeTriggerType { get { return "Trigger Mode of an Oscilloscope Measurement"; } }
        public static string TooltipForOscilloscopeTriggerEdge { get { return "Trigger Edge of an Oscilloscope Measurement"; } }
        public static string TooltipForOscilloscopeSampleRate { get { return "Sample Rate for Oscilloscope Measurement"; } }

        /// <summary>
        /// Matches devices by serial number. This throws if no device has been registered yet.
        /// </summary>
        public bool IsOurDevice(IDevice newDevice)
        {
            return _device.GetSerial().Equals(newDevice.GetSerial());
        }

        /// <summary>
        /// The trigger edge is refreshed before the trigger type, so the Enabled value that
        /// Update_OscilloscopeTriggerType sets on the edge combo overrides the unconditional enable
        /// in Update_OscilloscopeTriggerEdge.
        /// </summary>
        public void Update()
        {
            Update_Apodization();
            Update_ZeroFill();
            Update_ResolutionMode();
            Update_SensitivityMode();
            Update_DetectorTemperatureMode();
            Update_OscilloscopeAcquisitionTime();
            Update_OscilloscopeSampleRate();
            Update_OscilloscopeTriggerEdge();
            Update_OscilloscopeTriggerType();
        }

        /// <summary>
        /// The image is added only when the selector has none. Greying the text with ControlLight
        /// marks the button as waiting for a pending request.
        /// </summary>
        private void AddSpinnerToSelector(ToolStripItem selector)
        {
            if (selector.Image == null)
            {
                selector.Image = _spinnerImage.Image;
                selector.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                selector.ForeColor = SystemColors.ControlLight;
            }
        }

        /// <summary>
        /// Undoes AddSpinnerToSelector only when an image is present, restoring text-only display
        /// and normal text colour.
        /// </summary>
        private static void RemoveSpinnerFromSelector(ToolStripItem selector)
        {
            if (selector.Image != null)
            {
                selector.Image = null;
                selector.DisplayStyle = ToolStripItemDisplayStyle.Text;
                selector.ForeColor = SystemColors.ControlText;
            }
        }

        /// <summary>
        /// Used when there is no device or the control belongs to the inactive group. It blanks the
        /// text and drops any spinner still showing from a pending request.
        /// </summary>
        private static void DisableCombo(ToolStripItem selector)
        {
            selector.Enabled = false;
            selector.Text = string.Empty;
            RemoveSpinnerFromSelector(selector);
        }

        /// <summary>
        /// The menu is cleared first so that repopulating does not duplicate items. Each item's Tag
        /// holds the mode that OnUserChangeDeviceMode casts back.
        /// </summary>
        private static void PopulateCombo(ToolStripDropDownItem selector, EventHandler selectionEvent, SingleDeviceMode[] modes)
        {
            selector.DropDownItems.Clear();
            foreach (SingleDeviceMode mode in modes)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                menuItem.Name = "tsbd_QuickSelect_" + mode.name;
                menuItem.Text = mode.name;
                menuItem.Click += selectionEvent;
                menuItem.Tag = mode;

                selector.DropDownItems.Add(menuItem);
            }
        }

        /// <summary>
        /// Rebuilds the sensitivity menu, keeping only the modes allowed with the device's current
        /// resolution, and checks the current mode and shows its name. If the current mode is
        /// filtered out, no item is checked and the button text is left unchanged.
        /// </summary>
        private void PopulateSensCombo(ToolStripDropDownItem selector, EventHandler selectionEvent, Redstone30XSensitivityMode sensMode)
        {
            if (sensMode == null)
                return;
            SingleDeviceMode[] modes = sensMode.ListAll();
            SingleDeviceMode current = sensMode.Current;
            // The filter uses the resolution the device reports now, so a resolution request that
            // is still pending is not yet reflected.
            OSA30XResolutionModeValue resolution = (OSA30XResolutionModeValue)_device.ResolutionMode.Current.value;

            selector.DropDownItems.Clear();
            foreach (SingleDeviceMode mode in modes)
            {
                if (IsAllowedSensitivityMode(mode, resolution))
                {

                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "tsbd_QuickSelect_" + mode.name;
                    menuItem.Text = mode.name;
                    menuItem.Click += selectionEvent;
                    menuItem.Tag = mode;

                    selector.DropDownItems.Add(menuItem);
                    // Modes are compared through their int conversions, the same conversion used
                    // when sending them with SetAsync.
                    if ((int)current == (int)mode)
                    {
                        menuItem.Checked = true;
                        selector.Text = menuItem.Text;
                    }
                    else
                    {
                        menuItem.Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Is a certain Sensitivity mode allowed for a given resolution
        /// </summary>
        /// <param name="m"> sensitivity</param>
        /// <param name="resolution">resolution</param>
        /// <returns> true if can be used together, false if I don't allow it</returns>
        public static bool IsAllowedSensitivityMode(SingleDeviceMode m, OSA30XResolutionModeValue resolution)
        {
            // Decides which sensitivities are allowed by sample rate. Medium is allowed unless the
            // motor speed is Low and the resolution is High. VeryLow is allowed only when the
            // motor speed is Low and the resolution is High. Every other sample rate is refused.
            // For example, at High resolution with a Low motor speed, only the (Low, VeryLow)
            // sensitivity passes.
            OSA30XMotorSpeedValue motorSpeed = OSA300Utility.GetMotorSpeed(m.value);
            OSA30XSampleRateValue sampleRate = OSA300Utility.GetSampleRate(m.value);

            // dangerous: medium sample rate is not allowed with low motor speed and high resolution
            // there may be other cases.
            if (sampleRate == OSA30XSampleRateValue.Medium)
            {
                if (motorSpeed != OSA30XMotorSpeedValue.Low || resolution != OSA30XResolutionModeValue.High)
                    return true;
            }
            if (sampleRate == OSA30XSampleRateValue.VeryLow)
                if (motorSpeed == OSA30XMotorSpeedValue.Low && resolution == OSA30XResolutionModeValue.High)
                    return true;
            return false;
        }

        /// <summary>
        /// Refuses exactly the Test and Test2 resolution values; every other value is allowed.
        /// </summary>
        public static bool IsAllowedResolutionMode(SingleDeviceMode m)
        {
            // exclude high accuracy
            if (m.value == (int)OSA30XResolutionModeValue.Test ||
                m.value == (int)OSA30XResolutionModeValue.Test2)
                return false;
            return true;
        }
        /// <summary>
        /// Unlike PopulateCombo, this appends items without clearing the menu first. While
        /// scanning, if the device's current mode is the Test value with the same name, the device
        /// is switched to Low with a synchronous Set before the menu is built.
        /// </summary>
        private void PopulateComboWithUXLevel(ToolStripDropDownItem selector, EventHandler selectionEvent, Redstone30XResolutionMode resMode, UserExperienceLevel userExperienceLevel)
        {
            if (resMode == null)
                return;
            SingleDeviceMode[] modes = resMode.ListAll();
            SingleDeviceMode current = resMode.Current;

            // The Test check compares names as well as values, so only the entry that is the
            // current mode triggers the switch to Low.
            foreach (SingleDeviceMode m in modes)
            {
                // veto high accuracy mode: this is very dangerous, causes the 
                // device to freeze and max speed and min sample rate. 
                // It also screws up the sensitivity modes.
                if (m.value == (int)OSA30XResolutionModeValue.Test && m.name.Equals(current.name))
                {
                    // this is the one, so change it to automatic
                    _device.ResolutionMode.Set((int)OSA30XResolutionModeValue.Low);
                }

                // only show the ones that are OK! 
                if (IsAllowedResolutionMode(m))
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "tsbd_QuickSelect_" + m.name;
                    menuItem.Text = m.name;
                    menuItem.Click += selectionEvent;
                    menuItem.Tag = m;

                    selector.DropDownItems.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Items are tagged with their position (0, 1, 2, ...) rather than a mode object, which is
        /// the form OnUserChangeOscilloscopeTriggerEdge expects. The menu is not cleared first.
        /// </summary>
        private static void PopulateSamplingRateCombo(ToolStripDropDownItem selector, EventHandler selectionEvent, string[] sampleRates)
        {
            for (int i = 0; i < sampleRates.Length; i++)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                menuItem.Name = "tsbd_QuickSelect_" + sampleRates[i];
                menuItem.Text = sampleRates[i];
                menuItem.Click += selectionEvent;
                menuItem.Tag = i;

                selector.DropDownItems.Add(menuItem);
            }
        }

        // Update individual selectors
        private void Update_Apodization()
        {
            if (combo_Apodization == null)
            {
                return;
            }

            // With no device, or while the oscilloscope group is active, the combo is blanked and
            // disabled.
            if (_device == null || _oscilloscopeMasterSwitchEnabled)
            {
                DisableCombo(combo_Apodization);
                return;
            }

            combo_Apodization.Enabled = true;
            // The device's apodization is compared with the int cache. If nothing changed, the
            // item marks and text already match, so the repaint is skipped.
            if (_device.Apodization == _lastUpdatedApodizationType)
            {
                return;
            }

            ApodizationType currentApodizationType = _device.Apodization;
            _lastUpdatedApodizationType = (int)_device.Apodization;

            foreach (ToolStripMenuItem item in combo_Apodization.DropDownItems)
            {
                if (((ApodizationType)item.Tag).Equals(currentApodizationType))
                {
                    item.Checked = true;
                    // The button text is the Resources.Apodization prefix followed by the item's
                    // label.
                    combo_Apodization.Text = Resources.Apodization + item.Text;
                }
                else
                {
                    item.Checked = false;
                }
            }
        }

        private void Update_ZeroFill()
        {
            if (combo_ZeroFill == null)
            {
                return;
            }

            if (_device == null || _oscilloscopeMasterSwitchEnabled)
            {
                DisableCombo(combo_ZeroFill);
                return;
            }

            // In the RawSpectrum view the button shows 0 and is locked, but the cache is left
            // alone, so the real value is repainted once the view changes back.
            if (DisplayedView == DisplayView.RawSpectrum)
            {
                combo_ZeroFill.Text = "Zero Fill: 0";
                combo_ZeroFill.Enabled = false;
                return;
            }

            combo_ZeroFill.Enabled = true;
            // Both the cache and the button text have to match before the repaint is skipped. For
            // example: zero fill 2 is painted, the view switches to RawSpectrum and the text
            // becomes "Zero Fill: 0"; back in the spectrum view the cache still says 2, but the
            // text lacks "2", so the combo is repainted.
            if (_device.ZeroFill == _lastUpdatedZeroFill && combo_ZeroFill.Text.Contains(_device.ZeroFill.ToString(CultureInfo.CurrentCulture)))
            {
                return;
            }

            int currentZeroFillSetting = _device.ZeroFill;
            _lastUpdatedZeroFill = _device.ZeroFill;

            foreach (ToolStripMenuItem item in combo_ZeroFill.DropDownItems)
            {
                if (((int)item.Tag).Equals(currentZeroFillSetting))
                {
                    item.Checked = true;
                    combo_ZeroFill.Text = "Zero Fill: " + item.Text;
                }
                else
                {
                    item.Checked = false;
                }
            }
        }

        private void Update_SensitivityMode()
        {
            if (combo_Sensitivity == null)
            {
                return;
            }
            if (_device == null || _oscilloscopeMasterSwitchEnabled)
            {
                DisableCombo(combo_Sensitivity);
                return;
            }
            // Sensitivity shares the generic mode refresh, with its own cache passed by reference.
            UpdateModeSelectionCombo(combo_Sensitivity, _device.SensitivityMode, ref _lastUpdatedSensitivityMode);

            combo_Sensitivity.Visible = true;
        }

        private void Update_ResolutionMode()
        {
            if (combo_Resolution == null)
            {
                return;
            }
            if (_device == null || _oscilloscopeMasterSwitchEnabled)
            {
                DisableCombo(combo_Resolution);
                return;
            }
            UpdateModeSelectionCombo(combo_Resolution, _device.ResolutionMode, ref _lastUpdatedResolutionMode);
        }

        private void Update_DetectorTemperatureMode()
        {
            if (combo_DetectorTemperature == null)
            {
                return;
            }

            if (_device == null || _oscilloscopeMasterSwitchEnabled)
            {
                DisableCombo(combo_DetectorTemperature);
                return;
            }
            UpdateModeSelectionCombo(combo_DetectorTemperature, _device.DetectorTemperatureMode, ref _lastUpdatedDetectorTemperatureMode);
        }

        /// <summary>
        /// Generic refresh for a combo whose items are tagged with SingleDeviceMode. Visibility
        /// follows mode.Enabled. Nothing is repainted if lastFlag already equals the current value.
        /// Otherwise the spinner is removed, the matching item is checked and the button text is
        /// set. A resolution change also queues a sample rate correction. Every change, whatever
        /// the combo, finishes by rebuilding the sensitivity menu against the current resolution.
        /// Any exception is logged and not rethrown.
        /// </summary>
        private void UpdateModeSelectionCombo(ToolStripDropDownButton combo, DiscreteSelectableDeviceMode mode, ref int lastFlag)
        {
            try
            {
                if (mode == null)
                {
                    return;
                }

                // A mode the device reports as disabled hides its combo entirely, rather than only
                // disabling it.
                combo.Visible = mode.Enabled;
                if (!mode.Enabled)
                {
                    return;
                }

                combo.Enabled = true;
                if (lastFlag == mode.CurrentValue())
                {
                    return;
                }
                // The cache is updated before the repaint, so if the repaint below throws, a later
                // call with the same value returns at the check above.
                lastFlag = mode.CurrentValue();

                // A changed current value means the pending request has landed, so the spinner
                // added by SetDeviceMode comes off here.
                RemoveSpinnerFromSelector(combo);
                foreach (ToolStripMenuItem item in combo.DropDownItems)
                {
                    SingleDeviceMode itemMode = (SingleDeviceMode)item.Tag;
                    if (mode.CurrentValue() == itemMode.value)
                    {
                        item.Checked = true;
                        // The oscilloscope mode combos get a descriptive prefix in their button
                        // text; other modes show the bare item name.
                        if (itemMode.type is OSAOscilloscopeAcquisitionTime)
                        {
                            combo.Text = string.Format(CultureInfo.CurrentCulture, "Acquisition Time: {0}", item.Text);
                        }
                        else if (itemMode.type is OSAOscilloscopeSampleRate)
                        {
                            combo.Text = string.Format(CultureInfo.CurrentCulture, "Sample Rate: {0}", item.Text);
                        }
                        else if (itemMode.type is OSAOscilloscopeTriggerType)
                        {
                            combo.Text = string.Format(CultureInfo.CurrentCulture, "Trigger Type: {0}", item.Text);
                        }
                        else
                        {
                            combo.Text = item.Text;
                        }
                    }
                    else
                    {
                        item.Checked = false;
                    }
                }

                // if setting resolution, change sample rate too
                if (mode.GetType() == typeof(Redstone30XResolutionMode))
                {
                    // This runs only for a Redstone30XResolutionMode and mirrors the rules of
                    // SetAsyncResolutionModeWithCheckForAllowedModes, based on what the device now
                    // reports. With High resolution and a Low motor speed, anything other than
                    // (Low, VeryLow) is re-requested as (Low, VeryLow). In every other case the
                    // sample rate is pushed to Medium at the current motor speed; for example,
                    // (Fast, VeryLow) becomes (Fast, Medium). No request is queued when the sample
                    // rate already matches.
                    OSA30XMotorSpeedValue motorSpeed = OSA300Utility.GetMotorSpeed(_device.SensitivityMode.Current.value);
                    OSA30XSampleRateValue sampleRate = OSA300Utility.GetSampleRate(_device.SensitivityMode.Current.value);
                    if (_device.ResolutionMode.Current.value == (int)OSA30XResolutionModeValue.High &&
                        motorSpeed == OSA30XMotorSpeedValue.Low)
                    {
                        // high resolution with low speed requires sample rate very low
                        if (sampleRate != OSA30XSampleRateValue.VeryLow)
                        {
                            _device.SensitivityMode.SetAsync(OSA300Utility.GetSensitivityMode(OSA30XMotorSpeedValue.Low, OSA30XSampleRateValue.VeryLow));
                        }
                    }
                    else
                    {
                        // lower resolution or faster - default sample rate is medium
                        if (sampleRate != OSA30XSampleRateValue.Medium)
                        {
                            _device.SensitivityMode.SetAsync(OSA300Utility.GetSensitivityMode(motorSpeed, OSA30XSampleRateValue.Medium));
                        }
                    }
                }
                // update the sensitivity allowed modes based on resolution
                PopulateSensCombo(combo_Sensitivity, new EventHandler(OnUserChangeDeviceMode), _device.SensitivityMode as Redstone30XSensitivityMode);
            }
            catch (Exception ex)
            {
                // Failures are only traced, so the caller continues with the remaining Update_
                // steps.
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to update the device selection mode combo: '" + ex.ToString() + "'");
            }
        }

        private void Update_OscilloscopeAcquisitionTime()
        {
            if (combo_OscilloscopeAcquisitionTime == null)
            {
                return;
            }

            // Oscilloscope combos are disabled when the master switch is off, the reverse of the
            // spectral combos.
            if (_device == null || !_oscilloscopeMasterSwitchEnabled)
            {
                DisableCombo(combo_OscilloscopeAcquisitionTime);
                return;
            }

            UpdateModeSelectionCombo(combo_OscilloscopeAcquisitionTime, _device.OscilloscopeAcquisitionTime, ref _lastUpdatedOscilloscopeAcquisitionTime);
        }

        private void Update_OscilloscopeSampleRate()
        {
            if (combo_OscilloscopeSampleRate == null)
            {
                return;
            }

            if (_device == null || !_oscilloscopeMasterSwitchEnabled)
            {
                DisableCombo(combo_OscilloscopeSampleRate);
                return;
            }

            // Reuses the generic refresh, so the button text gets the "Sample Rate:" prefix.
            UpdateModeSelectionCombo(combo_OscilloscopeSampleRate, _device.OscilloscopeSampleRate, ref _lastUpdatedOscilloscopeSampleRate);
        }

        private void Update_OscilloscopeTriggerType()
        {
            if (combo_OscilloscopeTriggerType == null)
            {
                return;
            }

            if (_device == null || !_oscilloscopeMasterSwitchEnabled)
            {
                DisableCombo(combo_OscilloscopeTriggerType);
                return;
            }

            // Trigger type value 0 disables the trigger edge combo; any other cached type enables
            // it.
            UpdateModeSelectionCombo(combo_OscilloscopeTriggerType, _device.OscilloscopeTriggerType, ref _lastUpdatedOscilloscopeTriggerType);
            combo_OscilloscopeTriggerEdge.Enabled = (_lastUpdatedOscilloscopeTriggerType != 0);
        }

        private void Update_OscilloscopeTriggerEdge()
        {
            if (combo_OscilloscopeTriggerEdge == null)
            {
                return;
            }

            if (_device == null || !_oscilloscopeMasterSwitchEnabled)
            {
                DisableCombo(combo_OscilloscopeTriggerEdge);
                return;
            }

            combo_OscilloscopeTriggerEdge.Enabled = true;
            // The edge is read fresh from the acquisition settings and the items are re-marked on
            // every call; unlike the other combos, no cache comparison skips this work.
            ushort cache = _device.GetDeviceInterface().AcquisitionSettings.OscilloscopeTriggerEdge;
            _lastUpdatedOscilloscopeTriggerEdge = _device.GetDeviceInterface().AcquisitionSettings.OscilloscopeTriggerEdge;
            foreach (ToolStripMenuItem item in combo_OscilloscopeTriggerEdge.DropDownItems)
            {
                if (Convert.ToUInt16(item.Tag) == _lastUpdatedOscilloscopeTriggerEdge)
                {
                    item.Checked = true;
                    // The button text is the Resources.OscilloscopeTriggerEdge prefix followed by
                    // the edge label.
                    combo_OscilloscopeTriggerEdge.Text = string.Format(CultureInfo.CurrentCulture, "{0}{1}", Resources.OscilloscopeTriggerEdge, item.Text);
                }
                else
                {
                    item.Checked = false;
                }
            }
        }

        /// <summary>
        /// The drop-down buttons are stored by their Register methods and stay null until then;
        /// every Update_ method checks its own one for null before use.
        /// </summary>
        private ToolStripDropDownButton combo_Apodization, combo_ZeroFill, combo_Sensitivity, combo_Resolution, combo_DetectorTemperature,
            combo_OscilloscopeAcquisitionTime, combo_OscilloscopeSampleRate, combo_OscilloscopeTriggerType, combo_OscilloscopeTriggerEdge;

        private ToolStripTextBox textBox_OscilloscopeTrigPosition, textBox_OscilloscopeTrigLevel;
        private ToolStripLabel lbl_OscilloscopeTrigPosition, lbl_OscilloscopeTrigLevel;
    }
}
