/*
 * Binds a compact spectrometer device to a tabbed WinForms settings control. UpdateData copies
 * device values into the controls, and ApplySettings writes edited exposure, gain, ADC offset and
 * Ethernet settings back. Those three numeric values are tracked by change flags that their
 * ValueChanged handlers raise; a flag is cleared only when the device accepts the value.
 * _skipUpdate blocks UpdateData while ApplySettings runs, and stays set through an asynchronous
 * Ethernet update until its completion handler clears it. Shutter, trigger, delay and the
 * dark/background buttons act on the device at once; long operations subscribe a completion
 * handler that removes itself and reports through a tab's status box.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using Thorlabs.ManagedClient.CompactSpectrograph.Config;

using Thorlabs.SpectraData;
using Thorlabs.ManagedDevice.JetiBoardDriver;

using Dataset = Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    public partial class CompactSpectrometerSettingsControl : SpectrometerCommonControl
    {

#region CompactSpectrometerSettingsControl Fields

        /// <summary>
        /// While true, UpdateData returns at once. Set by ApplySettings and cleared either in its
        /// finally block or, after an asynchronous Ethernet update, in
        /// Device_FinishedUpdateEthernetSettings.
        /// </summary>
        private Boolean _skipUpdate;
        /// <summary>
        /// Raised by the exposure box's ValueChanged handler and cleared when the device accepts
        /// the value, so ApplyChange_Exposure writes only edited values.
        /// </summary>
        private Boolean _changedExposure;
        /// <summary>
        /// Same role as _changedExposure, for the gain box and ApplyChange_Gain.
        /// </summary>
        private Boolean _changedGain;
        /// <summary>
        /// Same role as _changedExposure, for the ADC offset box and ApplyChange_BlkLvlv.
        /// </summary>
        private Boolean _changedBlkLvl;
        /// <summary>
        /// Settings object last shown by PopulateEthernetDetails; TransferEthernetDetails_STA
        /// writes the edited fields into this same instance. It stays null until a non-virtual
        /// device has been shown.
        /// </summary>
        private Dataset.Ethernet.EthernetSettings _ethernet;

#endregion

#region CompactSpectrometerSettingsControl Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CompactSpectrometerSettingsControl"/> class.
        /// </summary>
        public CompactSpectrometerSettingsControl()
            : base()
        {
            // Any exception from building the control is kept in _postponedException instead of
            // escaping the constructor.
            try
            {
                InitializeComponent();

                // add additional EventHandler
                numericUpDownExposure.ValueChanged += new EventHandler(NumericUpDownExposure_ValueChanged);
                // The change handlers are attached after InitializeComponent, so the designer's
                // initial Value assignments do not raise the change flags.
                numericUpDownGain.ValueChanged += new EventHandler(NumericUpDownGain_ValueChanged);
                numericUpDownBlackLevel.ValueChanged += new EventHandler(NumericUpDownBlkLvl_ValueChanged);

                // cosmetics for default save location
                this.textBoxSamplePathFolder.Text += Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Thorlabs", "ThorSpectra", "SampleLog");

                // cosmetics to render NumericUpDwnBox disabled (follows ThorComboBox render)
                numericUpDownDarkExposure.Controls[0].Enabled = false;
                // Controls[0] of a NumericUpDown is its spin-button part; disabling it leaves
                // these read-only display boxes without working arrows.
                numericUpDownDarkTemperature.Controls[0].Enabled = false;
                numericUpDownLatestTemperature.Controls[0].Enabled = false;
                numericUpDownBackgroundExposure.Controls[0].Enabled = false;

                // With no device yet, the device controls and the dark/background detail rows
                // start hidden.
                ShowDeviceControls(false);
                ShowTemperatureDetails(false);
                ShowBackgroundDetails(false);
                CarefulDispatcherInvoke(SetLinks, false);
            }
            catch (Exception ex)
            {
                // Kept rather than rethrown, so the designer and the host can still create the
                // control.
                _postponedException = ex;
            }
        }

#endregion

#region CompactSpectrometerSettingsControl Dispose

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // components is only non-null when the designer added container-owned components; the
            // base class still disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
#endregion

#region CompactSpectrometerSettingsControl Properties

        /// <summary>
        /// Maps a shutter state to the note text: a negative value means no device, 0 means
        /// blocked, any other value means not blocked. Callers pass 1 when _device.Shutter is true,
        /// so Shutter true shows "Input Light not blocked."
        /// </summary>
        private readonly Func<int, String> DarkShutterText = (int pos) =>
        {
            return (pos < 0) ? "Optional hardware block of input Light." :
                   (pos == 00) ? "Input Light is blocked." :
                                 "Input Light not blocked.";
        };

#endregion

#region CompactSpectrometerSettingsControl Methods

        /// <summary>
        /// Updates the controls from the device.
        /// </summary>
        public override void UpdateData()
        {
            // Suppressed while ApplySettings is writing, so a refresh cannot overwrite boxes whose
            // values are still being applied.
            if (_skipUpdate) return;

            // The base refresh runs even without a device; only the device-specific part below
            // needs _device.
            base.UpdateData();

            if (_device == null) return;

            // The flags are reset before the boxes are reloaded. Reloading can raise a flag again
            // when a box value changes, but the equality checks in the ApplyChange methods then
            // skip the write.
            _changedExposure = false;
            _changedGain = false;
            _changedBlkLvl = false;

            CarefulDispatcherInvoke(() =>
            {
                // Each assignment must fall inside the box's Minimum and Maximum, otherwise
                // NumericUpDown throws.
                numericUpDownExposure.Value = (decimal)_device.Exposure;
                numericUpDownGain.Value = (decimal)_device.Gain;
                numericUpDownBlackLevel.Value = (decimal)_device.BlackLevel;

                // Setting Checked to a different value fires checkBoxTriggerInput_CheckedChanged,
                // which sends the device's own state back to it.
                checkBoxTriggerInput.Checked = _device.InputTrigger;
                checkBoxTriggerInAveNoWait.Checked = _device.InputTriggerAveNoWait;
                labelTriggerInAveNoWait.Text = InputAveNoWaitText(_device.InputTriggerAveNoWait);

                // Track position 1 means InputTriggerSlope is true, which InputSlopeText reports
                // as a falling edge; 0 means a rising edge.
                trackBarFrontIn.Value = _device.InputTriggerSlope ? 1 : 0;
                labelInputSlope.Text = InputSlopeText(_device.InputTriggerSlope);

                // A changed value raises numericUpDownDelayOut_ValueChanged, which writes the same
                // delay back through SetTriggerOut.
                numericUpDownDelayOut.Value = (decimal)_device.OutputTrigger;

                trackBarShutter.Value = _device.Shutter ? 1 : 0;
                // The note is taken from the device's Shutter flag rather than from the track
                // position.
                labelShutter_note.Text = DarkShutterText(_device.Shutter ? 01 : 00);
            }, false);

            // The detail rows are shown only for spectra the device reports as acquired.
            ShowTemperatureDetails(_device.DarkSpectrumAcquired);
            ShowBackgroundDetails(_device.BackgroundSpectrumAcquired);
            PopulateEthernetDetails();

            // Runs on every refresh, but FillStandardInfo_STA does its work only until it has
            // succeeded once.
            CarefulDispatcherInvoke(FillStandardInfo_STA, false);
        }

        /// <summary>
        /// Applies the changed settings to the device.
        /// </summary>
        public override void ApplySettings()
        {
            // Set first, so any UpdateData call reached during the writes
            // (ApplyChange_EthernetSettings makes one) returns without touching the boxes.
            _skipUpdate = true;
            Boolean updatedAsync = false;

            CarefulDispatcherInvoke(() =>
            {
                try
                {
                    ApplyChange_Exposure();
                    ApplyChange_Gain();
                    ApplyChange_BlkLvlv();
                    // Returns true only when an asynchronous Ethernet update was started; its
                    // completion handler then clears _skipUpdate and refreshes.
                    updatedAsync = ApplyChange_EthernetSettings();
                    // Runs after all setters so the device can write or schedule the whole batch
                    // of changes together.
                    Halt();
                }
                finally
                {
                    // Even if a setter throws, the block is lifted and the controls reload from
                    // the device, unless an Ethernet update is still running.
                    if (!updatedAsync)
                    {
                        _skipUpdate = false;
                        UpdateData();
                    }
                }
            }, false);
        }

        /// <summary>
        /// Registers the device in the calibration controls.
        /// </summary>
        protected override void RegisterDeviceInSubControls(SpectrometerCore device)
        {
            // Both calibration tabs work on the same device instance as this control.
            wavelengthCalibrationControl1.RegisterCoreDevice(device);
            amplitudeCalibrationControl.RegisterCoreDevice(device);
        }

        /// <summary>
        /// Updates the status bar.
        /// </summary>
        protected override void UpdateStatusBar(String message, Boolean imageTab = false)
        {
            // imageTab true selects the Subtraction tab's status box; false selects the Triggering
            // tab's box.
            TextBox tBox = (imageTab) ? textBoxDarkStatusBar : textBoxTrigger;

            // exclude non-issues
            if (String.IsNullOrEmpty(message) ||
                message.Contains("No additional information available.")) return;

            // proceed updating status
            CarefulDispatcherInvoke(() =>
            {
                // Only the chosen box changes; the other tab keeps its last message.
                tBox.Text = message;
            }, imageTab, false);
        }

        /// <summary>
        /// Fill Standard Info.
        /// </summary>
        protected override void FillStandardInfo_STA()
        {
            // After one successful fill, later calls return at once.
            if (_standardInfo)
            {
                return;
            }

            // Compact Software Release
            labelAboutDriverVersionValue.Text = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            // there is no Hardware to provide info, yet
            if (_device == null) return;

            // Read here but not used below.
            Boolean isVirtual = _device.IsVirtual;

            // dark dimages represent thermal noise and should be acquired when light is off
            Boolean darkRequest = false;

            String darkText = (darkRequest) ?
                                        "Switch Off light source before acquisition of the Dark Image." :
                                                   "Excitation source is switched Off when acquiring Dark Image.";
            labelDarkExposure_note.Text = darkText;

            // acquired info
            labelAboutBoardIdValue.Text = _device.ElectronicsId;
            // Filled once together with the board id; later firmware changes appear only after a
            // new control is created.
            labelAboutFirmwareValue.Text = _device.GetFirmwareRevision();

            // Set only after device data was written. A call made with no device leaves the flag
            // false, so the next UpdateData tries again.
            _standardInfo = true;
        }

        /// <summary>
        /// Fill Network Info.
        /// </summary>
        private void PopulateEthernetDetails()
        {
            // Virtual devices have no network settings to show, so _ethernet keeps its earlier
            // value, which is null on first use.
            if(_device == null || _device.IsVirtual)
            {
                return;
            }

            // Built outside the dispatcher call from the device's EthernetSettingsLocal.
            var ethernet = new Dataset.Ethernet.EthernetSettings(_device.EthernetSettingsLocal);

            CarefulDispatcherInvoke(() =>
            {
                // Shows the active link; the About tab notes that USB has priority over Ethernet.
                this.labelConnectionStatus.Text = _device.EthernetConnected ? "Ethernet" : "USB";

                this.checkBoxDHCP.Checked = ethernet.ModeDhcp;
                // A missing MAC address leaves only the "MAC Address: " prefix.
                this.labelAddressMAC.Text = "MAC Address: " + (ethernet.AddressMac?.ToString() ?? String.Empty);

                // Null addresses clear the masked boxes instead of showing stale text.
                this.maskedTextBoxIP.Text = ethernet.AddressIp?.ToString() ?? String.Empty;
                this.maskedTextBoxGateway.Text = ethernet.AddressGateaway?.ToString() ?? String.Empty;
                this.maskedTextBoxSubnetMask.Text = ethernet.AddressSubnetworkMask?.ToString() ?? String.Empty;

                // Stored last, after the boxes were filled, for TransferEthernetDetails_STA to
                // edit on apply.
                this._ethernet = ethernet;

            });
        }

        /// <summary>
        /// Transfer Network Info from the controls.
        /// </summary>
        private Dataset.Ethernet.EthernetSettings TransferEthernetDetails_STA()
        {
            // Works on the stored instance itself and returns it, or returns null if
            // PopulateEthernetDetails never stored one.
            Dataset.Ethernet.EthernetSettings ethernet = this._ethernet;

            if(ethernet != null)
            {
                // When this is true the device is meant to use DHCP; the static address fields are
                // still copied.
                ethernet.ModeDhcp = this.checkBoxDHCP.Checked;

                ethernet.AddressIp = new Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage.TypeMaskIp(this.maskedTextBoxIP.Text);
                ethernet.AddressGateaway = new Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage.TypeMaskIp(this.maskedTextBoxGateway.Text);
                ethernet.AddressSubnetworkMask = new Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage.TypeMaskIp(this.maskedTextBoxSubnetMask.Text);
            }
            // The same reference is returned whether or not it was updated.
            return ethernet;
        }

        /// <summary>
        /// Apply Network Info to the device.
        /// </summary>
        private bool ApplyChange_EthernetSettings()
        {
            // Returns false so ApplySettings clears _skipUpdate itself.
            if(_device == null)
            {
                return false;
            }

            // May be null when no settings were shown, for example on a virtual device.
            var ethernet = TransferEthernetDetails_STA();

            // True means the device accepted the settings and they can be written in a separate
            // update step.
            bool scheduled = _device.SetEthernetSettings(ethernet);

            if(scheduled)
            {
                // Subscribed before starting the update so a quick completion is not missed.
                _device.FinishedUpdateEthernetSettings += Device_FinishedUpdateEthernetSettings;
                // On true, the handler now owns clearing _skipUpdate and refreshing, so true is
                // returned to ApplySettings.
                if(_device.UpdateEthernetSettings_Start(out _))
                {
                    return true;
                }
                // The start failed, so the handler is removed and cannot fire for a later,
                // unrelated update.
                _device.FinishedUpdateEthernetSettings -= Device_FinishedUpdateEthernetSettings;
            }

            // During ApplySettings this returns at once because _skipUpdate is set; the finally
            // block there does the real refresh.
            UpdateData();

            return false;
        }

        /// <summary>
        /// Handles the finished update of the Ethernet settings.
        /// </summary>
        private void Device_FinishedUpdateEthernetSettings(Object sender, OperationResultNotify e)
        {
            // Unsubscribes itself so each update start is matched by one handled completion.
            if (_device != null)
            {
                _device.FinishedUpdateEthernetSettings -= Device_FinishedUpdateEthernetSettings;
            }

            // A null result leaves error null, and then no status text is shown.
            String error = e?.ResultMessage;

            if (!String.IsNullOrEmpty(error))
            {
                // A message with ResultCode 0 is informational; any other code is reported as an
                // error.
                if (e.ResultCode == 0)
                {
                    UpdateStatusBar(error);
                }
                else
                {
                    UpdateStatusBarWithError("Cannot update Ethernet Settings", error);
                }
            }

            // Lifts the block set in ApplySettings and reloads the controls now that the device
            // has finished.
            _skipUpdate = false;
            UpdateData();
        }

        #endregion

#region CompactSpectrometerSettingsControl Methods: Event handlers

        private void checkBoxDHCP_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the hint beside the DHCP box in step with its state.
            this.labelSelectionDHCP.Text = checkBoxDHCP.Checked ? "Use DHCP to assign IP Address" : "Use Static IPv4 settings";
        }

        #endregion

#region CompactSpectrometerSettingsControl Methods: Event handlers

        private void SetLinks()
        {
        }


        /// <summary>
        /// Each link handler passes its own LinkLabel to RetrieveLinkLabelResource.
        /// </summary>
        void linkLabelChangelog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            RetrieveLinkLabelResource(linkLabelChangelog);
        }

        void linkLabelReadme_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            RetrieveLinkLabelResource(linkLabelReadme);
        }

        void linkLabelWebpage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            RetrieveLinkLabelResource(linkLabelWebpage);
        }

        /// <summary>
        /// Reads a path or link text from the label and opens it off the UI thread; a null label or
        /// an empty result does nothing.
        /// </summary>
        void RetrieveLinkLabelResource(LinkLabel linkLabel)
        {
            if (linkLabel == null)
                return;

            String resource = String.Empty;
            String installationPath = String.Empty;

            CarefulDispatcherInvoke(() =>
            {
                if (!String.IsNullOrEmpty(installationPath) && linkLabel.Tag != null)
                {
                    if (linkLabel.Tag is String tagData)
                    {
                        resource = Path.Combine(installationPath, tagData);
                    }
                }
                else if (linkLabel.Links != null && linkLabel.Links.Count > 0)
                {
                    // Only the first link entry is checked, and only a string LinkData is used.
                    if (linkLabel.Links[0] != null)
                    {
                        if (linkLabel.Links[0].LinkData is String linkData)
                        {
                            resource = linkData;
                        }
                    }
                }
            });

            // external activation

            if (!String.IsNullOrEmpty(resource))
            {
                // Task.Run keeps the UI free while the resource opens; the task is not awaited, so
                // failures are not reported here.
                Task.Run(() => ToolValidation.TryOpenGeneratedExportFile(resource));
            }
        }

        /// <summary>
        /// Trigger Reset Device to Factory settings.
        /// </summary>
        private void buttonResetFactory_Click(object sender, EventArgs e)
        {
            // Without a device the click does nothing.
            if (_device == null) return;

            // Subscribed before the trigger so the completion cannot be missed.
            _device.FinishedRestoreFactory += CloseWhenFinishedRestoreFactory;

            CarefulDispatcherInvoke(() =>
            {
                // The trigger's out value is discarded; the result arrives only through
                // FinishedRestoreFactory.
                _device.TriggerRestoreFactory(out _);
            });
        }

        /// <summary>
        /// Handles the finished Reset of the Device to Factory settings.
        /// </summary>
        private void CloseWhenFinishedRestoreFactory(Object sender, OperationResultNotify e)
        {
            // Returns when there is no device or no result.
            if (_device == null || e == null) return;

            // One-shot handler: removed before the result is handled.
            _device.FinishedRestoreFactory -= CloseWhenFinishedRestoreFactory;

            if (e.ResultCode == 0)
            {
                // On success the same device is registered again with RegisterCoreDevice.
                RegisterCoreDevice(_device);
            }
            else
            {
                // On failure the device's message is shown in a dialog.
                ForkFTSMessageBox.StandardNotificationDialog(e.ResultMessage, "Cannot restore Factory Settings.");
            }
        }

        #endregion

#region CompactSpectrometerSettingsControl Methods: Event handlers: Changes

        /// <summary>
        /// Set on any value change, whether by the user or by UpdateData, and used by
        /// ApplyChange_Exposure.
        /// </summary>
        private void NumericUpDownExposure_ValueChanged(object sender, EventArgs e)
        {
            _changedExposure = true;
        }

        /// <summary>
        /// Used by ApplyChange_Gain.
        /// </summary>
        private void NumericUpDownGain_ValueChanged(object sender, EventArgs e)
        {
            _changedGain = true;
        }

        /// <summary>
        /// Used by ApplyChange_BlkLvlv.
        /// </summary>
        private void NumericUpDownBlkLvl_ValueChanged(object sender, EventArgs e)
        {
            _changedBlkLvl = true;
        }

        /// <summary>
        /// Called once after all setters in ApplySettings; does nothing without a device.
        /// </summary>
        private void Halt()
        {
            _device?.WriteOrScheduleMadeChanges();
        }

        private void ApplyChange_Exposure()
        {
            // Untouched boxes are never written.
            if (!_changedExposure) return;

            // A missing box becomes 0, which the next check rejects.
            float wantedValue = (numericUpDownExposure != null) ? (float)numericUpDownExposure.Value : 0f;

            // Exposure must be above zero, and a value equal to the device's is skipped without
            // clearing the flag.
            if (wantedValue <= 0 || _device == null || wantedValue == _device.Exposure) return;

            // On success the flag is cleared; on failure the box is reset to the device value.
            if (_device.SetManualExposure(wantedValue))
            {
                _changedExposure = false;
            }
            else
            {
                // Resetting the box raises its ValueChanged again, so the flag stays set; the
                // equality check then skips the next attempt.
                numericUpDownExposure.Value = (decimal)_device.Exposure;
            }
        }

        private void ApplyChange_Gain()
        {
            // Untouched boxes are never written.
            if (!_changedGain) return;

            float wantedValue = (numericUpDownGain != null) ? (float)numericUpDownGain.Value : 0f;

            // Unlike exposure, a gain of zero passes; only negative values are rejected.
            if (wantedValue < 0 || _device == null || wantedValue == _device.Gain) return;

            if (_device.SetManualGain(wantedValue))
            {
                _changedGain = false;
            }
            else
            {
                numericUpDownGain.Value = (decimal)_device.Gain;
            }
        }

        private void ApplyChange_BlkLvlv()
        {
            // Untouched boxes are never written.
            if (!_changedBlkLvl) return;

            double wantedValue = (numericUpDownBlackLevel != null) ? ((double)numericUpDownBlackLevel.Value) : 0d;

            // Negative offsets return here without a write and without resetting the box.
            if (wantedValue < 0 || _device == null || wantedValue == _device.BlackLevel) return;

            // The cast to uint drops any fraction, so 40.7 would be sent as 40; the box has no
            // decimal places, so its whole values pass unchanged.
            if (_device.SetManualOffset((float)((uint)wantedValue)))    // [mV] device accepts input ush32
            {
                _changedBlkLvl = false;
            }
            else
            {
                numericUpDownBlackLevel.Value = (decimal)_device.BlackLevel;
            }
        }

        // shutter

        private void trackBarShutter_Scroll(object sender, EventArgs e)
        {
            // Without a device the track bar moves but nothing is sent.
            if (_device == null) return;

            CarefulDispatcherInvoke(() =>
            {
                // Sends the track position, 0 or 1, to the device.
                _device.SetShutter(trackBarShutter.Value);
                // The note reads the device's Shutter flag after the call, not the requested
                // position.
                labelShutter_note.Text = DarkShutterText(_device.Shutter ? 01 : 00);
            }, false);
        }

        /// <summary>
        /// allows true gives track position 1 and, with a device, the "not blocked" note. With no
        /// device the note falls back to the optional text (-1), but the track is still set.
        /// </summary>
        protected override void DisplayInterlockAllowStart(Boolean allows)
        {
            CarefulDispatcherInvoke(() =>
            {
                labelShutter_note.Text = DarkShutterText((_device == null) ? -1 : allows ? 01 : 00);
                trackBarShutter.Value = allows ? 1 : 0;
            }, false);
        }

        #endregion

#region CompactSpectrometerSettingsControl Methods: Event handlers: dark

        /// Triggered by the 'Acquire dark spectrum' button click
        private void buttonDark_Click(object sender, EventArgs e)
        {
            // Without a device the click does nothing.
            if (_device == null) return;

            CarefulDispatcherInvoke(() =>
            {
                // Subscribed on each click; the handler removes itself when the operation
                // finishes.
                _device.FinishedAcquireDarkSpectrum += OnFinishedDarkSpectrumAcquire;

                // Shown on the Subtraction tab before the long operation starts.
                UpdateStatusBar("Acquiring Dark Spectrum...", true);

                // refresh dark spectra
                _device?.AcquireDarkSpectrum_Schedule(false, false, false);
            }, false);
        }

        private void buttonDarkDrop_Click(object sender, EventArgs e)
        {
            if (_device == null) return;

            CarefulDispatcherInvoke(() =>
            {
                _device.FinishedAcquireDarkSpectrum += OnFinishedDarkSpectrumAcquire;

                // Same scheduling call as buttonDark_Click but with true as the first argument,
                // reported through the same completion handler.
                _device?.AcquireDarkSpectrum_Schedule(true, false, false);
            }, false);
        }

        private void OnFinishedDarkSpectrumAcquire(Object sender, OperationResultNotify e)
        {
            // A null result or a missing device skips all handling.
            if (e != null && _device != null)
            {
                // One-shot: removed before the result is handled.
                _device.FinishedAcquireDarkSpectrum -= OnFinishedDarkSpectrumAcquire;

                if (e.ResultCode == 0)
                {
                    // On success the device's message is shown and the dark detail rows reload.
                    UpdateStatusBar(e.ResultMessage, true);

                    ShowTemperatureDetails(_device.DarkSpectrumAcquired);
                }
                else
                {
                    // On failure the rows are left as they were.
                    UpdateStatusBarWithError("Cannot update Dark Spectrum", e.ResultMessage, true);
                }
            }
        }

        /// <summary>
        /// Shows or hides the dark-spectrum rows and refreshes the current temperature box.
        /// </summary>
        private void ShowTemperatureDetails(Boolean showDark)
        {
            // Forced false with no device so the values below are never read from a null device.
            if (_device == null) showDark = false;

            CarefulDispatcherInvoke(() =>
            {
                buttonDarkDrop.Visible = showDark;

                labelDarkExposure.Visible = showDark;
                labelDarkExposure_note.Visible = showDark;
                labelDarkExposure_unit.Visible = showDark;
                numericUpDownDarkExposure.Visible = showDark;

                labelDarkTemperature.Visible = showDark;
                labelDarkTemperature_note.Visible = showDark;
                labelDarkTemperature_unit.Visible = showDark;
                numericUpDownDarkTemperature.Visible = showDark;

                // Values are loaded only when the rows are visible.
                if (showDark)
                {
                    numericUpDownDarkExposure.Value = (decimal)_device.DarkSpectrumExposure;
                    numericUpDownDarkTemperature.Value = (decimal)_device.TemperatureDarkSpectrum;
                }

                if(_device != null)
                {
                    // The current temperature refreshes whenever a device exists, even when the
                    // dark rows are hidden.
                    numericUpDownLatestTemperature.Value = (decimal)_device.TemperatureElectronics;
                }
            }, false);
        }

        #endregion

#region CompactSpectrometerSettingsControl Methods: Event handlers: background

        /// Triggered by the 'Acquire background spectrum' button click
        private void buttonBackground_Click(object sender, EventArgs e)
        {
            // Without a device the click does nothing.
            if (_device == null) return;

            CarefulDispatcherInvoke(() =>
            {
                // Subscribed on each click; the handler removes itself when the operation
                // finishes.
                _device.FinishedAcquireBackgroundSpectrum += OnFinishedBackgroundSpectrumAcquire;

                // Reported on the Subtraction tab, like the dark spectrum.
                UpdateStatusBar("Acquiring Background Spectrum...", true);

                // final background spectrum
                _device.AcquireBackgroundSpectrum_Start(false);
            }, false);
        }


        /// <summary>
        /// Same start call with true instead of false, reported through the same completion
        /// handler.
        /// </summary>
        private void buttonBackgroundDrop_Click(object sender, EventArgs e)
        {
            if (_device == null) return;

            CarefulDispatcherInvoke(() =>
            {
                _device.FinishedAcquireBackgroundSpectrum += OnFinishedBackgroundSpectrumAcquire;

                // final background spectrum
                _device.AcquireBackgroundSpectrum_Start(true);
            }, false);
        }

        /// <summary>
        /// Same pattern as ShowTemperatureDetails, for the background rows.
        /// </summary>
        private void ShowBackgroundDetails(Boolean showBackground)
        {
            // Forced false with no device so BackgroundSpectrumExposure is never read from a null
            // device.
            if (_device == null) showBackground = false;

            CarefulDispatcherInvoke(() =>
            {
                buttonBackgroundDrop.Visible = showBackground;

                labelBackgroundExposure.Visible = showBackground;
                labelBackgroundExposure_note.Visible = showBackground;
                labelBackgroundExposure_unit.Visible = showBackground;
                numericUpDownBackgroundExposure.Visible = showBackground;

                // Values are loaded only when the rows are visible.
                if (showBackground)
                {
                    numericUpDownBackgroundExposure.Value = (decimal)_device.BackgroundSpectrumExposure;
                }

                if (_device != null)
                {
                    // The current temperature refreshes whenever a device exists.
                    numericUpDownLatestTemperature.Value = (decimal)_device.TemperatureElectronics;
                }
            }, false);
        }

        /// <summary>
        /// One-shot completion for both background buttons.
        /// </summary>
        private void OnFinishedBackgroundSpectrumAcquire(Object sender, OperationResultNotify e)
        {
            // A null result or a missing device skips all handling.
            if (e != null && _device != null)
            {
                // Removed before the result is handled.
                _device.FinishedAcquireBackgroundSpectrum -= OnFinishedBackgroundSpectrumAcquire;

                // Success refreshes the rows; an error leaves them as they were.
                if (e.ResultCode == 0)
                {
                    UpdateStatusBar(e.ResultMessage, true);

                    ShowBackgroundDetails(_device.BackgroundSpectrumAcquired);
                }
                else
                {
                    // The error goes to the Subtraction tab's status box.
                    UpdateStatusBarWithError("Cannot update Background Spectrum", e.ResultMessage, true);
                }
            }
        }

        #endregion

#region CompactSpectrometerSettingsControl Methods: Event handlers: Triggering

        /// <summary>
        /// Also runs when UpdateData changes Checked, writing that state back to the device.
        /// </summary>
        private void checkBoxTriggerInput_CheckedChanged(object sender, EventArgs e)
        {
            if (_device == null) return;

            CarefulDispatcherInvoke(async () =>
            {
                // Checked sends 1f and unchecked sends 0f; the call is awaited with no
                // cancellation.
                await _device.SetTriggerInAsync(checkBoxTriggerInput.Checked ? 1f : 0f, CancellationToken.None);
            }, false);
        }

        /// <summary>
        /// Scroll fires for user moves of the track bar, not when UpdateData sets its Value.
        /// </summary>
        private void trackBarFrontIn_Scroll(object sender, EventArgs e)
        {
            if (_device == null) return;

            CarefulDispatcherInvoke(() =>
            {
                // Sends track position 0 or 1; the label then follows the device's reported slope,
                // so 1 reads "Falling".
                _device.SetTriggerInSlope(trackBarFrontIn.Value);
                labelInputSlope.Text = InputSlopeText(_device.InputTriggerSlope);
            }, false);
        }

        /// <summary>
        /// Also runs when UpdateData changes Checked.
        /// </summary>
        private void checkBoxTriggerInAveNoWait_CheckedChanged(object sender, EventArgs e)
        {
            if (_device == null) return;

            CarefulDispatcherInvoke(() =>
            {
                // Sends 1f or 0f, then updates the description from the device's reported state.
                _device.SetTriggerInNoWait(checkBoxTriggerInAveNoWait.Checked ? 1f : 0f);
                labelTriggerInAveNoWait.Text = InputAveNoWaitText(_device.InputTriggerAveNoWait);
            }, false);
        }

        /// <summary>
        /// true gives the single-trigger text; false gives the one-frame-per-trigger text.
        /// </summary>
        static readonly Func<Boolean, String> InputAveNoWaitText = (Boolean noWait) =>
        {
            return (noWait) ? "Acquire all Frames for Hardware Averaging on single Input Trigger." :
                              "Collect Frames for Hardware Averaging from Input Triggers one-by-one.";
        };

        /// <summary>
        /// For example, true gives "Start Acquisition on Falling Edge of the Input TTL signal."
        /// </summary>
        static readonly Func<Boolean, String> InputSlopeText = (Boolean slope) =>
        {
            return "Start Acquisition on " + (slope ? "Falling" : "Rising") + " Edge of the Input TTL signal.";
        };

        /// <summary>
        /// Fires on every value change, including those made by UpdateData.
        /// </summary>
        private void numericUpDownDelayOut_ValueChanged(object sender, EventArgs e)
        {
            if (_device == null) return;

            CarefulDispatcherInvoke(() =>
            {
                // The delay in ms is sent as float, within the box's range of -1000 to 1000.
                _device.SetTriggerOut((float)numericUpDownDelayOut.Value);
            }, false);
        }

        #endregion
    }
}
