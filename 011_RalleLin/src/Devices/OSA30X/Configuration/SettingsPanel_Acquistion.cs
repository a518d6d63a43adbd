/*
 * Keeps a Windows Forms acquisition settings panel in step with one registered OSA device.
 * RegisterDevice hooks the device's gain, offset and mode events and fills the controls.
 * StoreValuesToDialog copies device state into the controls, and ReadValuesFromDialog writes the
 * controls back through the device's setters. Per-channel gain and offset controls are found at
 * construction by name fragment and stored in six-slot arrays indexed by the number in each
 * control's Tag. Device events may arrive off the UI thread, so refreshes go through UpdateGUI,
 * and oscilloscope values are only read back while the oscilloscope controls are visible.
 */
#region // Using Directives ~~ (auto generated)

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RalleLin.Devices;
using RalleLin.Settings;
using RalleLin.UserInterface;
using RalleLin.Devices.Configuration;
using RalleLin.Devices.OSAGeneric;

using RalleLin.Threading;
#endregion // Using Directives

namespace RalleLin.Devices.OSA30X.Configuration
{
    public class SettingsPanel_Acquistion : UserControl, IOSASettingsPanel
    {
        #region // Fields ~~ (auto generated)

        /// <summary>
        /// Stays null until RegisterDevice runs, and most methods below use it without a null
        /// check, so RegisterDevice must come before StoreValuesToDialog or ReadValuesFromDialog.
        /// </summary>
        private OSA _device;
        /// <summary>
        /// Backing value for OscilloscopeMasterSwitchEnabled; only the property setter updates
        /// control visibility, so writing this field directly would leave the controls out of step.
        /// </summary>
        private Boolean _oscilloscopeMasterSwitchEnabled;

        /// <summary>
        /// These six-slot arrays are filled by GroupRelatedControls using each control's Tag as the
        /// slot, so slot i of every array belongs to channel index i; for example, Tag 2 puts the
        /// D1 row in slot 2.
        /// </summary>
        private Label[] lbl_gains;
        private ComboBox[] cb_gains;
        private Label[] lbl_curGains;

        private Label[] lbl_offsets;
        private TrackBar[] tb_offsets;
        private Label[] lbl_curOffsets;

        /// <summary>
        /// The oscilloscope group holds the controls whose names contain the oscilloscope combo or
        /// label fragment; the spectrometer group is collected from a separate, wider list of
        /// fragments.
        /// </summary>
        private Control[] oscilloscopeControls;
        private Control[] spectrometerControls;
        #endregion // Fields ~~ (auto generated)

        #region // Constructor ~~ (auto generated)

        /// <summary>
        /// InitializeComponent must run first, because GroupRelatedControls walks the table
        /// layout's children, which exist only after the designer code has created and added them.
        /// </summary>
        public SettingsPanel_Acquistion()
        {
            this.InitializeComponent();
            GroupRelatedControls();
        }
        #endregion // Constructor ~~ (auto generated)

        #region // Methods

        private void cb_oscilloscopeTriggerType_SelectedIndexChanged( object sender, EventArgs e)
        {
            // The edge selector can be edited whenever the trigger type is not the first entry in
            // the list; a SelectedIndex of -1 (no selection) also enables it.
            cb_oscilloscopeTriggerEdge.Enabled = ( sender as ComboBox).SelectedIndex != 0 ;
        }

        /// <remarks>
        /// Always call this method before OscilloscopeMasterSwitchEnabled setter. Otherwise, you may get wrong gain combo lists.
        /// </remarks>
        public void RegisterDevice(OSA device)
        {
            _device = device;

            // Each channel's row is shown and given its 0–65535 offset range before any values are
            // written, so the later SetOffsetValues call writes into an already ranged slider.
            foreach (OSAChannel channel in _device.OSAChannels)
            {
                channel.OnChangeGainLevel += OnChangeGainLevel;

                // Only channels that implement ISignalOffsetChannel raise offset events; other
                // channels receive gain refreshes only.
                ISignalOffsetChannel signalOffsetControlledChannel = channel as ISignalOffsetChannel;
                if (signalOffsetControlledChannel != null)
                {
                    signalOffsetControlledChannel.OnChangeSignalOffset += OnChangeOffsetLevel;
                }

                SetChannelControlsVisibility(channel.ChannelIndex);
                SetTrackBarsRange(channel.ChannelIndex);
            }

            _device.ModeChanged += this.OnModeChange;

            // Runs last, after every channel's controls are visible and ranged and all handlers
            // are attached.
            StoreValuesToDialog() ;
        }

        /// <summary>
        /// Reveals the six controls of one channel, which all start hidden in the designer, and
        /// relabels them with the device's identifier for that channel; HideRefChannelGains later
        /// matches on this label text.
        /// </summary>
        private void SetChannelControlsVisibility(UInt16 channel)
        {
            // show the controls for this channel
            lbl_gains[channel].Text = String.Format("Detector Gain ({0})", _device.GetChannelIdentifier(channel));
            lbl_gains[channel].Visible = true;
            cb_gains[channel].Visible = true;
            lbl_curGains[channel].Visible = true;

            lbl_offsets[channel].Text = String.Format("Detector Offset ({0})", _device.GetChannelIdentifier(channel));
            lbl_offsets[channel].Visible = true;
            tb_offsets[channel].Visible = true;
            lbl_curOffsets[channel].Visible = true;
        }

        /// <summary>
        /// A TrackBar throws ArgumentOutOfRangeException when Value is set outside
        /// Minimum..Maximum, so this range must be in place before SetOffsetValues runs.
        /// </summary>
        private void SetTrackBarsRange(UInt16 channel)
        {
            tb_offsets[channel].Minimum = 0;
            tb_offsets[channel].Maximum = 65535;
        }

        /// <summary>
        /// Setting true disables the gain selectors and shows the oscilloscope controls, while
        /// false does the reverse; as the remark on RegisterDevice states, set it only after
        /// registering.
        /// </summary>
        public Boolean OscilloscopeMasterSwitchEnabled
        {
            get
            {
                return _oscilloscopeMasterSwitchEnabled;
            }
            set
            {
                _oscilloscopeMasterSwitchEnabled = value;
                UpdateVisibilityOscilloscopeSettings(value);
            }
        }

        /// <summary>
        /// Hides every channel row whose gain label text contains "REF", which covers any
        /// identifier containing that text, such as the designer's "BB REF"; it relies on the label
        /// text already set by RegisterDevice.
        /// </summary>
        public void HideRefChannelGains()
        {
            for (int index = 0; index < lbl_gains.Length; ++index)
            {
                if (lbl_gains[index].Text.Contains("REF"))
                {
                    lbl_gains[index].Visible = false;
                    cb_gains[index].Visible = false;
                    lbl_curGains[index].Visible = false;
                    lbl_offsets[index].Visible = false;
                    tb_offsets[index].Visible = false;
                    lbl_curOffsets[index].Visible = false;
                }
            }
        }

        public Boolean ReadOnly
        {
            get; set;
        }

        /// <summary>
        /// Writes the dialog to the device in a fixed order. Most of the mode setters compare with
        /// the device first and skip unchanged values, but gain and offset are written for every
        /// channel.
        /// </summary>
        public void ReadValuesFromDialog()
        {
            ApplyAcquisitionInterval();
            ApplyGain();
            ApplyOffset();
            ApplySensitivityMode();
            ApplyResolutionMode();
            ApplyDetectorTemperature();
            ApplyTriggerType();

            // Oscilloscope settings are written only when every oscilloscope control is visible,
            // that is, while OscilloscopeMasterSwitchEnabled is true; a single hidden control ends
            // the method here.
            foreach (Control oscilScopeControl in oscilloscopeControls)
            {
                if (!oscilScopeControl.Visible)
                    return;
            }

            ApplyOscilloscopeAcquisitionTime();
            ApplyOscilloscopeSampleRate();
            ApplyOscilloscopeTriggerEdge();
        }

        /// <summary>
        /// Gain is stored before offset because EnableOffsetTrackBar reads the gain combo's
        /// SelectedIndex. If the order were swapped, each slider's enabled state would follow the
        /// previous gain selection.
        /// </summary>
        public void StoreValuesToDialog() 
        {
            StoreValueToDialog_AcquisitionInterval();
            StoreValueToDialog_ResolutionMode();
            StoreValueToDialog_SensitivityMode();
            StoreValueToDialog_DetectorTemperatureMode();
            StoreValueToDialog_Gain();
            StoreValueToDialog_Offset_withForceUpdate();
            StoreValuesToDialog_OscilloscopeAcquisitionTime();
            StoreValuesToDialog_OscilloscopeSampleRate();
            StoreValuesToDialog_TriggerType();
            StoreValuesToDialog_OscilloscopeTriggerEdge();
        }

        /// <summary>
        /// Only UserExperienceLevel.Basic changes anything. It selects the None trigger type and
        /// writes it to the device at once instead of waiting for ReadValuesFromDialog.
        /// </summary>
        public void ApplyDefaultValues( UserExperienceLevel level )
        {
            if ( level == UserExperienceLevel.Basic )
            {
                cb_oscilAndInterfTriggerType.SelectedItem = OSA30XOscilloscopeTriggerType.None ;
                ApplyTriggerType();
            }
        }

        protected void OnModeChange(object sender, DeviceModeChangeEventArgs args)
        {
            // Ignores events for other devices by comparing serials; a null args or a null
            // args.Device also returns early.
            if ( args == null || args.Device == null || !_device.GetSerial().Equals(args.Device.GetSerial()) )
                return;

            // Identifies the changed mode by its name string; any name other than these two is
            // ignored.
            if (args.NameOfDeviceModeChanged.Equals("ResolutionMode")) 	
			{
                OnChangeResolutionMode(sender);
            }
            else if (args.NameOfDeviceModeChanged.Equals("SensitivityMode"))
            {
                OnChangeSensitivityMode(sender);
            }
        }

        /// <summary>
        /// A gain change reported by the device refreshes gain and offset only while this channel's
        /// offset slider is disabled. While the slider is enabled, the values shown in the dialog
        /// are kept.
        /// </summary>
        protected void OnChangeGainLevel( object sender, EventArgs e )
        {
            OSAChannel channel = sender as OSAChannel;
            if ( tb_offsets[channel.ChannelIndex].Enabled == false )
            {
                UpdateGUI(StoreValueToDialog_Gain) ;
                UpdateGUI(StoreValueToDialog_Offset) ;
            }
        }

        /// <summary>
        /// Hides all six rows regardless of channel; SetChannelControlsVisibility is what shows a
        /// row again.
        /// </summary>
        public void HideAllGainAndOffset()
        {
            for (int index = 0; index < lbl_gains.Length; ++index)
            {
                lbl_gains[index].Visible = false;
                cb_gains[index].Visible = false;
                lbl_curGains[index].Visible = false;
                lbl_offsets[index].Visible = false;
                tb_offsets[index].Visible = false;
                lbl_curOffsets[index].Visible = false;
            }
        }

        /// <summary>
        /// Follows the same rule as OnChangeGainLevel but refreshes offsets only, and ignores a
        /// sender that is not an ISignalOffsetChannel.
        /// </summary>
        protected void OnChangeOffsetLevel(object sender, EventArgs e)
        {
            ISignalOffsetChannel channel = sender as ISignalOffsetChannel;
            if (channel != null && tb_offsets[channel.ChannelIndex].Enabled == false)
            {
                UpdateGUI(StoreValueToDialog_Offset);
            }
        }

        /// <summary>
        /// Repeats the serial check on the sender itself, then rebuilds the resolution list on the
        /// UI thread.
        /// </summary>
        protected void OnChangeResolutionMode( object sender )
        {
            IDevice device = sender as IDevice;
            if ( device == null || !_device.GetSerial().Equals(device.GetSerial()) )
                return ;

            UpdateGUI(StoreValueToDialog_ResolutionMode) ;
        }

        /// <summary>
        /// A sensitivity change also refreshes the gain selectors, which are rebuilt whenever the
        /// length of the allowed gain list has changed.
        /// </summary>
        protected void OnChangeSensitivityMode( object sender )
        {
            IDevice device = sender as IDevice;
            if ( device == null || !_device.GetSerial().Equals(device.GetSerial()) )
                return ;

            UpdateGUI(StoreValueToDialog_SensitivityMode) ;
            UpdateGUI(StoreValueToDialog_Gain);
        }

        private void StoreValueToDialog_AcquisitionInterval()
        {
            WinFormUtil.SetValueOfNud(this.nud_acqInterval, _device.AcquisitionInterval) ;
            // The warning appears from 10000 upward and is read from the control after the value
            // is written; for example, 9999 hides it and 10000 shows it.
            lbl_warningSlowUpdate.Visible = (nud_acqInterval.Value >= 10000);
        }

        private void StoreValueToDialog_ResolutionMode()
        {
            // Rebuilds the list from scratch, keeping only modes the view model allows, and
            // selects the entry whose integer value equals the current mode. If the current mode
            // is filtered out, the cleared combo is left with no selection.
            SingleDeviceMode[] allModes = _device.ResolutionMode.ListAll() ;
            cb_resolution.Items.Clear() ;

            SingleDeviceMode currentMode = _device.ResolutionMode.Current ;
            foreach ( SingleDeviceMode m in allModes )
            {
				if ( OSA30XSmallSetupPanelViewModel.IsAllowedResolutionMode(m) )
                {
       				cb_resolution.Items.Add(m) ;
                    if ( (Int32)m == (Int32)currentMode )
            	    {
                        cb_resolution.SelectedIndex = cb_resolution.Items.IndexOf(m) ;
                    }
                }
            }
        }

        private void StoreValueToDialog_SensitivityMode()
        {
            SingleDeviceMode[] allModes = _device.SensitivityMode.ListAll();
            cb_sensitivity.Items.Clear();

            SingleDeviceMode currentMode = _device.SensitivityMode.Current;
            foreach (SingleDeviceMode m in allModes)
            {
                
                // The allowed sensitivities depend on the device's current resolution, not on the
                // resolution combo, so a resolution that is picked but not yet applied does not
                // change this list.
                if (OSA30XSmallSetupPanelViewModel.IsAllowedSensitivityMode(m, (OSA30XResolutionModeValue)_device.ResolutionMode.Current.value))
                {
                    cb_sensitivity.Items.Add(m);
                    if ((Int32)m == (Int32)currentMode)
                    {
                        cb_sensitivity.SelectedIndex = cb_sensitivity.Items.IndexOf(m);
                    }

                }
            }
        }

        private void StoreValueToDialog_DetectorTemperatureMode()
        {
            cb_detTemperature.Visible = _device.DetectorTemperatureMode.Enabled;
            lbl_detectorTemperature.Visible = _device.DetectorTemperatureMode.Enabled;
            if (_device.DetectorTemperatureMode.Enabled)
            {
                // The index is clamped to the last item, so with the designer's two items a
                // current value of 3 selects index 1.
                cb_detTemperature.SelectedIndex = Math.Min(_device.DetectorTemperatureMode.CurrentValue(), cb_detTemperature.Items.Count - 1);
            }
        }

        /// <summary>
        /// Lists mode names in device order, so a combo index equals the mode value used by
        /// CurrentValue and SetAsync. The clamp sends out-of-range values to the last entry, and an
        /// empty list gives -1, meaning no selection.
        /// </summary>
        private void StoreValuesToDialog_OscilloscopeAcquisitionTime()
        {
            SingleDeviceMode[] allModes = _device.OscilloscopeAcquisitionTime.ListAll();
            cb_oscilloscopeAcquisitionTime.Items.Clear();

            foreach (SingleDeviceMode m in allModes)
            {
                cb_oscilloscopeAcquisitionTime.Items.Add(m.name);
            }

            Int32 currentModeIndex = _device.OscilloscopeAcquisitionTime.CurrentValue();
            cb_oscilloscopeAcquisitionTime.SelectedIndex = Math.Min( currentModeIndex, cb_oscilloscopeAcquisitionTime.Items.Count - 1 ) ;
        }

        /// <summary>
        /// Same pattern as the acquisition time list: names in device order, with the current value
        /// clamped to the last index.
        /// </summary>
        private void StoreValuesToDialog_OscilloscopeSampleRate()
        {
            SingleDeviceMode[] allModes = _device.OscilloscopeSampleRate.ListAll();
            cb_oscilloscopeSampleRate.Items.Clear();
            foreach (SingleDeviceMode m in allModes)
            {
                cb_oscilloscopeSampleRate.Items.Add(m.name);
            }
            Int32 currentModeIndex = _device.OscilloscopeSampleRate.CurrentValue();
            cb_oscilloscopeSampleRate.SelectedIndex = Math.Min(currentModeIndex, cb_oscilloscopeSampleRate.Items.Count - 1);
        }

        /// <summary>
        /// Same pattern again; ApplyTriggerType later writes the selected index back as the trigger
        /// type value.
        /// </summary>
        private void StoreValuesToDialog_TriggerType()
        {
            SingleDeviceMode[] allModes = _device.OscilloscopeTriggerType.ListAll();
            cb_oscilAndInterfTriggerType.Items.Clear();
            foreach (SingleDeviceMode m in allModes)
            {
                cb_oscilAndInterfTriggerType.Items.Add(m.name);
            }
            Int32 currentModeIndex = _device.OscilloscopeTriggerType.CurrentValue();
            cb_oscilAndInterfTriggerType.SelectedIndex = Math.Min(currentModeIndex, cb_oscilAndInterfTriggerType.Items.Count - 1);
        }

        private void StoreValuesToDialog_OscilloscopeTriggerEdge()
        {
            // Reads the edge before the list is rebuilt, directly from the device interface's
            // acquisition settings rather than from a mode object; the clamp then keeps it within
            // the rebuilt list.
            UInt16 currentValue = _device.GetDeviceInterface().AcquisitionSettings.OscilloscopeTriggerEdge;
            PopulateOscilloscopeTriggerEdgeSelector();

            cb_oscilloscopeTriggerEdge.SelectedIndex = Math.Min(currentValue, cb_oscilloscopeTriggerEdge.Items.Count - 1);
        }

        /// <summary>
        /// Returns early before registration. For each channel, gains are shown as indexes into the
        /// allowed list, with combo index 0 reserved for Automatic.
        /// </summary>
        private void StoreValueToDialog_Gain()
        {
            if (_device == null)
                return;

            foreach (OSAChannel channel in _device.OSAChannels)
            {
                ChannelGainOSAGeneric channelGain = channel.Gain as ChannelGainOSAGeneric;

                IReadOnlyList<Double> allowedGainLevels = channelGain.LoadAllowedGainLevels();
                IReadOnlyList<Double> availableGainLevels = channelGain.LoadAvailableGainLevels();

                // Check if the gains are valid.
                if (allowedGainLevels == null || allowedGainLevels.Count == 0)
                {
                    // With no allowed levels, the selector collapses to Automatic alone and the
                    // offset slider is disabled.
                    UpdateGainSelector_InvalidGainSettings(channel.ChannelIndex);
                }
                else
                {
                    Int32 currentGainLevel = channelGain.CurrentGain;
                    // Maps the device's gain index, which points into the available levels, onto
                    // the allowed list by value. Example: available {1, 2, 5, 10} and allowed {2,
                    // 10}, so current index 3 gives value 10, allowed index 1 and combo index 2.
                    // With no match the result is -1.
                    Int32 allowedGainIndex = ConvertGainLevelIndexToAllowedGainLevelIndex(currentGainLevel, allowedGainLevels, availableGainLevels);
                    
                    // The label shows the allowed index, so it reads -1 when the current gain is
                    // not an allowed level.
                    UpdateGainLevelLabel(channel.ChannelIndex, allowedGainIndex);

                    // The selector is rebuilt, and its selection set, only when its item count
                    // differs from the allowed level count plus one. When the count is unchanged,
                    // the current choice stays even if the device gain has moved.
                    if ((cb_gains[channel.ChannelIndex].Items == null)
                        || (1 + allowedGainLevels.Count != cb_gains[channel.ChannelIndex].Items.Count))
                    {
                        // Only repopulate the gain selector if the gain list has changed.
                        PopulateGainSelector(channel.ChannelIndex, allowedGainLevels );

                            
                        // Perform the selection
                        if (channelGain.Automatic)
                        {
                            // Automatic takes precedence over the stored gain index.
                            cb_gains[channel.ChannelIndex].SelectedIndex = 0;
                        }
                        else
                        {
                            if (allowedGainIndex >= 0)
                            {
                                cb_gains[channel.ChannelIndex].SelectedIndex = allowedGainIndex + 1;
                            }
                            else
                            {
                                // A gain outside the allowed list is shown as Automatic.
                                cb_gains[channel.ChannelIndex].SelectedIndex = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes slider values and enabled states for every channel, but only on devices that
        /// implement IMultipleChannelSignalOffsetDevice; on other devices the sliders are left
        /// untouched.
        /// </summary>
        private void StoreValueToDialog_Offset_withForceUpdate()
        {
            IMultipleChannelSignalOffsetDevice multiChannelDevice = _device as IMultipleChannelSignalOffsetDevice;
            if (multiChannelDevice != null)
            {
                foreach (OSAChannel channel in _device.OSAChannels)
                {
                    SetOffsetValues(channel) ;
                    EnableOffsetTrackBar(channel);
                }
            }
        }

        /// <summary>
        /// Reached from device events through UpdateGUI, and performs the same per-channel refresh
        /// as the force-update variant.
        /// </summary>
        private void StoreValueToDialog_Offset()
        {
            IMultipleChannelSignalOffsetDevice multiChannelDevice = _device as IMultipleChannelSignalOffsetDevice;
            if (multiChannelDevice != null)
            {
                foreach (OSAChannel channel in _device.OSAChannels)
                {
                    SetOffsetValues(channel);
                    EnableOffsetTrackBar(channel);
                }
            }
        }

        /// <summary>
        /// A slider is enabled only when the channel has more than one available gain level, a
        /// manual gain is selected (index 0 is Automatic) and the slider value is not 1472; the
        /// readout label follows the same state. Channels whose gain is not ChannelGainOSAGeneric
        /// return false and keep their previous state.
        /// </summary>
        private Boolean EnableOffsetTrackBar ( OSAChannel channel )
        {
            try
            {
                ChannelGainOSAGeneric cgo = channel.Gain as ChannelGainOSAGeneric ;
                if ( cgo != null )
                {
                    Int32 i = channel.ChannelIndex ;
                    Boolean enable = cgo.LoadAvailableGainLevels().Count > 1 && 
                        cb_gains[i].SelectedIndex != 0 && tb_offsets[i].Value != 1472 ;
                    tb_offsets[i].Enabled = enable;
                    lbl_curOffsets[i].Enabled = enable;
                    return enable ;
                }
            }
            catch
            {
                throw new Exception() ;
            }

            return false ;
        }

        private Boolean IsChannelInAutoGain( OSAChannel channel )
        {
            ChannelGainOSAGeneric cg = channel.Gain as ChannelGainOSAGeneric ;
            IReadOnlyList<Double> availableGainLevels = cg.LoadAvailableGainLevels( );
            return ( cg.Automatic && availableGainLevels.Count > 1 );
        }

        private Boolean IsChannelLevelInAutoGain(Int32 channelIndex)
        {
            Boolean result = false;
            if (_device is IMultipleChannelSignalOffsetDevice && _device.OSAChannels.Length > channelIndex)
            {
                result = IsChannelInAutoGain(_device.OSAChannels[channelIndex]);
            }
            return result;
        }

        /// <summary>
        /// Mirrors the device's current offset for the channel to the slider and its label. Setting
        /// Value fires TrackBar_ValueChanged, and the explicit label write covers an unchanged
        /// value, which fires no event.
        /// </summary>
        private void SetOffsetValues( OSAChannel channel )
        {
            IMultipleChannelSignalOffsetDevice multiChannelDevice = _device as IMultipleChannelSignalOffsetDevice;
            Int32 offset = multiChannelDevice.SignalOffsetChannels[channel.ChannelIndex].SignalOffset.CurrentSignalOffset ;
            tb_offsets[channel.ChannelIndex].Value = offset ;
            lbl_curOffsets[channel.ChannelIndex].Text = offset.ToString();
        }

        /// <summary>
        /// Item 0 is the string Automatic, followed by one integer item per allowed level, 0..n-1,
        /// so combo index k stands for allowed index k-1. For example, three allowed levels give
        /// the items Automatic, 0, 1, 2.
        /// </summary>
        private void PopulateGainSelector(Int32 channelIndex, IReadOnlyList<Double> allowedGainLevels)
        {
            cb_gains[channelIndex].Items.Clear();
            cb_gains[channelIndex].Items.Add("Automatic");

            for (Int32 i = 0; i < allowedGainLevels.Count; i++)
            {
                cb_gains[channelIndex].Items.Add(i);
            }
        }

        /// <summary>
        /// The Double argument is truncated to an integer for display; callers pass the
        /// allowed-level index, not a gain value.
        /// </summary>
        private void UpdateGainLevelLabel(Int32 channelIndex, Double currentGainLevel)
        {
            lbl_curGains[channelIndex].Text = Resources.TXT_CurrentGainLevelIs + ((Int32)currentGainLevel).ToString();
        }

        /// <summary>
        /// Leaves only Automatic, selected, hides the gain and offset readouts and disables the
        /// slider. Only SetChannelControlsVisibility makes those readouts visible again.
        /// </summary>
        private void UpdateGainSelector_InvalidGainSettings(Int32 channelIndex)
        {
            cb_gains[channelIndex].Items.Clear();
            cb_gains[channelIndex].Items.Add("Automatic");
            cb_gains[channelIndex].SelectedIndex = 0;
            lbl_curGains[channelIndex].Visible = false;

            tb_offsets[channelIndex].Enabled = false;
            lbl_curOffsets[channelIndex].Visible = false;
        }

        private void PopulateOscilloscopeTriggerTypeSelector()
        {
            cb_oscilAndInterfTriggerType.Items.Clear();
            OSADeviceBase oSADeviceBase = _device as OSADeviceBase;
            foreach (String triggerTypeName in oSADeviceBase.GetOscilloscopeTriggerTypes())
            {
                cb_oscilAndInterfTriggerType.Items.Add(triggerTypeName);
            }
        }

        /// <summary>
        /// Fills the edge list from the device's names; the device must be an OSADeviceBase for the
        /// cast to produce a usable object.
        /// </summary>
        private void PopulateOscilloscopeTriggerEdgeSelector()
        {
            cb_oscilloscopeTriggerEdge.Items.Clear();
            OSADeviceBase oSADeviceBase = _device as OSADeviceBase;
            foreach (String triggerEdgeType in oSADeviceBase.GetOscilloscopeTriggerEdges())
            {
                cb_oscilloscopeTriggerEdge.Items.Add(triggerEdgeType);
            }
        }

        /// <summary>
        /// When the handle exists and the caller is on another thread, the method is queued with
        /// BeginInvoke and runs later, and any exception from BeginInvoke itself is swallowed.
        /// Otherwise it runs synchronously, including off the UI thread before the handle exists.
        /// </summary>
        private void UpdateGUI(Action methodToCall) 
        {
            if ( IsHandleCreated && ! ThreadUtils.IsUiThread )
            {
                try
                {
                    BeginInvoke(methodToCall);
                }
                catch ( Exception )
                {
                }
            }
            else
            {
                methodToCall.Invoke();
            }
        }

        /// <summary>
        /// Attaches the shared gain tooltip to all six gain selectors and the shared offset tooltip
        /// to all six sliders.
        /// </summary>
        private void SettingsPanel_Acquisition_Load(object sender, EventArgs e)
        {
            this.toolTipCtrl.SetToolTip(this.nud_acqInterval, Resources.OSA200_Configuration_AcquisitionIntervalTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_detTemperature, Resources.OSA200_Configuration_DetectorTemperatureTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_sensitivity, Resources.OSA200_Configuration_SensitivityTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_resolution, Resources.OSA200_Configuration_ResolutionTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_gainRef, Resources.OSA200_Configuration_GainTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_gainBBRef, Resources.OSA200_Configuration_GainTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_gainDut1, Resources.OSA200_Configuration_GainTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_gainDut2, Resources.OSA200_Configuration_GainTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_gainDut3, Resources.OSA200_Configuration_GainTooltip);
            this.toolTipCtrl.SetToolTip(this.cb_gainDut4, Resources.OSA200_Configuration_GainTooltip);
            this.toolTipCtrl.SetToolTip(this.tb_offsetRef, Resources.OSA200_Configuration_OffsetTooltip);
            this.toolTipCtrl.SetToolTip(this.tb_offsetBBRef, Resources.OSA200_Configuration_OffsetTooltip);
            this.toolTipCtrl.SetToolTip(this.tb_offsetDut1, Resources.OSA200_Configuration_OffsetTooltip);
            this.toolTipCtrl.SetToolTip(this.tb_offsetDut2, Resources.OSA200_Configuration_OffsetTooltip);
            this.toolTipCtrl.SetToolTip(this.tb_offsetDut3, Resources.OSA200_Configuration_OffsetTooltip);
            this.toolTipCtrl.SetToolTip(this.tb_offsetDut4, Resources.OSA200_Configuration_OffsetTooltip);
        }

        private void ApplyAcquisitionInterval()
        {
            Int32 newInterval = (Int32)(this.nud_acqInterval.Value) ;
            lbl_warningSlowUpdate.Visible = (newInterval >= 10000);
            // The device is written only when the interval differs from its current value; the
            // warning label is updated either way.
            if (newInterval != _device.AcquisitionInterval)
            {
                _device.AcquisitionInterval = newInterval;
            }
        }

        /// <summary>
        /// Matches by value with a 0.1 tolerance rather than by index, because the two lists are
        /// indexed differently. It returns -1 when nothing matches, which StoreValueToDialog_Gain
        /// shows as Automatic.
        /// </summary>
        private Int32 ConvertGainLevelIndexToAllowedGainLevelIndex(Int32 gainIndex, IReadOnlyList<Double> allowedGainLevels, IReadOnlyList<Double> availableGainLevels)
        {
            Double gainValue = availableGainLevels[gainIndex];
            for (Int32 i = 0, n = allowedGainLevels.Count; i < n; ++i)
            {
                // should never fail this comparison, since allowedGainVals is a subset of availableGainVals
                if (Math.Abs(allowedGainLevels[i] - gainValue) < 0.1) return i;
            }
            return -1;
        }

        /// <summary>
        /// Inverse of the previous mapping, but with no match it returns 0, the first available
        /// level, rather than -1. Example: allowed {2, 10} and available {1, 2, 5, 10}, so allowed
        /// index 1 gives value 10 and gain index 3.
        /// </summary>
        private Int32 ConvertAllowedGainLevelIndexToGainLevelIndex(Int32 allowedGainIndex, IReadOnlyList<Double> allowedGainLevels, IReadOnlyList<Double> availableGainLevels )
        {
            Double gainValue = allowedGainLevels[allowedGainIndex];
            for (Int32 i = 0, n = availableGainLevels.Count; i < n; ++i)
            {
                // should never fail this comparison, since allowedGainVals is a subset of availableGainVals
                if (Math.Abs(availableGainLevels[i] - gainValue) < 0.1) return i;
            }
            return 0;
        }

        private void ApplyGain()
        {
            foreach (OSAChannel channel in _device.OSAChannels)
            {
                ChannelGainOSA30X cgo = channel.Gain as ChannelGainOSA30X;
                IReadOnlyList<Double> allowedGainLevels = cgo.LoadAllowedGainLevels();
                IReadOnlyList<Double> availableGainLevels = cgo.LoadAvailableGainLevels();

                try
                {
                    // A combo index above 0 means a manual gain: Automatic is cleared before
                    // CurrentGain is set, and index k-1 is converted from an allowed index to an
                    // available index. Index 0 or -1 switches the channel to Automatic.
                    if (cb_gains[channel.ChannelIndex].SelectedIndex > 0)
                    {
                        cgo.Automatic = false;
                        cgo.CurrentGain = ConvertAllowedGainLevelIndexToGainLevelIndex(cb_gains[channel.ChannelIndex].SelectedIndex - 1, allowedGainLevels, availableGainLevels);
                    }
                    else
                    {
                        cgo.Automatic = true;
                    }
                }
                catch(ArgumentException ex)
                {
                    // An ArgumentException from either setter is shown to the user, and the loop
                    // continues with the next channel.
                    MessageBox.Show(Resources.OSA200_ERROR_FailedToChangeGain + Resources.MSG_ErrorMessageWas + ex.Message, Resources.OSA200_ERROR_FailedToChangeGain, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void ApplyOffset()
        {
            IMultipleChannelSignalOffsetDevice multiChannelDevice = _device as IMultipleChannelSignalOffsetDevice;
            if (multiChannelDevice != null)
            {
                try
                {
                    foreach (OSAChannel channel in _device.OSAChannels)
                    {
                        // Every channel's slider value is written whether it changed or not. The
                        // first ArgumentException stops the loop for the remaining channels and
                        // shows the message plus the first four slider values.
                        Int32 offset = tb_offsets[channel.ChannelIndex].Value;
                        multiChannelDevice.SignalOffsetChannels[channel.ChannelIndex].SignalOffset.CurrentSignalOffset = offset;
                    }
                }
                catch (ArgumentException ex)
                {
                    MessageBox.Show("Offset problems: " + ex.Message);
                    MessageBox.Show("Values: [" + tb_offsets[0].Value + ", " + tb_offsets[1].Value + ", " + tb_offsets[2].Value + ", " + tb_offsets[3].Value + "]");
                }
            }
        }

        private void ApplyResolutionMode()
        {
            SingleDeviceMode selectedMode = (SingleDeviceMode)cb_resolution.SelectedItem;
            // Skips the write when the selected mode already matches the device. A
            // DeviceFailureException is reported in a message box, while any other exception goes
            // only to the trace log.
            if (selectedMode.value == _device.ResolutionMode.CurrentValue())
                return;

            try
            {
                OSA30XSmallSetupPanelViewModel.SetAsyncResolutionModeWithCheckForAllowedModes(_device, selectedMode);
            }
            catch (DeviceFailureException ex)
            {
                MessageBox.Show(this, ex.Message, Resources.MSG_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to set the resolution mode of the OSA to " + selectedMode.value);
            }
        }

        /// <summary>
        /// Returns early when the combo, the device or its sensitivity mode is missing, then
        /// follows the same skip-and-report pattern as the resolution mode.
        /// </summary>
        private void ApplySensitivityMode()
        {
            if (cb_sensitivity == null)
                return;

            SingleDeviceMode selectedMode = (SingleDeviceMode)cb_sensitivity.SelectedItem;

            if (_device == null || _device.SensitivityMode == null) return;

            if (selectedMode.value == _device.SensitivityMode.CurrentValue())
                return;

            try
            {
                OSA30XSmallSetupPanelViewModel.SetAsyncSensitivityModeWithCheckForAllowedModes(_device, selectedMode);
            }
            catch (DeviceFailureException ex)
            {
                MessageBox.Show(this, ex.Message, Resources.MSG_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to set the sensitivity mode of the OSA to " + selectedMode.value);
            }
        }

        private void ApplyDetectorTemperature()
        {
            // Does nothing while the detector temperature mode is disabled, matching the hidden
            // combo. Otherwise the combo index, 0 for the designer's "Low" item and 1 for "High",
            // is sent as the mode value.
            if (!_device.DetectorTemperatureMode.Enabled)
                return;

            Int32 newDetectorTemperature = cb_detTemperature.SelectedIndex;
            if (newDetectorTemperature == _device.DetectorTemperatureMode.CurrentValue())
                return;

            try
            {
                _device.DetectorTemperatureMode.SetAsync(newDetectorTemperature);
            }
            catch (DeviceFailureException ex)
            {
                MessageBox.Show(this, ex.Message, Resources.MSG_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to set the detector temperature mode of the OSA to " + newDetectorTemperature);
            }
        }

        private void ApplyTriggerType()
        {
            // The combo index is sent as the trigger type value, which lines up because
            // StoreValuesToDialog_TriggerType lists the names in device order.
            Int32 newTriggerMode = cb_oscilAndInterfTriggerType.SelectedIndex;
            if (newTriggerMode == _device.OscilloscopeTriggerType.CurrentValue())
                return;

            try
            {
                _device.OscilloscopeTriggerType.SetAsync(newTriggerMode);
            }
            catch (DeviceFailureException ex)
            {
                MessageBox.Show(this, ex.Message, Resources.MSG_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to set the trigger type of the OSA to " + newTriggerMode);
            }
        }

        private void ApplyOscilloscopeTriggerEdge()
        {
            // The visibility guard is repeated here, so this method also skips when it is called
            // on its own while the oscilloscope controls are hidden.
            foreach (Control oscilScopeControl in oscilloscopeControls)
            {
                if (!oscilScopeControl.Visible)
                {
                    return;
                }
            }

            // With no selection, SelectedIndex is -1 and Convert.ToUInt16 throws
            // OverflowException. The value goes directly into the interface's acquisition settings
            // instead of through SetAsync, so no DeviceFailureException handling applies here.
            UInt16 newTriggerEdge = Convert.ToUInt16(cb_oscilloscopeTriggerEdge.SelectedIndex);
            if (newTriggerEdge == _device.GetDeviceInterface().AcquisitionSettings.OscilloscopeTriggerEdge)
                return;

            _device.GetDeviceInterface().AcquisitionSettings.OscilloscopeTriggerEdge = newTriggerEdge;
        }

        /// <summary>
        /// Uses the same visibility guard and skip-if-unchanged pattern, and writes the combo index
        /// as the mode value.
        /// </summary>
        private void ApplyOscilloscopeAcquisitionTime()
        {
            foreach (Control oscilScopeControl in oscilloscopeControls)
            {
                if (!oscilScopeControl.Visible)
                {
                    return;
                }
            }

            Int32 newAcquisitionTime = cb_oscilloscopeAcquisitionTime.SelectedIndex;
            if (newAcquisitionTime == _device.OscilloscopeAcquisitionTime.CurrentValue())
                return;

            try
            {
                _device.OscilloscopeAcquisitionTime.SetAsync(newAcquisitionTime);
            }
            catch (DeviceFailureException ex)
            {
                MessageBox.Show(this, ex.Message, Resources.MSG_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to set the oscilloscope acquisition time of the OSA to " + newAcquisitionTime);
            }
        }

        /// <summary>
        /// Same pattern as the acquisition time, applied to the sample rate.
        /// </summary>
        private void ApplyOscilloscopeSampleRate()
        {
            foreach (Control oscilScopeControl in oscilloscopeControls)
            {
                if (!oscilScopeControl.Visible)
                {
                    return;
                }
            }

            Int32 newAcquisitionTime = cb_oscilloscopeSampleRate.SelectedIndex;
            if (newAcquisitionTime == _device.OscilloscopeSampleRate.CurrentValue())
                return;

            try
            {
                _device.OscilloscopeSampleRate.SetAsync(newAcquisitionTime);
            }
            catch (DeviceFailureException ex)
            {
                MessageBox.Show(this, ex.Message, Resources.MSG_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to set the oscilloscope sample rate of the OSA to " + newAcquisitionTime);
            }
        }

        /// <summary>
        /// Oscilloscope mode disables every gain selector and shows every control in the
        /// oscilloscope group. Controls.Find matches control names exactly and searches child
        /// controls too, so only controls named exactly by the acquisition keys are affected.
        /// </summary>
        private void UpdateVisibilityOscilloscopeSettings(Boolean oscEnabled)
        {
            foreach (ComboBox gainComboBox in cb_gains)
            {
                gainComboBox.Enabled = !oscEnabled;
            }

            foreach (ComboBox control in this.Controls.Find(acquisitionComboBoxes, true))
            {
                control.Enabled = !oscEnabled;
            }

            foreach (NumericUpDown control in this.Controls.Find(acquisitionNumericUpDowns, true))
            {
                control.Enabled = !oscEnabled;
            }

            foreach (Control control in oscilloscopeControls)
            {
                control.Visible = oscEnabled;
            }
        }

        /// <summary>
        /// Allocates the six-slot arrays, then sorts each control by name fragment and type into
        /// the array slot given by its Tag, which the designer sets as either a string or an int.
        /// The gain and slider events are wired here, once per control. A Tag outside 0–5 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void GroupRelatedControls()
        {
            List<Control> oscControls = new List<Control>();
            List<Control> spectrometerControls = new List<Control>();
            lbl_gains = new Label[6];
            cb_gains = new ComboBox[6];
            lbl_curGains = new Label[6];

            lbl_offsets = new Label[6];
            tb_offsets = new TrackBar[6];
            lbl_curOffsets = new Label[6];

            // Only the table layout's direct children are examined, so a control placed in a
            // nested container is not grouped.
            foreach (Control control in this.tableLayoutPanel_Components.Controls)
            {
                if (IsThis(control.Name, new String[] { gainLabels }) &&
                    control is Label)
                {
                    lbl_gains[Int16.Parse(control.Tag.ToString() ?? "")] = control as Label ;
                }
                else if (IsThis(control.Name, new String[] { gainComboBoxes }) &&
                    control is ComboBox)
                {
                    (control as ComboBox).SelectedIndexChanged += GainComboBox_ValueChanged;
                    cb_gains[Int16.Parse(control.Tag.ToString() ?? "")] =
                        control as ComboBox;
                }
                else if (IsThis(control.Name, new String[] { curGainLabels }))
                {
                    // Unlike the other branches, this one does not check the control type; a
                    // control that is not a Label leaves null in its slot.
                    lbl_curGains[Int16.Parse(control.Tag.ToString() ?? "")] =
                        control as Label;
                }
                else if (IsThis(control.Name, new String[] { offsetLabels }) &&
                    control is Label)
                {
                    lbl_offsets[Int16.Parse(control.Tag.ToString() ?? "")] = control as Label;
                }
                else if (IsThis(control.Name, new String[] { offsetTrackBars }) &&
                    control is TrackBar)
                {
                    (control as TrackBar).ValueChanged += TrackBar_ValueChanged;
                    tb_offsets[Int16.Parse(control.Tag.ToString() ?? "")] =
                        control as TrackBar;
                }
                else if (IsThis(control.Name, new String[] { curOffsetLabels }) &&
                    control is Label)
                {
                    lbl_curOffsets[Int16.Parse(control.Tag.ToString() ?? "")] = control as Label;
                }

                // Group membership is tested independently of the branches above, so a control can
                // sit both in a channel array and in a group.
                if (IsThisOscilloscopeControl(control))
                {
                    oscControls.Add(control);
                }

                if (IsThisSpectrometerControl(control))
                {
                    spectrometerControls.Add(control);
                }
            }

            this.oscilloscopeControls = oscControls.ToArray();
            this.spectrometerControls = spectrometerControls.ToArray();
        }

        /// <summary>
        /// Re-evaluates the channel's slider whenever the gain selection changes, including when
        /// code sets SelectedIndex, so the slider follows manual versus Automatic gain immediately.
        /// </summary>
        private void GainComboBox_ValueChanged(Object sender, EventArgs e)
        {
            ComboBox gainCB = sender as ComboBox;
            EnableOffsetTrackBar(_device.OSAChannels[Int16.Parse(gainCB.Tag.ToString() ?? "")]);
        }

        /// <summary>
        /// Keeps the numeric readout beside each slider in step with the slider's value.
        /// </summary>
        private void TrackBar_ValueChanged(Object sender, EventArgs e)
        {
            TrackBar offSetTrackBar = sender as TrackBar;
            lbl_curOffsets[Int16.Parse(offSetTrackBar.Tag.ToString() ?? "")].Text = offSetTrackBar.Value.ToString();
        }

        /// <summary>
        /// Returns true only when name contains every fragment in IDs. It checks the last fragment,
        /// then recurses on the array shortened by one. Example: IsThis("cb_gainDut1", {"cb_gain"})
        /// is true, while {"cb_gain", "x"} stops at "x" and returns false. Matching is by
        /// case-sensitive substring.
        /// </summary>
        private Boolean IsThis(string name, string[] IDs)
        {
            string id = IDs[IDs.Length - 1];
            bool result = name.Contains(id);
            if (IDs.Length > 1 & result)
            {
                Array.Resize(ref IDs, IDs.Length - 1);
                result = IsThis(name, IDs);
            }
            return result;
        }

        /// <summary>
        /// Matches oscilloscope combo boxes and labels by name and type; the trigger type controls
        /// are named with "_oscilAndInterf" and so fall outside this group.
        /// </summary>
        private Boolean IsThisOscilloscopeControl(Control control)
        {
            return IsThis(control.Name, new String[] { oscilloscopeComboBoxes }) && control is ComboBox ||
                IsThis(control.Name, new String[] { oscilloscopeLabels }) && control is Label;
        }

        /// <summary>
        /// A control belongs to the spectrometer group if its name contains any one of these
        /// fragments.
        /// </summary>
        private Boolean IsThisSpectrometerControl(Control control)
        {
            String[] controlNameElements = new String[] { gainLabels, gainComboBoxes,
                curGainLabels, offsetLabels, offsetTrackBars, curOffsetLabels,
                acquisitionLabels, acquisitionComboBoxes, acquisitionNumericUpDowns,
                oscilloscopeAndInterferogram };

            foreach (String nameIdentifier in controlNameElements)
            {
                if (IsThis(control.Name, new String[] { nameIdentifier }))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Detaches ModeChanged from the device and drops the device reference before the base
        /// class disposes the control.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (this.components != null)) this.components.Dispose();

            if (_device != null)
            {
                foreach (IGainSwitchableChannel gasc in _device.GainSwitchableChannels)
                {
                    OSAChannel channel = (OSAChannel)gasc;
                }

                _device.ModeChanged -= this.OnModeChange;
                _device = null;
            }

            base.Dispose(disposing);
        }
        #endregion // Methods

        #region // Designer Generated Code ~~ (auto generated)

        #region // Component Designer Variables ~~ (auto generated)

        private System.Windows.Forms.Label lbl_acqInterval;
        private System.Windows.Forms.Label lbl_gainRef;
        private System.Windows.Forms.Label lbl_resolution;
        private System.Windows.Forms.Label lbl_sensitivity;
        private System.Windows.Forms.ComboBox cb_gainRef;
        private System.Windows.Forms.ComboBox cb_resolution;

        private ComboBox cb_detTemperature;
        private Label lbl_detectorTemperature;
        private ComboBox cb_sensitivity;
        private System.Windows.Forms.ToolTip toolTipCtrl;
        private System.Windows.Forms.ToolTip balloon_inputError;
        private NumericUpDown nud_acqInterval;
		
		/// <summary>
		/// This container's direct children are the controls that GroupRelatedControls scans.
		/// </summary>
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_Components;
        private Label lbl_warningSlowUpdate;
        private Label lbl_curGainLevelRef;

        private Label lbl_oscilloscopeAcquisitionTime;
        private ComboBox cb_oscilloscopeAcquisitionTime;
        private Label lbl_oscilloscopeSampleRate;
        private ComboBox cb_oscilloscopeSampleRate;
        private Label lbl_oscilAndInterfTriggerType;
        private ComboBox cb_oscilAndInterfTriggerType;

        private Label lbl_oscilloscopeTriggerEdge;
        private ComboBox cb_oscilloscopeTriggerEdge;

        private Label lbl_gainBBRef;
        private ComboBox cb_gainBBRef;
        private Label lbl_curGainLevelBBRef;
        private Label lbl_gainDut1;
        private Label lbl_gainDut2;
        private Label lbl_gainDut3;
        private Label lbl_gainDut4;
        private ComboBox cb_gainDut1;
        private ComboBox cb_gainDut2;
        private ComboBox cb_gainDut3;
        private ComboBox cb_gainDut4;
        private Label lbl_curGainLevelDut1;
        private Label lbl_curGainLevelDut2;
        private Label lbl_curGainLevelDut3;
        private Label lbl_curGainLevelDut4;


        private Label lbl_curOffsetRef;
        private Label lbl_curOffsetBBRef;
        private Label lbl_curOffsetDut1;
        private Label lbl_curOffsetDut2;
        private Label lbl_curOffsetDut3;
        private Label lbl_curOffsetDut4;
        private TrackBar tb_offsetRef;
        private TrackBar tb_offsetBBRef;
        private TrackBar tb_offsetDut1;
        private TrackBar tb_offsetDut2;
        private TrackBar tb_offsetDut3;
        private TrackBar tb_offsetDut4;

        private Label lbl_offsetRef;
        private Label lbl_offsetDut1;
        private Label lbl_offsetBBRef;
        private Label lbl_offsetDut2;
        private Label lbl_offsetDut3;
        private Label lbl_offsetDut4;

        /// <summary>
        /// These name fragments drive GroupRelatedControls and its helpers. Renaming a control so
        /// its name no longer contains its fragment removes it from its array or group.
        /// </summary>
        const String gainLabels = "lbl_gain";
        const String gainComboBoxes = "cb_gain";
        const String curGainLabels = "lbl_curGainLevel";

        const String offsetLabels = "lbl_offset";
        const String offsetTrackBars = "tb_offset";
        const String curOffsetLabels = "lbl_curOffset";

        const String acquisitionLabels = "lbl_acq";
        const String acquisitionComboBoxes = "cb_acq";
        const String acquisitionNumericUpDowns = "nud_acq";
        const String oscilloscopeComboBoxes = "cb_oscilloscope";
        const String oscilloscopeLabels = "lbl_oscilloscope";
        const String oscilloscopeAndInterferogram = "_oscilAndInterf";
        #endregion

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region // Windows Form Designer generated code ~~ (auto generated)

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbl_acqInterval = new System.Windows.Forms.Label();
            this.lbl_gainRef = new System.Windows.Forms.Label();
            this.lbl_resolution = new System.Windows.Forms.Label();
            this.lbl_sensitivity = new System.Windows.Forms.Label();
            this.cb_gainRef = new System.Windows.Forms.ComboBox();
            this.cb_resolution = new System.Windows.Forms.ComboBox();
            this.cb_sensitivity = new System.Windows.Forms.ComboBox();
            this.toolTipCtrl = new System.Windows.Forms.ToolTip(this.components);
            this.balloon_inputError = new System.Windows.Forms.ToolTip(this.components);
            this.nud_acqInterval = new System.Windows.Forms.NumericUpDown();
            this.cb_detTemperature = new System.Windows.Forms.ComboBox();
            this.lbl_detectorTemperature = new System.Windows.Forms.Label();
            this.lbl_curGainLevelRef = new System.Windows.Forms.Label();
            this.lbl_warningSlowUpdate = new System.Windows.Forms.Label();
            this.tableLayoutPanel_Components = new System.Windows.Forms.TableLayoutPanel();
            this.lbl_offsetDut1 = new System.Windows.Forms.Label();
            this.lbl_gainBBRef = new System.Windows.Forms.Label();
            this.cb_gainBBRef = new System.Windows.Forms.ComboBox();
            this.lbl_gainDut1 = new System.Windows.Forms.Label();
            this.lbl_gainDut2 = new System.Windows.Forms.Label();
            this.lbl_gainDut3 = new System.Windows.Forms.Label();
            this.lbl_gainDut4 = new System.Windows.Forms.Label();
            this.cb_gainDut1 = new System.Windows.Forms.ComboBox();
            this.cb_gainDut2 = new System.Windows.Forms.ComboBox();
            this.cb_gainDut3 = new System.Windows.Forms.ComboBox();
            this.cb_gainDut4 = new System.Windows.Forms.ComboBox();
            this.lbl_curGainLevelDut1 = new System.Windows.Forms.Label();
            this.lbl_curGainLevelDut2 = new System.Windows.Forms.Label();
            this.lbl_curGainLevelDut3 = new System.Windows.Forms.Label();
            this.lbl_curGainLevelDut4 = new System.Windows.Forms.Label();
            this.lbl_oscilloscopeAcquisitionTime = new System.Windows.Forms.Label();
            this.cb_oscilloscopeAcquisitionTime = new System.Windows.Forms.ComboBox();
            this.lbl_oscilloscopeSampleRate = new System.Windows.Forms.Label();
            this.cb_oscilloscopeSampleRate = new System.Windows.Forms.ComboBox();
            this.lbl_oscilAndInterfTriggerType = new System.Windows.Forms.Label();
            this.cb_oscilAndInterfTriggerType = new System.Windows.Forms.ComboBox();
            this.tb_offsetRef = new System.Windows.Forms.TrackBar();
            this.tb_offsetBBRef = new System.Windows.Forms.TrackBar();
            this.tb_offsetDut4 = new System.Windows.Forms.TrackBar();
            this.tb_offsetDut2 = new System.Windows.Forms.TrackBar();
            this.lbl_curGainLevelBBRef = new System.Windows.Forms.Label();
            this.lbl_curOffsetBBRef = new System.Windows.Forms.Label();
            this.lbl_offsetRef = new System.Windows.Forms.Label();
            this.lbl_offsetBBRef = new System.Windows.Forms.Label();
            this.lbl_oscilloscopeTriggerEdge = new System.Windows.Forms.Label();
            this.lbl_curOffsetDut1 = new System.Windows.Forms.Label();
            this.tb_offsetDut1 = new System.Windows.Forms.TrackBar();
            this.lbl_curOffsetRef = new System.Windows.Forms.Label();
            this.cb_oscilloscopeTriggerEdge = new System.Windows.Forms.ComboBox();
            this.lbl_curOffsetDut2 = new System.Windows.Forms.Label();
            this.lbl_offsetDut2 = new System.Windows.Forms.Label();
            this.lbl_offsetDut3 = new System.Windows.Forms.Label();
            this.lbl_curOffsetDut3 = new System.Windows.Forms.Label();
            this.tb_offsetDut3 = new System.Windows.Forms.TrackBar();
            this.lbl_curOffsetDut4 = new System.Windows.Forms.Label();
            this.lbl_offsetDut4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nud_acqInterval)).BeginInit();
            this.tableLayoutPanel_Components.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetRef)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetBBRef)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetDut4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetDut2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetDut1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetDut3)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_acqInterval
            // 
            this.lbl_acqInterval.AutoSize = true;
            this.lbl_acqInterval.Location = new System.Drawing.Point(40, 35);
            this.lbl_acqInterval.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_acqInterval.Name = "lbl_acqInterval";
            this.lbl_acqInterval.Size = new System.Drawing.Size(118, 13);
            this.lbl_acqInterval.TabIndex = 2;
            this.lbl_acqInterval.Text = "Acquisition Interval [ms]";
            // 
            // lbl_gainRef
            // 
            this.lbl_gainRef.AutoSize = true;
            this.lbl_gainRef.Location = new System.Drawing.Point(40, 142);
            this.lbl_gainRef.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_gainRef.Name = "lbl_gainRef";
            this.lbl_gainRef.Size = new System.Drawing.Size(103, 13);
            this.lbl_gainRef.TabIndex = 3;
            this.lbl_gainRef.Tag = "0";
            this.lbl_gainRef.Text = "Detector Gain (REF)";
            this.lbl_gainRef.Visible = false;
            // 
            // lbl_resolution
            // 
            this.lbl_resolution.AutoSize = true;
            this.lbl_resolution.Location = new System.Drawing.Point(40, 88);
            this.lbl_resolution.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_resolution.Name = "lbl_resolution";
            this.lbl_resolution.Size = new System.Drawing.Size(57, 13);
            this.lbl_resolution.TabIndex = 4;
            this.lbl_resolution.Text = "Resolution";
            // 
            // lbl_sensitivity
            // 
            this.lbl_sensitivity.AutoSize = true;
            this.lbl_sensitivity.Location = new System.Drawing.Point(40, 115);
            this.lbl_sensitivity.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_sensitivity.Name = "lbl_sensitivity";
            this.lbl_sensitivity.Size = new System.Drawing.Size(54, 13);
            this.lbl_sensitivity.TabIndex = 5;
            this.lbl_sensitivity.Text = "Sensitivity";
            // 
            // cb_gainRef
            // 
            this.cb_gainRef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_gainRef.FormattingEnabled = true;
            this.cb_gainRef.Location = new System.Drawing.Point(262, 140);
            this.cb_gainRef.Name = "cb_gainRef";
            this.cb_gainRef.Size = new System.Drawing.Size(147, 21);
            this.cb_gainRef.TabIndex = 6;
            this.cb_gainRef.Tag = "0";
            this.cb_gainRef.Visible = false;
            // 
            // cb_resolution
            // 
            this.cb_resolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_resolution.FormattingEnabled = true;
            this.cb_resolution.Location = new System.Drawing.Point(262, 86);
            this.cb_resolution.Name = "cb_resolution";
            this.cb_resolution.Size = new System.Drawing.Size(147, 21);
            this.cb_resolution.TabIndex = 3;
            // 
            // cb_sensitivity
            // 
            this.cb_sensitivity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_sensitivity.FormattingEnabled = true;
            this.cb_sensitivity.Location = new System.Drawing.Point(262, 113);
            this.cb_sensitivity.Name = "cb_sensitivity";
            this.cb_sensitivity.Size = new System.Drawing.Size(147, 21);
            this.cb_sensitivity.TabIndex = 4;
            // 
            // nud_acqInterval
            // 
            this.nud_acqInterval.Location = new System.Drawing.Point(262, 33);
            this.nud_acqInterval.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_acqInterval.Name = "nud_acqInterval";
            this.nud_acqInterval.Size = new System.Drawing.Size(147, 20);
            this.nud_acqInterval.TabIndex = 1;
            // 
            // cb_detTemperature
            // 
            this.cb_detTemperature.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_detTemperature.FormattingEnabled = true;
            this.cb_detTemperature.Items.AddRange(new object[] {
            "Low",
            "High"});
            this.cb_detTemperature.Location = new System.Drawing.Point(262, 59);
            this.cb_detTemperature.Name = "cb_detTemperature";
            this.cb_detTemperature.Size = new System.Drawing.Size(147, 21);
            this.cb_detTemperature.TabIndex = 2;
            // 
            // lbl_detectorTemperature
            // 
            this.lbl_detectorTemperature.AutoSize = true;
            this.lbl_detectorTemperature.Location = new System.Drawing.Point(40, 61);
            this.lbl_detectorTemperature.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_detectorTemperature.Name = "lbl_detectorTemperature";
            this.lbl_detectorTemperature.Size = new System.Drawing.Size(111, 13);
            this.lbl_detectorTemperature.TabIndex = 12;
            this.lbl_detectorTemperature.Text = "Detector Temperature";
            // 
            // lbl_curGainLevelRef
            // 
            this.lbl_curGainLevelRef.AutoSize = true;
            this.lbl_curGainLevelRef.Location = new System.Drawing.Point(417, 142);
            this.lbl_curGainLevelRef.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curGainLevelRef.Name = "lbl_curGainLevelRef";
            this.lbl_curGainLevelRef.Size = new System.Drawing.Size(102, 13);
            this.lbl_curGainLevelRef.TabIndex = 11;
            this.lbl_curGainLevelRef.Tag = "0";
            this.lbl_curGainLevelRef.Text = "Current gain level is ";
            this.lbl_curGainLevelRef.Visible = false;
            // 
            // lbl_warningSlowUpdate
            // 
            this.lbl_warningSlowUpdate.AutoSize = true;
            this.lbl_warningSlowUpdate.ForeColor = System.Drawing.Color.Red;
            this.lbl_warningSlowUpdate.Location = new System.Drawing.Point(417, 35);
            this.lbl_warningSlowUpdate.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_warningSlowUpdate.Name = "lbl_warningSlowUpdate";
            this.lbl_warningSlowUpdate.Size = new System.Drawing.Size(175, 13);
            this.lbl_warningSlowUpdate.TabIndex = 10;
            this.lbl_warningSlowUpdate.Text = "Notice: Very slow update frequency";
            // 
            // tableLayoutPanel_Components
            // 
            this.tableLayoutPanel_Components.AutoScroll = true;
            this.tableLayoutPanel_Components.AutoSize = true;
            this.tableLayoutPanel_Components.ColumnCount = 4;
            this.tableLayoutPanel_Components.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel_Components.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 224F));
            this.tableLayoutPanel_Components.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 153F));
            this.tableLayoutPanel_Components.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 216F));
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_offsetDut1, 1, 10);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_warningSlowUpdate, 3, 1);
            this.tableLayoutPanel_Components.Controls.Add(this.nud_acqInterval, 2, 1);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_resolution, 2, 3);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_sensitivity, 2, 4);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_acqInterval, 1, 1);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_resolution, 1, 3);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_sensitivity, 1, 4);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_detTemperature, 2, 2);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_gainRef, 2, 5);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_detectorTemperature, 1, 2);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_gainRef, 1, 5);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curGainLevelRef, 3, 5);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_gainBBRef, 1, 7);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_gainBBRef, 2, 7);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_gainDut1, 1, 9);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_gainDut2, 1, 11);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_gainDut3, 1, 13);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_gainDut4, 1, 15);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_gainDut1, 2, 9);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_gainDut2, 2, 11);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_gainDut3, 2, 13);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_gainDut4, 2, 15);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curGainLevelDut1, 3, 9);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curGainLevelDut2, 3, 11);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curGainLevelDut3, 3, 13);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curGainLevelDut4, 3, 15);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_oscilloscopeAcquisitionTime, 1, 17);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_oscilloscopeAcquisitionTime, 2, 17);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_oscilloscopeSampleRate, 1, 18);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_oscilloscopeSampleRate, 2, 18);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_oscilAndInterfTriggerType, 1, 19);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_oscilAndInterfTriggerType, 2, 19);
            this.tableLayoutPanel_Components.Controls.Add(this.tb_offsetRef, 2, 6);
            this.tableLayoutPanel_Components.Controls.Add(this.tb_offsetBBRef, 2, 8);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curGainLevelBBRef, 3, 7);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curOffsetBBRef, 3, 8);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_offsetRef, 1, 6);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_offsetBBRef, 1, 8);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_oscilloscopeTriggerEdge, 1, 20);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curOffsetDut1, 3, 10);
            this.tableLayoutPanel_Components.Controls.Add(this.tb_offsetDut1, 2, 10);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curOffsetRef, 3, 6);
            this.tableLayoutPanel_Components.Controls.Add(this.cb_oscilloscopeTriggerEdge, 2, 20);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_offsetDut2, 1, 12);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_offsetDut3, 1, 14);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curOffsetDut3, 3, 14);
            this.tableLayoutPanel_Components.Controls.Add(this.tb_offsetDut3, 2, 14);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_offsetDut4, 1, 16);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curOffsetDut2, 3, 12);
            this.tableLayoutPanel_Components.Controls.Add(this.tb_offsetDut2, 2, 12);
            this.tableLayoutPanel_Components.Controls.Add(this.lbl_curOffsetDut4, 3, 16);
            this.tableLayoutPanel_Components.Controls.Add(this.tb_offsetDut4, 2, 16);
            this.tableLayoutPanel_Components.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_Components.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel_Components.Name = "tableLayoutPanel_Components";
            this.tableLayoutPanel_Components.RowCount = 21;
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_Components.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_Components.Size = new System.Drawing.Size(628, 580);
            this.tableLayoutPanel_Components.TabIndex = 12;
            // 
            // lbl_offsetDut1
            // 
            this.lbl_offsetDut1.AutoSize = true;
            this.lbl_offsetDut1.Location = new System.Drawing.Point(40, 275);
            this.lbl_offsetDut1.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_offsetDut1.Name = "lbl_offsetDut1";
            this.lbl_offsetDut1.Size = new System.Drawing.Size(102, 13);
            this.lbl_offsetDut1.TabIndex = 58;
            this.lbl_offsetDut1.Tag = "2";
            this.lbl_offsetDut1.Text = "Detector Offset (D1)";
            this.lbl_offsetDut1.Visible = false;
            // 
            // lbl_gainBBRef
            // 
            this.lbl_gainBBRef.AutoSize = true;
            this.lbl_gainBBRef.Location = new System.Drawing.Point(40, 195);
            this.lbl_gainBBRef.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_gainBBRef.Name = "lbl_gainBBRef";
            this.lbl_gainBBRef.Size = new System.Drawing.Size(120, 13);
            this.lbl_gainBBRef.TabIndex = 14;
            this.lbl_gainBBRef.Tag = "1";
            this.lbl_gainBBRef.Text = "Detector Gain (BB REF)";
            this.lbl_gainBBRef.Visible = false;
            // 
            // cb_gainBBRef
            // 
            this.cb_gainBBRef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_gainBBRef.FormattingEnabled = true;
            this.cb_gainBBRef.Location = new System.Drawing.Point(262, 193);
            this.cb_gainBBRef.Name = "cb_gainBBRef";
            this.cb_gainBBRef.Size = new System.Drawing.Size(147, 21);
            this.cb_gainBBRef.TabIndex = 7;
            this.cb_gainBBRef.Tag = "1";
            this.cb_gainBBRef.Visible = false;
            // 
            // lbl_gainDut1
            // 
            this.lbl_gainDut1.AutoSize = true;
            this.lbl_gainDut1.Location = new System.Drawing.Point(40, 248);
            this.lbl_gainDut1.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_gainDut1.Name = "lbl_gainDut1";
            this.lbl_gainDut1.Size = new System.Drawing.Size(96, 13);
            this.lbl_gainDut1.TabIndex = 17;
            this.lbl_gainDut1.Tag = 2;
            this.lbl_gainDut1.Text = "Detector Gain (D1)";
            this.lbl_gainDut1.Visible = false;
            // 
            // lbl_gainDut2
            // 
            this.lbl_gainDut2.AutoSize = true;
            this.lbl_gainDut2.Location = new System.Drawing.Point(40, 301);
            this.lbl_gainDut2.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_gainDut2.Name = "lbl_gainDut2";
            this.lbl_gainDut2.Size = new System.Drawing.Size(96, 13);
            this.lbl_gainDut2.TabIndex = 18;
            this.lbl_gainDut2.Tag = 3;
            this.lbl_gainDut2.Text = "Detector Gain (D2)";
            this.lbl_gainDut2.Visible = false;
            // 
            // lbl_gainDut3
            // 
            this.lbl_gainDut3.AutoSize = true;
            this.lbl_gainDut3.Location = new System.Drawing.Point(40, 354);
            this.lbl_gainDut3.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_gainDut3.Name = "lbl_gainDut3";
            this.lbl_gainDut3.Size = new System.Drawing.Size(96, 13);
            this.lbl_gainDut3.TabIndex = 19;
            this.lbl_gainDut3.Tag = 4;
            this.lbl_gainDut3.Text = "Detector Gain (D3)";
            this.lbl_gainDut3.Visible = false;
            // 
            // lbl_gainDut4
            // 
            this.lbl_gainDut4.AutoSize = true;
            this.lbl_gainDut4.Location = new System.Drawing.Point(40, 407);
            this.lbl_gainDut4.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_gainDut4.Name = "lbl_gainDut4";
            this.lbl_gainDut4.Size = new System.Drawing.Size(96, 13);
            this.lbl_gainDut4.TabIndex = 20;
            this.lbl_gainDut4.Tag = "5";
            this.lbl_gainDut4.Text = "Detector Gain (D4)";
            this.lbl_gainDut4.Visible = false;
            // 
            // cb_gainDut1
            // 
            this.cb_gainDut1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_gainDut1.FormattingEnabled = true;
            this.cb_gainDut1.Location = new System.Drawing.Point(262, 246);
            this.cb_gainDut1.Name = "cb_gainDut1";
            this.cb_gainDut1.Size = new System.Drawing.Size(147, 21);
            this.cb_gainDut1.TabIndex = 9;
            this.cb_gainDut1.Tag = "2";
            this.cb_gainDut1.Visible = false;
            // 
            // cb_gainDut2
            // 
            this.cb_gainDut2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_gainDut2.FormattingEnabled = true;
            this.cb_gainDut2.Location = new System.Drawing.Point(262, 299);
            this.cb_gainDut2.Name = "cb_gainDut2";
            this.cb_gainDut2.Size = new System.Drawing.Size(147, 21);
            this.cb_gainDut2.TabIndex = 11;
            this.cb_gainDut2.Tag = "3";
            this.cb_gainDut2.Visible = false;
            // 
            // cb_gainDut3
            // 
            this.cb_gainDut3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_gainDut3.FormattingEnabled = true;
            this.cb_gainDut3.Location = new System.Drawing.Point(262, 352);
            this.cb_gainDut3.Name = "cb_gainDut3";
            this.cb_gainDut3.Size = new System.Drawing.Size(147, 21);
            this.cb_gainDut3.TabIndex = 13;
            this.cb_gainDut3.Tag = "4";
            this.cb_gainDut3.Visible = false;
            // 
            // cb_gainDut4
            // 
            this.cb_gainDut4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_gainDut4.FormattingEnabled = true;
            this.cb_gainDut4.Location = new System.Drawing.Point(262, 405);
            this.cb_gainDut4.Name = "cb_gainDut4";
            this.cb_gainDut4.Size = new System.Drawing.Size(147, 21);
            this.cb_gainDut4.TabIndex = 15;
            this.cb_gainDut4.Tag = "5";
            this.cb_gainDut4.Visible = false;
            // 
            // lbl_curGainLevelDut1
            // 
            this.lbl_curGainLevelDut1.AutoSize = true;
            this.lbl_curGainLevelDut1.Location = new System.Drawing.Point(417, 248);
            this.lbl_curGainLevelDut1.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curGainLevelDut1.Name = "lbl_curGainLevelDut1";
            this.lbl_curGainLevelDut1.Size = new System.Drawing.Size(102, 13);
            this.lbl_curGainLevelDut1.TabIndex = 25;
            this.lbl_curGainLevelDut1.Tag = "2";
            this.lbl_curGainLevelDut1.Text = "Current gain level is ";
            this.lbl_curGainLevelDut1.Visible = false;
            // 
            // lbl_curGainLevelDut2
            // 
            this.lbl_curGainLevelDut2.AutoSize = true;
            this.lbl_curGainLevelDut2.Location = new System.Drawing.Point(417, 301);
            this.lbl_curGainLevelDut2.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curGainLevelDut2.Name = "lbl_curGainLevelDut2";
            this.lbl_curGainLevelDut2.Size = new System.Drawing.Size(102, 13);
            this.lbl_curGainLevelDut2.TabIndex = 26;
            this.lbl_curGainLevelDut2.Tag = "3";
            this.lbl_curGainLevelDut2.Text = "Current gain level is ";
            this.lbl_curGainLevelDut2.Visible = false;
            // 
            // lbl_curGainLevelDut3
            // 
            this.lbl_curGainLevelDut3.AutoSize = true;
            this.lbl_curGainLevelDut3.Location = new System.Drawing.Point(417, 354);
            this.lbl_curGainLevelDut3.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curGainLevelDut3.Name = "lbl_curGainLevelDut3";
            this.lbl_curGainLevelDut3.Size = new System.Drawing.Size(102, 13);
            this.lbl_curGainLevelDut3.TabIndex = 27;
            this.lbl_curGainLevelDut3.Tag = "4";
            this.lbl_curGainLevelDut3.Text = "Current gain level is ";
            this.lbl_curGainLevelDut3.Visible = false;
            // 
            // lbl_curGainLevelDut4
            // 
            this.lbl_curGainLevelDut4.AutoSize = true;
            this.lbl_curGainLevelDut4.Location = new System.Drawing.Point(417, 407);
            this.lbl_curGainLevelDut4.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curGainLevelDut4.Name = "lbl_curGainLevelDut4";
            this.lbl_curGainLevelDut4.Size = new System.Drawing.Size(102, 13);
            this.lbl_curGainLevelDut4.TabIndex = 28;
            this.lbl_curGainLevelDut4.Tag = "5";
            this.lbl_curGainLevelDut4.Text = "Current gain level is ";
            this.lbl_curGainLevelDut4.Visible = false;
            // 
            // lbl_oscilloscopeAcquisitionTime
            // 
            this.lbl_oscilloscopeAcquisitionTime.AutoSize = true;
            this.lbl_oscilloscopeAcquisitionTime.Location = new System.Drawing.Point(40, 460);
            this.lbl_oscilloscopeAcquisitionTime.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_oscilloscopeAcquisitionTime.Name = "lbl_oscilloscopeAcquisitionTime";
            this.lbl_oscilloscopeAcquisitionTime.Size = new System.Drawing.Size(106, 13);
            this.lbl_oscilloscopeAcquisitionTime.TabIndex = 30;
            this.lbl_oscilloscopeAcquisitionTime.Tag = "5";
            this.lbl_oscilloscopeAcquisitionTime.Text = "Acquisition Time [ms]";
            this.lbl_oscilloscopeAcquisitionTime.Visible = false;
            // 
            // cb_oscilloscopeAcquisitionTime
            // 
            this.cb_oscilloscopeAcquisitionTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_oscilloscopeAcquisitionTime.FormattingEnabled = true;
            this.cb_oscilloscopeAcquisitionTime.Location = new System.Drawing.Point(262, 458);
            this.cb_oscilloscopeAcquisitionTime.Name = "cb_oscilloscopeAcquisitionTime";
            this.cb_oscilloscopeAcquisitionTime.Size = new System.Drawing.Size(147, 21);
            this.cb_oscilloscopeAcquisitionTime.TabIndex = 18;
            this.cb_oscilloscopeAcquisitionTime.Tag = "5";
            this.cb_oscilloscopeAcquisitionTime.Visible = false;
            // 
            // lbl_oscilloscopeSampleRate
            // 
            this.lbl_oscilloscopeSampleRate.AutoSize = true;
            this.lbl_oscilloscopeSampleRate.Location = new System.Drawing.Point(40, 487);
            this.lbl_oscilloscopeSampleRate.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_oscilloscopeSampleRate.Name = "lbl_oscilloscopeSampleRate";
            this.lbl_oscilloscopeSampleRate.Size = new System.Drawing.Size(103, 13);
            this.lbl_oscilloscopeSampleRate.TabIndex = 32;
            this.lbl_oscilloscopeSampleRate.Tag = "5";
            this.lbl_oscilloscopeSampleRate.Text = "Sample Rate [MS/s]";
            this.lbl_oscilloscopeSampleRate.Visible = false;
            // 
            // cb_oscilloscopeSampleRate
            // 
            this.cb_oscilloscopeSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_oscilloscopeSampleRate.FormattingEnabled = true;
            this.cb_oscilloscopeSampleRate.Location = new System.Drawing.Point(262, 485);
            this.cb_oscilloscopeSampleRate.Name = "cb_oscilloscopeSampleRate";
            this.cb_oscilloscopeSampleRate.Size = new System.Drawing.Size(147, 21);
            this.cb_oscilloscopeSampleRate.TabIndex = 19;
            this.cb_oscilloscopeSampleRate.Tag = "5";
            this.cb_oscilloscopeSampleRate.Visible = false;
            // 
            // lbl_oscilAndInterfTriggerType
            // 
            this.lbl_oscilAndInterfTriggerType.AutoSize = true;
            this.lbl_oscilAndInterfTriggerType.Location = new System.Drawing.Point(40, 514);
            this.lbl_oscilAndInterfTriggerType.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_oscilAndInterfTriggerType.Name = "lbl_oscilAndInterfTriggerType";
            this.lbl_oscilAndInterfTriggerType.Size = new System.Drawing.Size(67, 13);
            this.lbl_oscilAndInterfTriggerType.TabIndex = 36;
            this.lbl_oscilAndInterfTriggerType.Tag = "5";
            this.lbl_oscilAndInterfTriggerType.Text = "Trigger Type";
            // 
            // cb_oscilAndInterfTriggerType
            // 
            this.cb_oscilAndInterfTriggerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_oscilAndInterfTriggerType.FormattingEnabled = true;
            this.cb_oscilAndInterfTriggerType.Location = new System.Drawing.Point(262, 512);
            this.cb_oscilAndInterfTriggerType.Name = "cb_oscilAndInterfTriggerType";
            this.cb_oscilAndInterfTriggerType.Size = new System.Drawing.Size(147, 21);
            this.cb_oscilAndInterfTriggerType.TabIndex = 17;
            this.cb_oscilAndInterfTriggerType.Tag = "5";
            // 
            // tb_offsetRef
            // 
            this.tb_offsetRef.AutoSize = false;
            this.tb_offsetRef.BackColor = System.Drawing.SystemColors.Window;
            this.tb_offsetRef.Location = new System.Drawing.Point(262, 167);
            this.tb_offsetRef.Name = "tb_offsetRef";
            this.tb_offsetRef.Size = new System.Drawing.Size(147, 20);
            this.tb_offsetRef.TabIndex = 6;
            this.tb_offsetRef.Tag = "0";
            this.tb_offsetRef.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tb_offsetRef.Visible = false;
            // 
            // tb_offsetBBRef
            // 
            this.tb_offsetBBRef.AutoSize = false;
            this.tb_offsetBBRef.BackColor = System.Drawing.SystemColors.Window;
            this.tb_offsetBBRef.Location = new System.Drawing.Point(262, 220);
            this.tb_offsetBBRef.Name = "tb_offsetBBRef";
            this.tb_offsetBBRef.Size = new System.Drawing.Size(147, 20);
            this.tb_offsetBBRef.TabIndex = 8;
            this.tb_offsetBBRef.Tag = "1";
            this.tb_offsetBBRef.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tb_offsetBBRef.Visible = false;
            // 
            // tb_offsetDut4
            // 
            this.tb_offsetDut4.AutoSize = false;
            this.tb_offsetDut4.BackColor = System.Drawing.SystemColors.Window;
            this.tb_offsetDut4.Location = new System.Drawing.Point(262, 432);
            this.tb_offsetDut4.Name = "tb_offsetDut4";
            this.tb_offsetDut4.Size = new System.Drawing.Size(147, 20);
            this.tb_offsetDut4.TabIndex = 16;
            this.tb_offsetDut4.Tag = "5";
            this.tb_offsetDut4.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tb_offsetDut4.Visible = false;
            // 
            // tb_offsetDut2
            // 
            this.tb_offsetDut2.AutoSize = false;
            this.tb_offsetDut2.BackColor = System.Drawing.SystemColors.Window;
            this.tb_offsetDut2.Location = new System.Drawing.Point(262, 326);
            this.tb_offsetDut2.Name = "tb_offsetDut2";
            this.tb_offsetDut2.Size = new System.Drawing.Size(147, 20);
            this.tb_offsetDut2.TabIndex = 12;
            this.tb_offsetDut2.Tag = "3";
            this.tb_offsetDut2.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tb_offsetDut2.Visible = false;
            // 
            // lbl_curGainLevelBBRef
            // 
            this.lbl_curGainLevelBBRef.AutoSize = true;
            this.lbl_curGainLevelBBRef.Location = new System.Drawing.Point(417, 195);
            this.lbl_curGainLevelBBRef.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curGainLevelBBRef.Name = "lbl_curGainLevelBBRef";
            this.lbl_curGainLevelBBRef.Size = new System.Drawing.Size(102, 13);
            this.lbl_curGainLevelBBRef.TabIndex = 16;
            this.lbl_curGainLevelBBRef.Tag = "1";
            this.lbl_curGainLevelBBRef.Text = "Current gain level is ";
            this.lbl_curGainLevelBBRef.Visible = false;
            // 
            // lbl_curOffsetBBRef
            // 
            this.lbl_curOffsetBBRef.AutoSize = true;
            this.lbl_curOffsetBBRef.Location = new System.Drawing.Point(417, 222);
            this.lbl_curOffsetBBRef.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curOffsetBBRef.Name = "lbl_curOffsetBBRef";
            this.lbl_curOffsetBBRef.Size = new System.Drawing.Size(0, 13);
            this.lbl_curOffsetBBRef.TabIndex = 38;
            this.lbl_curOffsetBBRef.Tag = "1";
            this.lbl_curOffsetBBRef.Visible = false;
            // 
            // lbl_offsetRef
            // 
            this.lbl_offsetRef.AutoSize = true;
            this.lbl_offsetRef.Location = new System.Drawing.Point(40, 169);
            this.lbl_offsetRef.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_offsetRef.Name = "lbl_offsetRef";
            this.lbl_offsetRef.Size = new System.Drawing.Size(109, 13);
            this.lbl_offsetRef.TabIndex = 56;
            this.lbl_offsetRef.Tag = "0";
            this.lbl_offsetRef.Text = "Detector Offset (REF)";
            this.lbl_offsetRef.Visible = false;
            // 
            // lbl_offsetBBRef
            // 
            this.lbl_offsetBBRef.AutoSize = true;
            this.lbl_offsetBBRef.Location = new System.Drawing.Point(40, 222);
            this.lbl_offsetBBRef.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_offsetBBRef.Name = "lbl_offsetBBRef";
            this.lbl_offsetBBRef.Size = new System.Drawing.Size(126, 13);
            this.lbl_offsetBBRef.TabIndex = 57;
            this.lbl_offsetBBRef.Tag = "1";
            this.lbl_offsetBBRef.Text = "Detector Offset (BB REF)";
            this.lbl_offsetBBRef.Visible = false;
            // 
            // lbl_oscilloscopeTriggerEdge
            // 
            this.lbl_oscilloscopeTriggerEdge.AutoSize = true;
            this.lbl_oscilloscopeTriggerEdge.Location = new System.Drawing.Point(40, 541);
            this.lbl_oscilloscopeTriggerEdge.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_oscilloscopeTriggerEdge.Name = "lbl_oscilloscopeTriggerEdge";
            this.lbl_oscilloscopeTriggerEdge.Size = new System.Drawing.Size(68, 13);
            this.lbl_oscilloscopeTriggerEdge.TabIndex = 37;
            this.lbl_oscilloscopeTriggerEdge.Text = "Trigger Edge";
            this.lbl_oscilloscopeTriggerEdge.Visible = false;
            // 
            // lbl_curOffsetDut1
            // 
            this.lbl_curOffsetDut1.AutoSize = true;
            this.lbl_curOffsetDut1.Location = new System.Drawing.Point(417, 275);
            this.lbl_curOffsetDut1.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curOffsetDut1.Name = "lbl_curOffsetDut1";
            this.lbl_curOffsetDut1.Size = new System.Drawing.Size(0, 13);
            this.lbl_curOffsetDut1.TabIndex = 39;
            this.lbl_curOffsetDut1.Tag = "2";
            this.lbl_curOffsetDut1.Visible = false;
            // 
            // tb_offsetDut1
            // 
            this.tb_offsetDut1.AutoSize = false;
            this.tb_offsetDut1.BackColor = System.Drawing.SystemColors.Window;
            this.tb_offsetDut1.Location = new System.Drawing.Point(262, 273);
            this.tb_offsetDut1.Name = "tb_offsetDut1";
            this.tb_offsetDut1.Size = new System.Drawing.Size(147, 20);
            this.tb_offsetDut1.TabIndex = 10;
            this.tb_offsetDut1.Tag = "2";
            this.tb_offsetDut1.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tb_offsetDut1.Visible = false;
            // 
            // lbl_curOffsetRef
            // 
            this.lbl_curOffsetRef.AutoSize = true;
            this.lbl_curOffsetRef.Location = new System.Drawing.Point(417, 169);
            this.lbl_curOffsetRef.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curOffsetRef.Name = "lbl_curOffsetRef";
            this.lbl_curOffsetRef.Size = new System.Drawing.Size(0, 13);
            this.lbl_curOffsetRef.TabIndex = 37;
            this.lbl_curOffsetRef.Tag = "0";
            this.lbl_curOffsetRef.Visible = false;
            // 
            // cb_oscilloscopeTriggerEdge
            // 
            this.cb_oscilloscopeTriggerEdge.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_oscilloscopeTriggerEdge.FormattingEnabled = true;
            this.cb_oscilloscopeTriggerEdge.Location = new System.Drawing.Point(262, 539);
            this.cb_oscilloscopeTriggerEdge.Name = "cb_oscilloscopeTriggerEdge";
            this.cb_oscilloscopeTriggerEdge.Size = new System.Drawing.Size(147, 21);
            this.cb_oscilloscopeTriggerEdge.TabIndex = 35;
            this.cb_oscilloscopeTriggerEdge.Tag = "5";
            this.cb_oscilloscopeTriggerEdge.Visible = false;
            // 
            // lbl_curOffsetDut2
            // 
            this.lbl_curOffsetDut2.AutoSize = true;
            this.lbl_curOffsetDut2.Location = new System.Drawing.Point(417, 328);
            this.lbl_curOffsetDut2.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curOffsetDut2.Name = "lbl_curOffsetDut2";
            this.lbl_curOffsetDut2.Size = new System.Drawing.Size(0, 13);
            this.lbl_curOffsetDut2.TabIndex = 40;
            this.lbl_curOffsetDut2.Tag = "3";
            this.lbl_curOffsetDut2.Visible = false;
            // 
            // lbl_offsetDut2
            // 
            this.lbl_offsetDut2.AutoSize = true;
            this.lbl_offsetDut2.Location = new System.Drawing.Point(40, 328);
            this.lbl_offsetDut2.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_offsetDut2.Name = "lbl_offsetDut2";
            this.lbl_offsetDut2.Size = new System.Drawing.Size(102, 13);
            this.lbl_offsetDut2.TabIndex = 59;
            this.lbl_offsetDut2.Tag = 3;
            this.lbl_offsetDut2.Text = "Detector Offset (D2)";
            this.lbl_offsetDut2.Visible = false;
            // 
            // lbl_offsetDut3
            // 
            this.lbl_offsetDut3.AutoSize = true;
            this.lbl_offsetDut3.Location = new System.Drawing.Point(40, 381);
            this.lbl_offsetDut3.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_offsetDut3.Name = "lbl_offsetDut3";
            this.lbl_offsetDut3.Size = new System.Drawing.Size(102, 13);
            this.lbl_offsetDut3.TabIndex = 60;
            this.lbl_offsetDut3.Tag = 4;
            this.lbl_offsetDut3.Text = "Detector Offset (D3)";
            this.lbl_offsetDut3.Visible = false;
            // 
            // lbl_curOffsetDut3
            // 
            this.lbl_curOffsetDut3.AutoSize = true;
            this.lbl_curOffsetDut3.Location = new System.Drawing.Point(417, 381);
            this.lbl_curOffsetDut3.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curOffsetDut3.Name = "lbl_curOffsetDut3";
            this.lbl_curOffsetDut3.Size = new System.Drawing.Size(0, 13);
            this.lbl_curOffsetDut3.TabIndex = 41;
            this.lbl_curOffsetDut3.Tag = "4";
            this.lbl_curOffsetDut3.Visible = false;
            // 
            // tb_offsetDut3
            // 
            this.tb_offsetDut3.AutoSize = false;
            this.tb_offsetDut3.BackColor = System.Drawing.SystemColors.Window;
            this.tb_offsetDut3.Location = new System.Drawing.Point(262, 379);
            this.tb_offsetDut3.Name = "tb_offsetDut3";
            this.tb_offsetDut3.Size = new System.Drawing.Size(147, 20);
            this.tb_offsetDut3.TabIndex = 14;
            this.tb_offsetDut3.Tag = "4";
            this.tb_offsetDut3.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tb_offsetDut3.Visible = false;
            // 
            // lbl_curOffsetDut4
            // 
            this.lbl_curOffsetDut4.AutoSize = true;
            this.lbl_curOffsetDut4.Location = new System.Drawing.Point(417, 434);
            this.lbl_curOffsetDut4.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_curOffsetDut4.Name = "lbl_curOffsetDut4";
            this.lbl_curOffsetDut4.Size = new System.Drawing.Size(0, 13);
            this.lbl_curOffsetDut4.TabIndex = 42;
            this.lbl_curOffsetDut4.Tag = "5";
            this.lbl_curOffsetDut4.Visible = false;
            // 
            // lbl_offsetDut4
            // 
            this.lbl_offsetDut4.AutoSize = true;
            this.lbl_offsetDut4.Location = new System.Drawing.Point(40, 434);
            this.lbl_offsetDut4.Margin = new System.Windows.Forms.Padding(5);
            this.lbl_offsetDut4.Name = "lbl_offsetDut4";
            this.lbl_offsetDut4.Size = new System.Drawing.Size(102, 13);
            this.lbl_offsetDut4.TabIndex = 61;
            this.lbl_offsetDut4.Tag = 5;
            this.lbl_offsetDut4.Text = "Detector Offset (D4)";
            this.lbl_offsetDut4.Visible = false;
            // 
            // SettingsPanel_Acquistion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel_Components);
            this.Name = "SettingsPanel_Acquistion";
            this.Size = new System.Drawing.Size(628, 580);
            ((System.ComponentModel.ISupportInitialize)(this.nud_acqInterval)).EndInit();
            this.tableLayoutPanel_Components.ResumeLayout(false);
            this.tableLayoutPanel_Components.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetRef)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetBBRef)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetDut4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetDut2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetDut1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_offsetDut3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion // Windows Form Designer generated code ~~ (auto generated)

        #endregion // Designer Generated Code ~~ (auto generated)
    }
}
