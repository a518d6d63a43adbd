/*
 * Shows and edits the settings of one compact spectrometer held in the inherited `_device`, across
 * tabs for acquisition, calibration, connectivity and advanced options. `UpdateData` reads the
 * device and refills the controls through `CarefulDispatcherInvoke`. The numeric boxes only mark
 * themselves dirty; `ApplySettings` later writes the marked values, then the trigger and Ethernet
 * settings, and ends with `Halt`. Several radio buttons and the delay box write to the device the
 * moment they change. Long operations (dark, background, factory reset, Ethernet update) subscribe
 * to a device "finished" event, and each handler unsubscribes itself. `_skipUpdate` blocks
 * refreshes while an apply or an Ethernet update is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Globalization;

using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Ethernet;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;
using Thorlabs.ManagedClient.CompactSpectrograph.Config;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    /// <summary>
    /// Settings panel built on `SpectrometerCommonControl`, which supplies `_device`, the
    /// dispatcher helper, `_standardInfo` and `_postponedException`.
    /// </summary>
    public class CctSettingsControl : SpectrometerCommonControl
    {
        /// <summary>
        /// Set by `ApplySettings` for the length of an apply, so that `UpdateData` returns at once.
        /// The `finally` block clears it unless an Ethernet update is pending. In that case
        /// `Device_FinishedUpdateEthernetSettings` sets it to whether that update failed.
        /// </summary>
        private bool _skipUpdate;
        /// <summary>
        /// Dirty flags set by the `ValueChanged` handlers. `UpdateData` clears them before
        /// assigning `Value`, so a refresh that changes a box sets its flag again. For that reason
        /// each `ApplyChange_*` also compares the target with the device value before writing.
        /// </summary>
        private bool _changedExposure;
        private bool _changedAverage;
        private bool _changedGain;
        private bool _changedBlkLvl;
        /// <summary>
        /// Set by `radioButtonHwTrigInOn_CheckedChanged` when the selected mode differs from the
        /// device, and read by `ApplyChange_Trigger`.
        /// </summary>
        private bool _changedTriggerMode;
        /// <summary>
        /// Baseline for the summed widths of the static labels. While it is zero,
        /// `ShapeGeometryAtDpiScale_STA` returns 1 and leaves the fonts as they are.
        /// </summary>
        private int _initialWidthStaticLabels;
        /// <summary>
        /// Set once any Ethernet apply has run. From then on, `PopulateEthernetDetails` keeps the
        /// address boxes visible even in DHCP mode without an Ethernet link.
        /// </summary>
        private bool _ethernetChanged;
        /// <summary>
        /// Settings object stored by the last `PopulateEthernetDetails`.
        /// `TransferEthernetDetails_STA` writes the edited values into this same object, so it
        /// stays null until a refresh has run for a non-virtual device.
        /// </summary>
        private EthernetSettings _ethernet;
        /// <summary>
        /// Container disposed in `Dispose` when not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Returns the same note whatever shutter position it is given.
        /// </summary>
        private readonly Func<bool, string> DarkShutterText = (pos) => { return "Position of internal Shutter."; };

        #region Method availability

        /// <summary>
        /// `InitializeComponent` runs first so that every control exists. The `ValueChanged`
        /// handlers are attached after it, so the initial values set there do not mark any box as
        /// dirty. Any exception is stored in `_postponedException` instead of escaping the
        /// constructor.
        /// </summary>
        public CctSettingsControl()
        {
            try {
                InitializeComponent();
                ExtendedVisibility(false);
                labelBottomConnectivity.Text = string.Empty;
                labelVirtualMode.Visible = false;

                numericUpDownExposure.ValueChanged += NumericUpDownExposure_ValueChanged;
                numericUpDownAveHw.ValueChanged += NumericUpDownAveHw_ValueChanged;
                numericUpDownGain.ValueChanged += NumericUpDownGain_ValueChanged;
                numericUpDownBlackLevel.ValueChanged += NumericUpDownBlkLvl_ValueChanged;
                // Together with `ReadOnly` set in `InitializeComponent`, this leaves the box
                // showing only what `ShowBackgroundDetails` writes into it.
                numericUpDownBackgroundExposure.Controls[0].Enabled = false; // blocks setting any value

                // Device-dependent parts start hidden. `UpdateData` shows them once a device
                // reports its state.
                ShowDeviceControls(false);
                ShowDarkAndTemperatureDetails(false);
                ShowBackgroundDetails(false);
                labelPostProcessing.Visible = false;
                labelPostProcessing_note.Visible = false;
                panelPostProcessing_selector.Visible = false;
                // A null map hides the hot-pixel title, grid and all six labels.
                PopulateHotPixelsDetails_STA(null);
            }
            catch (Exception ex) {
                _postponedException = ex;
            }
        }

        #region DPI scaling

        /// <summary>
        /// The four labels are AutoSize, so their widths grow with font and DPI scale. The sum
        /// compared with `_initialWidthStaticLabels` therefore estimates the current scale. At
        /// design size it is 86 + 107 + 184 + 163 = 540.
        /// </summary>
        private int EvaluateWidthStaticLabels()
        {
            var width = 0;
            width += labelExposure_name.Width;
            width += labelAveHw_name.Width;
            width += labelHwAveIntrig_name.Width;
            width += labelHwTriggerOut_name.Width;
            return width;
        }

        /// Set proper font size for all controls on main control pane.
        /// Decreases the font size of controls with the following estimate of fit width to string length:
        /// coef = static Label width (total width) /Initial static Label width <lower for larger text>
        /// fontSize = fontSize / coef    <fontSize decrease, to fit smaller panel width>
        private bool AmendFontsAtDpiScale_STA(float coef)
        {
            // Returns true only when at least one font was replaced. A second call with the same
            // coefficient finds the sizes already set and returns false.
            bool result = false;

            // Scales below 1.1 keep the design font.
            if (coef < 1.1) {
                return result;
            }
            // The base size 9 is divided by the scale; for example, coef 1.5 gives a 6-point font
            // for the four boxes.
            float size = 9 / coef;

            var selected = new List<NumericUpDown>();
            selected.Add(numericUpDownExposure);
            selected.Add(numericUpDownAveHw);
            selected.Add(numericUpDownDelayOut);
            selected.Add(numericUpDownBlackLevel);

            foreach (var ctrl in selected) {
                if (ctrl.Font.Size != size) {
                    // Keeps family, style, unit and character set, and changes only the size.
                    if (ctrl.Font.Clone() is Font font) {
                        ctrl.Font = new Font(font.FontFamily, size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the scale used to shrink fonts, or 1 if none were changed. For example, a
        /// baseline of 540 and a current sum of 810 give 1.5. Since 1.5 is above 1.12, the boxes
        /// get 6-point fonts and 1.5 is returned.
        /// </summary>
        protected override float ShapeGeometryAtDpiScale_STA()
        {
            var labelsTotalWidth = EvaluateWidthStaticLabels();
            float coef = 1;

            if ((_initialWidthStaticLabels > 0) && (labelsTotalWidth > 0)) {
                var currentScale = (float)labelsTotalWidth / _initialWidthStaticLabels;
                // Because this threshold is above the 1.1 check in `AmendFontsAtDpiScale_STA`, a
                // call from here fails there only when no font size differs.
                if (currentScale > 1.12f) {
                    if (AmendFontsAtDpiScale_STA(currentScale)) {
                        coef = currentScale;
                    }
                }
            }
            return coef;
        }

        #endregion

        #region Status Bar

        /// <summary>
        /// Empty text and the "No additional information available." placeholder are dropped, so
        /// the label keeps its previous text.
        /// </summary>
        protected override void UpdateStatusBar(string message, bool printToAdvancedTab = false)
        {
            var target = labelBottomConnectivity;
            if (string.IsNullOrEmpty(message) || message.Contains("No additional information available.")) {
                return;
            }
            CarefulDispatcherInvoke(() => target.Text = message, printToAdvancedTab, false);
        }

        #endregion

        #region Implementation STA

        /// <summary>
        /// Fills the About values once. `_standardInfo` becomes true only after the device values
        /// are written, so a call without a device fills just the driver version and tries again
        /// next time.
        /// </summary>
        protected override void FillStandardInfo_STA()
        {
            if (_standardInfo) {
                return;
            }

            var assembly = Assembly.GetExecutingAssembly();
            // The driver version comes from `DriverLibraryVersionAttribute` on the executing
            // assembly, falling back to its file version.
            if (assembly.GetCustomAttribute<DriverLibraryVersionAttribute>() is DriverLibraryVersionAttribute info) {
                labelAboutDriverVersionValue.Text = info.Version;
            }
            else {
                labelAboutDriverVersionValue.Text = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            }
            if (_device == null) {
                return;
            }

            var isVirtual = _device.IsVirtual;
            labelAboutBoardIdValue.Text = _device.ElectronicsId;
            labelVirtualMode.Visible = isVirtual;
            labelAboutFirmwareValue.Text = _device.GetFirmwareRevision();
            _standardInfo = true;
        }

        #endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// The text names the action the button would take. For example, `ledOn` true gives "Switch
        /// Off Status LED".
        /// </summary>
        private static readonly Func<bool, string> ButtonDisplayTextLED = (ledOn) => {
            return string.Format("Switch {0} Status LED", ledOn ? "Off" : "On");
        };
        private static readonly Func<bool, Color> PanelDisplayColorLED = (ledOn) => {
            return ledOn ? Color.GreenYellow : Color.DarkGray;
        };

        /// <summary>
        /// Formats wavelength with two decimals before the pixel index. For example, key 12 and
        /// value 532.456 give "532.46 nm / Pixel 12".
        /// </summary>
        private static readonly Func<KeyValuePair<int, double>, string> HotPixelText = (hotPixel) => {
            return string.Format("{0:F2} nm / Pixel {1}", hotPixel.Value, hotPixel.Key);
        };

        private static readonly Func<bool, string> InputTrigModeText = (trigOn) => {
            return trigOn ? "Acquisition is started on Trigger Event detected by selected TTL Signal Slope."
                          : "Software starts Acquisition of the Spectrum.";
        };

        private static readonly Func<bool, string> InputAveNoWaitText = (noWait) => {
            return noWait ? "Acquire all Frames for Hardware Averaging on single Input Trigger."
                          : "Collect Frames for Hardware Averaging from Input Triggers one-by-one.";
        };
        /// <summary>
        /// True selects the falling edge, matching `radioButtonHwTrigInSlopeFalling`.
        /// </summary>
        private static readonly Func<bool, string> InputSlopeText = (slope) => {
            return string.Format("In Trigger Mode start Acquisition on {0} Edge of the Input TTL signal.", slope ? "Falling" : "Rising");
        };

        /// <summary>
        /// Full refresh from the device. It returns at once while `_skipUpdate` is set or no device
        /// is registered.
        /// </summary>
        public override void UpdateData()
        {
            if (_skipUpdate) {
                return;
            }

            base.UpdateData();
            if (_device == null) {
                return;
            }

            // The connection state and the shutter, trigger, post-processing, hot-pixel and LED
            // values are read here, before the dispatch. The numeric values are read inside the
            // dispatched block.
            var disconnected = _device.IsOffline;
            DisplayForConnectionState(disconnected);

            var shutterOpen = _device.Shutter;
            var trigOn = _device.InputTrigger;
            var slope = _device.InputTriggerSlope;
            var noWait = _device.InputTriggerAveNoWait;
            var postProcessing = _device.SelectablePostProcessing;
            var hotPixels = _device.GetHotPixelsWavelengths();
            var ledOn = _device.StatusLEDon;

            // Cleared before the boxes are refilled, so only changes made by this refresh can set
            // them again.
            _changedExposure = false;
            _changedAverage = false;
            _changedGain = false;
            _changedBlkLvl = false;

            // `SetExposureLimits` runs first so the exposure box has the device limits before its
            // value is set. `NumericUpDown.Value` throws for values outside `Minimum` to
            // `Maximum`.
            CarefulDispatcherInvoke(() => {
                SetExposureLimits();

                numericUpDownAveHw.Value = (decimal)_device.HardwareAverage;

                numericUpDownGain.Value = (decimal)_device.Gain;
                numericUpDownBlackLevel.Value = (decimal)_device.BlackLevel;

                // Checking radio buttons raises their `CheckedChanged` handlers. For slope,
                // averaging, shutter, LED and post-processing, those handlers write the shown
                // state back to the device. For trigger mode, the handler recomputes
                // `_changedTriggerMode` as false.
                if (trigOn) {
                    radioButtonHwTrigInOn.Checked = true;
                }
                else {
                    radioButtonHwTrigInOff.Checked = true;
                }
                labelHwTriggerInMode.Text = InputTrigModeText(trigOn);

                if (noWait) {
                    radioButtonHwTrigInAveImmediate.Checked = true;
                }
                else {
                    radioButtonHwTrigInAveCollect.Checked = true;
                }
                if (slope) {
                    radioButtonHwTrigInSlopeFalling.Checked = true;
                }
                else {
                    radioButtonHwTrigInSlopeRising.Checked = true;
                }
                labelInputSlope.Text = InputSlopeText(slope);

                // Raises `numericUpDownDelayOut_ValueChanged` when the value changes, which sends
                // the same delay back to the device.
                numericUpDownDelayOut.Value = (decimal)_device.OutputTrigger;

                if (shutterOpen) {
                    radioButtonShutterOpen.Checked = true;
                }
                else {
                    radioButtonShutterClose.Checked = true;
                }
                labelShutter_note.Text = DarkShutterText(shutterOpen);

                if (postProcessing) {
                    DisplayPostProcessingSelection(_device.PostProcessing);
                }
                else {
                    labelPostProcessing.Visible = false;
                    labelPostProcessing_note.Visible = false;
                    panelPostProcessing_selector.Visible = false;
                }

                PopulateHotPixelsDetails_STA(hotPixels);
                DisplayStatusLED_STA(ledOn);
                // For a virtual device, the ID table and the connectivity tab are removed, and all
                // hardware trigger controls are disabled.
                if (_device.IsVirtual) {
                    tableLayoutAboutID.Visible = false;
                    settingsTabControl.TabPages.Remove(tabPageConnectivity);
                    tabPageConnectivity.Visible = false;
                    numericUpDownDelayOut.Enabled = false;
                    panelHwTrigIn.Enabled = false;
                    panelSlope.Enabled = false;
                    panelHwTrigAve.Enabled = false;
                }
            });

            // These two helpers dispatch themselves, so they are called outside the block above.
            ShowDarkAndTemperatureDetails(_device.DarkSpectrumAcquired);
            ShowBackgroundDetails(_device.BackgroundSpectrumAcquired);

            PopulateEthernetDetails();
            CarefulDispatcherInvoke(() => FillStandardInfo_STA(), false);
        }

        /// <summary>
        /// Copies the device exposure and limits into the box, clamping the value first. For
        /// example, exposure 0.005 with minimum 0.01 shows 0.01 and sets `_changedExposure`, so the
        /// next `ApplySettings` writes 0.01 to the device.
        /// </summary>
        private void SetExposureLimits()
        {
            if (_device == null) {
                return;
            }

            var exp = _device.Exposure;
            var expMin = _device.LimitExposureMin;
            var expMax = _device.LimitExposureMax;

            CarefulDispatcherInvoke(() => {
                var expTemp = (decimal)exp;
                var minTemp = (decimal)expMin;
                var maxTemp = (decimal)expMax;
                if (exp < expMin) {
                    expTemp = minTemp;
                    _changedExposure = true;
                }
                if (exp > expMax) {
                    expTemp = maxTemp;
                    _changedExposure = true;
                }

                // The new limits are set before the value, so a clamped value outside the box's
                // old range still fits when Value is assigned.
                numericUpDownExposure.Minimum = minTemp;
                numericUpDownExposure.Maximum = maxTemp;
                numericUpDownExposure.Value = expTemp;
            });
        }

        #endregion

        #region ISettingControl

        /// <summary>
        /// Writes the marked changes in a fixed order: exposure, averaging, gain, black level,
        /// trigger mode, then Ethernet. `Halt` then lets the device write or schedule them.
        /// `_skipUpdate` stays true throughout, so the `UpdateData` calls made inside the steps
        /// return at once, and a single refresh runs in `finally`.
        /// </summary>
        public override void ApplySettings()
        {
            _skipUpdate = true;
            bool updatedAsync = false;
            CarefulDispatcherInvoke(() => {
                try {
                    ApplyChange_Exposure();
                    ApplyChange_Average();

                    ApplyChange_Gain();
                    ApplyChange_BlkLvlv();

                    ApplyChange_Trigger();
                    updatedAsync = ApplyChange_EthernetSettings();

                    Halt();
                }
                catch {
                    throw;
                }
                finally {
                    // While an Ethernet update is pending, the flag stays set and the refresh is
                    // left to `Device_FinishedUpdateEthernetSettings`.
                    if (!updatedAsync) {
                        _skipUpdate = false;
                        UpdateData();
                    }
                }
            });
        }

        /// <summary>
        /// Passes the device on to the wavelength and amplitude calibration controls on their tabs.
        /// </summary>
        protected override void RegisterDeviceInSubControls(SpectrometerCore device)
        {
            wavelengthCalibrationControl1.RegisterCoreDevice(device);
            amplitudeCalibrationControl.RegisterCoreDevice(device);
        }

        #endregion

        #region Details: Connectivity

        /// <summary>
        /// Four outcomes are possible. With no device it reads "Not initialized". Offline and not
        /// forced off gives "Disconnected". Otherwise it gives "Ethernet " or "USB (&lt;hardware
        /// id&gt;) ", with "\n(Disabled)" appended when the device is forced off.
        /// </summary>
        private string ConnectionStatusString
        {
            get {
                if (_device != null) {
                    if (!_device.IsOffline || _device.ForcedDisable) {
                        return _device.EthernetConnected ? "Ethernet " + (_device.ForcedDisable ? "\n(Disabled)" : string.Empty)
                                                         : "USB (" + _device.ConnectedHardwareId + ") " + (_device.ForcedDisable ? "\n(Disabled)" : string.Empty);
                    }
                    else {
                        return "Disconnected";
                    }
                }
                return "Not initialized";
            }
        }

        /// <summary>
        /// Toggles the forced state: an offline device gets 0 and an online one gets 1. The
        /// returned message goes to the status bar before a full refresh.
        /// </summary>
        private void buttonDisconnect_Click(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            CarefulDispatcherInvoke(() => {
                string message;
                _device.SetForceDisconnectedState(_device.IsOffline ? 0 : 1, out message);
                UpdateStatusBar(message);
                UpdateData();
            });
        }

        /// <summary>
        /// The button and note name the action a click would perform, not the current state.
        /// </summary>
        private void DisplayForConnectionState(bool offline)
        {
            CarefulDispatcherInvoke(() => {
                buttonDisconnect.Text = offline ? "Enable" : "Disable";
                labelDisconnect_note.Text = (offline ? "Enable" : "Disable") + " device in ThorSpectra.";
            });
        }

        #endregion

        #region Details: System and Internals

        /// <summary>
        /// Subscribes before triggering, so a completion raised during the call is still seen. If
        /// the trigger is refused, the handler is removed again, and the returned message is shown
        /// either way.
        /// </summary>
        private void buttonResetFactory_Click(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            _device.FinishedRestoreFactory += CloseWhenFinishedRestoreFactory;
            CarefulDispatcherInvoke(() => {
                string message;
                if (!_device.TriggerRestoreFactory(out message)) {
                    _device.FinishedRestoreFactory -= CloseWhenFinishedRestoreFactory;
                }
                labelFactoryReset_note.Text = message;
            });
        }

        /// <summary>
        /// Removes itself first, so each triggered reset is handled once. On result code 0 the
        /// device is registered again through `RegisterCoreDevice`. Any other code shows the
        /// message in a dialog.
        /// </summary>
        private void CloseWhenFinishedRestoreFactory(object sender, OperationResultNotify e)
        {
            if (_device == null || e == null) {
                return;
            }

            _device.FinishedRestoreFactory -= CloseWhenFinishedRestoreFactory;

            if (e.ResultCode == 0) {
                CarefulDispatcherInvoke(() => labelFactoryReset_note.Text = "Factory Settings were restored successfully.");
                RegisterCoreDevice(_device);
            }
            else {
                CarefulDispatcherInvoke(() => labelFactoryReset_note.Text = "Cannot restore Factory Settings.");
                ForkFTSMessageBox.StandardNotificationDialog(e.ResultMessage, "Cannot restore Factory Settings.", false);
            }
        }

        /// <summary>
        /// Toggles the LED, then shows the state read back from the device along with the
        /// electronics temperature.
        /// </summary>
        private void buttonStatusLED_Click(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            CarefulDispatcherInvoke(() => {
                _device.SetStatusLED(_device.StatusLEDon ? 0.0F : 1.0F);
                DisplayStatusLED_STA(_device.StatusLEDon);
                labelLatestTemperature_unit.Text = string.Format("{0} °C", (decimal)_device.TemperatureElectronics);
            });
        }

        /// <summary>
        /// Changing `Checked` here raises `radioButtonStatusLedOn_CheckedChanged`, which writes the
        /// LED state to the device.
        /// </summary>
        private void DisplayStatusLED_STA(bool ledOn)
        {
            if (ledOn) {
                radioButtonStatusLedOn.Checked = true;
            }
            else {
                radioButtonStatusLedOff.Checked = true;
            }
        }

        /// <summary>
        /// Only the "On" button is wired, and its `CheckedChanged` fires on both check and uncheck,
        /// so this covers both directions. If the read-back state equals the request, `Checked`
        /// stays the same and no further event follows.
        /// </summary>
        private void radioButtonStatusLedOn_CheckedChanged(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            CarefulDispatcherInvoke(() => {
                _device.SetStatusLED(radioButtonStatusLedOn.Checked ? 1.0F : 0.0F);
                DisplayStatusLED_STA(_device.StatusLEDon);
                labelLatestTemperature_unit.Text = string.Format("{0} °C", (decimal)_device.TemperatureElectronics);
            });
        }
        #endregion

        #region Details: Acquisition Settings
        /// <summary>
        /// These only mark the value dirty; the device is written by `ApplySettings`.
        /// </summary>
        private void NumericUpDownExposure_ValueChanged(object sender, EventArgs e)
        {
            _changedExposure = true;
        }

        private void NumericUpDownAveHw_ValueChanged(object sender, EventArgs e)
        {
            _changedAverage = true;
        }

        private void NumericUpDownGain_ValueChanged(object sender, EventArgs e)
        {
            _changedGain = true;
        }

        private void NumericUpDownBlkLvl_ValueChanged(object sender, EventArgs e)
        {
            _changedBlkLvl = true;
        }

        /// <summary>
        /// Called last in `ApplySettings`, after every `ApplyChange_*`. Without a device it does
        /// nothing.
        /// </summary>
        private void Halt()
        {
            _device?.WriteOrScheduleMadeChanges();
        }

        /// <summary>
        /// Nothing is written when the box is unmarked, the target is zero or negative, there is no
        /// device, or the value already matches. The flag is cleared only after the device accepts.
        /// </summary>
        private void ApplyChange_Exposure()
        {
            if (!_changedExposure) {
                return;
            }

            var target = numericUpDownExposure != null ? (float)numericUpDownExposure.Value : 10;
            if (target <= 0 || _device == null || target == _device.Exposure) {
                return;
            }

            if (_device.SetManualExposure(target)) {
                _changedExposure = false;
            }
            else {
                var currentVal = (decimal)_device.Exposure;
                // On refusal, the box is reset to the device value only when that value fits the
                // box range, because an out-of-range `Value` would throw.
                if (numericUpDownExposure.Minimum <= currentVal && numericUpDownExposure.Maximum >= currentVal) {
                    numericUpDownExposure.Value = currentVal;
                }
            }
        }

        /// <summary>
        /// Same pattern as exposure, with 1 as the fallback. On refusal, the device value is put
        /// back without a range check.
        /// </summary>
        private void ApplyChange_Average()
        {
            if (!_changedAverage) {
                return;
            }

            var target = numericUpDownAveHw != null ? (float)numericUpDownAveHw.Value : 1;
            if (target <= 0 || _device == null || target == _device.HardwareAverage) {
                return;
            }

            if (!_device.SetHardwareAverage(target)) {
                numericUpDownAveHw.Value = (decimal)_device.HardwareAverage;
            }
            else {
                _changedAverage = false;
            }
        }

        /// <summary>
        /// Zero passes the check here; only negative gains are rejected.
        /// </summary>
        private void ApplyChange_Gain()
        {
            if (!_changedGain) {
                return;
            }

            var target = numericUpDownGain != null ? (float)numericUpDownGain.Value : 0;
            if (target < 0 || _device == null || target == _device.Gain) {
                return;
            }

            if (_device.SetManualGain(target)) {
                _changedGain = false;
            }
            else {
                numericUpDownGain.Value = (decimal)_device.Gain;
            }
        }

        /// <summary>
        /// There is no sign check, so negative offsets inside the box range are sent as they are.
        /// </summary>
        private void ApplyChange_BlkLvlv()
        {
            if (!_changedBlkLvl) {
                return;
            }

            var target = numericUpDownBlackLevel != null ? (float)numericUpDownBlackLevel.Value : 0;
            if (_device == null || target == _device.BlackLevel) {
                return;
            }

            if (_device.SetManualOffset(target)) {
                _changedBlkLvl = false;
            }
            else {
                numericUpDownBlackLevel.Value = (decimal)_device.BlackLevel;
            }
        }

        /// <summary>
        /// Returns true when nothing needs writing, otherwise the device's answer. `Task.Run`
        /// starts the async setter on a pool thread, so its continuations do not need the UI
        /// thread, which is blocked in `Wait` until the setter completes.
        /// </summary>
        private bool ApplyChange_Trigger()
        {
            if (!_changedTriggerMode) {
                return true;
            }

            var targetVal = radioButtonHwTrigInOn.Checked;
            if (_device == null ||  targetVal == _device.InputTrigger) {
                return true;
            }

            var triggeredTask = Task.Run(async () => await _device.SetTriggerInAsync(targetVal ? 1 : 0, CancellationToken.None));
            triggeredTask.Wait();
            var result = triggeredTask.Result;

            if (result) {
                _changedExposure = false;
            }
            else {
                // Restoring the radio button raises `radioButtonHwTrigInOn_CheckedChanged`, which
                // recomputes `_changedTriggerMode` from the device.
                radioButtonHwTrigInOn.Checked = _device.InputTrigger;
            }
            return result;
        }

        /// <summary>
        /// Fires on both check and uncheck of the "Trigger Mode" button. The note text changes at
        /// once, but the device is written later by `ApplySettings`.
        /// </summary>
        private void radioButtonHwTrigInOn_CheckedChanged(object sender, EventArgs e)
        {
            var trigOn = radioButtonHwTrigInOn.Checked;
            if (_device != null) {
                _changedTriggerMode = (trigOn != _device.InputTrigger);
                labelHwTriggerInMode.Text = InputTrigModeText(trigOn);
            }
        }

        /// <summary>
        /// Writes the slope immediately on every change of the "Falling" button. The note updates
        /// only when the device accepts.
        /// </summary>
        private void radioButtonHwTrigInSlopeFalling_CheckedChanged(object sender, EventArgs e)
        {
            var slopeFalling = radioButtonHwTrigInSlopeFalling.Checked;
            if (_device != null) {
                if (_device.SetTriggerInSlope(slopeFalling ? 1 : 0)) {
                    labelInputSlope.Text = InputSlopeText(slopeFalling);
                }
            }
        }

        /// <summary>
        /// Writes the averaging mode immediately; the result is not checked.
        /// </summary>
        private void radioButtonHwTrigInAveImmediate_CheckedChanged(object sender, EventArgs e)
        {
            var takeAveNoWait = radioButtonHwTrigInAveImmediate.Checked;
            if (_device != null) {
                _device.SetTriggerInNoWait(takeAveNoWait ? 1 : 0);
            }
        }

        /// <summary>
        /// Runs for every value change, including those made by `UpdateData`, and sends the delay
        /// in the box's units.
        /// </summary>
        private void numericUpDownDelayOut_ValueChanged(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            CarefulDispatcherInvoke(() => {
                _device.SetTriggerOut((float)numericUpDownDelayOut.Value);
            });
        }

        #endregion

        #region Details: Shutter

        /// <summary>
        /// Writes the shutter at once on every change of the "Open" button, then refreshes the dark
        /// details, which also refreshes the temperature.
        /// </summary>
        private void radioButtonShutterOpen_CheckedChanged(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            var lastShutter = _device.Shutter;
            CarefulDispatcherInvoke(() => {
                _device.SetShutter(radioButtonShutterOpen.Checked ? 1.0F : 0.0F);
                labelShutter_note.Text = DarkShutterText(lastShutter);
                ShowDarkAndTemperatureDetails(_device.DarkSpectrumAcquired);
            });
        }

        /// <summary>
        /// Re-syncs the shutter buttons with the device. Checking them raises
        /// `radioButtonShutterOpen_CheckedChanged` when the state differs.
        /// </summary>
        protected override void DisplayInterlockAllowStart(bool allows)
        {
            if (_device == null) {
                return;
            }

            var shutterOpen = _device.Shutter;
            CarefulDispatcherInvoke(() => {
                if (shutterOpen) {
                    radioButtonShutterOpen.Checked = true;
                }
                else {
                    radioButtonShutterClose.Checked = true;
                }
                labelShutter_note.Text = DarkShutterText(shutterOpen);
                ShowDarkAndTemperatureDetails(_device.DarkSpectrumAcquired);
            });
        }
        #endregion

        #region Details: Dark 

        /// <summary>
        /// Subscribes before scheduling, so the completion handler refreshes the dark details when
        /// the acquisition finishes.
        /// </summary>
        private void buttonDark_Click(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            CarefulDispatcherInvoke(() => {
                _device.FinishedAcquireDarkSpectrum += OnFinishedDarkSpectrumAcquire;
                labelDarkCurrentDetails.Text = "Acquiring Dark Spectrum...";
                _device?.AcquireDarkSpectrum_Schedule(false, false, true);
            });
        }

        /// <summary>
        /// Hides the dark details right away and schedules with the first flag true. It shares the
        /// same completion handler as the capture button.
        /// </summary>
        private void buttonDarkDrop_Click(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            CarefulDispatcherInvoke(() => {
                _device.FinishedAcquireDarkSpectrum += OnFinishedDarkSpectrumAcquire;
                ShowDarkAndTemperatureDetails(false);
                _device?.AcquireDarkSpectrum_Schedule(true, false, false);
            });
        }

        /// <summary>
        /// Unsubscribes on each completion. Each click subscribes again, so every scheduled run
        /// gets one call.
        /// </summary>
        private void OnFinishedDarkSpectrumAcquire(object sender, OperationResultNotify e)
        {
            if (e != null && _device != null) {
                _device.FinishedAcquireDarkSpectrum -= OnFinishedDarkSpectrumAcquire;
                ShowDarkAndTemperatureDetails(_device.DarkSpectrumAcquired);
            }
        }

        /// <summary>
        /// With no device, everything is hidden. A dark temperature of 0 omits the temperature
        /// part. For example, exposure 100, average 5 and temperature 0 give "Current Dark: 100 ms
        /// x 5". With 25.3 it reads "Current Dark: 100 ms x 5 at 25.3 °C".
        /// </summary>
        private void ShowDarkAndTemperatureDetails(bool showDark)
        {
            if (_device == null) {
                showDark = false;
            }
            CarefulDispatcherInvoke(() => {
                buttonDarkDrop.Visible = showDark;
                labelDarkCurrentDetails.Visible = showDark;
                if (_device != null) {
                    var temp = _device.TemperatureDarkSpectrum;
                    labelDarkCurrentDetails.Text = (temp == 0)
                        ? $"Current Dark: {_device.DarkSpectrumExposure} ms x {_device.DarkSpectrumAverage}"
                        : $"Current Dark: {_device.DarkSpectrumExposure} ms x {_device.DarkSpectrumAverage} at {_device.TemperatureDarkSpectrum} °C";
                    labelLatestTemperature_unit.Text = $"{(decimal)_device.TemperatureElectronics} °C";
                }
            });
         }

        /// <summary>
        /// Sets the formatted text and makes the label visible; callers hide unused labels
        /// beforehand.
        /// </summary>
        internal static void DisplayHotPixel(Label position, KeyValuePair<int, double> hotPixel)
        {
            position.Text = HotPixelText(hotPixel);
            position.Visible = true;
        }

        /// <summary>
        /// Shows up to six hot pixels in the dictionary's enumeration order; further entries fall
        /// through the switch. Labels 4 to 6 sit on the first grid row and 1 to 3 on the second.
        /// With three or fewer entries only the second row is filled, and the title's 20-pixel top
        /// margin moves it down toward that row.
        /// </summary>
        private void PopulateHotPixelsDetails_STA(IReadOnlyDictionary<int, double> hotPixels)
        {
            void ResetVisibility(bool isOn, int amount) {
                labelHotPixels.Visible = isOn;
                tableLayoutPanelHotPixels.Visible = isOn;
                labelHotPixels.Margin = new Padding(5, amount > 3 ? 2 : 20, 5, 5);
                labelHotPixel_1.Visible = false;
                labelHotPixel_2.Visible = false;
                labelHotPixel_3.Visible = false;
                labelHotPixel_4.Visible = false;
                labelHotPixel_5.Visible = false;
                labelHotPixel_6.Visible = false;
            }

            if (hotPixels == null || !hotPixels.Any()) {
                ResetVisibility(false, 0);
                return;
            }
            int count = hotPixels.Count;
            if (count == 0) {
                ResetVisibility(false, count);
                return;
            }

            ResetVisibility(true, count);

            int assigned = 0;
            using (var enumerator = hotPixels.GetEnumerator()) {
                while(enumerator.MoveNext()) {
                    var hotPixel = enumerator.Current;
                    switch (assigned) {
                        case 0: DisplayHotPixel(labelHotPixel_1, hotPixel); break;
                        case 1: DisplayHotPixel(labelHotPixel_2, hotPixel); break;
                        case 2: DisplayHotPixel(labelHotPixel_3, hotPixel); break;
                        case 3: DisplayHotPixel(labelHotPixel_4, hotPixel); break;
                        case 4: DisplayHotPixel(labelHotPixel_5, hotPixel); break;
                        case 5: DisplayHotPixel(labelHotPixel_6, hotPixel); break;
                    }
                    assigned++;
                }
            }
        }

        #endregion

        #region Details: Post-Processing

        /// <summary>
        /// Only three representations have a note. Every other value gives an empty string.
        /// </summary>
        private string GetPostProcessingText(Config.TypeSpectrumRepresentation post)
        {
            switch (post) {
                case TypeSpectrumRepresentation.SI_RAW_16:
                    return "Raw spectrum from the Sensor.";
                case TypeSpectrumRepresentation.SI_INTERPOLATION_ONLY_32:
                    return "Interpolation of the spectrum by FFT and zero padding.";
                case TypeSpectrumRepresentation.SI_FFT_INTERPOLATION_32:
                    return "FFT Interpolation with suppression of ringing artefacts.";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Six representations map onto the buttons, and two pairs share a button. Checking a
        /// button raises `radioButtonPostProcessing_CheckedChanged`, which writes the value derived
        /// from the buttons to the device. For `SI_FFT_INTERP_EDGE_WINDOW`, that value is
        /// `SI_FFT_INTERPOLATION_32`.
        /// </summary>
        private void DisplayPostProcessingSelection(Config.TypeSpectrumRepresentation post)
        {
            CarefulDispatcherInvoke(() => {
                labelPostProcessing.Visible = true;
                labelPostProcessing_note.Visible = true;
                panelPostProcessing_selector.Visible = true;

                switch (post) {
                    case TypeSpectrumRepresentation.SI_RAW_16:
                        radioButtonPostRaw.Checked = true;
                        break;
                    case TypeSpectrumRepresentation.SI_INTERPOLATION_ONLY_32:
                        radioButtonPostFft.Checked = true;
                        break;
                    case TypeSpectrumRepresentation.SI_FFT_INTERPOLATION_32:
                        radioButtonResampleSmartInterpWindow.Checked = true;
                        break;
                    case TypeSpectrumRepresentation.SI_RAW_THEN_INTERPOLATION:
                        radioButtonInterpOnly.Checked = true;
                        break;
                    case TypeSpectrumRepresentation.SI_FFT_INTERP_EDGE_WINDOW:
                        radioButtonResampleSmartInterpWindow.Checked = true;
                        break;
                    case TypeSpectrumRepresentation.SI_RAW_AND_INTERP_EDGE_WIN:
                        radioButtonInterpOnly.Checked = true;
                        break;
                }
                labelPostProcessing_note.Text = GetPostProcessingText(post);
            });
        }

        /// <summary>
        /// Fires for both the unchecked and the checked button of a change. radioButtonInterpOnly
        /// is taken only when it raised the event itself. The note updates only if the device
        /// accepts the value.
        /// </summary>
        private void radioButtonPostProcessing_CheckedChanged(object sender, EventArgs e)
        {
            // The checks run in order, and a later match overrides an earlier one. If no button is
            // checked, raw 16-bit is sent.
            Config.TypeSpectrumRepresentation post = Config.TypeSpectrumRepresentation.SI_RAW_16;
            if (radioButtonPostRaw.Checked) {
                post = Config.TypeSpectrumRepresentation.SI_RAW_16;
            }
            if (radioButtonPostFft.Checked) {
                post = Config.TypeSpectrumRepresentation.SI_INTERPOLATION_ONLY_32;
            }
            if (radioButtonResampleSmartInterpWindow.Checked) {
                post = Config.TypeSpectrumRepresentation.SI_FFT_INTERPOLATION_32;
            }
            if (sender == radioButtonInterpOnly && radioButtonInterpOnly.Checked) {
                post = Config.TypeSpectrumRepresentation.SI_RAW_THEN_INTERPOLATION;
            }
            if (_device != null && _device.SetPostProcessing(post)) {
                labelPostProcessing_note.Text = GetPostProcessingText(post);
            }
        }

        #endregion

        #region Details: Background

        /// <summary>
        /// Subscribes before starting, and reports progress on the advanced status output.
        /// </summary>
        private void buttonBackground_Click(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            CarefulDispatcherInvoke(() => {
                _device.FinishedAcquireBackgroundSpectrum += OnFinishedBackgroundSpectrumAcquire;
                UpdateStatusBar("Acquiring Background Spectrum...", true);
                _device.AcquireBackgroundSpectrum_Start(false);
            });
        }

        /// <summary>
        /// Starting with `true` drops the stored background. Completion is reported through the
        /// same handler.
        /// </summary>
        private void buttonBackgroundDrop_Click(object sender, EventArgs e)
        {
            if (_device == null) {
                return;
            }

            CarefulDispatcherInvoke(() => {
                _device.FinishedAcquireBackgroundSpectrum += OnFinishedBackgroundSpectrumAcquire;
                _device.AcquireBackgroundSpectrum_Start(true);
            });
        }

        /// <summary>
        /// Without a device, everything is hidden. When shown, the read-only box receives the
        /// background exposure. An electronics temperature of 0 clears the temperature text.
        /// </summary>
        private void ShowBackgroundDetails(bool showBackground)
        {
            if (_device == null) {
                showBackground = false;
            }
            CarefulDispatcherInvoke(() => {
                buttonBackgroundDrop.Visible = showBackground;
                labelBackgroundExposure.Visible = showBackground;
                labelBackgroundExposure_note.Visible = showBackground;
                labelBackgroundExposure_unit.Visible = showBackground;
                numericUpDownBackgroundExposure.Visible = showBackground;

                if (showBackground) {
                    numericUpDownBackgroundExposure.Value = (decimal)_device.BackgroundSpectrumExposure;
                }
                if (_device != null) {
                    labelLatestTemperature_unit.Text = (_device.TemperatureElectronics == 0) ? string.Empty
                                                     : $"{(decimal)_device.TemperatureElectronics} °C";
                }
            });
        }

        /// <summary>
        /// Unsubscribes once per completion. Code 0 reports the message and refreshes the
        /// background controls; any other code reports the error and leaves them as they are.
        /// </summary>
        private void OnFinishedBackgroundSpectrumAcquire(object sender, OperationResultNotify e)
        {
            if (e != null && _device != null) {
                _device.FinishedAcquireBackgroundSpectrum -= OnFinishedBackgroundSpectrumAcquire;
                if (e.ResultCode == 0) {
                    UpdateStatusBar(e.ResultMessage, true);
                    ShowBackgroundDetails(_device.BackgroundSpectrumAcquired);
                }
                else {
                    UpdateStatusBarWithError("Cannot update Background Spectrum", e.ResultMessage, true);
                }
            }
        }
		#endregion

        #region Details: Ethernet

        /// <summary>
        /// Skipped for virtual devices, whose connectivity tab is removed. The label prefix follows
        /// `IsDynamicAddress`, while the checkbox follows `ModeDhcp`.
        /// </summary>
        private void PopulateEthernetDetails()
        {
            if (_device == null || _device.IsVirtual) {
                return;
            }

            var ethernet = new EthernetSettings(_device.EthernetSettingsLocal);
            var isDynamic = ethernet.IsDynamicAddress;
            var prefix = isDynamic ? "DHCP " : "Static ";

            CarefulDispatcherInvoke(() => {
                // The address boxes are shown when Ethernet is connected, after any apply, or when
                // DHCP is off. For example, USB with DHCP on and nothing applied hides them.
                var ethernetEditable = _device.EthernetConnected || _ethernetChanged || !ethernet.ModeDhcp;

                labelConnectionStatus.Text = ConnectionStatusString;
                checkBoxDHCP.Checked = ethernet.ModeDhcp;
                labelAddressMAC.Text = ethernet.AddressMac?.ToString() ?? "unknown";

                maskedTextBoxIP.Text = ethernet.AddressIp?.ToString() ?? string.Empty;
                maskedTextBoxGateway.Text = ethernet.AddressGateaway?.ToString() ?? string.Empty;
                maskedTextBoxSubnetMask.Text = ethernet.AddressSubnetworkMask?.ToString() ?? string.Empty;

                labelAddressIP.Text = prefix + "IP Address:";
                labelAddressGateway.Text = prefix + "Gateway Address:";
                labelAddressSubnetworkMask.Text = prefix + "IPv4 Subnetwork Mask:";

                maskedTextBoxIP.Visible = ethernetEditable;
                maskedTextBoxGateway.Visible = ethernetEditable;
                maskedTextBoxSubnetMask.Visible = ethernetEditable;

                labelAddressIP.Visible = ethernetEditable;
                labelAddressGateway.Visible = ethernetEditable;
                labelAddressSubnetworkMask.Visible = ethernetEditable;

                // Stored last, inside the dispatched block, so `TransferEthernetDetails_STA` edits
                // the settings shown here.
                _ethernet = ethernet;
            });
        }

        /// <summary>
        /// Writes the checkbox and the three masked texts into `_ethernet` itself and returns it.
        /// It returns null when no refresh has stored settings.
        /// </summary>
        private EthernetSettings TransferEthernetDetails_STA()
        {
            var settings = _ethernet;
            if (settings != null) {
                settings.ModeDhcp = checkBoxDHCP.Checked;
                settings.AddressIp = new TypeMaskIp(maskedTextBoxIP.Text);
                settings.AddressGateaway = new TypeMaskIp(maskedTextBoxGateway.Text);
                settings.AddressSubnetworkMask = new TypeMaskIp(maskedTextBoxSubnetMask.Text);
            }
            return settings;
        }

        /// Called on the UI thread only !!!
        private bool ApplyChange_EthernetSettings()
        {
            // A true result from `SetEthernetSettings` means an asynchronous update must run. A
            // true return from this method tells `ApplySettings` to leave `_skipUpdate` set until
            // `Device_FinishedUpdateEthernetSettings` runs.
            if (_device == null) {
                return false;
            }

            var settings = TransferEthernetDetails_STA();
            var pending = _device.SetEthernetSettings(settings);
            _ethernetChanged = true;
            if (pending) {
                _device.FinishedUpdateEthernetSettings += Device_FinishedUpdateEthernetSettings;
                var results = _device.UpdateEthernetSettings_Start(out var message);
                UpdateStatusBar(message);
                if (results) {
                    return true;
                }
                // Starting the update failed, so the handler is removed and nothing is pending.
                _device.FinishedUpdateEthernetSettings -= Device_FinishedUpdateEthernetSettings;
                pending = false;
            }
            if (!pending) {
                // When called from `ApplySettings`, this returns at once because `_skipUpdate` is
                // set, and the refresh happens in its `finally`.
                UpdateData();
            }
            return pending;
        }

        /// <summary>
        /// Result code 0 clears `_skipUpdate` so the refresh runs. A failed result, or a null
        /// argument (null is not equal to 0), sets it, and the refresh returns at once.
        /// </summary>
        private void Device_FinishedUpdateEthernetSettings(object sender, OperationResultNotify e)
        {
            if (_device != null) {
                _device.FinishedUpdateEthernetSettings -= Device_FinishedUpdateEthernetSettings;
            }
            _skipUpdate = e?.ResultCode != 0;
            UpdateData();
            var message = e?.ResultMessage;
            if (!string.IsNullOrEmpty(message)) {
                if (e.ResultCode == 0) {
                    UpdateStatusBar(message);
                }
                else {
                    UpdateStatusBarWithError("Cannot update Ethernet Settings", message);
                }
            }
        }

        /// <summary>
        /// Updates only the explanation; the mode reaches the device on `ApplySettings`.
        /// </summary>
        private void checkBoxDHCP_CheckedChanged(object sender, EventArgs e)
        {
            labelSelectionDHCP.Text = checkBoxDHCP.Checked ? "Use DHCP to assign IP Address" : "Use Static IPv4 settings";
        }

        /// <summary>
        /// Does nothing; `ExtendedVisibility` hides its button.
        /// </summary>
        private void buttonTextualIO_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region Window Form Details

        /// <summary>
        /// Disposes the component container when disposing, then lets the base class dispose the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the six tab pages, their table layouts and all child controls, with layout
        /// suspended until the end. The `Minimum` and `Maximum` limits set here bound every value
        /// `UpdateData` may assign, except for exposure, whose limits `SetExposureLimits` replaces.
        /// </summary>
        private void InitializeComponent()
        {
            this.settingsTabControl = new System.Windows.Forms.TabControl();
            this.tabPageCompactAcquire = new System.Windows.Forms.TabPage();
            this.tableLayoutAcquire = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutAcquisition = new System.Windows.Forms.TableLayoutPanel();
            this.labelExposure_name = new System.Windows.Forms.Label();
            this.labelAveHw_name = new System.Windows.Forms.Label();
            this.labelDarkSpectrum = new System.Windows.Forms.Label();
            this.buttonDark = new System.Windows.Forms.Button();
            this.labelDarkCurrentDetails = new System.Windows.Forms.Label();
            this.labelDark_note = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelExposure_note = new System.Windows.Forms.Label();
            this.buttonDarkDrop = new System.Windows.Forms.Button();
            this.panelShutter = new System.Windows.Forms.Panel();
            this.radioButtonShutterClose = new System.Windows.Forms.RadioButton();
            this.radioButtonShutterOpen = new System.Windows.Forms.RadioButton();
            this.labelShutter_titel = new System.Windows.Forms.Label();
            this.labelShutter_note = new System.Windows.Forms.Label();
            this.labelHwTriggerOut_note1 = new System.Windows.Forms.Label();
            this.labelHwTriggerOut_name = new System.Windows.Forms.Label();
            this.labelHwTriggerOut = new System.Windows.Forms.Label();
            this.panelHwTrigIn = new System.Windows.Forms.Panel();
            this.radioButtonHwTrigInOn = new System.Windows.Forms.RadioButton();
            this.radioButtonHwTrigInOff = new System.Windows.Forms.RadioButton();
            this.label17 = new System.Windows.Forms.Label();
            this.panelSlope = new System.Windows.Forms.Panel();
            this.radioButtonHwTrigInSlopeFalling = new System.Windows.Forms.RadioButton();
            this.radioButtonHwTrigInSlopeRising = new System.Windows.Forms.RadioButton();
            this.labelInputSlope = new System.Windows.Forms.Label();
            this.labelHwAveIntrig_name = new System.Windows.Forms.Label();
            this.panelHwTrigAve = new System.Windows.Forms.Panel();
            this.radioButtonHwTrigInAveCollect = new System.Windows.Forms.RadioButton();
            this.radioButtonHwTrigInAveImmediate = new System.Windows.Forms.RadioButton();
            this.labelHwTriggerInMode = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.labelExposure_ms = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.numericUpDownExposure = new System.Windows.Forms.NumericUpDown();
            this.panel3 = new System.Windows.Forms.Panel();
            this.numericUpDownAveHw = new System.Windows.Forms.NumericUpDown();
            this.panel4 = new System.Windows.Forms.Panel();
            this.numericUpDownDelayOut = new System.Windows.Forms.NumericUpDown();
            this.tabPageDarkBackg = new System.Windows.Forms.TabPage();
            this.tableLayoutExtendedAcquire = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutExpert = new System.Windows.Forms.TableLayoutPanel();
            this.labelBackgroundTitle = new System.Windows.Forms.Label();
            this.buttonBackground = new System.Windows.Forms.Button();
            this.numericUpDownBackgroundExposure = new System.Windows.Forms.NumericUpDown();
            this.labelBackgroundExposure_unit = new System.Windows.Forms.Label();
            this.buttonBackgroundDrop = new System.Windows.Forms.Button();
            this.labelBackgroundExposure = new System.Windows.Forms.Label();
            this.labelBackgroundExposure_note = new System.Windows.Forms.Label();
            this.labelBackground_note = new System.Windows.Forms.Label();
            this.tabPageCompactCalib = new System.Windows.Forms.TabPage();
            this.wavelengthCalibrationControl1 = new WavelengthCalibrationControl();
            this.tabPageCompactAmplitude = new System.Windows.Forms.TabPage();
            this.amplitudeCalibrationControl = new AmplitudeCorrectionControl();
            this.tabPageConnectivity = new System.Windows.Forms.TabPage();
            this.tableLayoutAbout = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutAboutEthernet = new System.Windows.Forms.TableLayoutPanel();
            this.labelConnectivity = new System.Windows.Forms.Label();
            this.labelDisconnect_note = new System.Windows.Forms.Label();
            this.labelConnectionStatus = new System.Windows.Forms.Label();
            this.buttonDisconnect = new System.Windows.Forms.Button();
            this.labelConnectivityComment = new System.Windows.Forms.Label();
            this.labelConnectivityType = new System.Windows.Forms.Label();
            this.labelAddressPort = new System.Windows.Forms.Label();
            this.labelAddressMAC = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.maskedTextBoxSubnetMask = new System.Windows.Forms.MaskedTextBox();
            this.labelAddressSubnetworkMask = new System.Windows.Forms.Label();
            this.labelAddressGateway = new System.Windows.Forms.Label();
            this.maskedTextBoxGateway = new System.Windows.Forms.MaskedTextBox();
            this.maskedTextBoxIP = new System.Windows.Forms.MaskedTextBox();
            this.labelAddressIP = new System.Windows.Forms.Label();
            this.labelAboutEthernet = new System.Windows.Forms.Label();
            this.checkBoxDHCP = new System.Windows.Forms.CheckBox();
            this.labelSelectionDHCP = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.tableLayoutAboutSoftware = new System.Windows.Forms.TableLayoutPanel();
            this.labelBottomConnectivity = new System.Windows.Forms.Label();
            this.tabPageAdvanced = new System.Windows.Forms.TabPage();
            this.tableLayoutAdvanced = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutCompactExposure = new System.Windows.Forms.TableLayoutPanel();
            this.labelBlackLevel_counts = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonStatusLedOff = new System.Windows.Forms.RadioButton();
            this.radioButtonStatusLedOn = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.panelPostProcessing_selector = new System.Windows.Forms.Panel();
            this.radioButtonResampleSmartInterpWindow = new System.Windows.Forms.RadioButton();
            this.radioButtonPostFft = new System.Windows.Forms.RadioButton();
            this.radioButtonPostRaw = new System.Windows.Forms.RadioButton();
            this.labelBlackLevel_name = new System.Windows.Forms.Label();
            this.labelLatestTemperature = new System.Windows.Forms.Label();
            this.labelLatestTemperature_unit = new System.Windows.Forms.Label();
            this.labelPostProcessing = new System.Windows.Forms.Label();
            this.labelBlackLevel_note = new System.Windows.Forms.Label();
            this.labelPostProcessing_note = new System.Windows.Forms.Label();
            this.labelLatestTemperature_note = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.numericUpDownBlackLevel = new System.Windows.Forms.NumericUpDown();
            this.tableLayoutAboutID = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelHotPixels = new System.Windows.Forms.TableLayoutPanel();
            this.labelHotPixel_2 = new System.Windows.Forms.Label();
            this.labelHotPixel_1 = new System.Windows.Forms.Label();
            this.labelHotPixel_6 = new System.Windows.Forms.Label();
            this.labelHotPixel_5 = new System.Windows.Forms.Label();
            this.labelHotPixel_4 = new System.Windows.Forms.Label();
            this.labelHotPixel_3 = new System.Windows.Forms.Label();
            this.labelAboutFirmwareValue = new System.Windows.Forms.Label();
            this.labelAboutFirmware = new System.Windows.Forms.Label();
            this.labelHotPixels = new System.Windows.Forms.Label();
            this.labelAboutBoardIdValue = new System.Windows.Forms.Label();
            this.labelAboutBoardId = new System.Windows.Forms.Label();
            this.labelAboutDriverVersion = new System.Windows.Forms.Label();
            this.labelAboutDriverVersionValue = new System.Windows.Forms.Label();
            this.labelVirtualMode = new System.Windows.Forms.Label();
            this.buttonTextualIO = new System.Windows.Forms.Button();
            this.buttonResetFactory = new System.Windows.Forms.Button();
            this.labelFactoryReset_note = new System.Windows.Forms.Label();
            this.radioButtonInterpOnly = new System.Windows.Forms.RadioButton();
            this.label6 = new System.Windows.Forms.Label();
            this.labelGain_name = new System.Windows.Forms.Label();
            this.labelGain_dB = new System.Windows.Forms.Label();
            this.numericUpDownGain = new System.Windows.Forms.NumericUpDown();
            this.labelGain_note = new System.Windows.Forms.Label();
            this.settingsTabControl.SuspendLayout();
            this.tabPageCompactAcquire.SuspendLayout();
            this.tableLayoutAcquire.SuspendLayout();
            this.tableLayoutAcquisition.SuspendLayout();
            this.panelShutter.SuspendLayout();
            this.panelHwTrigIn.SuspendLayout();
            this.panelSlope.SuspendLayout();
            this.panelHwTrigAve.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExposure)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAveHw)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelayOut)).BeginInit();
            this.tabPageDarkBackg.SuspendLayout();
            this.tableLayoutExtendedAcquire.SuspendLayout();
            this.tableLayoutExpert.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBackgroundExposure)).BeginInit();
            this.tabPageCompactCalib.SuspendLayout();
            this.tabPageCompactAmplitude.SuspendLayout();
            this.tabPageConnectivity.SuspendLayout();
            this.tableLayoutAbout.SuspendLayout();
            this.tableLayoutAboutEthernet.SuspendLayout();
            this.tableLayoutAboutSoftware.SuspendLayout();
            this.tabPageAdvanced.SuspendLayout();
            this.tableLayoutAdvanced.SuspendLayout();
            this.tableLayoutCompactExposure.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelPostProcessing_selector.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBlackLevel)).BeginInit();
            this.tableLayoutAboutID.SuspendLayout();
            this.tableLayoutPanelHotPixels.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).BeginInit();
            this.SuspendLayout();
            // 
            // settingsTabControl
            // 
            this.settingsTabControl.Controls.Add(this.tabPageCompactAcquire);
            this.settingsTabControl.Controls.Add(this.tabPageDarkBackg);
            this.settingsTabControl.Controls.Add(this.tabPageCompactCalib);
            this.settingsTabControl.Controls.Add(this.tabPageCompactAmplitude);
            this.settingsTabControl.Controls.Add(this.tabPageConnectivity);
            this.settingsTabControl.Controls.Add(this.tabPageAdvanced);
            this.settingsTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.settingsTabControl.ItemSize = new System.Drawing.Size(70, 50);
            this.settingsTabControl.Location = new System.Drawing.Point(0, 0);
            this.settingsTabControl.Multiline = true;
            this.settingsTabControl.Name = "settingsTabControl";
            this.settingsTabControl.SelectedIndex = 0;
            this.settingsTabControl.Size = new System.Drawing.Size(661, 402);
            this.settingsTabControl.TabIndex = 0;
            // 
            // tabPageCompactAcquire
            // 
            this.tabPageCompactAcquire.Controls.Add(this.tableLayoutAcquire);
            this.tabPageCompactAcquire.Location = new System.Drawing.Point(4, 54);
            this.tabPageCompactAcquire.Name = "tabPageCompactAcquire";
            this.tabPageCompactAcquire.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCompactAcquire.Size = new System.Drawing.Size(653, 344);
            this.tabPageCompactAcquire.TabIndex = 4;
            this.tabPageCompactAcquire.Text = "Acquisition";
            this.tabPageCompactAcquire.UseVisualStyleBackColor = true;
            // 
            // tableLayoutAcquire
            // 
            this.tableLayoutAcquire.ColumnCount = 1;
            this.tableLayoutAcquire.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAcquire.Controls.Add(this.tableLayoutAcquisition, 0, 0);
            this.tableLayoutAcquire.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutAcquire.Name = "tableLayoutAcquire";
            this.tableLayoutAcquire.Padding = new System.Windows.Forms.Padding(3);
            this.tableLayoutAcquire.RowCount = 1;
            this.tableLayoutAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 338F));
            this.tableLayoutAcquire.Size = new System.Drawing.Size(653, 344);
            this.tableLayoutAcquire.TabIndex = 0;
            // 
            // tableLayoutAcquisition
            // 
            this.tableLayoutAcquisition.ColumnCount = 5;
            this.tableLayoutAcquisition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutAcquisition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 15F));
            this.tableLayoutAcquisition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 5F));
            this.tableLayoutAcquisition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 13.33333F));
            this.tableLayoutAcquisition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutAcquisition.Controls.Add(this.labelExposure_name, 0, 0);
            this.tableLayoutAcquisition.Controls.Add(this.labelAveHw_name, 0, 1);
            this.tableLayoutAcquisition.Controls.Add(this.labelDarkSpectrum, 0, 2);
            this.tableLayoutAcquisition.Controls.Add(this.buttonDark, 1, 2);
            this.tableLayoutAcquisition.Controls.Add(this.labelDarkCurrentDetails, 1, 3);
            this.tableLayoutAcquisition.Controls.Add(this.labelDark_note, 4, 2);
            this.tableLayoutAcquisition.Controls.Add(this.label3, 4, 1);
            this.tableLayoutAcquisition.Controls.Add(this.labelExposure_note, 4, 0);
            this.tableLayoutAcquisition.Controls.Add(this.buttonDarkDrop, 3, 2);
            this.tableLayoutAcquisition.Controls.Add(this.panelShutter, 1, 4);
            this.tableLayoutAcquisition.Controls.Add(this.labelShutter_titel, 0, 4);
            this.tableLayoutAcquisition.Controls.Add(this.labelShutter_note, 4, 4);
            this.tableLayoutAcquisition.Controls.Add(this.labelHwTriggerOut_note1, 4, 5);
            this.tableLayoutAcquisition.Controls.Add(this.labelHwTriggerOut_name, 0, 5);
            this.tableLayoutAcquisition.Controls.Add(this.labelHwTriggerOut, 0, 6);
            this.tableLayoutAcquisition.Controls.Add(this.panelHwTrigIn, 1, 6);
            this.tableLayoutAcquisition.Controls.Add(this.label17, 0, 7);
            this.tableLayoutAcquisition.Controls.Add(this.panelSlope, 1, 7);
            this.tableLayoutAcquisition.Controls.Add(this.labelInputSlope, 4, 7);
            this.tableLayoutAcquisition.Controls.Add(this.labelHwAveIntrig_name, 0, 8);
            this.tableLayoutAcquisition.Controls.Add(this.panelHwTrigAve, 1, 8);
            this.tableLayoutAcquisition.Controls.Add(this.labelHwTriggerInMode, 4, 6);
            this.tableLayoutAcquisition.Controls.Add(this.label5, 4, 8);
            this.tableLayoutAcquisition.Controls.Add(this.labelExposure_ms, 2, 0);
            this.tableLayoutAcquisition.Controls.Add(this.label16, 2, 1);
            this.tableLayoutAcquisition.Controls.Add(this.label12, 2, 5);
            this.tableLayoutAcquisition.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutAcquisition.Controls.Add(this.panel3, 1, 1);
            this.tableLayoutAcquisition.Controls.Add(this.panel4, 1, 5);
            this.tableLayoutAcquisition.Location = new System.Drawing.Point(13, 13);
            this.tableLayoutAcquisition.Margin = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.tableLayoutAcquisition.Name = "tableLayoutAcquisition";
            this.tableLayoutAcquisition.RowCount = 9;
            this.tableLayoutAcquisition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutAcquisition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutAcquisition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutAcquisition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutAcquisition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 46F));
            this.tableLayoutAcquisition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 48F));
            this.tableLayoutAcquisition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAcquisition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAcquisition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAcquisition.Size = new System.Drawing.Size(627, 328);
            this.tableLayoutAcquisition.TabIndex = 5;
            // 
            // labelExposure_name
            // 
            this.labelExposure_name.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelExposure_name.AutoSize = true;
            this.labelExposure_name.Location = new System.Drawing.Point(118, 5);
            this.labelExposure_name.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelExposure_name.Name = "labelExposure_name";
            this.labelExposure_name.Size = new System.Drawing.Size(86, 13);
            this.labelExposure_name.TabIndex = 4;
            this.labelExposure_name.Text = "Integration Time:";
            // 
            // labelAveHw_name
            // 
            this.labelAveHw_name.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAveHw_name.AutoSize = true;
            this.labelAveHw_name.Location = new System.Drawing.Point(97, 35);
            this.labelAveHw_name.Margin = new System.Windows.Forms.Padding(5);
            this.labelAveHw_name.Name = "labelAveHw_name";
            this.labelAveHw_name.Size = new System.Drawing.Size(107, 13);
            this.labelAveHw_name.TabIndex = 7;
            this.labelAveHw_name.Text = "Hardware Averaging:";
            // 
            // labelDarkSpectrum
            // 
            this.labelDarkSpectrum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDarkSpectrum.AutoSize = true;
            this.labelDarkSpectrum.Location = new System.Drawing.Point(123, 69);
            this.labelDarkSpectrum.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelDarkSpectrum.Name = "labelDarkSpectrum";
            this.labelDarkSpectrum.Size = new System.Drawing.Size(81, 13);
            this.labelDarkSpectrum.TabIndex = 9;
            this.labelDarkSpectrum.Text = "Dark Spectrum:";
            // 
            // buttonDark
            // 
            this.buttonDark.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDark.AutoSize = true;
            this.tableLayoutAcquisition.SetColumnSpan(this.buttonDark, 2);
            this.buttonDark.Location = new System.Drawing.Point(214, 67);
            this.buttonDark.Margin = new System.Windows.Forms.Padding(5, 3, 5, 0);
            this.buttonDark.Name = "buttonDark";
            this.buttonDark.Size = new System.Drawing.Size(115, 23);
            this.buttonDark.TabIndex = 11;
            this.buttonDark.Text = "Capture Dark Spectrum";
            this.buttonDark.UseVisualStyleBackColor = true;
            this.buttonDark.Click += new System.EventHandler(this.buttonDark_Click);
            // 
            // labelDarkCurrentDetails
            // 
            this.labelDarkCurrentDetails.AutoSize = true;
            this.tableLayoutAcquisition.SetColumnSpan(this.labelDarkCurrentDetails, 3);
            this.labelDarkCurrentDetails.Location = new System.Drawing.Point(214, 94);
            this.labelDarkCurrentDetails.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.labelDarkCurrentDetails.Name = "labelDarkCurrentDetails";
            this.labelDarkCurrentDetails.Size = new System.Drawing.Size(136, 13);
            this.labelDarkCurrentDetails.TabIndex = 10;
            this.labelDarkCurrentDetails.Text = "(Currently acquired: absent)";
            // 
            // labelDark_note
            // 
            this.labelDark_note.AutoSize = true;
            this.labelDark_note.Location = new System.Drawing.Point(422, 67);
            this.labelDark_note.Margin = new System.Windows.Forms.Padding(5, 3, 0, 0);
            this.labelDark_note.Name = "labelDark_note";
            this.tableLayoutAcquisition.SetRowSpan(this.labelDark_note, 2);
            this.labelDark_note.Size = new System.Drawing.Size(205, 51);
            this.labelDark_note.TabIndex = 38;
            this.labelDark_note.Text = "Take background Spectrum without light, this will be subtracted from each subsequ" +
    "ent measurement to reduce noise.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(422, 33);
            this.label3.Margin = new System.Windows.Forms.Padding(5, 3, 0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(184, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Number of Averages in Spectrometer.";
            // 
            // labelExposure_note
            // 
            this.labelExposure_note.AutoSize = true;
            this.labelExposure_note.Location = new System.Drawing.Point(422, 3);
            this.labelExposure_note.Margin = new System.Windows.Forms.Padding(5, 3, 0, 0);
            this.labelExposure_note.Name = "labelExposure_note";
            this.labelExposure_note.Size = new System.Drawing.Size(195, 13);
            this.labelExposure_note.TabIndex = 2;
            this.labelExposure_note.Text = "Duration of Exposure for a single Frame.";
            // 
            // buttonDarkDrop
            // 
            this.buttonDarkDrop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDarkDrop.Location = new System.Drawing.Point(339, 67);
            this.buttonDarkDrop.Margin = new System.Windows.Forms.Padding(5, 3, 5, 0);
            this.buttonDarkDrop.Name = "buttonDarkDrop";
            this.buttonDarkDrop.Size = new System.Drawing.Size(73, 23);
            this.buttonDarkDrop.TabIndex = 13;
            this.buttonDarkDrop.Text = "Delete";
            this.buttonDarkDrop.UseVisualStyleBackColor = true;
            this.buttonDarkDrop.Click += new System.EventHandler(this.buttonDarkDrop_Click);
            // 
            // panelShutter
            // 
            this.panelShutter.AutoSize = true;
            this.panelShutter.Controls.Add(this.radioButtonShutterClose);
            this.panelShutter.Controls.Add(this.radioButtonShutterOpen);
            this.panelShutter.Location = new System.Drawing.Point(214, 121);
            this.panelShutter.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.panelShutter.Name = "panelShutter";
            this.panelShutter.Size = new System.Drawing.Size(60, 37);
            this.panelShutter.TabIndex = 42;
            // 
            // radioButtonShutterClose
            // 
            this.radioButtonShutterClose.AutoSize = true;
            this.radioButtonShutterClose.Location = new System.Drawing.Point(0, 17);
            this.radioButtonShutterClose.Name = "radioButtonShutterClose";
            this.radioButtonShutterClose.Size = new System.Drawing.Size(57, 17);
            this.radioButtonShutterClose.TabIndex = 1;
            this.radioButtonShutterClose.TabStop = true;
            this.radioButtonShutterClose.Text = "Closed";
            this.radioButtonShutterClose.UseVisualStyleBackColor = true;
            // 
            // radioButtonShutterOpen
            // 
            this.radioButtonShutterOpen.AutoSize = true;
            this.radioButtonShutterOpen.Location = new System.Drawing.Point(0, 0);
            this.radioButtonShutterOpen.Name = "radioButtonShutterOpen";
            this.radioButtonShutterOpen.Size = new System.Drawing.Size(51, 17);
            this.radioButtonShutterOpen.TabIndex = 0;
            this.radioButtonShutterOpen.TabStop = true;
            this.radioButtonShutterOpen.Text = "Open";
            this.radioButtonShutterOpen.UseVisualStyleBackColor = true;
            this.radioButtonShutterOpen.CheckedChanged += new System.EventHandler(this.radioButtonShutterOpen_CheckedChanged);
            // 
            // labelShutter_titel
            // 
            this.labelShutter_titel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelShutter_titel.AutoSize = true;
            this.labelShutter_titel.Location = new System.Drawing.Point(160, 123);
            this.labelShutter_titel.Margin = new System.Windows.Forms.Padding(5);
            this.labelShutter_titel.Name = "labelShutter_titel";
            this.labelShutter_titel.Size = new System.Drawing.Size(44, 13);
            this.labelShutter_titel.TabIndex = 43;
            this.labelShutter_titel.Text = "Shutter:";
            // 
            // labelShutter_note
            // 
            this.labelShutter_note.AutoSize = true;
            this.labelShutter_note.Location = new System.Drawing.Point(422, 123);
            this.labelShutter_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelShutter_note.Name = "labelShutter_note";
            this.labelShutter_note.Size = new System.Drawing.Size(133, 13);
            this.labelShutter_note.TabIndex = 41;
            this.labelShutter_note.Text = "Position of internal Shutter.";
            // 
            // labelHwTriggerOut_note1
            // 
            this.labelHwTriggerOut_note1.AutoSize = true;
            this.labelHwTriggerOut_note1.Location = new System.Drawing.Point(422, 167);
            this.labelHwTriggerOut_note1.Margin = new System.Windows.Forms.Padding(5, 3, 0, 0);
            this.labelHwTriggerOut_note1.Name = "labelHwTriggerOut_note1";
            this.labelHwTriggerOut_note1.Size = new System.Drawing.Size(182, 39);
            this.labelHwTriggerOut_note1.TabIndex = 28;
            this.labelHwTriggerOut_note1.Text = "Time from exposure start to Trigger output. Negative values issue trigger before " +
    "starting of exposure.";
            // 
            // labelHwTriggerOut_name
            // 
            this.labelHwTriggerOut_name.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHwTriggerOut_name.AutoSize = true;
            this.labelHwTriggerOut_name.Location = new System.Drawing.Point(41, 169);
            this.labelHwTriggerOut_name.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.labelHwTriggerOut_name.Name = "labelHwTriggerOut_name";
            this.labelHwTriggerOut_name.Size = new System.Drawing.Size(163, 13);
            this.labelHwTriggerOut_name.TabIndex = 59;
            this.labelHwTriggerOut_name.Text = "Delay for Hardware Trigger OUT:";
            // 
            // labelHwTriggerOut
            // 
            this.labelHwTriggerOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHwTriggerOut.AutoSize = true;
            this.labelHwTriggerOut.Location = new System.Drawing.Point(98, 217);
            this.labelHwTriggerOut.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.labelHwTriggerOut.Name = "labelHwTriggerOut";
            this.labelHwTriggerOut.Size = new System.Drawing.Size(106, 13);
            this.labelHwTriggerOut.TabIndex = 50;
            this.labelHwTriggerOut.Text = "Hardware Trigger IN:";
            // 
            // panelHwTrigIn
            // 
            this.panelHwTrigIn.AutoSize = true;
            this.tableLayoutAcquisition.SetColumnSpan(this.panelHwTrigIn, 3);
            this.panelHwTrigIn.Controls.Add(this.radioButtonHwTrigInOn);
            this.panelHwTrigIn.Controls.Add(this.radioButtonHwTrigInOff);
            this.panelHwTrigIn.Location = new System.Drawing.Point(214, 215);
            this.panelHwTrigIn.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.panelHwTrigIn.Name = "panelHwTrigIn";
            this.panelHwTrigIn.Size = new System.Drawing.Size(92, 34);
            this.panelHwTrigIn.TabIndex = 60;
            // 
            // radioButtonHwTrigInOn
            // 
            this.radioButtonHwTrigInOn.AutoSize = true;
            this.radioButtonHwTrigInOn.Location = new System.Drawing.Point(0, 17);
            this.radioButtonHwTrigInOn.Name = "radioButtonHwTrigInOn";
            this.radioButtonHwTrigInOn.Size = new System.Drawing.Size(88, 17);
            this.radioButtonHwTrigInOn.TabIndex = 1;
            this.radioButtonHwTrigInOn.TabStop = true;
            this.radioButtonHwTrigInOn.Text = "Trigger Mode";
            this.radioButtonHwTrigInOn.UseVisualStyleBackColor = true;
            this.radioButtonHwTrigInOn.CheckedChanged += new System.EventHandler(this.radioButtonHwTrigInOn_CheckedChanged);
            // 
            // radioButtonHwTrigInOff
            // 
            this.radioButtonHwTrigInOff.AutoSize = true;
            this.radioButtonHwTrigInOff.Location = new System.Drawing.Point(0, 0);
            this.radioButtonHwTrigInOff.Name = "radioButtonHwTrigInOff";
            this.radioButtonHwTrigInOff.Size = new System.Drawing.Size(89, 17);
            this.radioButtonHwTrigInOff.TabIndex = 0;
            this.radioButtonHwTrigInOff.TabStop = true;
            this.radioButtonHwTrigInOff.Text = "Free Running";
            this.radioButtonHwTrigInOff.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            this.label17.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(100, 257);
            this.label17.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(104, 13);
            this.label17.TabIndex = 64;
            this.label17.Text = "Slope of TTL Signal:";
            // 
            // panelSlope
            // 
            this.panelSlope.AutoSize = true;
            this.tableLayoutAcquisition.SetColumnSpan(this.panelSlope, 3);
            this.panelSlope.Controls.Add(this.radioButtonHwTrigInSlopeFalling);
            this.panelSlope.Controls.Add(this.radioButtonHwTrigInSlopeRising);
            this.panelSlope.Location = new System.Drawing.Point(214, 255);
            this.panelSlope.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.panelSlope.Name = "panelSlope";
            this.panelSlope.Size = new System.Drawing.Size(86, 34);
            this.panelSlope.TabIndex = 62;
            // 
            // radioButtonHwTrigInSlopeFalling
            // 
            this.radioButtonHwTrigInSlopeFalling.AutoSize = true;
            this.radioButtonHwTrigInSlopeFalling.Location = new System.Drawing.Point(0, 17);
            this.radioButtonHwTrigInSlopeFalling.Name = "radioButtonHwTrigInSlopeFalling";
            this.radioButtonHwTrigInSlopeFalling.Size = new System.Drawing.Size(83, 17);
            this.radioButtonHwTrigInSlopeFalling.TabIndex = 1;
            this.radioButtonHwTrigInSlopeFalling.TabStop = true;
            this.radioButtonHwTrigInSlopeFalling.Text = "Falling Edge";
            this.radioButtonHwTrigInSlopeFalling.UseVisualStyleBackColor = true;
            this.radioButtonHwTrigInSlopeFalling.CheckedChanged += new System.EventHandler(this.radioButtonHwTrigInSlopeFalling_CheckedChanged);
            // 
            // radioButtonHwTrigInSlopeRising
            // 
            this.radioButtonHwTrigInSlopeRising.AutoSize = true;
            this.radioButtonHwTrigInSlopeRising.Location = new System.Drawing.Point(0, 0);
            this.radioButtonHwTrigInSlopeRising.Name = "radioButtonHwTrigInSlopeRising";
            this.radioButtonHwTrigInSlopeRising.Size = new System.Drawing.Size(82, 17);
            this.radioButtonHwTrigInSlopeRising.TabIndex = 0;
            this.radioButtonHwTrigInSlopeRising.TabStop = true;
            this.radioButtonHwTrigInSlopeRising.Text = "Rising Edge";
            this.radioButtonHwTrigInSlopeRising.UseVisualStyleBackColor = true;
            // 
            // labelInputSlope
            // 
            this.labelInputSlope.AutoSize = true;
            this.labelInputSlope.Location = new System.Drawing.Point(422, 255);
            this.labelInputSlope.Margin = new System.Windows.Forms.Padding(5, 3, 0, 5);
            this.labelInputSlope.Name = "labelInputSlope";
            this.labelInputSlope.Size = new System.Drawing.Size(177, 26);
            this.labelInputSlope.TabIndex = 27;
            this.labelInputSlope.Text = "In Trigger Mode Acquisition start on Rising Edge of the Input TTL signal.";
            // 
            // labelHwAveIntrig_name
            // 
            this.labelHwAveIntrig_name.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHwAveIntrig_name.AutoSize = true;
            this.labelHwAveIntrig_name.Location = new System.Drawing.Point(20, 297);
            this.labelHwAveIntrig_name.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.labelHwAveIntrig_name.Name = "labelHwAveIntrig_name";
            this.labelHwAveIntrig_name.Size = new System.Drawing.Size(184, 13);
            this.labelHwAveIntrig_name.TabIndex = 63;
            this.labelHwAveIntrig_name.Text = "Hardware Averaging in Trigger Mode:";
            // 
            // panelHwTrigAve
            // 
            this.panelHwTrigAve.AutoSize = true;
            this.tableLayoutAcquisition.SetColumnSpan(this.panelHwTrigAve, 3);
            this.panelHwTrigAve.Controls.Add(this.radioButtonHwTrigInAveCollect);
            this.panelHwTrigAve.Controls.Add(this.radioButtonHwTrigInAveImmediate);
            this.panelHwTrigAve.Location = new System.Drawing.Point(214, 295);
            this.panelHwTrigAve.Margin = new System.Windows.Forms.Padding(5, 3, 0, 3);
            this.panelHwTrigAve.Name = "panelHwTrigAve";
            this.panelHwTrigAve.Size = new System.Drawing.Size(203, 34);
            this.panelHwTrigAve.TabIndex = 61;
            // 
            // radioButtonHwTrigInAveCollect
            // 
            this.radioButtonHwTrigInAveCollect.AutoSize = true;
            this.radioButtonHwTrigInAveCollect.Location = new System.Drawing.Point(0, 17);
            this.radioButtonHwTrigInAveCollect.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.radioButtonHwTrigInAveCollect.Name = "radioButtonHwTrigInAveCollect";
            this.radioButtonHwTrigInAveCollect.Size = new System.Drawing.Size(212, 17);
            this.radioButtonHwTrigInAveCollect.TabIndex = 1;
            this.radioButtonHwTrigInAveCollect.TabStop = true;
            this.radioButtonHwTrigInAveCollect.Text = "Each Frame requires own Trigger Event";
            this.radioButtonHwTrigInAveCollect.UseVisualStyleBackColor = true;
            // 
            // radioButtonHwTrigInAveImmediate
            // 
            this.radioButtonHwTrigInAveImmediate.AutoSize = true;
            this.radioButtonHwTrigInAveImmediate.Location = new System.Drawing.Point(0, 0);
            this.radioButtonHwTrigInAveImmediate.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.radioButtonHwTrigInAveImmediate.Name = "radioButtonHwTrigInAveImmediate";
            this.radioButtonHwTrigInAveImmediate.Size = new System.Drawing.Size(199, 17);
            this.radioButtonHwTrigInAveImmediate.TabIndex = 0;
            this.radioButtonHwTrigInAveImmediate.TabStop = true;
            this.radioButtonHwTrigInAveImmediate.Text = "Single Trigger Event starts averaging";
            this.radioButtonHwTrigInAveImmediate.UseVisualStyleBackColor = true;
            this.radioButtonHwTrigInAveImmediate.CheckedChanged += new System.EventHandler(this.radioButtonHwTrigInAveImmediate_CheckedChanged);
            // 
            // labelHwTriggerInMode
            // 
            this.labelHwTriggerInMode.AutoSize = true;
            this.labelHwTriggerInMode.Location = new System.Drawing.Point(422, 215);
            this.labelHwTriggerInMode.Margin = new System.Windows.Forms.Padding(5, 3, 0, 5);
            this.labelHwTriggerInMode.Name = "labelHwTriggerInMode";
            this.labelHwTriggerInMode.Size = new System.Drawing.Size(198, 26);
            this.labelHwTriggerInMode.TabIndex = 65;
            this.labelHwTriggerInMode.Text = "Acquisition start is controlled by Sweep Buttons in Control Panel of the Software" +
    ".";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(422, 295);
            this.label5.Margin = new System.Windows.Forms.Padding(5, 3, 0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(198, 26);
            this.label5.TabIndex = 66;
            this.label5.Text = "Method of collecting Spectra Frames for Hardware Averaging in Trigger Mode.";
            // 
            // labelExposure_ms
            // 
            this.labelExposure_ms.AutoSize = true;
            this.tableLayoutAcquisition.SetColumnSpan(this.labelExposure_ms, 2);
            this.labelExposure_ms.Location = new System.Drawing.Point(303, 5);
            this.labelExposure_ms.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.labelExposure_ms.Name = "labelExposure_ms";
            this.labelExposure_ms.Size = new System.Drawing.Size(20, 13);
            this.labelExposure_ms.TabIndex = 1;
            this.labelExposure_ms.Text = "ms";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.tableLayoutAcquisition.SetColumnSpan(this.label16, 2);
            this.label16.Location = new System.Drawing.Point(303, 35);
            this.label16.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(41, 13);
            this.label16.TabIndex = 2;
            this.label16.Text = "Frames";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.tableLayoutAcquisition.SetColumnSpan(this.label12, 2);
            this.label12.Location = new System.Drawing.Point(303, 169);
            this.label12.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(20, 13);
            this.label12.TabIndex = 44;
            this.label12.Text = "ms";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.numericUpDownExposure);
            this.panel2.Location = new System.Drawing.Point(214, 3);
            this.panel2.Margin = new System.Windows.Forms.Padding(5, 3, 5, 7);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(84, 20);
            this.panel2.TabIndex = 67;
            // 
            // numericUpDownExposure
            // 
            this.numericUpDownExposure.DecimalPlaces = 2;
            this.numericUpDownExposure.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownExposure.Location = new System.Drawing.Point(0, 0);
            this.numericUpDownExposure.Margin = new System.Windows.Forms.Padding(0);
            this.numericUpDownExposure.Maximum = new decimal(new int[] {
            65000,
            0,
            0,
            0});
            this.numericUpDownExposure.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.numericUpDownExposure.Name = "numericUpDownExposure";
            this.numericUpDownExposure.Size = new System.Drawing.Size(76, 20);
            this.numericUpDownExposure.TabIndex = 0;
            this.numericUpDownExposure.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.numericUpDownAveHw);
            this.panel3.Location = new System.Drawing.Point(214, 33);
            this.panel3.Margin = new System.Windows.Forms.Padding(5, 3, 5, 11);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(84, 20);
            this.panel3.TabIndex = 68;
            // 
            // numericUpDownAveHw
            // 
            this.numericUpDownAveHw.Location = new System.Drawing.Point(0, 0);
            this.numericUpDownAveHw.Margin = new System.Windows.Forms.Padding(0);
            this.numericUpDownAveHw.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownAveHw.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownAveHw.Name = "numericUpDownAveHw";
            this.numericUpDownAveHw.Size = new System.Drawing.Size(76, 20);
            this.numericUpDownAveHw.TabIndex = 0;
            this.numericUpDownAveHw.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.numericUpDownDelayOut);
            this.panel4.Location = new System.Drawing.Point(214, 167);
            this.panel4.Margin = new System.Windows.Forms.Padding(5, 3, 5, 25);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(84, 20);
            this.panel4.TabIndex = 69;
            // 
            // numericUpDownDelayOut
            // 
            this.numericUpDownDelayOut.DecimalPlaces = 2;
            this.numericUpDownDelayOut.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownDelayOut.Location = new System.Drawing.Point(0, 0);
            this.numericUpDownDelayOut.Margin = new System.Windows.Forms.Padding(5, 3, 5, 25);
            this.numericUpDownDelayOut.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownDelayOut.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numericUpDownDelayOut.Name = "numericUpDownDelayOut";
            this.numericUpDownDelayOut.Size = new System.Drawing.Size(76, 20);
            this.numericUpDownDelayOut.TabIndex = 32;
            this.numericUpDownDelayOut.ThousandsSeparator = true;
            this.numericUpDownDelayOut.ValueChanged += new System.EventHandler(this.numericUpDownDelayOut_ValueChanged);
            // 
            // tabPageDarkBackg
            // 
            this.tabPageDarkBackg.Controls.Add(this.tableLayoutExtendedAcquire);
            this.tabPageDarkBackg.Location = new System.Drawing.Point(4, 54);
            this.tabPageDarkBackg.Name = "tabPageDarkBackg";
            this.tabPageDarkBackg.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDarkBackg.Size = new System.Drawing.Size(653, 344);
            this.tabPageDarkBackg.TabIndex = 1;
            this.tabPageDarkBackg.Text = "Expert Mode";
            this.tabPageDarkBackg.UseVisualStyleBackColor = true;
            // 
            // tableLayoutExtendedAcquire
            // 
            this.tableLayoutExtendedAcquire.ColumnCount = 1;
            this.tableLayoutExtendedAcquire.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutExtendedAcquire.Controls.Add(this.tableLayoutExpert, 0, 0);
            this.tableLayoutExtendedAcquire.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutExtendedAcquire.Name = "tableLayoutExtendedAcquire";
            this.tableLayoutExtendedAcquire.Padding = new System.Windows.Forms.Padding(3);
            this.tableLayoutExtendedAcquire.RowCount = 2;
            this.tableLayoutExtendedAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutExtendedAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutExtendedAcquire.Size = new System.Drawing.Size(653, 344);
            this.tableLayoutExtendedAcquire.TabIndex = 0;
            // 
            // tableLayoutExpert
            // 
            this.tableLayoutExpert.ColumnCount = 5;
            this.tableLayoutExpert.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutExpert.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutExpert.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutExpert.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutExpert.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 209F));
            this.tableLayoutExpert.Controls.Add(this.labelBackgroundTitle, 0, 0);
            this.tableLayoutExpert.Controls.Add(this.buttonBackground, 1, 0);
            this.tableLayoutExpert.Controls.Add(this.numericUpDownBackgroundExposure, 2, 1);
            this.tableLayoutExpert.Controls.Add(this.labelBackgroundExposure_unit, 3, 1);
            this.tableLayoutExpert.Controls.Add(this.buttonBackgroundDrop, 2, 0);
            this.tableLayoutExpert.Controls.Add(this.labelBackgroundExposure, 1, 1);
            this.tableLayoutExpert.Controls.Add(this.labelBackgroundExposure_note, 4, 1);
            this.tableLayoutExpert.Controls.Add(this.labelBackground_note, 4, 0);
            this.tableLayoutExpert.Location = new System.Drawing.Point(13, 13);
            this.tableLayoutExpert.Margin = new System.Windows.Forms.Padding(10);
            this.tableLayoutExpert.Name = "tableLayoutExpert";
            this.tableLayoutExpert.RowCount = 3;
            this.tableLayoutExpert.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutExpert.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutExpert.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutExpert.Size = new System.Drawing.Size(627, 90);
            this.tableLayoutExpert.TabIndex = 2;
            // 
            // labelBackgroundTitle
            // 
            this.labelBackgroundTitle.AutoSize = true;
            this.labelBackgroundTitle.Location = new System.Drawing.Point(0, 5);
            this.labelBackgroundTitle.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelBackgroundTitle.Name = "labelBackgroundTitle";
            this.labelBackgroundTitle.Size = new System.Drawing.Size(113, 13);
            this.labelBackgroundTitle.TabIndex = 10;
            this.labelBackgroundTitle.Text = "Background Spectrum";
            // 
            // buttonBackground
            // 
            this.buttonBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBackground.Location = new System.Drawing.Point(133, 3);
            this.buttonBackground.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonBackground.Name = "buttonBackground";
            this.buttonBackground.Size = new System.Drawing.Size(160, 23);
            this.buttonBackground.TabIndex = 12;
            this.buttonBackground.Text = "Acquire Background Spectrum";
            this.buttonBackground.UseVisualStyleBackColor = true;
            this.buttonBackground.Click += new System.EventHandler(this.buttonBackground_Click);
            // 
            // numericUpDownBackgroundExposure
            // 
            this.numericUpDownBackgroundExposure.DecimalPlaces = 2;
            this.numericUpDownBackgroundExposure.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownBackgroundExposure.Location = new System.Drawing.Point(303, 40);
            this.numericUpDownBackgroundExposure.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownBackgroundExposure.Maximum = new decimal(new int[] {
            65000,
            0,
            0,
            0});
            this.numericUpDownBackgroundExposure.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.numericUpDownBackgroundExposure.Name = "numericUpDownBackgroundExposure";
            this.numericUpDownBackgroundExposure.ReadOnly = true;
            this.numericUpDownBackgroundExposure.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownBackgroundExposure.TabIndex = 16;
            this.numericUpDownBackgroundExposure.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // labelBackgroundExposure_unit
            // 
            this.labelBackgroundExposure_unit.AutoSize = true;
            this.labelBackgroundExposure_unit.Location = new System.Drawing.Point(383, 42);
            this.labelBackgroundExposure_unit.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelBackgroundExposure_unit.Name = "labelBackgroundExposure_unit";
            this.labelBackgroundExposure_unit.Size = new System.Drawing.Size(20, 13);
            this.labelBackgroundExposure_unit.TabIndex = 18;
            this.labelBackgroundExposure_unit.Text = "ms";
            // 
            // buttonBackgroundDrop
            // 
            this.buttonBackgroundDrop.Location = new System.Drawing.Point(303, 3);
            this.buttonBackgroundDrop.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonBackgroundDrop.Name = "buttonBackgroundDrop";
            this.buttonBackgroundDrop.Size = new System.Drawing.Size(70, 23);
            this.buttonBackgroundDrop.TabIndex = 14;
            this.buttonBackgroundDrop.Text = "Drop";
            this.buttonBackgroundDrop.UseVisualStyleBackColor = true;
            this.buttonBackgroundDrop.Click += new System.EventHandler(this.buttonBackgroundDrop_Click);
            // 
            // labelBackgroundExposure
            // 
            this.labelBackgroundExposure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelBackgroundExposure.AutoSize = true;
            this.labelBackgroundExposure.Location = new System.Drawing.Point(133, 42);
            this.labelBackgroundExposure.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelBackgroundExposure.Name = "labelBackgroundExposure";
            this.labelBackgroundExposure.Size = new System.Drawing.Size(160, 13);
            this.labelBackgroundExposure.TabIndex = 29;
            this.labelBackgroundExposure.Text = "Exposure of the acquired Frame:";
            // 
            // labelBackgroundExposure_note
            // 
            this.labelBackgroundExposure_note.AutoSize = true;
            this.labelBackgroundExposure_note.Location = new System.Drawing.Point(423, 42);
            this.labelBackgroundExposure_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelBackgroundExposure_note.Name = "labelBackgroundExposure_note";
            this.labelBackgroundExposure_note.Size = new System.Drawing.Size(163, 26);
            this.labelBackgroundExposure_note.TabIndex = 37;
            this.labelBackgroundExposure_note.Text = "Exposure when acquired current Background Spectrum.";
            // 
            // labelBackground_note
            // 
            this.labelBackground_note.AutoSize = true;
            this.labelBackground_note.Location = new System.Drawing.Point(423, 5);
            this.labelBackground_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelBackground_note.Name = "labelBackground_note";
            this.labelBackground_note.Size = new System.Drawing.Size(191, 26);
            this.labelBackground_note.TabIndex = 43;
            this.labelBackground_note.Text = "Dark Spectrum is subtracted from both Background and Measurement.";
            // 
            // tabPageCompactCalib
            // 
            this.tabPageCompactCalib.Controls.Add(this.wavelengthCalibrationControl1);
            this.tabPageCompactCalib.Location = new System.Drawing.Point(4, 54);
            this.tabPageCompactCalib.Name = "tabPageCompactCalib";
            this.tabPageCompactCalib.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCompactCalib.Size = new System.Drawing.Size(653, 344);
            this.tabPageCompactCalib.TabIndex = 5;
            this.tabPageCompactCalib.Text = "Wavelength Calibration";
            this.tabPageCompactCalib.UseVisualStyleBackColor = true;
            // 
            // wavelengthCalibrationControl1
            // 
            this.wavelengthCalibrationControl1.Location = new System.Drawing.Point(13, 13);
            this.wavelengthCalibrationControl1.Margin = new System.Windows.Forms.Padding(0);
            this.wavelengthCalibrationControl1.MaximumNumberOfCalibrationPoints = 12;
            this.wavelengthCalibrationControl1.MinimumNumberOfCalibrationPoints = 5;
            this.wavelengthCalibrationControl1.Name = "wavelengthCalibrationControl1";
            this.wavelengthCalibrationControl1.OscilloscopeMasterSwitchEnabled = false;
            this.wavelengthCalibrationControl1.ReadOnly = false;
            this.wavelengthCalibrationControl1.Size = new System.Drawing.Size(627, 318);
            this.wavelengthCalibrationControl1.TabIndex = 0;
            // 
            // tabPageCompactAmplitude
            // 
            this.tabPageCompactAmplitude.Controls.Add(this.amplitudeCalibrationControl);
            this.tabPageCompactAmplitude.Location = new System.Drawing.Point(4, 54);
            this.tabPageCompactAmplitude.Name = "tabPageCompactAmplitude";
            this.tabPageCompactAmplitude.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCompactAmplitude.Size = new System.Drawing.Size(653, 344);
            this.tabPageCompactAmplitude.TabIndex = 6;
            this.tabPageCompactAmplitude.Text = "Amplitude Correction";
            this.tabPageCompactAmplitude.UseVisualStyleBackColor = true;
            // 
            // amplitudeCalibrationControl
            // 
            this.amplitudeCalibrationControl.Location = new System.Drawing.Point(13, 13);
            this.amplitudeCalibrationControl.Margin = new System.Windows.Forms.Padding(0);
            this.amplitudeCalibrationControl.Name = "amplitudeCalibrationControl";
            this.amplitudeCalibrationControl.OscilloscopeMasterSwitchEnabled = false;
            this.amplitudeCalibrationControl.ReadOnly = false;
            this.amplitudeCalibrationControl.Size = new System.Drawing.Size(627, 318);
            this.amplitudeCalibrationControl.TabIndex = 0;
            // 
            // tabPageConnectivity
            // 
            this.tabPageConnectivity.Controls.Add(this.tableLayoutAbout);
            this.tabPageConnectivity.Location = new System.Drawing.Point(4, 54);
            this.tabPageConnectivity.Name = "tabPageConnectivity";
            this.tabPageConnectivity.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageConnectivity.Size = new System.Drawing.Size(653, 344);
            this.tabPageConnectivity.TabIndex = 2;
            this.tabPageConnectivity.Text = "Ethernet & USB Connection";
            this.tabPageConnectivity.UseVisualStyleBackColor = true;
            // 
            // tableLayoutAbout
            // 
            this.tableLayoutAbout.ColumnCount = 1;
            this.tableLayoutAbout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAbout.Controls.Add(this.tableLayoutAboutEthernet, 0, 0);
            this.tableLayoutAbout.Controls.Add(this.tableLayoutAboutSoftware, 0, 1);
            this.tableLayoutAbout.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutAbout.Name = "tableLayoutAbout";
            this.tableLayoutAbout.RowCount = 2;
            this.tableLayoutAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutAbout.Size = new System.Drawing.Size(647, 335);
            this.tableLayoutAbout.TabIndex = 0;
            // 
            // tableLayoutAboutEthernet
            // 
            this.tableLayoutAboutEthernet.ColumnCount = 4;
            this.tableLayoutAboutEthernet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutAboutEthernet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAboutEthernet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutAboutEthernet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 209F));
            this.tableLayoutAboutEthernet.Controls.Add(this.labelConnectivity, 0, 0);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelDisconnect_note, 3, 1);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelConnectionStatus, 2, 0);
            this.tableLayoutAboutEthernet.Controls.Add(this.buttonDisconnect, 2, 1);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelConnectivityComment, 3, 0);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelConnectivityType, 1, 0);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressPort, 3, 6);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressMAC, 2, 6);
            this.tableLayoutAboutEthernet.Controls.Add(this.label10, 1, 6);
            this.tableLayoutAboutEthernet.Controls.Add(this.maskedTextBoxSubnetMask, 2, 5);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressSubnetworkMask, 1, 5);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressGateway, 1, 4);
            this.tableLayoutAboutEthernet.Controls.Add(this.maskedTextBoxGateway, 2, 4);
            this.tableLayoutAboutEthernet.Controls.Add(this.maskedTextBoxIP, 2, 3);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressIP, 1, 3);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAboutEthernet, 0, 2);
            this.tableLayoutAboutEthernet.Controls.Add(this.checkBoxDHCP, 1, 2);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelSelectionDHCP, 2, 2);
            this.tableLayoutAboutEthernet.Controls.Add(this.label15, 3, 2);
            this.tableLayoutAboutEthernet.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutAboutEthernet.Margin = new System.Windows.Forms.Padding(10);
            this.tableLayoutAboutEthernet.Name = "tableLayoutAboutEthernet";
            this.tableLayoutAboutEthernet.RowCount = 7;
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 56F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutAboutEthernet.Size = new System.Drawing.Size(627, 280);
            this.tableLayoutAboutEthernet.TabIndex = 1;
            // 
            // labelConnectivity
            // 
            this.labelConnectivity.AutoSize = true;
            this.labelConnectivity.Location = new System.Drawing.Point(5, 5);
            this.labelConnectivity.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelConnectivity.Name = "labelConnectivity";
            this.labelConnectivity.Size = new System.Drawing.Size(65, 13);
            this.labelConnectivity.TabIndex = 60;
            this.labelConnectivity.Text = "Connectivity";
            // 
            // labelDisconnect_note
            // 
            this.labelDisconnect_note.AutoSize = true;
            this.labelDisconnect_note.Location = new System.Drawing.Point(423, 45);
            this.labelDisconnect_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelDisconnect_note.Name = "labelDisconnect_note";
            this.labelDisconnect_note.Size = new System.Drawing.Size(175, 13);
            this.labelDisconnect_note.TabIndex = 65;
            this.labelDisconnect_note.Text = "Disable from ThorSpectra Software.";
            // 
            // labelConnectionStatus
            // 
            this.labelConnectionStatus.AutoSize = true;
            this.labelConnectionStatus.Location = new System.Drawing.Point(303, 5);
            this.labelConnectionStatus.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelConnectionStatus.Name = "labelConnectionStatus";
            this.labelConnectionStatus.Size = new System.Drawing.Size(29, 13);
            this.labelConnectionStatus.TabIndex = 59;
            this.labelConnectionStatus.Text = "USB";
            // 
            // buttonDisconnect
            // 
            this.buttonDisconnect.Location = new System.Drawing.Point(303, 43);
            this.buttonDisconnect.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonDisconnect.Name = "buttonDisconnect";
            this.buttonDisconnect.Size = new System.Drawing.Size(110, 23);
            this.buttonDisconnect.TabIndex = 36;
            this.buttonDisconnect.Text = "Disable";
            this.buttonDisconnect.UseVisualStyleBackColor = true;
            this.buttonDisconnect.Click += new System.EventHandler(this.buttonDisconnect_Click);
            // 
            // labelConnectivityComment
            // 
            this.labelConnectivityComment.AutoSize = true;
            this.labelConnectivityComment.Location = new System.Drawing.Point(423, 5);
            this.labelConnectivityComment.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelConnectivityComment.Name = "labelConnectivityComment";
            this.labelConnectivityComment.Size = new System.Drawing.Size(165, 26);
            this.labelConnectivityComment.TabIndex = 62;
            this.labelConnectivityComment.Text = "USB connection has priority over Ethernet.";
            // 
            // labelConnectivityType
            // 
            this.labelConnectivityType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelConnectivityType.AutoSize = true;
            this.labelConnectivityType.Location = new System.Drawing.Point(139, 5);
            this.labelConnectivityType.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelConnectivityType.Name = "labelConnectivityType";
            this.labelConnectivityType.Size = new System.Drawing.Size(154, 13);
            this.labelConnectivityType.TabIndex = 61;
            this.labelConnectivityType.Text = "Spectrometer is connected via:";
            // 
            // labelAddressPort
            // 
            this.labelAddressPort.AutoSize = true;
            this.labelAddressPort.Location = new System.Drawing.Point(423, 261);
            this.labelAddressPort.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAddressPort.Name = "labelAddressPort";
            this.labelAddressPort.Size = new System.Drawing.Size(96, 13);
            this.labelAddressPort.TabIndex = 47;
            this.labelAddressPort.Text = "Port Number: 2101";
            // 
            // labelAddressMAC
            // 
            this.labelAddressMAC.AutoSize = true;
            this.labelAddressMAC.Location = new System.Drawing.Point(303, 261);
            this.labelAddressMAC.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAddressMAC.Name = "labelAddressMAC";
            this.labelAddressMAC.Size = new System.Drawing.Size(51, 13);
            this.labelAddressMAC.TabIndex = 18;
            this.labelAddressMAC.Text = "unknown";
            // 
            // label10
            // 
            this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(219, 261);
            this.label10.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(74, 13);
            this.label10.TabIndex = 63;
            this.label10.Text = "MAC Address:";
            // 
            // maskedTextBoxSubnetMask
            // 
            this.maskedTextBoxSubnetMask.Culture = new System.Globalization.CultureInfo("");
            this.maskedTextBoxSubnetMask.Location = new System.Drawing.Point(303, 221);
            this.maskedTextBoxSubnetMask.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.maskedTextBoxSubnetMask.Mask = "000.000.000.000";
            this.maskedTextBoxSubnetMask.Name = "maskedTextBoxSubnetMask";
            this.maskedTextBoxSubnetMask.Size = new System.Drawing.Size(110, 20);
            this.maskedTextBoxSubnetMask.TabIndex = 56;
            // 
            // labelAddressSubnetworkMask
            // 
            this.labelAddressSubnetworkMask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAddressSubnetworkMask.AutoSize = true;
            this.labelAddressSubnetworkMask.Location = new System.Drawing.Point(142, 221);
            this.labelAddressSubnetworkMask.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAddressSubnetworkMask.Name = "labelAddressSubnetworkMask";
            this.labelAddressSubnetworkMask.Size = new System.Drawing.Size(151, 13);
            this.labelAddressSubnetworkMask.TabIndex = 53;
            this.labelAddressSubnetworkMask.Text = "Static IPv4 Subnetwork Mask:";
            // 
            // labelAddressGateway
            // 
            this.labelAddressGateway.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAddressGateway.AutoSize = true;
            this.labelAddressGateway.Location = new System.Drawing.Point(170, 181);
            this.labelAddressGateway.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAddressGateway.Name = "labelAddressGateway";
            this.labelAddressGateway.Size = new System.Drawing.Size(123, 13);
            this.labelAddressGateway.TabIndex = 52;
            this.labelAddressGateway.Text = "Static Gateway Address:";
            // 
            // maskedTextBoxGateway
            // 
            this.maskedTextBoxGateway.Culture = new System.Globalization.CultureInfo("");
            this.maskedTextBoxGateway.Location = new System.Drawing.Point(303, 181);
            this.maskedTextBoxGateway.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.maskedTextBoxGateway.Mask = "000.000.000.000";
            this.maskedTextBoxGateway.Name = "maskedTextBoxGateway";
            this.maskedTextBoxGateway.Size = new System.Drawing.Size(110, 20);
            this.maskedTextBoxGateway.TabIndex = 55;
            // 
            // maskedTextBoxIP
            // 
            this.maskedTextBoxIP.AsciiOnly = true;
            this.maskedTextBoxIP.Culture = new System.Globalization.CultureInfo("");
            this.maskedTextBoxIP.Location = new System.Drawing.Point(303, 141);
            this.maskedTextBoxIP.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.maskedTextBoxIP.Mask = "000.000.000.000";
            this.maskedTextBoxIP.Name = "maskedTextBoxIP";
            this.maskedTextBoxIP.Size = new System.Drawing.Size(110, 20);
            this.maskedTextBoxIP.TabIndex = 54;
            // 
            // labelAddressIP
            // 
            this.labelAddressIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAddressIP.AutoSize = true;
            this.labelAddressIP.Location = new System.Drawing.Point(202, 141);
            this.labelAddressIP.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAddressIP.Name = "labelAddressIP";
            this.labelAddressIP.Size = new System.Drawing.Size(91, 13);
            this.labelAddressIP.TabIndex = 48;
            this.labelAddressIP.Text = "Static IP Address:";
            // 
            // labelAboutEthernet
            // 
            this.labelAboutEthernet.AutoSize = true;
            this.labelAboutEthernet.Location = new System.Drawing.Point(5, 101);
            this.labelAboutEthernet.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAboutEthernet.Name = "labelAboutEthernet";
            this.labelAboutEthernet.Size = new System.Drawing.Size(104, 13);
            this.labelAboutEthernet.TabIndex = 0;
            this.labelAboutEthernet.Text = "Ethernet Connection";
            // 
            // checkBoxDHCP
            // 
            this.checkBoxDHCP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxDHCP.AutoSize = true;
            this.checkBoxDHCP.Location = new System.Drawing.Point(207, 101);
            this.checkBoxDHCP.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.checkBoxDHCP.Name = "checkBoxDHCP";
            this.checkBoxDHCP.Size = new System.Drawing.Size(86, 17);
            this.checkBoxDHCP.TabIndex = 16;
            this.checkBoxDHCP.Text = "DHCP Mode";
            this.checkBoxDHCP.UseVisualStyleBackColor = true;
            this.checkBoxDHCP.CheckedChanged += new System.EventHandler(this.checkBoxDHCP_CheckedChanged);
            // 
            // labelSelectionDHCP
            // 
            this.labelSelectionDHCP.AutoSize = true;
            this.labelSelectionDHCP.Location = new System.Drawing.Point(303, 101);
            this.labelSelectionDHCP.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelSelectionDHCP.Name = "labelSelectionDHCP";
            this.labelSelectionDHCP.Size = new System.Drawing.Size(84, 26);
            this.labelSelectionDHCP.TabIndex = 46;
            this.labelSelectionDHCP.Text = "Use Static IPv4 settings";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(423, 101);
            this.label15.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(196, 26);
            this.label15.TabIndex = 64;
            this.label15.Text = "If Ethernet settings are changed, restart ThorSpectra to connect using them.";
            // 
            // tableLayoutAboutSoftware
            // 
            this.tableLayoutAboutSoftware.ColumnCount = 4;
            this.tableLayoutAboutSoftware.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutAboutSoftware.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAboutSoftware.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutAboutSoftware.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 209F));
            this.tableLayoutAboutSoftware.Controls.Add(this.labelBottomConnectivity, 0, 0);
            this.tableLayoutAboutSoftware.Location = new System.Drawing.Point(10, 300);
            this.tableLayoutAboutSoftware.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.tableLayoutAboutSoftware.Name = "tableLayoutAboutSoftware";
            this.tableLayoutAboutSoftware.RowCount = 1;
            this.tableLayoutAboutSoftware.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAboutSoftware.Size = new System.Drawing.Size(627, 35);
            this.tableLayoutAboutSoftware.TabIndex = 0;
            // 
            // labelBottomConnectivity
            // 
            this.labelBottomConnectivity.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.labelBottomConnectivity.AutoSize = true;
            this.tableLayoutAboutSoftware.SetColumnSpan(this.labelBottomConnectivity, 4);
            this.labelBottomConnectivity.Location = new System.Drawing.Point(13, 22);
            this.labelBottomConnectivity.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelBottomConnectivity.Name = "labelBottomConnectivity";
            this.labelBottomConnectivity.Size = new System.Drawing.Size(600, 13);
            this.labelBottomConnectivity.TabIndex = 66;
            this.labelBottomConnectivity.Text = "Once connected via USB or Ethernet Spectrometer cannot be reconnected via opposite" +
    " option without restart of the Software";
            // 
            // tabPageAdvanced
            // 
            this.tabPageAdvanced.Controls.Add(this.tableLayoutAdvanced);
            this.tabPageAdvanced.Location = new System.Drawing.Point(4, 54);
            this.tabPageAdvanced.Name = "tabPageAdvanced";
            this.tabPageAdvanced.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAdvanced.Size = new System.Drawing.Size(653, 344);
            this.tabPageAdvanced.TabIndex = 7;
            this.tabPageAdvanced.Text = "Advanced & Reset";
            this.tabPageAdvanced.UseVisualStyleBackColor = true;
            // 
            // tableLayoutAdvanced
            // 
            this.tableLayoutAdvanced.ColumnCount = 1;
            this.tableLayoutAdvanced.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAdvanced.Controls.Add(this.tableLayoutCompactExposure, 0, 0);
            this.tableLayoutAdvanced.Controls.Add(this.tableLayoutAboutID, 0, 1);
            this.tableLayoutAdvanced.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutAdvanced.Name = "tableLayoutAdvanced";
            this.tableLayoutAdvanced.RowCount = 2;
            this.tableLayoutAdvanced.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAdvanced.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.tableLayoutAdvanced.Size = new System.Drawing.Size(647, 335);
            this.tableLayoutAdvanced.TabIndex = 0;
            // 
            // tableLayoutCompactExposure
            // 
            this.tableLayoutCompactExposure.ColumnCount = 4;
            this.tableLayoutCompactExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutCompactExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 15F));
            this.tableLayoutCompactExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 18.33333F));
            this.tableLayoutCompactExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutCompactExposure.Controls.Add(this.labelBlackLevel_counts, 2, 0);
            this.tableLayoutCompactExposure.Controls.Add(this.panel1, 1, 2);
            this.tableLayoutCompactExposure.Controls.Add(this.label2, 0, 2);
            this.tableLayoutCompactExposure.Controls.Add(this.panelPostProcessing_selector, 1, 3);
            this.tableLayoutCompactExposure.Controls.Add(this.labelBlackLevel_name, 0, 0);
            this.tableLayoutCompactExposure.Controls.Add(this.labelLatestTemperature, 0, 1);
            this.tableLayoutCompactExposure.Controls.Add(this.labelLatestTemperature_unit, 1, 1);
            this.tableLayoutCompactExposure.Controls.Add(this.labelPostProcessing, 0, 3);
            this.tableLayoutCompactExposure.Controls.Add(this.labelBlackLevel_note, 3, 0);
            this.tableLayoutCompactExposure.Controls.Add(this.labelPostProcessing_note, 3, 3);
            this.tableLayoutCompactExposure.Controls.Add(this.labelLatestTemperature_note, 3, 1);
            this.tableLayoutCompactExposure.Controls.Add(this.panel5, 1, 0);
            this.tableLayoutCompactExposure.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutCompactExposure.Margin = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.tableLayoutCompactExposure.Name = "tableLayoutCompactExposure";
            this.tableLayoutCompactExposure.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tableLayoutCompactExposure.RowCount = 4;
            this.tableLayoutCompactExposure.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutCompactExposure.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutCompactExposure.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutCompactExposure.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutCompactExposure.Size = new System.Drawing.Size(627, 185);
            this.tableLayoutCompactExposure.TabIndex = 0;
            // 
            // labelBlackLevel_counts
            // 
            this.labelBlackLevel_counts.AutoSize = true;
            this.labelBlackLevel_counts.Location = new System.Drawing.Point(308, 8);
            this.labelBlackLevel_counts.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelBlackLevel_counts.Name = "labelBlackLevel_counts";
            this.labelBlackLevel_counts.Size = new System.Drawing.Size(22, 13);
            this.labelBlackLevel_counts.TabIndex = 1;
            this.labelBlackLevel_counts.Text = "mV";
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.radioButtonStatusLedOff);
            this.panel1.Controls.Add(this.radioButtonStatusLedOn);
            this.panel1.Location = new System.Drawing.Point(215, 82);
            this.panel1.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(42, 37);
            this.panel1.TabIndex = 46;
            // 
            // radioButtonStatusLedOff
            // 
            this.radioButtonStatusLedOff.AutoSize = true;
            this.radioButtonStatusLedOff.Location = new System.Drawing.Point(0, 17);
            this.radioButtonStatusLedOff.Name = "radioButtonStatusLedOff";
            this.radioButtonStatusLedOff.Size = new System.Drawing.Size(39, 17);
            this.radioButtonStatusLedOff.TabIndex = 1;
            this.radioButtonStatusLedOff.TabStop = true;
            this.radioButtonStatusLedOff.Text = "Off";
            this.radioButtonStatusLedOff.UseVisualStyleBackColor = true;
            // 
            // radioButtonStatusLedOn
            // 
            this.radioButtonStatusLedOn.AutoSize = true;
            this.radioButtonStatusLedOn.Location = new System.Drawing.Point(0, 0);
            this.radioButtonStatusLedOn.Name = "radioButtonStatusLedOn";
            this.radioButtonStatusLedOn.Size = new System.Drawing.Size(39, 17);
            this.radioButtonStatusLedOn.TabIndex = 0;
            this.radioButtonStatusLedOn.TabStop = true;
            this.radioButtonStatusLedOn.Text = "On";
            this.radioButtonStatusLedOn.UseVisualStyleBackColor = true;
            this.radioButtonStatusLedOn.CheckedChanged += new System.EventHandler(this.radioButtonStatusLedOn_CheckedChanged);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(141, 84);
            this.label2.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 13);
            this.label2.TabIndex = 45;
            this.label2.Text = "Status LED:";
            // 
            // panelPostProcessing_selector
            // 
            this.panelPostProcessing_selector.AutoSize = true;
            this.tableLayoutCompactExposure.SetColumnSpan(this.panelPostProcessing_selector, 2);
            this.panelPostProcessing_selector.Controls.Add(this.radioButtonResampleSmartInterpWindow);
            this.panelPostProcessing_selector.Controls.Add(this.radioButtonPostFft);
            this.panelPostProcessing_selector.Controls.Add(this.radioButtonPostRaw);
            this.panelPostProcessing_selector.Location = new System.Drawing.Point(215, 132);
            this.panelPostProcessing_selector.Margin = new System.Windows.Forms.Padding(5, 3, 0, 3);
            this.panelPostProcessing_selector.Name = "panelPostProcessing_selector";
            this.panelPostProcessing_selector.Size = new System.Drawing.Size(158, 54);
            this.panelPostProcessing_selector.TabIndex = 43;
            // 
            // radioButtonResampleSmartInterpWindow
            // 
            this.radioButtonResampleSmartInterpWindow.AutoSize = true;
            this.radioButtonResampleSmartInterpWindow.Location = new System.Drawing.Point(0, 34);
            this.radioButtonResampleSmartInterpWindow.Name = "radioButtonResampleSmartInterpWindow";
            this.radioButtonResampleSmartInterpWindow.Size = new System.Drawing.Size(155, 17);
            this.radioButtonResampleSmartInterpWindow.TabIndex = 1;
            this.radioButtonResampleSmartInterpWindow.Text = "Smoothed FFT interpolation";
            this.radioButtonResampleSmartInterpWindow.UseVisualStyleBackColor = true;
            this.radioButtonResampleSmartInterpWindow.CheckedChanged += new System.EventHandler(this.radioButtonPostProcessing_CheckedChanged);
            // 
            // radioButtonPostFft
            // 
            this.radioButtonPostFft.AutoSize = true;
            this.radioButtonPostFft.Location = new System.Drawing.Point(0, 17);
            this.radioButtonPostFft.Name = "radioButtonPostFft";
            this.radioButtonPostFft.Size = new System.Drawing.Size(104, 17);
            this.radioButtonPostFft.TabIndex = 1;
            this.radioButtonPostFft.Text = "FFT interpolation";
            this.radioButtonPostFft.UseVisualStyleBackColor = true;
            this.radioButtonPostFft.CheckedChanged += new System.EventHandler(this.radioButtonPostProcessing_CheckedChanged);
            // 
            // radioButtonPostRaw
            // 
            this.radioButtonPostRaw.AutoSize = true;
            this.radioButtonPostRaw.Checked = true;
            this.radioButtonPostRaw.Location = new System.Drawing.Point(0, 0);
            this.radioButtonPostRaw.Name = "radioButtonPostRaw";
            this.radioButtonPostRaw.Size = new System.Drawing.Size(51, 17);
            this.radioButtonPostRaw.TabIndex = 0;
            this.radioButtonPostRaw.TabStop = true;
            this.radioButtonPostRaw.Text = "None";
            this.radioButtonPostRaw.UseVisualStyleBackColor = true;
            this.radioButtonPostRaw.CheckedChanged += new System.EventHandler(this.radioButtonPostProcessing_CheckedChanged);
            // 
            // labelBlackLevel_name
            // 
            this.labelBlackLevel_name.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelBlackLevel_name.AutoSize = true;
            this.labelBlackLevel_name.Location = new System.Drawing.Point(142, 8);
            this.labelBlackLevel_name.Margin = new System.Windows.Forms.Padding(3, 5, 5, 0);
            this.labelBlackLevel_name.Name = "labelBlackLevel_name";
            this.labelBlackLevel_name.Size = new System.Drawing.Size(63, 13);
            this.labelBlackLevel_name.TabIndex = 6;
            this.labelBlackLevel_name.Text = "ADC Offset:";
            // 
            // labelLatestTemperature
            // 
            this.labelLatestTemperature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLatestTemperature.AutoSize = true;
            this.labelLatestTemperature.Location = new System.Drawing.Point(32, 48);
            this.labelLatestTemperature.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.labelLatestTemperature.Name = "labelLatestTemperature";
            this.labelLatestTemperature.Size = new System.Drawing.Size(173, 13);
            this.labelLatestTemperature.TabIndex = 30;
            this.labelLatestTemperature.Text = "Current Spectrometer Temperature:";
            // 
            // labelLatestTemperature_unit
            // 
            this.labelLatestTemperature_unit.AutoSize = true;
            this.labelLatestTemperature_unit.Location = new System.Drawing.Point(215, 48);
            this.labelLatestTemperature_unit.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelLatestTemperature_unit.Name = "labelLatestTemperature_unit";
            this.labelLatestTemperature_unit.Size = new System.Drawing.Size(18, 13);
            this.labelLatestTemperature_unit.TabIndex = 34;
            this.labelLatestTemperature_unit.Text = "°C";
            // 
            // labelPostProcessing
            // 
            this.labelPostProcessing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPostProcessing.AutoSize = true;
            this.labelPostProcessing.Location = new System.Drawing.Point(84, 134);
            this.labelPostProcessing.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.labelPostProcessing.Name = "labelPostProcessing";
            this.labelPostProcessing.Size = new System.Drawing.Size(121, 13);
            this.labelPostProcessing.TabIndex = 35;
            this.labelPostProcessing.Text = "Spectra postprocessing:";
            // 
            // labelBlackLevel_note
            // 
            this.labelBlackLevel_note.AutoSize = true;
            this.labelBlackLevel_note.Location = new System.Drawing.Point(421, 8);
            this.labelBlackLevel_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelBlackLevel_note.Name = "labelBlackLevel_note";
            this.labelBlackLevel_note.Size = new System.Drawing.Size(200, 26);
            this.labelBlackLevel_note.TabIndex = 8;
            this.labelBlackLevel_note.Text = "A fixed voltage shift to keep ADC values positive, same for all Sensor pixels.";
            // 
            // labelPostProcessing_note
            // 
            this.labelPostProcessing_note.AutoSize = true;
            this.labelPostProcessing_note.Location = new System.Drawing.Point(421, 134);
            this.labelPostProcessing_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelPostProcessing_note.Name = "labelPostProcessing_note";
            this.labelPostProcessing_note.Size = new System.Drawing.Size(132, 13);
            this.labelPostProcessing_note.TabIndex = 36;
            this.labelPostProcessing_note.Text = "Notes on Post-Processing.";
            // 
            // labelLatestTemperature_note
            // 
            this.labelLatestTemperature_note.AutoSize = true;
            this.labelLatestTemperature_note.Location = new System.Drawing.Point(421, 48);
            this.labelLatestTemperature_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelLatestTemperature_note.Name = "labelLatestTemperature_note";
            this.labelLatestTemperature_note.Size = new System.Drawing.Size(186, 26);
            this.labelLatestTemperature_note.TabIndex = 32;
            this.labelLatestTemperature_note.Text = "Updates on finishing Single Spectrum acquisition.";
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.numericUpDownBlackLevel);
            this.panel5.Location = new System.Drawing.Point(215, 6);
            this.panel5.Margin = new System.Windows.Forms.Padding(5, 3, 5, 17);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(83, 20);
            this.panel5.TabIndex = 47;
            // 
            // numericUpDownBlackLevel
            // 
            this.numericUpDownBlackLevel.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownBlackLevel.Location = new System.Drawing.Point(0, 0);
            this.numericUpDownBlackLevel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.numericUpDownBlackLevel.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.numericUpDownBlackLevel.Minimum = new decimal(new int[] {
            300,
            0,
            0,
            -2147483648});
            this.numericUpDownBlackLevel.Name = "numericUpDownBlackLevel";
            this.numericUpDownBlackLevel.Size = new System.Drawing.Size(76, 20);
            this.numericUpDownBlackLevel.TabIndex = 2;
            this.numericUpDownBlackLevel.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
            // 
            // tableLayoutAboutID
            // 
            this.tableLayoutAboutID.ColumnCount = 4;
            this.tableLayoutAboutID.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33332F));
            this.tableLayoutAboutID.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 15F));
            this.tableLayoutAboutID.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 18.33334F));
            this.tableLayoutAboutID.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutAboutID.Controls.Add(this.tableLayoutPanelHotPixels, 1, 0);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutFirmwareValue, 1, 1);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutFirmware, 0, 1);
            this.tableLayoutAboutID.Controls.Add(this.labelHotPixels, 0, 0);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutBoardIdValue, 3, 1);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutBoardId, 2, 1);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutDriverVersion, 0, 2);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutDriverVersionValue, 1, 2);
            this.tableLayoutAboutID.Controls.Add(this.labelVirtualMode, 3, 2);
            this.tableLayoutAboutID.Controls.Add(this.buttonTextualIO, 0, 3);
            this.tableLayoutAboutID.Controls.Add(this.buttonResetFactory, 1, 3);
            this.tableLayoutAboutID.Controls.Add(this.labelFactoryReset_note, 3, 3);
            this.tableLayoutAboutID.Location = new System.Drawing.Point(10, 215);
            this.tableLayoutAboutID.Margin = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.tableLayoutAboutID.Name = "tableLayoutAboutID";
            this.tableLayoutAboutID.RowCount = 4;
            this.tableLayoutAboutID.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tableLayoutAboutID.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutAboutID.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutAboutID.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAboutID.Size = new System.Drawing.Size(627, 120);
            this.tableLayoutAboutID.TabIndex = 0;
            // 
            // tableLayoutPanelHotPixels
            // 
            this.tableLayoutPanelHotPixels.ColumnCount = 3;
            this.tableLayoutAboutID.SetColumnSpan(this.tableLayoutPanelHotPixels, 3);
            this.tableLayoutPanelHotPixels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelHotPixels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelHotPixels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelHotPixels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelHotPixels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelHotPixels.Controls.Add(this.labelHotPixel_2, 1, 1);
            this.tableLayoutPanelHotPixels.Controls.Add(this.labelHotPixel_1, 0, 1);
            this.tableLayoutPanelHotPixels.Controls.Add(this.labelHotPixel_6, 2, 0);
            this.tableLayoutPanelHotPixels.Controls.Add(this.labelHotPixel_5, 1, 0);
            this.tableLayoutPanelHotPixels.Controls.Add(this.labelHotPixel_4, 0, 0);
            this.tableLayoutPanelHotPixels.Controls.Add(this.labelHotPixel_3, 2, 1);
            this.tableLayoutPanelHotPixels.Location = new System.Drawing.Point(208, 0);
            this.tableLayoutPanelHotPixels.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.tableLayoutPanelHotPixels.Name = "tableLayoutPanelHotPixels";
            this.tableLayoutPanelHotPixels.RowCount = 2;
            this.tableLayoutPanelHotPixels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelHotPixels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelHotPixels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelHotPixels.Size = new System.Drawing.Size(419, 36);
            this.tableLayoutPanelHotPixels.TabIndex = 38;
            // 
            // labelHotPixel_2
            // 
            this.labelHotPixel_2.AutoSize = true;
            this.labelHotPixel_2.Location = new System.Drawing.Point(141, 20);
            this.labelHotPixel_2.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.labelHotPixel_2.Name = "labelHotPixel_2";
            this.labelHotPixel_2.Size = new System.Drawing.Size(137, 13);
            this.labelHotPixel_2.TabIndex = 42;
            this.labelHotPixel_2.Text = "1025.74 nm from pixel 4317";
            // 
            // labelHotPixel_1
            // 
            this.labelHotPixel_1.AutoSize = true;
            this.labelHotPixel_1.Location = new System.Drawing.Point(2, 20);
            this.labelHotPixel_1.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.labelHotPixel_1.Name = "labelHotPixel_1";
            this.labelHotPixel_1.Size = new System.Drawing.Size(137, 13);
            this.labelHotPixel_1.TabIndex = 41;
            this.labelHotPixel_1.Text = "1025.74 nm from pixel 4317";
            // 
            // labelHotPixel_6
            // 
            this.labelHotPixel_6.AutoSize = true;
            this.labelHotPixel_6.Location = new System.Drawing.Point(280, 2);
            this.labelHotPixel_6.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.labelHotPixel_6.Name = "labelHotPixel_6";
            this.labelHotPixel_6.Size = new System.Drawing.Size(137, 13);
            this.labelHotPixel_6.TabIndex = 40;
            this.labelHotPixel_6.Text = "1025.74 nm from pixel 4317";
            // 
            // labelHotPixel_5
            // 
            this.labelHotPixel_5.AutoSize = true;
            this.labelHotPixel_5.Location = new System.Drawing.Point(141, 2);
            this.labelHotPixel_5.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.labelHotPixel_5.Name = "labelHotPixel_5";
            this.labelHotPixel_5.Size = new System.Drawing.Size(137, 13);
            this.labelHotPixel_5.TabIndex = 39;
            this.labelHotPixel_5.Text = "1025.74 nm from pixel 4317";
            // 
            // labelHotPixel_4
            // 
            this.labelHotPixel_4.AutoSize = true;
            this.labelHotPixel_4.Location = new System.Drawing.Point(2, 2);
            this.labelHotPixel_4.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.labelHotPixel_4.Name = "labelHotPixel_4";
            this.labelHotPixel_4.Size = new System.Drawing.Size(137, 13);
            this.labelHotPixel_4.TabIndex = 38;
            this.labelHotPixel_4.Text = "1025.74 nm from pixel 4317";
            // 
            // labelHotPixel_3
            // 
            this.labelHotPixel_3.AutoSize = true;
            this.labelHotPixel_3.Location = new System.Drawing.Point(280, 20);
            this.labelHotPixel_3.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.labelHotPixel_3.Name = "labelHotPixel_3";
            this.labelHotPixel_3.Size = new System.Drawing.Size(137, 13);
            this.labelHotPixel_3.TabIndex = 37;
            this.labelHotPixel_3.Text = "1025.74 nm from pixel 4317";
            // 
            // labelAboutFirmwareValue
            // 
            this.labelAboutFirmwareValue.AutoSize = true;
            this.labelAboutFirmwareValue.Location = new System.Drawing.Point(213, 43);
            this.labelAboutFirmwareValue.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAboutFirmwareValue.Name = "labelAboutFirmwareValue";
            this.labelAboutFirmwareValue.Size = new System.Drawing.Size(51, 13);
            this.labelAboutFirmwareValue.TabIndex = 18;
            this.labelAboutFirmwareValue.Text = "unknown";
            // 
            // labelAboutFirmware
            // 
            this.labelAboutFirmware.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAboutFirmware.AutoSize = true;
            this.labelAboutFirmware.Location = new System.Drawing.Point(113, 43);
            this.labelAboutFirmware.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAboutFirmware.Name = "labelAboutFirmware";
            this.labelAboutFirmware.Size = new System.Drawing.Size(90, 13);
            this.labelAboutFirmware.TabIndex = 6;
            this.labelAboutFirmware.Text = "Firmware Version:";
            // 
            // labelHotPixels
            // 
            this.labelHotPixels.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHotPixels.AutoSize = true;
            this.labelHotPixels.Location = new System.Drawing.Point(146, 2);
            this.labelHotPixels.Margin = new System.Windows.Forms.Padding(5, 2, 5, 5);
            this.labelHotPixels.Name = "labelHotPixels";
            this.labelHotPixels.Size = new System.Drawing.Size(57, 13);
            this.labelHotPixels.TabIndex = 36;
            this.labelHotPixels.Text = "Hot Pixels:";
            this.labelHotPixels.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // labelAboutBoardIdValue
            // 
            this.labelAboutBoardIdValue.AutoSize = true;
            this.labelAboutBoardIdValue.Location = new System.Drawing.Point(421, 43);
            this.labelAboutBoardIdValue.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAboutBoardIdValue.Name = "labelAboutBoardIdValue";
            this.labelAboutBoardIdValue.Size = new System.Drawing.Size(51, 13);
            this.labelAboutBoardIdValue.TabIndex = 19;
            this.labelAboutBoardIdValue.Text = "unknown";
            // 
            // labelAboutBoardId
            // 
            this.labelAboutBoardId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAboutBoardId.AutoSize = true;
            this.labelAboutBoardId.Location = new System.Drawing.Point(309, 43);
            this.labelAboutBoardId.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.labelAboutBoardId.Name = "labelAboutBoardId";
            this.labelAboutBoardId.Size = new System.Drawing.Size(102, 13);
            this.labelAboutBoardId.TabIndex = 13;
            this.labelAboutBoardId.Text = "Electronic Board ID:";
            // 
            // labelAboutDriverVersion
            // 
            this.labelAboutDriverVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAboutDriverVersion.AutoSize = true;
            this.labelAboutDriverVersion.Location = new System.Drawing.Point(82, 67);
            this.labelAboutDriverVersion.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAboutDriverVersion.Name = "labelAboutDriverVersion";
            this.labelAboutDriverVersion.Size = new System.Drawing.Size(121, 13);
            this.labelAboutDriverVersion.TabIndex = 0;
            this.labelAboutDriverVersion.Text = "Driver Software Version:";
            // 
            // labelAboutDriverVersionValue
            // 
            this.labelAboutDriverVersionValue.AutoSize = true;
            this.labelAboutDriverVersionValue.Location = new System.Drawing.Point(213, 67);
            this.labelAboutDriverVersionValue.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelAboutDriverVersionValue.Name = "labelAboutDriverVersionValue";
            this.labelAboutDriverVersionValue.Size = new System.Drawing.Size(51, 13);
            this.labelAboutDriverVersionValue.TabIndex = 20;
            this.labelAboutDriverVersionValue.Text = "unknown";
            // 
            // labelVirtualMode
            // 
            this.labelVirtualMode.AutoSize = true;
            this.labelVirtualMode.Location = new System.Drawing.Point(421, 67);
            this.labelVirtualMode.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelVirtualMode.Name = "labelVirtualMode";
            this.labelVirtualMode.Size = new System.Drawing.Size(104, 13);
            this.labelVirtualMode.TabIndex = 34;
            this.labelVirtualMode.Text = "Device is virtualized.";
            // 
            // buttonTextualIO
            // 
            this.buttonTextualIO.Location = new System.Drawing.Point(5, 89);
            this.buttonTextualIO.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonTextualIO.Name = "buttonTextualIO";
            this.buttonTextualIO.Size = new System.Drawing.Size(197, 23);
            this.buttonTextualIO.TabIndex = 35;
            this.buttonTextualIO.Text = "Textual Communication Window";
            this.buttonTextualIO.UseVisualStyleBackColor = true;
            this.buttonTextualIO.Click += new System.EventHandler(this.buttonTextualIO_Click);
            // 
            // buttonResetFactory
            // 
            this.tableLayoutAboutID.SetColumnSpan(this.buttonResetFactory, 2);
            this.buttonResetFactory.Location = new System.Drawing.Point(213, 89);
            this.buttonResetFactory.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonResetFactory.Name = "buttonResetFactory";
            this.buttonResetFactory.Size = new System.Drawing.Size(197, 23);
            this.buttonResetFactory.TabIndex = 16;
            this.buttonResetFactory.Text = "Reset to Factory Settings";
            this.buttonResetFactory.UseVisualStyleBackColor = true;
            this.buttonResetFactory.Click += new System.EventHandler(this.buttonResetFactory_Click);
            // 
            // labelFactoryReset_note
            // 
            this.labelFactoryReset_note.AutoSize = true;
            this.labelFactoryReset_note.Location = new System.Drawing.Point(421, 91);
            this.labelFactoryReset_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelFactoryReset_note.Name = "labelFactoryReset_note";
            this.labelFactoryReset_note.Size = new System.Drawing.Size(201, 26);
            this.labelFactoryReset_note.TabIndex = 33;
            this.labelFactoryReset_note.Text = "On reset the Spectrometer is initialized to Factory Settings and is reconnected.";
            // 
            // radioButtonInterpOnly
            // 
            this.radioButtonInterpOnly.AutoSize = true;
            this.radioButtonInterpOnly.Location = new System.Drawing.Point(0, 51);
            this.radioButtonInterpOnly.Name = "radioButtonInterpOnly";
            this.radioButtonInterpOnly.Size = new System.Drawing.Size(107, 17);
            this.radioButtonInterpOnly.TabIndex = 0;
            this.radioButtonInterpOnly.Text = "Interpolation Only";
            this.radioButtonInterpOnly.UseVisualStyleBackColor = true;
            this.radioButtonInterpOnly.CheckedChanged += new System.EventHandler(this.radioButtonPostProcessing_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(0, 125);
            this.label6.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(115, 13);
            this.label6.TabIndex = 43;
            this.label6.Text = "Hardware Trigger OUT";
            // 
            // labelGain_name
            // 
            this.labelGain_name.Location = new System.Drawing.Point(0, 0);
            this.labelGain_name.Name = "labelGain_name";
            this.labelGain_name.Size = new System.Drawing.Size(100, 23);
            this.labelGain_name.TabIndex = 0;
            // 
            // labelGain_dB
            // 
            this.labelGain_dB.Location = new System.Drawing.Point(0, 0);
            this.labelGain_dB.Name = "labelGain_dB";
            this.labelGain_dB.Size = new System.Drawing.Size(100, 23);
            this.labelGain_dB.TabIndex = 0;
            // 
            // numericUpDownGain
            // 
            this.numericUpDownGain.DecimalPlaces = 1;
            this.numericUpDownGain.Location = new System.Drawing.Point(5, 3);
            this.numericUpDownGain.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownGain.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownGain.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownGain.Name = "numericUpDownGain";
            this.numericUpDownGain.Size = new System.Drawing.Size(66, 20);
            this.numericUpDownGain.TabIndex = 1;
            this.numericUpDownGain.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // labelGain_note
            // 
            this.labelGain_note.AutoSize = true;
            this.labelGain_note.Location = new System.Drawing.Point(421, 88);
            this.labelGain_note.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelGain_note.Name = "labelGain_note";
            this.labelGain_note.Size = new System.Drawing.Size(189, 10);
            this.labelGain_note.TabIndex = 3;
            this.labelGain_note.Text = "Electronic gain applied on sensor chip (20 dB ~ 10 times more signal).";
            // 
            // CctSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.settingsTabControl);
            this.Name = "CctSettingsControl";
            this.Size = new System.Drawing.Size(661, 402);
            this.settingsTabControl.ResumeLayout(false);
            this.tabPageCompactAcquire.ResumeLayout(false);
            this.tableLayoutAcquire.ResumeLayout(false);
            this.tableLayoutAcquisition.ResumeLayout(false);
            this.tableLayoutAcquisition.PerformLayout();
            this.panelShutter.ResumeLayout(false);
            this.panelShutter.PerformLayout();
            this.panelHwTrigIn.ResumeLayout(false);
            this.panelHwTrigIn.PerformLayout();
            this.panelSlope.ResumeLayout(false);
            this.panelSlope.PerformLayout();
            this.panelHwTrigAve.ResumeLayout(false);
            this.panelHwTrigAve.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExposure)).EndInit();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAveHw)).EndInit();
            this.panel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelayOut)).EndInit();
            this.tabPageDarkBackg.ResumeLayout(false);
            this.tableLayoutExtendedAcquire.ResumeLayout(false);
            this.tableLayoutExpert.ResumeLayout(false);
            this.tableLayoutExpert.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBackgroundExposure)).EndInit();
            this.tabPageCompactCalib.ResumeLayout(false);
            this.tabPageCompactAmplitude.ResumeLayout(false);
            this.tabPageConnectivity.ResumeLayout(false);
            this.tableLayoutAbout.ResumeLayout(false);
            this.tableLayoutAboutEthernet.ResumeLayout(false);
            this.tableLayoutAboutEthernet.PerformLayout();
            this.tableLayoutAboutSoftware.ResumeLayout(false);
            this.tableLayoutAboutSoftware.PerformLayout();
            this.tabPageAdvanced.ResumeLayout(false);
            this.tableLayoutAdvanced.ResumeLayout(false);
            this.tableLayoutCompactExposure.ResumeLayout(false);
            this.tableLayoutCompactExposure.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelPostProcessing_selector.ResumeLayout(false);
            this.panelPostProcessing_selector.PerformLayout();
            this.panel5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBlackLevel)).EndInit();
            this.tableLayoutAboutID.ResumeLayout(false);
            this.tableLayoutAboutID.PerformLayout();
            this.tableLayoutPanelHotPixels.ResumeLayout(false);
            this.tableLayoutPanelHotPixels.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Always hides the textual IO button and removes the Expert Mode tab. The argument only
        /// controls the visibility of the background controls on that tab. The constructor passes
        /// false.
        /// </summary>
        private void ExtendedVisibility(bool on)
        {
            CarefulDispatcherInvoke(() => {
                buttonTextualIO.Visible = false;
                settingsTabControl.TabPages.Remove(tabPageDarkBackg);
                tabPageDarkBackg.Visible = on;
                tableLayoutExpert.Visible = on;
                labelBackgroundTitle.Visible = on;
                buttonBackground.Visible = on;
                buttonBackgroundDrop.Visible = on;
                labelBackground_note.Visible = on;
                labelBackgroundExposure.Visible = on;
                numericUpDownBackgroundExposure.Visible = on;
                labelBackgroundExposure_unit.Visible = on;
                labelBackgroundExposure_note.Visible = on;
            });
        }
        #endregion

        #region Form Contols
        private TabControl settingsTabControl;
        private TabPage tabPageDarkBackg;
        /// <summary>
        /// Removed from the tab control for virtual devices by `UpdateData`.
        /// </summary>
        private TabPage tabPageConnectivity;
        /// <summary>
        /// Its limits are replaced by `SetExposureLimits` on each refresh.
        /// </summary>
        private NumericUpDown numericUpDownExposure;
        private Label labelExposure_ms;
        private Label labelExposure_note;
        private Label labelGain_note;
        private Label labelGain_name;
        private Label labelExposure_name;
        private Label labelBlackLevel_name;
        private Label labelBlackLevel_note;
        private Label labelGain_dB;
        /// <summary>
        /// Read and written by the gain steps of `UpdateData` and `ApplySettings`, with design
        /// limits of 1 to 5.
        /// </summary>
        private NumericUpDown numericUpDownGain;
        private Label labelBlackLevel_counts;
        /// <summary>
        /// Its design limits allow negative values, so `ApplyChange_BlkLvlv` can send negative
        /// offsets.
        /// </summary>
        private NumericUpDown numericUpDownBlackLevel;
        private TableLayoutPanel tableLayoutAcquire;
        private TableLayoutPanel tableLayoutAbout;
        private TableLayoutPanel tableLayoutAboutID;

        private TableLayoutPanel tableLayoutAboutSoftware;
        private Label labelAboutDriverVersion;
        private Label labelAboutFirmware;
        private Label labelAboutBoardId;
        private Button buttonResetFactory;
        private TabPage tabPageCompactAcquire;
        private TabPage tabPageCompactCalib;
        private TabPage tabPageCompactAmplitude;
        private TableLayoutPanel tableLayoutExtendedAcquire;


        private TableLayoutPanel tableLayoutCompactExposure;

        private NumericUpDown numericUpDownAveHw;
        private Label labelAveHw_name;
        private Label label3;

        /// <summary>
        /// Receives the device through `RegisterDeviceInSubControls`.
        /// </summary>
        private WavelengthCalibrationControl wavelengthCalibrationControl1;
        private AmplitudeCorrectionControl amplitudeCalibrationControl;
        private Label labelDarkSpectrum;


        private Label labelBackgroundTitle;

        private Button buttonDark;
        private Button buttonBackground;
        private Button buttonDarkDrop;
        private Button buttonBackgroundDrop;

        /// <summary>
        /// Read-only, with its spin buttons disabled in the constructor; it only displays the
        /// background exposure.
        /// </summary>
        private NumericUpDown numericUpDownBackgroundExposure;
        private Label labelBackgroundExposure_unit;
        private Label labelBackgroundExposure;

        private Label labelLatestTemperature;
        private Label labelLatestTemperature_note;
        private Label labelLatestTemperature_unit;
        private Label labelBackgroundExposure_note;
        private Label labelHwTriggerOut_note1;
        private Label labelInputSlope;
        private Label labelDark_note;
        private Label labelShutter_note;

        private Label labelBackground_note;
        /// <summary>
        /// Each value change is sent to the device at once.
        /// </summary>
        private NumericUpDown numericUpDownDelayOut;
        private Label label6;
        private Label label12;
        private Label labelHwTriggerOut;
        private TableLayoutPanel tableLayoutAboutEthernet;
        private Label labelAboutEthernet;


        /// <summary>
        /// Its state is copied into `_ethernet` by `TransferEthernetDetails_STA` and set from
        /// `ModeDhcp` by `PopulateEthernetDetails`.
        /// </summary>
        private CheckBox checkBoxDHCP;
        private Label labelSelectionDHCP;
        private Label labelAddressMAC;

        private Label labelAddressPort;
        private Label labelAddressIP;

        private Label labelAddressGateway;

        private Label labelAddressSubnetworkMask;

        private Label labelAboutFirmwareValue;
        private Label labelAboutBoardIdValue;
        private Label labelAboutDriverVersionValue;

        /// <summary>
        /// Each uses the mask 000.000.000.000. Its text is parsed into `TypeMaskIp` on apply.
        /// </summary>
        private MaskedTextBox maskedTextBoxIP;
        private MaskedTextBox maskedTextBoxGateway;
        private MaskedTextBox maskedTextBoxSubnetMask;

        private Label labelConnectionStatus;
        private Label labelConnectivity;
        private Label labelConnectivityType;
        private TabPage tabPageAdvanced;
        private Label labelConnectivityComment;
        private TableLayoutPanel tableLayoutAdvanced;

        private TableLayoutPanel tableLayoutExpert;
        private TableLayoutPanel tableLayoutAcquisition;

        private Label labelFactoryReset_note;

        private Label label10;
        private Label label15;
        private Label labelDarkCurrentDetails;
        private Label label16;
        private Panel panelShutter;
        private RadioButton radioButtonShutterOpen;
        private Label labelShutter_titel;
        private RadioButton radioButtonShutterClose;
        private Label labelHwTriggerOut_name;
        private Panel panelHwTrigIn;
        /// <summary>
        /// The only trigger-mode button with a handler; it fires for both directions.
        /// </summary>
        private RadioButton radioButtonHwTrigInOn;
        private RadioButton radioButtonHwTrigInOff;
        private Panel panelHwTrigAve;
        private RadioButton radioButtonHwTrigInAveCollect;
        private RadioButton radioButtonHwTrigInAveImmediate;
        private Panel panelSlope;
        private RadioButton radioButtonHwTrigInSlopeFalling;
        private RadioButton radioButtonHwTrigInSlopeRising;
        private Label labelHwAveIntrig_name;
        private Label label17;
        private Label labelHwTriggerInMode;
        private Label label5;
        private Label labelVirtualMode;
        private Button buttonTextualIO;
        private Panel panelPostProcessing_selector;
        private RadioButton radioButtonResampleSmartInterpWindow;
        private RadioButton radioButtonPostFft;
        private RadioButton radioButtonPostRaw;
        /// <summary>
        /// Chosen only when it raises the post-processing event itself.
        /// </summary>
        private RadioButton radioButtonInterpOnly;
        private Label labelPostProcessing;
        private Label labelPostProcessing_note;

        private Button buttonDisconnect;
        private Label labelDisconnect_note;
        private Label labelBottomConnectivity;
        /// <summary>
        /// Shown only when the device reports hot pixels.
        /// </summary>
        private Label labelHotPixels;
        /// <summary>
        /// Labels 1 to 6 are filled in this numeric order by `PopulateHotPixelsDetails_STA`.
        /// </summary>
        private Label labelHotPixel_3;
        private TableLayoutPanel tableLayoutPanelHotPixels;
        private Label labelHotPixel_2;
        private Label labelHotPixel_1;
        private Label labelHotPixel_6;
        private Label labelHotPixel_5;
        private Label labelHotPixel_4;

        private Panel panel1;
        private RadioButton radioButtonStatusLedOff;
        /// <summary>
        /// The only LED button with a handler; it fires for both directions.
        /// </summary>
        private RadioButton radioButtonStatusLedOn;
        private Label label2;
        private Panel panel2;


        private Panel panel3;

        private Panel panel4;

        /// <summary>
        /// Holds the black-level box.
        /// </summary>
        private Panel panel5;

        #endregion
    }
}
