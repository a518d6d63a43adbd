/*
 * Handles the main menu's buttons for replay, scripting, acquisition, device connection, auto
 * setup, acquisition-settings presets, calibration, menu layout, split view, dark-room mode,
 * markers and analyses. Each click goes to the active device from GlobalData.DeviceManager(), to
 * m_controller, or to the display. Device handlers ask for the active device by the interface they
 * need, and they return or show an error when it is missing. Several handlers check their own
 * button's Enabled flag, and tsbConnectDevices_Click clears that flag while devices initialize.
 * Peak searching with the movable marker shares m_movableMarkerPeakSearcher and line marker index
 * 0, and the search left and right steps start from that marker's current position.
 */
namespace FTSGUI
{
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DataPlot;
using FTSGUIController;
using FTSUserInterface;
using FTSUserInterface.Analysis;
using FTSUserInterface.Controllers.AutomaticProcedures;
using Common = RalleLin;
using FTSUserInterface.Controllers.AutomaticProcedures.WavelengthCalibration;
using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Printing;
using Settings = FTSUserInterface.Settings;
using Microsoft.Win32;
using System.Windows.Controls;
using FTSUserInterface.MainWindow;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.FileIO;
using RalleLin.Formatting;
using RalleLin.Devices;


    partial class Form1
    {
        #region Replay

        private void tsbReplay_Click(object sender, EventArgs e)
        {
            // The dialog is shown modeless, so the user can keep working in the main form. Its
            // saved configuration is restored before showing, and ReplayDialogClosing writes it
            // back.
            ReplayDialog dlg = new ReplayDialog();
            dlg.FormClosing += new FormClosingEventHandler(ReplayDialogClosing);
            dlg.Configuration = GlobalData.UserSettings().GetDialogConfiguration(typeof(ReplayDialog));
            // The dialog gets this form's trace collection and the form itself, so replayed traces
            // land in the same collection the graph shows.
            dlg.m_traces = m_traces;
            dlg.m_gui = this;
            dlg.TraceLoaded += new EventHandler<RalleLin.TraceChangeEventArgs>(OnReplayLoadedTrace);
            dlg.StartPosition = FormStartPosition.CenterParent;
            dlg.Show(this);
        }

        private void ReplayDialogClosing(object sender, FormClosingEventArgs e)
        {
            ReplayDialog dlg = sender as ReplayDialog;
            // The configuration is stored only when the sender is a ReplayDialog with a non-null
            // Configuration, and the handler is removed only in that same case.
            if (null != dlg && null != dlg.Configuration)
            {
                GlobalData.UserSettings().StoreDialogConfiguration(typeof(ReplayDialog), dlg.Configuration);
                dlg.FormClosing -= new FormClosingEventHandler(ReplayDialogClosing);
            }
        }

        private void OnReplayLoadedTrace(object sender, TraceChangeEventArgs e)
        {
            // The loaded index is first treated like a freshly acquired raw trace, and then the
            // graph is redrawn.
            this.OnRawTraceLoaded(e.TraceIndex);

            // The layout flag is true whenever the display shows at least one array. The same
            // value is passed for both layout arguments of UpdateGraph.
            bool switchLayout = 0u != display.DisplayedArrayNum;
            this.UpdateGraph(false, switchLayout, switchLayout);
        }
        #endregion


        #region Scripting
        List<OSAScript> runningScripts = new List<OSAScript>();

        private void tsbScript_Click(object sender, EventArgs e)
        {
            ShowScriptingDialog();
        }
        #endregion


        #region Acquire and Stop

        private void tsbRepeat_Click(object sender, EventArgs e)
        {
            // Returns while the button is disabled; for example, tsbConnectDevices_Click disables
            // it during device initialization.
            if (!(m_mainMenu.m_view.tsbRepeat.Enabled))
            {
                return; // ignore command
            }

            IAcquisitionDevice acquisitionDevice = GlobalData.DeviceManager().GetActive<IAcquisitionDevice>();
            if (null == acquisitionDevice)
            {
                MessageBox.Show("Currently active device is not an IAcquisitionDevice, cannot acquire data from it.", "Error in Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // This is null for devices without oscilloscope sampling. In that case the
            // null-conditional call below does nothing when oscilloscope sampling is switched on.
            IOscilloscopeSamplingAcquisitionDevice oscilloscopeSamplingAcquisitionDevice = acquisitionDevice as IOscilloscopeSamplingAcquisitionDevice;

            // The same button both starts and cancels. A running acquisition is cancelled, and
            // otherwise continuous acquisition starts in either oscilloscope-sampling or normal
            // mode. Unlike tsbSingle_Click, no communication or settings check comes first.
            if (acquisitionDevice.IsRunningAcquisition())
            {
                // if currently acquiring data
                acquisitionDevice.CancelAcquisition();
            }
            else if (GlobalData.UserSettings().IsShowingOscilloscopeSampling)
            {
                oscilloscopeSamplingAcquisitionDevice?.StartContinuousOscilloscopeSamplingAcquisition();
            }
            else
            {
                acquisitionDevice.StartContinuousAcquisition();
            }
        }

        private void tsbSingle_Click(object sender, EventArgs e)
        {
            if (!(m_mainMenu.m_view.tsbSingle.Enabled))
            {
                return; // ignore command
            }

            IAcquisitionDevice acquisitionDevice = GlobalData.DeviceManager().GetActive<IAcquisitionDevice>();
            if (null == acquisitionDevice)
            {
                MessageBox.Show("Currently active device is not an IAcquisitionDevice, cannot acquire data from it.", "Error in Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Communication is checked before the running-acquisition test, so even cancelling
            // needs the device connection to open successfully. Either failed check ends the click
            // with nothing started or cancelled.
            if (!m_controller.MakeSureCommunicationWithSpectrometerIsOpened(acquisitionDevice, this))
                return;
            if (!CheckSettingsBeforeAcquisition(acquisitionDevice))
                return;

            IOscilloscopeSamplingAcquisitionDevice oscilloscopeSamplingAcquisitionDevice = acquisitionDevice as IOscilloscopeSamplingAcquisitionDevice;

            // This uses the same toggle as tsbRepeat_Click, but it starts single-shot acquisition
            // instead of continuous acquisition.
            if (acquisitionDevice.IsRunningAcquisition())
            {
                // if currently acquiring data
                acquisitionDevice.CancelAcquisition();
            }
            else if (GlobalData.UserSettings().IsShowingOscilloscopeSampling)
            {
                oscilloscopeSamplingAcquisitionDevice?.StartSingleOscilloscopeSamplingAcquisition();
            }
            else
            {
                acquisitionDevice.StartSingleAcquisition();
            }
        }
        #endregion


        #region Connect Devices

        private void tsbConnectDevices_Click(object sender, EventArgs e)
        {
            if (!(m_mainMenu.m_view.tsbConnectDevices.Enabled))
            {
                return; // ignore command
            }
            // The current plugin configuration is copied into the user settings and written to
            // disk before initialization starts.
            Common.SoftwareSettings settings = GlobalData.UserSettings();
            settings.Plugins = GlobalData.DeviceManager().GetConfigurationOfPlugins();
            using (UserSettingsFileHandler settingsFile = new UserSettingsFileHandler( settings))
            {
                settingsFile.WriteSettings();
                // Thirteen device-dependent buttons are disabled so that no acquisition, alignment
                // or calibration can start while devices initialize. The handlers above check
                // these Enabled flags.
                m_mainMenu.m_view.tsbSingle.Enabled = false;
                m_mainMenu.m_view.tsbRepeat.Enabled = false;
                m_mainMenu.m_view.tsbConnectDevices.Enabled = false;
                m_mainMenu.m_view.tsbViewDeviceDialog.Enabled = false;
                m_mainMenu.m_view.tsbRunAutoSetup.Enabled = false;
                m_mainMenu.m_view.tsbPulsedAcquisition.Enabled = false;
                m_mainMenu.m_view.tsbCollectBackground.Enabled = false;
                m_mainMenu.m_view.tsbFreeSpaceAlign.Enabled = false;
                m_mainMenu.m_view.tsbSetPiezoAlignment.Enabled = false;
                m_mainMenu.m_view.tsbRedoPiezoAlignment.Enabled = false;
                m_mainMenu.m_view.tsbWavelengthCalibration.Enabled = false;
                m_mainMenu.m_view.tsbPowerCalibration.Enabled = false;
                m_mainMenu.m_view.tsbMotorCalibration.Enabled = false;

                this.ShowWaitOverlay("Initializing Devices, Please Wait");

                // Device initialization starts while the wait overlay covers the form.
                InitializeDevicesWithCallbackHelper();
            }
        }

        private void tsbViewDeviceDialog_Click(object sender, EventArgs e)
        {
            // The device dialog gets the form's wait overlay and is shown modal. The UI is
            // refreshed after it closes, but only when at least one spectrum device is then
            // present.
            DeviceDialog dlgDev = new DeviceDialog( m_waitOverlay);
            dlgDev.StartPosition = FormStartPosition.CenterParent;
            dlgDev.ShowDialog(this);
            if (GlobalData.DeviceManager().SpectrumDeviceNum > 0)
            {
                UpdateUIOnDeviceChange();
            }
        }

        private void tsbRunAutoSetup_Click(object sender, EventArgs e)
        {
            if (!(m_mainMenu.m_view.tsbRunAutoSetup.Enabled))
            {
                return; // ignore command
            }

            IAcquisitionDevice acquisitionDevice = GlobalData.DeviceManager().GetActive<IAcquisitionDevice>();
            // The device is resolved as an acquisition device and then cast. A missing device and
            // a device without auto setup both lead to the same error.
            IAutoSetupDevice autoSetupDevice = acquisitionDevice as IAutoSetupDevice;
            if (null == autoSetupDevice)
            {
                MessageBox.Show("Currently active device is not an IAutoSetupDevice, cannot run auto setup.",
                     "Error in Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A second click during auto setup cancels it. Cancelling needs no open communication,
            // because that check comes later.
            if (autoSetupDevice.IsRunningAutoSetup())
            {
                autoSetupDevice.CancelAutoSetupProcedure(); // if currently running auto setup, cancel it
                return;
            }

            if (!m_controller.MakeSureCommunicationWithSpectrometerIsOpened(acquisitionDevice, this))
                return;
            try
            {
                autoSetupDevice.StartAutoSetupProcedure();
                // The submenu is refreshed after a successful start, so its buttons reflect the
                // running procedure. A start that throws skips the refresh and shows the exception
                // message.
                m_mainMenu.UpdateCurrentSubMenu();
            }
            catch (Exception ex)
            {
                const string Title = "Failure";
                MessageBox.Show(string.Format("Failed to start Auto Setup. {0:S}", ex.Message),
                    Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion Connect Devices


        #region Acquisition Settings

        private void tsbLoadAcquisitionSettings_Click(object sender, EventArgs e)
        {
            LoadAcquisitionSettingsDialog dlg = new LoadAcquisitionSettingsDialog();
            dlg.SetAcquisitionLibrary(GlobalData.AcquisitionSettingsLibrary());
            dlg.SetGUIController(m_controller);
            dlg.ShowDialog();
        }
        private void tsbLoadAcquisitionSettings_QuickSetItem_Click(object sender, EventArgs e)
        {
            // The sender must be a ToolStripMenuItem, because this cast throws for any other type.
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;

            // The clicked item's array position is the library index, because
            // Update_QuickLoadAcquisitionSettingsMenu builds item i from library item i. If the
            // sender is not in the array, nothing is loaded.
            for (int i = 0, N = m_mainMenu.m_view.tsbLoadAcquisitionSettings_QuickSetItem.Length; i < N; ++i)
            {
                if (tsmi != m_mainMenu.m_view.tsbLoadAcquisitionSettings_QuickSetItem[i])
                    continue;

                m_controller.LoadAcquisitionSettingsFromLibrary((uint)i);
                // After loading a preset, the graph, trace labels, status bar and settings bar are
                // all refreshed to show the new settings.
                this.UpdateGraph(false, false);
                traceLabelPanel.UpdateDisplay();
                statusBar.Update(false);
                settingsBar.Update();
                break;
            }
        }
        private void Update_QuickLoadAcquisitionSettingsMenu()
        {
            // Old items are always cleared first, so an empty library leaves the drop-down empty.
            m_mainMenu.m_view.tsbLoadAcquisitionSettings.DropDownItems.Clear();

            // At most five presets get quick items. For example, a library of 8 entries gives
            // items for entries 0 to 4, and one of 3 entries gives 3 items.
            uint itemCount = Math.Min( 5u, GlobalData.AcquisitionSettingsLibrary().Count());
            if (0 == itemCount)
                return;

            m_mainMenu.m_view.tsbLoadAcquisitionSettings_QuickSetItem = new ToolStripMenuItem[ itemCount];
            for (uint i = 0u; i < itemCount; ++i)
            {
                m_mainMenu.m_view.tsbLoadAcquisitionSettings_QuickSetItem[i] = new ToolStripMenuItem();
                // Each item gets a unique name from its index and shows the library entry's
                // description.
                m_mainMenu.m_view.tsbLoadAcquisitionSettings_QuickSetItem[i].Name = "tsbLoadAcquisitionSettings_QuickSetItem" + i.ToString();
                m_mainMenu.m_view.tsbLoadAcquisitionSettings_QuickSetItem[i].Text = GlobalData.AcquisitionSettingsLibrary().GetItem(i).Description();
                m_mainMenu.m_view.tsbLoadAcquisitionSettings_QuickSetItem[i].Click += new EventHandler( tsbLoadAcquisitionSettings_QuickSetItem_Click);
            }
            m_mainMenu.m_view.tsbLoadAcquisitionSettings.DropDownItems.AddRange(m_mainMenu.m_view.tsbLoadAcquisitionSettings_QuickSetItem);

        }
        private void tsbSaveAcquisitionSettings_Click(object sender, EventArgs e)
        {
            SaveAcquisitionSettingsDialog dlg = new SaveAcquisitionSettingsDialog();
            // The dialog receives a SoftwareSettings built from the user settings, with the
            // current plugin configuration set on it.
            Common.SoftwareSettings localSettings = new Common.SoftwareSettings(GlobalData.UserSettings());
            localSettings.Plugins = GlobalData.DeviceManager().GetConfigurationOfPlugins();
            dlg.RegisterUserSettings( localSettings);
            if (DialogResult.OK == dlg.ShowDialog())
            {
                // Only a confirmed save reloads the library from disk and rebuilds the quick menu,
                // so a new preset appears there.
                GlobalData.AcquisitionSettingsLibrary().LoadFromDisk(); // reload the library from disk
                Update_QuickLoadAcquisitionSettingsMenu();
            }
        }
        #endregion Acquisition Settings


        #region Alignment and Calibration

        private void tsbDetectorSignal_Click(object sender, EventArgs e)
        {
            // This delegates with the same sender, so this button's Tag must hold an
            // IAnalysisController just like the analysis buttons.
            tsbAnalysis_Click(sender, e);
            this.m_mainMenu.UpdateCurrentSubMenu();
        }

        private void tsbWavelengthCalibration_Click(object sender, EventArgs e)
        {
            IDeviceWithUserCalibratableWavelength device = GlobalData.DeviceManager().GetActive<IDeviceWithUserCalibratableWavelength>();
            if (null == device)
            {
                return; // without such a device, wavelength calibration isn't possible.
            }

            // Calibration works on spectra, so the view is switched to Spectrum first.
            if (CurrentDisplayView != DisplayView.Spectrum)
            {
                CurrentDisplayView = DisplayView.Spectrum;
            }

            var dlg = WavelengthCalibrationDialogController.GetDialogController(device);
            if (dlg.NeedTraceForCalibration)
            {
                // The calibrator needs a trace of its own, so it is not opened when the collection
                // is already at MAX_CAPACITY.
                if (m_traces.Number == TraceCollection.MAX_CAPACITY)
                {
                    MessageBox.Show("To be able to use the wavelength calibrator, please remove one of the traces.", "Wavelength Calibration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // add a trace, so the wavelength calibration is possible and set average to 5
                traceCtrl_OnAddRemove(new object(), new TraceBooleanEventArgs(0u, true)); //Add trace
                // The new trace is taken to be the last one, at index NumberOfTraces - 1, just
                // after it is added.
                int idx = NumberOfTraces - 1;
                TraceLabelControl[] lbls = traceLabelPanel.GetTraceLabels();
                // A throwaway menu item whose Tag is 5 is passed to the label's average-number
                // handler. This sets the new trace to average 5 acquisitions, as clicking that
                // menu entry would.
                ToolStripMenuItem mnuDummy = new ToolStripMenuItem();
                mnuDummy.Tag = 5;

                lbls[idx].menu_AverageNumber_Click(mnuDummy, new EventArgs());

                // The calibrator gets the trace at the same index in the Spectrum view.
                ITrace t = m_dataCollection.GetTracesInView(DisplayView.Spectrum)[idx];
                dlg.SetTraceForCalibration(t);
            }
            // ClosingWavelengthCalibrator removes this handler again and deletes the calibration
            // trace when the calibrator closes.
            dlg.GoingToClose += new EventHandler<IWavelengthCalibrationDialogController>(ClosingWavelengthCalibrator);
            dlg.ShowCalibrator(this);
        }

        private void ClosingWavelengthCalibrator(object sender, IWavelengthCalibrationDialogController e)
        {
            e.GoingToClose -= new EventHandler<IWavelengthCalibrationDialogController>(ClosingWavelengthCalibrator);
            // When no calibration trace was set, nothing was added, so nothing is removed.
            if (e.CalibrationTrace == null)
                return;
            //remove trace again
            traceCtrl_OnAddRemove(new object(), new TraceBooleanEventArgs((uint)e.CalibrationTrace.Index, false));
        }

        private void tsbPowerCalibration_Click(object sender, EventArgs e)
        {
            IDeviceWithUserCalibratablePower device = GlobalData.DeviceManager().GetActive<IDeviceWithUserCalibratablePower>();
            if (null == device)
            {
                return; // without such a device, power calibration isn't possible.
            }
            // The calibration assistant opens only when the active device supports user power
            // calibration. Otherwise the click does nothing.
            m_controller.ShowCalibrationAssistant();
        }

        private void tsbMotorCalibration_Click(object sender, EventArgs e)
        {
            IDeviceWithUserCalibratableMotor device = GlobalData.DeviceManager().GetActive<IDeviceWithUserCalibratableMotor>();
            if (null == device)
            {
                return; // without such a device, motor calibration isn't possible.
            }
            // This follows the same gate as power calibration, but for the motor calibration
            // assistant.
            m_controller.ShowMotorCalibrationAssistant();
        }
        #endregion Alignment and Calibration


        #region Display and Graph

        void OnCollapseExpandMenus(object sender, EventArgs e)
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            MainMenuController mmc = m_mainMenu;
            // When the menu is collapsed, it is expanded to the top-level menu height and the
            // secondary menu is shown. Otherwise it shrinks to the collapsed button height and the
            // secondary menu is hidden. The tooltip and icon always describe the next click.
            if (mmc.IsMainMenuCollapsed)
            {
                mmc.m_view.tsbCollapseMenu.ToolTipText = "Minimize the Menu";
                m_mainMenu.m_view.tsbCollapseMenu.Image = (System.Drawing.Image)(resources.GetObject("icon_collapse"));
                this.SetMainMenuHeight((uint)mmc.m_view.TopLevelMenuHeight());
                this.ShowSecondaryMenu(true);
            }
            else
            {
                mmc.m_view.tsbCollapseMenu.ToolTipText = "Expand the Menu";
                m_mainMenu.m_view.tsbCollapseMenu.Image = (System.Drawing.Image)(resources.GetObject("icon_expand"));
                this.SetMainMenuHeight((uint)TouchScreenMenuButton.CollapsedButtonHeight());
                this.ShowSecondaryMenu(false);
            }
            // The flag flips only after the layout change, so the branch above reads the state
            // before the click.
            mmc.IsMainMenuCollapsed = !mmc.IsMainMenuCollapsed;
        }

        void ToggleFullScreen(object sender, EventArgs e)
        {
            // m_formState restores or maximizes the window, and the IsFullScreen flag is flipped
            // afterwards to match.
            if (m_controller.IsFullScreen)
            {
                m_formState.Restore(this);
            }
            else
            {
                m_formState.Maximize(this);
            }
            m_controller.IsFullScreen = !m_controller.IsFullScreen;
        }
        #endregion Display and Graph


        #region Split View

        /// <summary>
        /// Index 0 hides the zoom panel, 1 shows a zoom-out spectrum and 2 shows a zoom-out
        /// interferogram. The two flags are one state in the settings: setting one clears the
        /// other, and setting either to false clears both.
        /// </summary>
        private void cbSplitView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // choose between having zoom out spectrum, zoom out interferogram or nothing
            if (m_mainMenu.m_view.cbSplitView.SelectedIndex == 0)
            {
                // Hiding the zoom panel needs no redraw, so only indices 1 and 2 call UpdateGraph.
                graphAndZoomOutGraphContainer.Panel1Collapsed = true;
                GlobalData.UserSettings().ShowingZoomOutSpectrum = false;
            }
            else if (m_mainMenu.m_view.cbSplitView.SelectedIndex == 1)
            {
                graphAndZoomOutGraphContainer.Panel1Collapsed = false;
                GlobalData.UserSettings().ShowingZoomOutSpectrum = true;
                UpdateGraph(false, false);
            }
            else if (m_mainMenu.m_view.cbSplitView.SelectedIndex == 2)
            {
                graphAndZoomOutGraphContainer.Panel1Collapsed = false;
                GlobalData.UserSettings().ShowingZoomOutInterferogram = true;
                UpdateGraph(false, false);
            }
            display.SetFocusOnGraph(); // set acceleration keys working again

        }
        #endregion Split View


        #region Settings

        private void tsbDarkRoomMode_Click(object sender, EventArgs e)
        {
            // The setting flips, and the button's checked state is set from the new value.
            GlobalData.UserSettings().Graph.DarkRoomModeActive = !GlobalData.UserSettings().Graph.DarkRoomModeActive;

            this.m_mainMenu.m_view.tsbDarkRoomMode.Checked = GlobalData.UserSettings().Graph.DarkRoomModeActive;
            if (GlobalData.UserSettings().Graph.DarkRoomModeActive)
            {
                // Dark-room mode uses a black background with a white grid, and normal mode uses
                // the reverse. m_controller is then told the new mode.
                GlobalData.UserSettings().Graph.BackgroundColor = Color.Black;
                GlobalData.UserSettings().Graph.GridColor = Color.White;
            }
            else
            {
                GlobalData.UserSettings().Graph.BackgroundColor = Color.White;
                GlobalData.UserSettings().Graph.GridColor = Color.Black;
            }
            m_controller.DarkRoomToggle(GlobalData.UserSettings().Graph.DarkRoomModeActive);
        }

        #endregion Settings

        #region Markers

        private void tsbMarker1_Click(object sender, EventArgs e)
        {
            // Markers 1 and 2 toggle line markers 0 and 1, and markers 3 and 4 toggle level
            // markers 0 and 1.
            this.EnableLineMarker(0, !display.m_lineMarker[0].IsEnabled);
        }

        private void tsbMarker2_Click(object sender, EventArgs e)
        {
            this.EnableLineMarker(1, !display.m_lineMarker[1].IsEnabled);
        }

        private void tsbMarker3_Click(object sender, EventArgs e)
        {
            this.EnableLevelMarker(0, !display.m_levelMarker[0].IsEnabled);
        }

        private void tsbMarker4_Click(object sender, EventArgs e)
        {
            this.EnableLevelMarker(1, !display.m_levelMarker[1].IsEnabled);
        }
        #endregion Markers


        #region Movable Marker Peak Searching

        private void tsbPeakFindMovableMarker_Click(object sender, EventArgs e)
        {
            // With an empty active trace there is nothing to search, so the click is ignored.
            if (m_traces.ActiveTrace().Empty)
                return;

            // The searcher is refreshed with the current peak-track data before each search, so
            // changed settings or data take effect.
            this.UpdateMovableMarkerSearchWithNewPeakTrackData();
            // FindNextPeak reports "no peak" as NaN, which is tested with IsNaN because NaN never
            // equals itself.
            double newPeak = m_movableMarkerPeakSearcher.FindNextPeak();
            if (Double.IsNaN(newPeak))
            {
                statusBar.ShowStatusMessage("No peaks could be found.Please check the Peak Track settings in the Settings dialog and try again.");
                return;
            }

            if (!display.m_lineMarker[0].IsEnabled)
                this.EnableLineMarker(0, true);
            this.MoveMovableMarker(0, newPeak);
            // The search buttons become usable only after a peak has been found. They then step
            // from line marker 1's position.
            m_mainMenu.m_view.tsbMovableMarkerSearchRight.Enabled = true;
            m_mainMenu.m_view.tsbMovableMarkerSearchLeft.Enabled = true;

            OutputMovableMarkerMove(0);
        }

        private void tsbValleyFindMovableMarker_Click(object sender, EventArgs e)
        {
        }

        private void tsbMovableMarkerSearchRight_Click(object sender, EventArgs e)
        {
            if (m_traces.ActiveTrace().Empty)
                return;

            try
            {
                this.UpdateMovableMarkerSearchWithNewPeakTrackData();
                // The search starts from line marker 1's current position. NaN means no peak lies
                // to its right.
                double newPeak = m_movableMarkerPeakSearcher.FindNextPeakRight(display.m_lineMarker[0].Position);
                if (Double.IsNaN(newPeak))
                {
                    statusBar.ShowStatusMessage("No more peaks could be found to the right of line marker 1.");
                    return;
                }

                this.MoveMovableMarker(0, newPeak);

                OutputMovableMarkerMove(0);
            }
            catch (InvalidOperationException ex)
            {
                statusBar.ShowStatusMessage("Please perform a Peak Search first. " + ex.Message);
            }
            catch (Exception ex)
            {
                statusBar.ShowStatusMessage(ex.Message);
                throw ex;
            }
        }

        private void tsbMovableMarkerSearchLeft_Click(object sender, EventArgs e)
        {
            if (m_traces.ActiveTrace().Empty)
                return;

            try
            {
                this.UpdateMovableMarkerSearchWithNewPeakTrackData();
                // This mirrors the right search, stepping from line marker 1 toward smaller x
                // values.
                double newPeak = m_movableMarkerPeakSearcher.FindNextPeakLeft(display.m_lineMarker[0].Position);
                if (Double.IsNaN(newPeak))
                {
                    statusBar.ShowStatusMessage("No more peaks could be found to the left of line marker 1.");
                    return;
                }

                this.MoveMovableMarker(0, newPeak);

                OutputMovableMarkerMove(0);
            }
            catch (InvalidOperationException ex)
            {
                statusBar.ShowStatusMessage("Please perform a Peak Search first. " + ex.Message);
            }
            catch (Exception ex)
            {
                statusBar.ShowStatusMessage(ex.Message);
                throw ex;
            }
        }

        private void OutputMovableMarkerMove(uint movableMarkerIdx)
        {
            StringBuilder sb = new StringBuilder(30);
            // The marker number is shown one-based, so index 0 gives "Marker 1 put at: ", followed
            // by the position in the x-axis unit and the value in brackets in the primary y-axis
            // unit.
            sb.AppendFormat("Marker {0:D} put at: ", movableMarkerIdx + 1);
            sb.Append(NumberFormat.FormatValue(display.m_lineMarker[(int)movableMarkerIdx].Position, (Unit)GlobalData.UserSettings().xAxisUnit.ToInt()));
            sb.Append(" (");
            sb.Append(NumberFormat.FormatValue(display.m_lineMarker[(int)movableMarkerIdx].Value, (Unit)GlobalData.UserSettings().PrimaryYAxisUnit.ToInt()));
            sb.Append(" )");
            statusBar.ShowStatusMessage(sb.ToString());
        }

        private void MoveMovableMarker(uint movableMarkerIdx, double newPosition)
        {
            // The marker is enabled if needed, so a move always leaves it visible.
            if (!display.m_lineMarker[(int)movableMarkerIdx].IsEnabled)
                this.EnableLineMarker((int)movableMarkerIdx, true);
            display.m_lineMarker[(int)movableMarkerIdx].Position = newPosition;
            ITraceCollection traces = m_traces;
            // The marker's value is read from the active trace at the new x position. The marker
            // therefore follows whichever trace is active at the time of the move.
            display.m_lineMarker[(int)movableMarkerIdx].Value = traces.ActiveTrace().data.GetValueAtX(newPosition);
            display.RedrawDisplay(false);
            // After the redraw, m_controller is told that the cursors moved.
            m_controller.OnUpdateCursors();
        }
        #endregion


        #region Fixed Marker

        private void tsbAddFixedMarker_Click(object sender, EventArgs e)
        {
            // Fixed markers are added or removed at line marker 1's position, and only while that
            // marker is enabled. The position carries the current x-axis unit.
            if (display.m_lineMarker[0].IsEnabled)
            {
                PhysicalValue position = new PhysicalValue(display.m_lineMarker[0].Position, GlobalData.UserSettings().xAxisUnit);
                // The new fixed marker belongs to the active trace.
                m_controller.AddFixedMarker(position, (int)m_traces.ActiveTraceIdx);
            }
        }

        private void tsbRemoveFixedMarker_Click(object sender, EventArgs e)
        {
            if (display.m_lineMarker[0].IsEnabled)
            {
                PhysicalValue position = new PhysicalValue(display.m_lineMarker[0].Position, GlobalData.UserSettings().xAxisUnit);
                // This removes the fixed marker nearest to line marker 1's position.
                m_controller.RemoveNearestFixedMarker(position);
            }
        }

        private void tsbClearFixedMarkers_Click(object sender, EventArgs e)
        {
            m_controller.RemoveAllFixedMarkers();
        }

        private void tsbPeakFindMarker_Click(object sender, EventArgs e)
        {
            m_controller.AddFixedMarkersToPeaks();
        }

        private void tsbValleyFindMarker_Click(object sender, EventArgs e)
        {
            m_controller.AddFixedMarkersToValleys();
        }
        #endregion Fixed Marker


        #region Analyses

        private void tsbAnalysis_Click(object sender, EventArgs e)
        {
            // The sender must be a TouchScreenMenuButton whose Tag holds the analysis controller.
            // A click on an active analysis disables it, and any other click enables it.
            var analysis = (sender as TouchScreenMenuButton).Tag as IAnalysisController;
            if (m_analysis.Contains(analysis))
            {
                this.DisableAnalysis(this, new AnalysisControllerEventArgs(analysis));
            }
            else
            {
                this.EnableAnalysis(this, new AnalysisControllerEventArgs(analysis));
                // The graph is redrawn only after enabling an analysis.
                this.UpdateGraph(false, false);
            }
        }
        #endregion Analyses
    }
    // class Form1
}
// namespace FTSGUI
