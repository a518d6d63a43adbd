/*
 * Decides on each menu refresh which instrument-menu buttons are visible, enabled, checked or
 * relabelled. The decision depends on the active spectrum device, the instance flag in user
 * settings, service and calibration modes, the alignment beam, running scripts and acquisitions in
 * progress. UpdateMenuItems first handles the no-device case and returns early. Otherwise it runs
 * one helper per button group, each of which sets its button locally and then hands it to the
 * button state manager. Acquisition, auto setup and oscilloscope mode then override Single and
 * Repeat, so the order of calls decides their final state.
 */
namespace FTSGUIController
{


    /// <summary>
    /// Instrument submenu controller that declares no fields of its own; everything it reads comes
    /// from the state manager, the user settings and the view inherited from SubMenuController.
    /// </summary>
    class Main_InstrumentMenuController : SubMenuController
    {

        /// <summary>
        /// Passes both services straight to the base class without keeping any copy here.
        /// </summary>
        public Main_InstrumentMenuController(FTSUserInterface.Services.ISoftwareStateManager m_ISoftwareStateManager, FTSUserInterface.Services.IButtonStateManager buttonStateManager) :
            base(m_ISoftwareStateManager, buttonStateManager) { }

        /// <summary>
        /// Rebuilds every instrument button state on each call. Steps run in a fixed order: the
        /// device dialog, the no-device exit, the per-button helpers, then the script, acquisition,
        /// auto setup and oscilloscope checks. Any of these checks may return early and leave the
        /// later steps untouched. Example: with a device running a single acquisition, Single
        /// becomes a cancel button and stays enabled, while Repeat and the sweep-sensitive buttons
        /// are disabled.
        /// </summary>
        protected override void UpdateMenuItems()
        {
            //update buttons showing dialogs first:
            if (FTSGUI.GlobalData.UserSettings().FirstInstance)
            {
                EnableButton(m_view.tsbViewDeviceDialog, true);
            }
            else
            {
                m_view.tsbViewDeviceDialog.Disable("Another DortaLia software instance is already open. Only one can be used with the instruments.");
            }
            // The active device must also be an acquisition device; a spectrum device that does
            // not implement that interface is handled exactly like no device at all.
            var device = m_currentState.GetActiveISpectrumDevice() as RalleLin.Devices.IAcquisitionDevice;

            
            var sysSettings = new RalleLin.SystemSettings();
            // With no usable device, every device-specific button is disabled or hidden, and the
            // check marks are cleared so no stale state from a previous device remains. The method
            // then returns before any helper runs.
            if (device == null)
            {
                m_view.tsbRepeat.Disable("no Device exists");
                m_view.tsbSingle.Disable("no Device exists");
                m_view.tsbRunAutoSetup.Disable("no Device exists");
                m_view.tsbDetectorSignal.Disable("no Device exists");
                m_view.tsbPulsedAcquisition.Visible = false;
                m_view.tsbCollectBackground.Disable("no Device exists");
                m_view.tsbCollectBackground.Checked = false;
                m_view.tsbFreeSpaceAlign.Visible = false;
                m_view.tsbFreeSpaceAlign.Checked = false;
                m_view.tsbSetPiezoAlignment.Visible = false;
                m_view.tsbRedoPiezoAlignment.Visible = false;
                m_view.sepWavelengthCalibration.Visible = false;
                m_view.tsbWavelengthCalibration.Visible = false;
                m_view.tsbPowerCalibration.Visible = false;
                m_view.tsbMotorCalibration.Visible = false;

                // Connecting devices stays possible without an active device, but again only in
                // the first instance.
                if (FTSGUI.GlobalData.UserSettings().FirstInstance)
                {
                    EnableButton(m_view.tsbConnectDevices, true);
                }
                else
                {
                    m_view.tsbConnectDevices.Disable("Another DortaLia software instance is already open. Only one can be used with the instruments.");
                }

                return;
            }

            // Single and Repeat start out enabled here. UpdateFreeSpaceAlign and the acquisition
            // checks below may disable them again, so these two lines must stay before the helper
            // calls.
            EnableButton(m_view.tsbRepeat, true);
            EnableButton(m_view.tsbSingle, true);

            UpdateConnectDevices(m_view.tsbConnectDevices);
            UpdateDevices(m_view.tsbViewDeviceDialog);
            UpdateAutoSetup(m_view.tsbRunAutoSetup);
            UpdateOSASignalAnalysis(m_view.tsbDetectorSignal);
            UpdatePulsed(m_view.tsbPulsedAcquisition);
            UpdateCollectBackground(m_view.tsbCollectBackground);
            UpdateFreeSpaceAlign(m_view.tsbFreeSpaceAlign);
            UpdatePiezoButton(m_view.tsbSetPiezoAlignment);
            UpdatePiezoButton(m_view.tsbRedoPiezoAlignment);
            UpdateWavelengthCalibrationRelatedButtons(m_view.tsbWavelengthCalibration);
            UpdatePowerCalibrationRelatedButtons();
            UpdateMotorCalibrationButton();

            // While a script runs, the acquisition buttons are disabled and all remaining checks
            // are skipped. Single and Repeat therefore keep whatever labels the previous refresh
            // gave them.
            if (this.IsScriptRunning )
            {
                EnableButton(m_view.tsbSingle, false);
                EnableButton(m_view.tsbRepeat, false);
                return;
            }

            // A running single acquisition turns Single into a cancel control, so Single must stay
            // enabled while Repeat and everything in buttonsToDisableDuringSweep is disabled.
            if (device.IsRunningSingleAcquisition())
            {
                string reason = "the Device is Acquiring Data";
                m_view.SetTSBSingleToCancelButton();
                m_view.tsbSingle.Enable(true, "");
                m_view.tsbRepeat.Enable(false, reason);
                m_buttonStateManager.DisableOrEnableAllButtons(m_view.buttonsToDisableDuringSweep, false, reason);
            }
            else if (device.IsRunningContinuousAcquisition())
            {
                // In continuous acquisition with the alignment beam on and the oscilloscope master
                // switch off, only Repeat is disabled. The method then returns before Repeat
                // becomes a stop button and before the sweep-sensitive buttons are disabled.
                if (this.IsAlignmentBeamEnabled && !m_currentState.GetOscilloscopeMasterSwitchEnabled())
                {
                    m_view.tsbRepeat.Enable(false, "Measurements cannot be Performed while Alignment Beam is Activated");
                    return;
                }

                string reason = "the Device is Acquiring Data";
                // Repeat becomes the stop control for the continuous run, so it is the one
                // acquisition button kept enabled.
                m_view.SetTSBRepeatToStopButton();
                m_view.tsbRepeat.Enable(true, "");
                m_view.tsbSingle.Enable(false, reason);
                m_buttonStateManager.DisableOrEnableAllButtons(m_view.buttonsToDisableDuringSweep, false, reason);
            }
            else
            {
                // The device is idle, so both acquisition buttons go back to their start labels
                // before the auto setup and mode checks decide whether they may be used.
                m_view.SetTSBRepeatToStartButton();
                m_view.SetTSBSingleToStartButton();
                // Auto setup is an optional interface; a device without it counts as not running
                // auto setup and falls to the else branch.
                RalleLin.IAutoSetupDevice autosetupDevice = (m_currentState.GetActiveISpectrumDevice() as RalleLin.IAutoSetupDevice);
                if (autosetupDevice != null && autosetupDevice.IsRunningAutoSetup())
                {
                    EnableButton(m_view.tsbRepeat, false);
                    EnableButton(m_view.tsbSingle, false);
                    m_buttonStateManager.DisableOrEnableAllButtons(m_view.buttonsToDisableDuringSweep, false, "Running Auto Setup");
                }
                else
                {
                    m_view.SetTSBAutoSetupToStartButton();


                    var button = m_view.tsbRunAutoSetup;
                    // After the auto setup button is reset to its start label, the state the
                    // manager computes for the active spectrum device is applied to it again.
                    m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(m_view.tsbRunAutoSetup));

                    // The oscilloscope master switch relabels the top-level menu and widens it to
                    // the extra-wide size for the screen DPI. The height is the same top-level
                    // menu height in both branches.
                    if (m_currentState.GetOscilloscopeMasterSwitchEnabled())
                    {
                        m_view.tsbInstrument.Text = "Meas&urement";
                        int menuheight = (int)FTSUserInterface.Controls.TouchScreenMenuButton.TopLevelMenuHeight(FTSGUI.GlobalData.UserSettings().ScreenDPI);
                        var size = new System.Drawing.Size((int)FTSUserInterface.Controls.TouchScreenMenuButton.ExtraWide(FTSGUI.GlobalData.UserSettings().ScreenDPI),
                        menuheight);
                        m_view.tsbInstrument.Size = size;


                        // Oscilloscope mode needs a device that implements oscilloscope sampling;
                        // otherwise Single and Repeat are disabled and the channel check below is
                        // skipped.
                        if (device as RalleLin.Devices.IOscilloscopeSamplingAcquisitionDevice == null)
                        {
                            m_view.tsbSingle.Disable("this Device does not work with Oscilloscope mode");
                            m_view.tsbRepeat.Disable("this Device does not work with Oscilloscope mode");
                            return;
                        }

                    }
                    else
                    {
                        m_view.tsbInstrument.Text = "&Instrument";
                        int menuheight = (int)FTSUserInterface.Controls.TouchScreenMenuButton.TopLevelMenuHeight(FTSGUI.GlobalData.UserSettings().ScreenDPI);
                        var size = new System.Drawing.Size((int)FTSUserInterface.Controls.TouchScreenMenuButton.DefaultWidth(FTSGUI.GlobalData.UserSettings().ScreenDPI),
                        menuheight);
                        m_view.tsbInstrument.Size = size;
                    }


                    var MultiDevice = m_currentState.GetActiveISpectrumDevice() as RalleLin.IMultipleChannelDevice;
                    // Only a multichannel device reporting zero channels counts as busy. A device
                    // without that interface is never busy here, so its Single and Repeat states
                    // come from the state manager.
                    bool bBusy = (null != MultiDevice && MultiDevice.NumberOfChannels == 0);

                    if (bBusy)
                    {
                        m_view.tsbSingle.Disable("no Device or Channel Selected");
                        m_view.tsbRepeat.Disable("no Device or Channel Selected");
                    }
                    else
                    {
                        {
                            var tsbSingle = m_view.tsbSingle;
                            // Single and Repeat take the state the manager computes across all
                            // acquisition devices, not only the active one.
                            m_buttonStateManager.SetButtonToState(tsbSingle, m_buttonStateManager.GetButtonStateForAllAcquisitionDevices(m_view.tsbSingle));
                        }
                        {
                            var tsbRepeat = m_view.tsbRepeat;
                            m_buttonStateManager.SetButtonToState(tsbRepeat, m_buttonStateManager.GetButtonStateForAllAcquisitionDevices(m_view.tsbRepeat));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in priority order, so the reason shown is the first that applies: second
        /// instance, busy device, running script, then alignment beam.
        /// </summary>
        private void UpdateConnectDevices(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            if (!FTSGUI.GlobalData.UserSettings().FirstInstance)
            {
                button.Disable("another DortaLia software instance is already open. Only one can be used with the instruments.");
            }
            else if (this.IsAnyDeviceBusy)
            {
                button.Disable("a Device is Acquiring Data");
            }
            else if (this.IsScriptRunning)
            {
                button.Disable("a Script is Running");
            }
            else if (this.IsAlignmentBeamEnabled)
            {
                button.Disable("Measurements cannot be Performed while Alignment Beam is Activated");
            }
            else
            {
                button.Enabled = true;
            }
        }


        /// <summary>
        /// Disables the device dialog while the free-space alignment window is open. For a second
        /// instance neither branch runs, and the button keeps the disabled state set at the top of
        /// UpdateMenuItems.
        /// </summary>
        private void UpdateDevices(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            //update buttons showing dialogs:
            if (this.m_view.tsbFreeSpaceAlign.Checked)
            {
                button.Disable("the Free-space Alignment window has to be closed first.");
            }
            else if (FTSGUI.GlobalData.UserSettings().FirstInstance)
            {
                button.Enabled = true;
            }
        }

        /// <summary>
        /// Shows the pulsed acquisition button only for devices that support pulsed measuring, and
        /// disables a visible button while any device is busy or a script runs. The state manager
        /// is consulted last in every case, including for a hidden button.
        /// </summary>
        private void UpdatePulsed(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            var device = m_currentState.GetActiveISpectrumDevice();

            if (device as RalleLin.Devices.IPulsedMeasuringDevice == null)
            {
                button.Enabled = false;
                button.Visible = false;
            }
            else
            {
                button.Visible = true;
                if (this.IsAnyDeviceBusy)
                {
                    button.Disable("a Device is Acquiring Data");
                }
                else if (this.IsScriptRunning)
                {
                    button.Disable("a Script is Running");
                }
                else
                {
                    button.Enabled = true;
                }
            }
            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));
        }


        /// <summary>
        /// Visibility is set first and reset only when the device lacks auto setup. Because the
        /// busy and script checks come before that test, a busy device leaves the button visible
        /// but disabled even when the device has no auto setup support.
        /// </summary>
        private void UpdateAutoSetup(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            button.Visible = true;
            if (this.IsAnyDeviceBusy)
            {
                button.Disable("a Device is Acquiring Data");
            }
            else if (this.IsScriptRunning)
            {
                button.Disable("a Script is Running");
            }
            else if ((m_currentState.GetActiveISpectrumDevice() as RalleLin.IAutoSetupDevice) == null)
            {
                button.Visible = false;
                button.Enabled = false;
            }
            else if (this.IsAlignmentBeamEnabled)
            {
                button.Disable("Measurements cannot be Performed while Alignment Beam is Activated");
            }
            else
            {
                button.Enabled = true;
            }
            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));
        }

        /// <summary>
        /// Background collection needs at least one spectrum collected from the active device; a
        /// count of zero or less disables it. Once enabled, the check mark mirrors whether
        /// background correction is on for that device; the disabled branches leave Checked
        /// unchanged.
        /// </summary>
        private void UpdateCollectBackground(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            var device = m_currentState.GetActiveISpectrumDevice();
            if (device == null)
            {
                button.Disable("Current Device does not Acquire Spectra");
            }
            else if (m_currentState.NumberOfCollectedSpectraFromDevice(device) <= 0)
            {
                button.Disable("no Spectrum has been Collected yet");
            }
            else
            {
                button.Enabled = true;
                button.Checked = m_currentState.IsEnabledBackgroundCorrection(device);
            }
            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));

        }
        /// <summary>
        /// Offers free-space alignment, with its separator, only for oscilloscope-sampling devices.
        /// This button is disabled while the signal button is checked, and UpdateOSASignalAnalysis
        /// does the reverse, so the two windows exclude each other. For a real device of that kind,
        /// this method also sets Single and Repeat from the alignment beam state.
        /// </summary>
        private void UpdateFreeSpaceAlign(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            RalleLin.ISpectrumDevice activeDevice = m_currentState.GetActiveISpectrumDevice();
            if (activeDevice as RalleLin.Devices.IOscilloscopeSamplingAcquisitionDevice == null)
            {
                button.Visible = false;
                button.Enabled = false;
                this.m_view.sepFreeSpaceAlign.Visible = false;
            }
            else if (this.IsVirtualOSA)
            {
                button.Visible = true;
                this.m_view.sepFreeSpaceAlign.Visible = true;
                button.Disable("Device is virtual");
            }
            else
            {
                button.Visible = true;
                this.m_view.sepFreeSpaceAlign.Visible = true;
                if (this.m_view.tsbDetectorSignal.Checked)
                {
                    button.Disable("the Signal window has to be closed first.");
                }
                else
                {
                    button.Enabled = true;
                }

                // This branch overwrites the Single and Repeat states set earlier in
                // UpdateMenuItems, and the acquisition checks there may change them again
                // afterwards.
                if (this.IsAlignmentBeamEnabled)
                {
                    string reason = "Measurements cannot be Performed while Alignment Beam is Activated";

                    m_view.tsbRepeat.Disable(reason);
                    m_view.tsbSingle.Disable(reason);
                }
                else
                {
                    EnableButton(m_view.tsbRepeat, true);
                    EnableButton(m_view.tsbSingle, true);
                }
            }

            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));
        }


        /// <summary>
        /// Shared by the set and redo piezo buttons, which appear only in service mode and only
        /// when the active acquisition device supports piezo alignment. A virtual device is
        /// disabled only when the alignment beam is off, since the beam reason is checked first.
        /// </summary>
        private void UpdatePiezoButton(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {

            if ((m_currentState.GetActiveIAcquisitionDevice()) as RalleLin.IDeviceWithPiezoAlignment != null && this.IsInServiceMode)
            {
                button.Visible = true;
                if (this.IsAlignmentBeamEnabled)
                {
                    button.Disable("Measurements cannot be Performed while Alignment Beam is Activated");
                }
                else if (this.IsVirtualOSA)
                {
                    button.Disable("Device is virtual");
                }
                else
                {
                    button.Enabled = true;
                }
            }
            else
            {
                button.Visible = false;
                button.Enabled = false;
            }
            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));
        }

        /// <summary>
        /// Shows the signal button for gain-switchable devices. A hidden button also reaches the
        /// else branch, because Enabled was set to false just before, and so it is disabled with
        /// the non-virtual OSA reason.
        /// </summary>
        private void UpdateOSASignalAnalysis(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            var device = m_currentState.GetActiveISpectrumDevice();

            var isOSA = (m_currentState.GetActiveISpectrumDevice()) as RalleLin.IGainSwitchableDevice != null;
            button.Visible = isOSA;
            button.Enabled = isOSA;
            this.m_view.sepDetectorSignal.Visible = isOSA;
            // Example: a virtual gain-switchable device gets a visible but disabled button. A real
            // one is enabled unless the free-space alignment window is open.
            if (!this.IsVirtualOSA && button.Enabled)
            {
                if (this.m_view.tsbFreeSpaceAlign.Checked)
                {
                    button.Disable("the Free-space Alignment window has to be closed first.");
                }
                else
                {
                    button.Enabled = true;
                }
            }
            else
            {

                button.Disable("the Signal window is only Available if Active Device is a Non-Virtual OSA");
            }

            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));
        }

        /// <summary>
        /// Shows the wavelength calibration button and its separator only for devices with a
        /// user-calibratable wavelength. For the disable reason, the virtual-device check takes
        /// precedence over the alignment beam.
        /// </summary>
        private void UpdateWavelengthCalibrationRelatedButtons(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            var device = m_currentState.GetActiveISpectrumDevice();

            if (device as RalleLin.IDeviceWithUserCalibratableWavelength != null)
            {
                button.Visible = true;
                button.Enabled = true;
                this.m_view.sepWavelengthCalibration.Visible = true;

                if (this.IsVirtualOSA)
                {
                    button.Disable("Device is virtual");
                }
                else if (this.IsAlignmentBeamEnabled)
                {
                    button.Disable("Measurements cannot be Performed while Alignment Beam is Activated");
                }
            }
            else
            {
                button.Visible = false;
                button.Enabled = false;
                this.m_view.sepWavelengthCalibration.Visible = false;

            }
            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));
        }



        /// <summary>
        /// Applies the same rules to every button in relatedButtons, which holds only the power
        /// calibration button.
        /// </summary>
        private void UpdatePowerCalibrationRelatedButtons()
        {

            var relatedButtons = new FTSUserInterface.Controls.TouchScreenMenuButton[] { m_view.tsbPowerCalibration };


            bool bHasUserCalibratablePower;
            var device = m_currentState.GetActiveISpectrumDevice();
            bHasUserCalibratablePower = device as RalleLin.IDeviceWithUserCalibratablePower != null;

            foreach (var button in relatedButtons)
            {
                // Each button starts hidden and disabled, so it is shown only when the device
                // supports user power calibration and either calibration mode or service mode is
                // on.
                button.Visible = false;
                button.Enabled = false;
                if (bHasUserCalibratablePower)
                {

                    var settings = FTSGUI.GlobalData.UserSettings();
                    if ((settings.CalibrationModeEnabled) || IsInServiceMode)
                    {
                        button.Visible = true;
                        if (this.IsVirtualOSA)
                        {
                            button.Disable("Device is virtual");
                        }
                        else if (this.IsAlignmentBeamEnabled)
                        {
                            button.Disable("Measurements cannot be Performed while Alignment Beam is Activated");
                        }
                        else
                        {
                            button.Enabled = true;
                        }

                    }
                }
                m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));

            }
        }

        /// <summary>
        /// Follows the power calibration pattern but without the virtual-device check. The button
        /// is hidden unless the device has a user-calibratable motor and calibration or service
        /// mode is on, and then only the alignment beam can disable it.
        /// </summary>
        private void UpdateMotorCalibrationButton()
        {
            var button = m_view.tsbMotorCalibration;
            var device = m_currentState.GetActiveISpectrumDevice();

            bool hasUserCalibratableMotor;
           
            hasUserCalibratableMotor = device as RalleLin.IDeviceWithUserCalibratableMotor != null;

            button.Visible = false;
            button.Enabled = false;

            if (hasUserCalibratableMotor)
            {
                var settings = FTSGUI.GlobalData.UserSettings();
                if (settings.CalibrationModeEnabled || this.IsInServiceMode)
                {
                    button.Visible = true;
                    if (this.IsAlignmentBeamEnabled)
                    {
                        button.Disable("Measurements cannot be Performed while Alignment Beam is Activated");
                    }
                    else
                    {
                        button.Enabled = true;
                    }
                }
            }

            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));
        }



    }
}
