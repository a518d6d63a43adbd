/*
 * Edits an OSA device's acquisition interval, detector gain, resolution, sensitivity and detector
 * temperature. RegisterDevice stores the device, subscribes to gain-level changes on each of its
 * channels and to its mode changes, and then fills the controls; Dispose removes those
 * subscriptions. StoreValuesToDialog copies device values into the controls, and
 * ReadValuesFromDialog writes control values back, skipping values that already match. Device
 * events may come from other threads, so refreshes go through UpdateGUI, which queues them on the
 * UI thread when needed. The gain combo holds "Automatic" followed by the allowed levels, and its
 * entries are matched by value against the device's list of available levels.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Collections.Generic;
using RalleLin.Devices.Configuration;
using RalleLin.Devices.OSAGeneric;
using RalleLin.Threading;
using RalleLin.UserInterface;
using RalleLin.Formatting;

namespace RalleLin.Devices.OSA20X.Configuration
{
    public class SettingsPanel_Acquistion : UserControl, IOSASettingsPanel
    {

        /// <summary>
        /// CTOR
        /// </summary>
        public SettingsPanel_Acquistion()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Register the device
        /// </summary>
        /// <param name="device"></param>
        public void RegisterDevice(OSADeviceBase device)
        {
            // _device must be set before StoreValuesToDialog runs, because every
            // StoreValueToDialog method reads it; ReadValuesFromDialog also requires a registered
            // device.
            _device = device;

            foreach (OSAChannel channel in device.OSAChannels)
            {
                // Gain changes on any channel trigger a refresh, but the refresh reads only
                // channel 0.
                channel.OnChangeGainLevel += this.OnChangeGainLevel;
            }

            this._device.ModeChanged += OnModeChange;

            this.StoreValuesToDialog();
        }

        private bool _oscilloscopeMasterSwitchEnabled;

        /// <summary>
        /// When set, the acquisition settings controls are disabled while the oscilloscope is running.
        /// </summary>
        public bool OscilloscopeMasterSwitchEnabled
        {
            get { return this._oscilloscopeMasterSwitchEnabled; }
            set
            {
                this._oscilloscopeMasterSwitchEnabled = value;
                // True disables all five input controls and false enables them again; the labels
                // are left unchanged.
                this.UpdateVisibilityOscilloscopeSettings(value);
            }
        }

        /// <summary>
        /// Disable the ability to change settings
        /// </summary>
        public bool ReadOnly
        {
            get;
            set;
        }

        #region Methods

        /// <summary>
        /// When OK or Apply is clicked. Read values from the dialog
        /// and apply those settings to the selected device.
        /// </summary>
        public void ReadValuesFromDialog()
        {
            // The sensitivity, resolution and temperature steps catch their own exceptions, so a
            // failure in one of them still lets the later steps run.
            this.ApplyAcquisitionInterval();
            this.ApplyGain();
            this.ApplySensitivityMode();
            this.ApplyResolutionMode();
            this.ApplyDetectorTemperature();
        }

        /// <summary>
        /// Store values to the Dialog
        /// </summary>
        public void StoreValuesToDialog()
        {
            this.StoreValueToDialog_AcquisitionInterval();
            this.StoreValueToDialog_ResolutionMode();
            this.StoreValueToDialog_SensitivityMode();
            this.StoreValueToDialog_DetectorTemperatureMode();
            this.StoreValueToDialog_Gain();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The device mode has chaned
        /// </summary>
        protected void OnModeChange(object sender, DeviceModeChangeEventArgs args)
        {
            // Events are accepted only when their Device has the same serial as the registered
            // device; the mode name must match exactly, including case.
            if (   (args != null) 
                && (args.Device != null) 
                && this._device.GetSerial().Equals(args.Device.GetSerial()))
            {
                if (args.NameOfDeviceModeChanged.Equals("ResolutionMode"))
                {
                    // The sender is passed on, and the handler checks the sender's serial as well,
                    // so the sender must also be that device.
                    this.OnChangeResolutionMode(sender);
                }
                else if (args.NameOfDeviceModeChanged.Equals("SensitivityMode"))
                {
                    this.OnChangeSensitivityMode(sender);
                }
                else
                { 
                    // Ignore modes we don't understand
                }
            }
        }

        /// <summary>
        /// The GainLevel has changed
        /// </summary>
        protected void OnChangeGainLevel(object sender, EventArgs e)
        {
            this.UpdateGUI(this.StoreValueToDialog_Gain);
        }

        /// <summary>
        /// Resolution Mode has changed
        /// </summary>
        protected void OnChangeResolutionMode(object sender)
        {
            IDevice d = (sender as IDevice);
            if (d != null && this._device.GetSerial().Equals(d.GetSerial()))
            {
                this.UpdateGUI(this.StoreValueToDialog_ResolutionMode);
            }
        }

        /// <summary>
        /// Sensitivity Mode has changed
        /// </summary>
        protected void OnChangeSensitivityMode(object sender)
        {
            IDevice d = (sender as IDevice);
            if (d != null && this._device.GetSerial().Equals(d.GetSerial()))
            {
                this.UpdateGUI(this.StoreValueToDialog_SensitivityMode);
                // Two separate refreshes are queued, one for the sensitivity combo and one for the
                // gain controls, and they run in that order.
                this.UpdateGUI(this.StoreValueToDialog_Gain);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Stores the value to Dialog
        /// </summary>
        private void StoreValueToDialog_AcquisitionInterval()
        {
            // The warning appears at 10000 ms or more: 10000 shows it and 9999 hides it.
            WinFormUtil.SetValueOfNud(this.nud_acqInterval, this._device.AcquisitionInterval);

            // show/hide warning
            this.lbl_warningSlowUpdate.Visible = (this.nud_acqInterval.Value >= 10000);
        }

        /// <summary>
        /// Store the ResolutionMode to the dialog
        /// </summary>
        private void StoreValueToDialog_ResolutionMode()
        {
            int mode = this._device.ResolutionMode.CurrentValue();
            // Out-of-range modes are clamped to the last entry; with the two items Low and High,
            // mode 5 selects index 1 (High).
            this.cb_resolution.SelectedIndex = Math.Min(mode, (this.cb_resolution.Items.Count - 1));
        }

        /// <summary>
        /// Store the SensitivityMode to the dialog
        /// </summary>
        private void StoreValueToDialog_SensitivityMode()
        {
            int mode = this._device.SensitivityMode.CurrentValue();
            // Device mode 0 maps to combo index 1 and mode 1 maps to index 0, while modes 2 and 3
            // keep their index; any other mode selects index 1. ApplySensitivityMode reverses this
            // mapping.
            switch (mode)
            {
                case 0:
                    this.cb_sensitivity.SelectedIndex = 1;
                    break;
                case 1:
                    this.cb_sensitivity.SelectedIndex = 0;
                    break;
                case 2:
                    this.cb_sensitivity.SelectedIndex = 2;
                    break;
                case 3:
                    this.cb_sensitivity.SelectedIndex = 3;
                    break;
                default:
                    this.cb_sensitivity.SelectedIndex = 1;
                    break;
            }            
        }

        /// <summary>
        /// Store the DetectorTemperatureMode to the dialog
        /// </summary>
        private void StoreValueToDialog_DetectorTemperatureMode()
        {
            // If the OSA doesn't have cooling, just hide the control
            this.cb_DetTemperature.Visible = this._device.DetectorTemperatureMode.Enabled;
            this.lbl_DetectorTemperature.Visible = this._device.DetectorTemperatureMode.Enabled;
            if (this._device.DetectorTemperatureMode.Enabled)
            {
                // Clamped in the same way as resolution; when the feature is disabled, the hidden
                // combo keeps its previous selection.
                this.cb_DetTemperature.SelectedIndex = Math.Min(this._device.DetectorTemperatureMode.CurrentValue(), (this.cb_DetTemperature.Items.Count - 1));
            }
        }

        /// <summary>
        /// Returns early after Dispose has cleared _device, so refreshes queued before disposal do
        /// nothing.
        /// </summary>
        private void StoreValueToDialog_Gain()
        {
            if (this._device == null)
            {
                return;
            }
            // Only the first channel's gain is shown, and both level lists are loaded again on
            // every call.
            ChannelGainOSAGeneric gain = (this._device.OSAChannels[0].Gain as ChannelGainOSAGeneric);
            IReadOnlyList<double> allowedGainLevels = gain.LoadAllowedGainLevels();
            IReadOnlyList<double> availableGainLevels = gain.LoadAvailableGainLevels();

            // A null or empty allowed list reduces the combo to "Automatic" alone and hides the
            // current-level label.
            if ((allowedGainLevels == null) || (allowedGainLevels.Count == 0))
            {
                this.UpdateGainSelector_InvalidGainSettings();
            }
            else
            {
                int curGainLevelIndex = gain.CurrentGain; // This is the gain index too! :-)
                // Example: with available levels [1, 2, 4, 8] and CurrentGain 2, the label shows
                // level 4.
                this.UpdateGainLevelLabel(availableGainLevels[curGainLevelIndex]);

                // The combo holds "Automatic" plus one entry per allowed level. If the count
                // already matches, the level texts are refreshed in place; the selection is
                // always set again below.
                if ((this.cb_gain.Items != null) && ((1 + allowedGainLevels.Count) == this.cb_gain.Items.Count))
                {
                    // Already populated
                    for (int i = 0; i < allowedGainLevels.Count; i++)
                    {
                        // Combo entry i + 1 holds allowed level i, because entry 0 is "Automatic".
                        this.cb_gain.Items[i + 1] = NumberFormat.FormatGainLevel((float)allowedGainLevels[i]);
                    }
                }
                else
                {
                    // Rebuilding clears the selection; it is set again just below.
                    this.PopulateGainSelector(allowedGainLevels);
                }
                if (gain.Automatic)
                {
                    this.cb_gain.SelectedIndex = 0;
                }
                else
                {
                    // Example: with available levels [1, 2, 4, 8], allowed levels [2, 8] and
                    // CurrentGain 3, level 8 is found at allowed index 1, so combo index 2 is
                    // selected.
                    int allowedGainIndex = ConvertGainLevelIndexToAllowedGainLevelIndex(curGainLevelIndex, allowedGainLevels, availableGainLevels);
                    if (allowedGainIndex >= 0)
                    {
                        this.cb_gain.SelectedIndex = (allowedGainIndex + 1);
                    }
                    else
                    {
                        this.cb_gain.SelectedIndex = 0; // gain level equals one we don't know, just say "automatic"
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the combo from scratch, with "Automatic" first and then one formatted entry for
        /// each allowed level, in list order.
        /// </summary>
        private void PopulateGainSelector(
            IReadOnlyList<double>  allowedGainLevels)
        {
            this.cb_gain.Items.Clear();
            this.cb_gain.Items.Add("Automatic");
            foreach (double d in allowedGainLevels)
            {
                float f = (float)d;
                this.cb_gain.Items.Add(NumberFormat.FormatGainLevel(f));                
            }
        }

        /// <summary>
        /// The label text is the resource prefix followed by the formatted level.
        /// </summary>
        private void UpdateGainLevelLabel(double currentGainLevel)
        {
            this.lbl_curGainLevel.Visible = true;
            this.lbl_curGainLevel.Text = Resources.TXT_CurrentGainLevelIs + NumberFormat.FormatGainLevel(currentGainLevel);
        }

        /// <summary>
        /// Used when no allowed levels are known, so only "Automatic" can be chosen.
        /// </summary>
        private void UpdateGainSelector_InvalidGainSettings()
        {
            this.cb_gain.Items.Clear();
            this.cb_gain.Items.Add("Automatic");
            this.cb_gain.SelectedIndex = 0;
            this.lbl_curGainLevel.Visible = false;
        }

        /// <summary>
        /// BeginInvoke returns at once, so queued calls run later on the UI thread in the order
        /// they were posted. Without a handle, the call runs on the calling thread.
        /// </summary>
        private void UpdateGUI(Action methodToCall)
        {
            if (this.IsHandleCreated && (!ThreadUtils.IsUiThread))
            {
                try
                {
                    this.BeginInvoke(methodToCall);
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                methodToCall();                
            }
        }

        private void SettingsPanel_Acquisition_Load(object sender, EventArgs e)
        {
            this.toolTipCtrl.SetToolTip(this.cb_sensitivity, Resources.OSA200_Configuration_SensitivityTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_resolution, Resources.OSA200_Configuration_ResolutionTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_DetTemperature, Resources.OSA200_Configuration_DetectorTemperatureTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_gain, Resources.OSA200_Configuration_GainTooltip);
            this.toolTipCtrl.SetToolTip(this.nud_acqInterval, Resources.OSA200_Configuration_AcquisitionIntervalTooltip);
        }

        /// <summary>
        /// Returns the first allowed level within 0.1 of the available level at gainIndex, or -1
        /// when none matches; the caller then shows "Automatic".
        /// </summary>
        private int ConvertGainLevelIndexToAllowedGainLevelIndex(int gainIndex, 
            IReadOnlyList<double>  allowedGainLevels, IReadOnlyList<double> availableGainLevels)
        {
            double desiredLevel = availableGainLevels[gainIndex];
            int count = allowedGainLevels.Count;
            for (int i = 0; i< count; i++)
            {
                if (Math.Abs(allowedGainLevels[i] - desiredLevel) < 0.1)
                {
                    return i;
                }
            }
            return -1; // not found
        }

        /// <summary>
        /// The reverse lookup returns 0 when nothing matches, so an unmatched choice selects the
        /// first available level rather than failing.
        /// </summary>
        private int ConvertAllowedGainLevelIndexToGainLevelIndex(int allowedGainIndex,
            IReadOnlyList<double> allowedGainLevels, IReadOnlyList<double> availableGainLevels)
        {
            double desiredLevel = allowedGainLevels[allowedGainIndex];
            int count = availableGainLevels.Count;
            for (int i = 0; i< count; i++)
            {
                if (Math.Abs(availableGainLevels[i] - desiredLevel) < 0.1)
                {
                    return i;
                }
            }
            return 0; // rather not found...
        }

        /// <summary>
        /// Update the aquisition interval
        /// </summary>
        private void ApplyAcquisitionInterval()
        {
            // The numeric control's range is 0 to 100000; the device is written only when the
            // value differs, which avoids redundant writes.
            int value = (int)this.nud_acqInterval.Value;
            this.lbl_warningSlowUpdate.Visible = (value >= 10000); // show/hide warning again

            if (value != this._device.AcquisitionInterval)
            {
                this._device.AcquisitionInterval = value;
            }
        }

        /// <summary>
        /// Set the Gain
        /// </summary>
        private void ApplyGain()
        {
            // Example: combo index 2 with allowed levels [2, 8] gives allowed index 1, which is
            // level 8; with available levels [1, 2, 4, 8], CurrentGain becomes 3. Index 0 or no
            // selection switches to automatic.
            ChannelGainOSA20X gain = (this._device.OSAChannels[0].Gain as ChannelGainOSA20X);
            IReadOnlyList<double> allowedGainLevels = gain.LoadAllowedGainLevels();
            IReadOnlyList<double> availableGainLevels = gain.LoadAvailableGainLevels();

            try
            {
                if (this.cb_gain.SelectedIndex > 0)
                {
                    // Automatic is cleared before CurrentGain is set; an ArgumentException from
                    // either setter is shown to the user.
                    gain.Automatic = false;
                    gain.CurrentGain = ConvertAllowedGainLevelIndexToGainLevelIndex(this.cb_gain.SelectedIndex - 1, allowedGainLevels, availableGainLevels);
                }
                else
                {
                    gain.Automatic = true;
                }
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(
                    Resources.OSA200_ERROR_FailedToChangeGain + Resources.MSG_ErrorMessageWas + ex.Message,
                    Resources.OSA200_ERROR_FailedToChangeGain,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Update the ResolutionMode
        /// </summary>
        private void ApplyResolutionMode()
        {
            // The combo index is used directly as the mode number: Low is 0 and High is 1.
            int mode = this.cb_resolution.SelectedIndex;

            if (mode != this._device.ResolutionMode.CurrentValue())
            {
                try
                {
                    this._device.ResolutionMode.SetAsync(mode);
                }
                catch (DeviceFailureException dfe)
                {
                    // Device failures are shown to the user, while any other exception is only
                    // written to the trace log.
                    System.Windows.Forms.MessageBox.Show(this, dfe.Message, Resources.MSG_Failure, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                catch (Exception e)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to set the resolution mode of the OSA to " + mode.ToString());
                    return;
                }
            }
        }

        /// <summary>
        /// Update the SensitivityMode
        /// </summary>
        private void ApplySensitivityMode()
        {
            // Reverses the mapping in StoreValueToDialog_SensitivityMode: index 0 becomes mode 1
            // and index 1 becomes mode 0, while indexes 2 and 3 stay the same; no selection
            // becomes mode 1.
            int mode = 1;
            switch (this.cb_sensitivity.SelectedIndex)
            {
                case 0:
                    mode = 1; // LOW
                    break;
                case 1:
                    mode = 0; // MEDIUM-LOW :-D
                    break;
                case 2:
                    mode = 2;
                    break;
                case 3:
                    mode = 3;
                    break;
                default:
                    mode = 1;
                    break;
            }

            if (mode != this._device.SensitivityMode.CurrentValue())
            {
                try
                {
                    this._device.SensitivityMode.SetAsync(mode);
                }
                catch (DeviceFailureException dfe)
                {
                    System.Windows.Forms.MessageBox.Show(this, dfe.Message, Resources.MSG_Failure, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                catch (Exception e)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to set the sensitivity mode of the OSA to " + mode.ToString());
                    return;
                }
            }
        }

        /// <summary>
        /// Update the DetectorTemperatureMode
        /// </summary>
        private void ApplyDetectorTemperature()
        {
            // ignored if the OSA doesn't offer this feature
            if (!this._device.DetectorTemperatureMode.Enabled)
            {
                return;
            }

            // Used only when the feature is enabled, in which case the combo index is the mode
            // number.
            int mode = this.cb_DetTemperature.SelectedIndex;
            if (mode != this._device.DetectorTemperatureMode.CurrentValue())
            {
                try
                {
                    this._device.DetectorTemperatureMode.SetAsync(mode);
                }
                catch (DeviceFailureException dfe)
                {
                    System.Windows.Forms.MessageBox.Show(this, dfe.Message, Resources.MSG_Failure, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                catch (Exception e)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to set the detector temperature mode of the OSA to " + mode.ToString());
                    return;
                }
            }
        }

        /// <summary>
        /// Update visible enabled-ness of oscilloscope settings
        /// </summary>
        /// <param name="oscEnabled"></param>
        private void UpdateVisibilityOscilloscopeSettings(bool oscEnabled)
        {
            this.cb_DetTemperature.Enabled  = !oscEnabled;
            this.cb_sensitivity.Enabled     = !oscEnabled;
            this.cb_resolution.Enabled      = !oscEnabled;
            this.nud_acqInterval.Enabled    = !oscEnabled;
            this.cb_gain.Enabled            = !oscEnabled;
        }
        #endregion

        #region Designer Code

        /// <summary>
        /// Handlers are removed and the device reference is dropped on both disposal paths, so
        /// later device events no longer reach this panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (this._device != null)
            {
                foreach (OSAChannel channel in this._device.OSAChannels)
                {
                    channel.OnChangeGainLevel -= this.OnChangeGainLevel;
                }

                this._device.ModeChanged -= OnModeChange;
                this._device = null;
            }

            base.Dispose(disposing);
        }
        
        private IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbl_acqInterval = new System.Windows.Forms.Label();
            this.lbl_gain = new System.Windows.Forms.Label();
            this.lbl_resolution = new System.Windows.Forms.Label();
            this.lbl_sensitivity = new System.Windows.Forms.Label();
            this.cb_gain = new System.Windows.Forms.ComboBox();
            this.cb_resolution = new System.Windows.Forms.ComboBox();
            this.cb_sensitivity = new System.Windows.Forms.ComboBox();
            this.toolTipCtrl = new System.Windows.Forms.ToolTip(this.components);
            this.balloon_inputError = new System.Windows.Forms.ToolTip(this.components);
            this.nud_acqInterval = new System.Windows.Forms.NumericUpDown();
            this.cb_DetTemperature = new System.Windows.Forms.ComboBox();
            this.lbl_DetectorTemperature = new System.Windows.Forms.Label();
            this.lbl_curGainLevel = new System.Windows.Forms.Label();
            this.lbl_warningSlowUpdate = new System.Windows.Forms.Label();
            this.tableLayoutPanel_Components = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.nud_acqInterval)).BeginInit();
            this.tableLayoutPanel_Components.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_acqInterval
            // 
            this.lbl_acqInterval.AutoSize = true;
            this.lbl_acqInterval.Location = new System.Drawing.Point(79, 35);
            this.lbl_acqInterval.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_acqInterval.Name = "lbl_acqInterval";
            this.lbl_acqInterval.Size = new System.Drawing.Size(118, 13);
            this.lbl_acqInterval.TabIndex = 2;
            this.lbl_acqInterval.Text = "Acquisition Interval [ms]";
            // 
            // lbl_gain
            // 
            this.lbl_gain.AutoSize = true;
            this.lbl_gain.Location = new System.Drawing.Point(79, 115);
            this.lbl_gain.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_gain.Name = "lbl_gain";
            this.lbl_gain.Size = new System.Drawing.Size(73, 13);
            this.lbl_gain.TabIndex = 3;
            this.lbl_gain.Text = "Detector Gain";
            // 
            // lbl_resolution
            // 
            this.lbl_resolution.AutoSize = true;
            this.lbl_resolution.Location = new System.Drawing.Point(79, 61);
            this.lbl_resolution.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_resolution.Name = "lbl_resolution";
            this.lbl_resolution.Size = new System.Drawing.Size(87, 13);
            this.lbl_resolution.TabIndex = 4;
            this.lbl_resolution.Text = "Resolution mode";
            // 
            // lbl_sensitivity
            // 
            this.lbl_sensitivity.AutoSize = true;
            this.lbl_sensitivity.Location = new System.Drawing.Point(79, 88);
            this.lbl_sensitivity.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_sensitivity.Name = "lbl_sensitivity";
            this.lbl_sensitivity.Size = new System.Drawing.Size(84, 13);
            this.lbl_sensitivity.TabIndex = 5;
            this.lbl_sensitivity.Text = "Sensitivity mode";
            // 
            // cb_gain
            // 
            this.cb_gain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_gain.FormattingEnabled = true;
            this.cb_gain.Location = new System.Drawing.Point(217, 113);
            this.cb_gain.Name = "cb_gain";
            this.cb_gain.Size = new System.Drawing.Size(121, 21);
            this.cb_gain.TabIndex = 6;
            // 
            // cb_resolution
            // 
            this.cb_resolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_resolution.FormattingEnabled = true;
            this.cb_resolution.Items.AddRange(new object[] {
            "Low",
            "High"});
            this.cb_resolution.Location = new System.Drawing.Point(217, 59);
            this.cb_resolution.Name = "cb_resolution";
            this.cb_resolution.Size = new System.Drawing.Size(121, 21);
            this.cb_resolution.TabIndex = 7;
            // 
            // cb_sensitivity
            // 
            this.cb_sensitivity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_sensitivity.FormattingEnabled = true;
            this.cb_sensitivity.Items.AddRange(new object[] {
            "Low",
            "Medium Low",
            "Medium High",
            "High"});
            this.cb_sensitivity.Location = new System.Drawing.Point(217, 86);
            this.cb_sensitivity.Name = "cb_sensitivity";
            this.cb_sensitivity.Size = new System.Drawing.Size(121, 21);
            this.cb_sensitivity.TabIndex = 8;
            // 
            // nud_acqInterval
            // 
            this.nud_acqInterval.Location = new System.Drawing.Point(217, 33);
            this.nud_acqInterval.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_acqInterval.Name = "nud_acqInterval";
            this.nud_acqInterval.Size = new System.Drawing.Size(120, 20);
            this.nud_acqInterval.TabIndex = 9;
            // 
            // cb_DetTemperature
            // 
            this.cb_DetTemperature.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_DetTemperature.FormattingEnabled = true;
            this.cb_DetTemperature.Items.AddRange(new object[] {
            "Low",
            "High"});
            this.cb_DetTemperature.Location = new System.Drawing.Point(217, 140);
            this.cb_DetTemperature.Name = "cb_DetTemperature";
            this.cb_DetTemperature.Size = new System.Drawing.Size(121, 21);
            this.cb_DetTemperature.TabIndex = 13;
            // 
            // lbl_DetectorTemperature
            // 
            this.lbl_DetectorTemperature.AutoSize = true;
            this.lbl_DetectorTemperature.Location = new System.Drawing.Point(79, 142);
            this.lbl_DetectorTemperature.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_DetectorTemperature.Name = "lbl_DetectorTemperature";
            this.lbl_DetectorTemperature.Size = new System.Drawing.Size(111, 13);
            this.lbl_DetectorTemperature.TabIndex = 12;
            this.lbl_DetectorTemperature.Text = "Detector Temperature";
            // 
            // lbl_curGainLevel
            // 
            this.lbl_curGainLevel.AutoSize = true;
            this.lbl_curGainLevel.Location = new System.Drawing.Point(357, 61);
            this.lbl_curGainLevel.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curGainLevel.Name = "lbl_curGainLevel";
            this.lbl_curGainLevel.Size = new System.Drawing.Size(102, 13);
            this.lbl_curGainLevel.TabIndex = 11;
            this.lbl_curGainLevel.Text = "Current gain level is ";
            // 
            // lbl_warningSlowUpdate
            // 
            this.lbl_warningSlowUpdate.AutoSize = true;
            this.lbl_warningSlowUpdate.ForeColor = System.Drawing.Color.Red;
            this.lbl_warningSlowUpdate.Location = new System.Drawing.Point(357, 35);
            this.lbl_warningSlowUpdate.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_warningSlowUpdate.Name = "lbl_warningSlowUpdate";
            this.lbl_warningSlowUpdate.Size = new System.Drawing.Size(175, 13);
            this.lbl_warningSlowUpdate.TabIndex = 10;
            this.lbl_warningSlowUpdate.Text = "Notice: Very slow update frequency";
            // 
            // tableLayoutPanel_Components
            // 
            this.tableLayoutPanel_Components.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel_Components.ColumnCount = 4;
            this.tableLayoutPanel_Components.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 74F));
            this.tableLayoutPanel_Components.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel_Components.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel_Components.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 203F));
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_warningSlowUpdate, 3, 1);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curGainLevel, 3, 4);
            this.tableLayoutPanel_Components.Controls.Add(this.nud_acqInterval, 2, 1);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_resolution, 2, 2);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_sensitivity, 2, 3);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_gain, 2, 4);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_DetTemperature, 2, 5);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_acqInterval, 1, 1);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_resolution, 1, 2);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_sensitivity, 1, 3);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_gain, 1, 4);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_DetectorTemperature, 1, 5);
            this.tableLayoutPanel_Components.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel_Components.Name = "tableLayoutPanel_Components";
            this.tableLayoutPanel_Components.RowCount = 7;
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_Components.Size = new System.Drawing.Size(555, 265);
            this.tableLayoutPanel_Components.TabIndex = 12;
            // 
            // SettingsPanel_Acquistion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel_Components);
            this.Name = "SettingsPanel_Acquistion";
            this.Size = new System.Drawing.Size(558, 268);
            ((System.ComponentModel.ISupportInitialize)(this.nud_acqInterval)).EndInit();
            this.tableLayoutPanel_Components.ResumeLayout(false);
            this.tableLayoutPanel_Components.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Set by RegisterDevice and cleared by Dispose.
        /// </summary>
        private OSADeviceBase _device;
        private System.Windows.Forms.Label lbl_acqInterval;
        private System.Windows.Forms.Label lbl_gain;
        private System.Windows.Forms.Label lbl_resolution;
        private System.Windows.Forms.Label lbl_sensitivity;
        private System.Windows.Forms.ComboBox cb_gain;
        private System.Windows.Forms.ComboBox cb_resolution;
        private System.Windows.Forms.ComboBox cb_DetTemperature;
        private System.Windows.Forms.Label lbl_DetectorTemperature;
        private System.Windows.Forms.ComboBox cb_sensitivity;
        private System.Windows.Forms.ToolTip toolTipCtrl;
        private System.Windows.Forms.ToolTip balloon_inputError;
        /// <summary>
        /// Maximum is 100000, so the slow-update warning covers 10000 to 100000.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nud_acqInterval;
        private TableLayoutPanel tableLayoutPanel_Components;
        private Label lbl_warningSlowUpdate;
        private Label lbl_curGainLevel;

        #endregion

    }
}
