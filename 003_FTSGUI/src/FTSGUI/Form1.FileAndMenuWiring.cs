/*
 * Implements the main window's display-view switching, loading and saving of trace files, shutdown
 * persistence, reactions to device initialization, please-wait overlays and the wiring of toolbar
 * buttons to their handlers. A file load runs through a LoadTraceFromFileController kept in
 * m_traceReadController, so only one read is active at a time. When a loaded trace does not fit
 * the current view, SetViewForTraceData picks a view and sets CurrentDisplayView. That setter and
 * the overlay methods re-invoke themselves on the UI thread when called from another thread.
 * SaveSettingsAndReleaseResources stops every acquisition before it writes trace colors, analysis
 * and plugin settings to disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DataPlot;
using FTSCalibrationAssistant;
using FTSGUIController;
using FTSGUIController.LongTermTracking;
using FTSUserInterface;
using FTSUserInterface.Controllers.FileIO;
using FTSUserInterface.Dialogs;
using FTSUserInterface.MainWindow;
using FTSUserInterface.Printing;
using SelteTia;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.FileIO;
using RalleLin.LongTermTracking;
using RalleLin.Threading;
using ToolStripButton = System.Windows.Forms.ToolStripButton;
using DeviceInitializationEventArgs = FTSUserInterface.DeviceInitializationEventArgs;

namespace FTSGUI
{
	internal partial class Form1 : PrintableForm, FTSGUIMainUserInterface, ITraceFileIOInterface, IUserInterface
	{
        /// <summary>
        /// Keeps no field of its own: it reads and compares against the DisplayView stored in user
        /// settings. Assigning the current value does nothing, so the display is not reconfigured
        /// and the controller is not notified.
        /// </summary>
        public virtual DisplayView CurrentDisplayView
        {
            get
            {
                DisplayView result = GlobalData.UserSettings().DisplayView;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (value == GlobalData.UserSettings().DisplayView)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    // Invoke blocks until the UI thread has run this setter again, and that second
                    // pass takes the UI-thread branch below. If Invoke throws, the exception is
                    // swallowed and the view is left unchanged.
                    if (!ThreadUtils.IsUiThread)
                    {
                        try
                        {
                            object[] args = new object[1] { value };
                            this.Invoke(new Action<DisplayView>(view => CurrentDisplayView = view), args);
                            return;
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                    // The display is reconfigured first and the controller is told about the
                    // modified settings afterwards.
                    ConfigureDisplayForView(value);
                    m_controller.OnModifiedUserSettings();
                }
                GC.KeepAlive(this);
            }
		}

		/// <summary>
		/// Builds a setup controller around a new LongTermTest and seeds it from LongTermSetup.xml.
		/// It then shows a modal quick-setup dialog. Only when the user confirms with OK is the
		/// configuration written back to the same file and the test started. On cancel, neither the
		/// file nor any test is touched.
		/// </summary>
		public void StartLongTermTestFromController(object sender, AnalysisControllerEventArgs e)
		{
			IAnalysisController controller = e.Controller;
			IAnalysisManager analysisManagerForTimeSeries = GetAnalysisManagerForTimeSeries();
			LongTermTest longTermTest = new LongTermTest();
			ITraceCollection traces = m_traces;
			TimeSeriesSetupController timeSeriesSetupController = new TimeSeriesSetupController(analysisManagerForTimeSeries, GlobalData.DeviceManager(), GlobalData.UserSettings(), m_controller.FixedMarkers, new TimeSeriesSetupController_ParameterSelection(new LongTermParameterSetupPanel(traces)));
			timeSeriesSetupController.RegisterLongTermTest(longTermTest);
			timeSeriesSetupController.LoadConfigurationFromFile("LongTermSetup.xml");
			timeSeriesSetupController.RegisterDisplay(Display);
			using (QuickLongTermSetupDialog quickLongTermSetupDialog = new QuickLongTermSetupDialog(GlobalData.UserSettings().DisplayView))
			{
				// The dialog receives a clone rather than e.Controller itself. The limit call
				// below is applied to that clone with the value 1.
				quickLongTermSetupDialog.AnalysisController = controller.Clone();
				Module1.LimitMaxNumbeOfControllerTo(quickLongTermSetupDialog.AnalysisController, 1);
				quickLongTermSetupDialog.RegisterController(timeSeriesSetupController);
				if (quickLongTermSetupDialog.ShowDialog() == DialogResult.OK)
				{
					timeSeriesSetupController.WriteConfigurationToFile("LongTermSetup.xml");
					StartLongTermTest(longTermTest);
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Passing null as fileName makes the method ask the user through the open-file dialog. A
		/// read controller that is still running blocks a new read with a warning. A finished one
		/// is disposed and replaced, so m_traceReadController only ever holds the latest read.
		/// </summary>
		public virtual void LoadTraceFromFile(string fileName, int preferredTraceIndex)
		{
			LoadTraceFromFileController loadTraceFromFileController = m_traceReadController;
			if (null != loadTraceFromFileController)
			{
				if (loadTraceFromFileController.IsRunning)
				{
					MessageBox.Show(this, "Another file read is already in progress, please wait for the read operation to finish before reading in another spectrum file.", "Cannot read multiple spectrum files", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				((System.IDisposable)m_traceReadController)?.Dispose();
				m_traceReadController = null;
			}
			// If the user cancels the dialog, the method returns with no controller, because the
			// previous one was already cleared above.
			if (null == fileName)
			{
				if (DialogResult.OK != openSpecFileDialog.ShowDialog())
				{
					GC.KeepAlive(this);
					return;
				}
				fileName = openSpecFileDialog.FileName;
			}
			if (!File.Exists(fileName))
			{
				MessageBox.Show(this, $"Oops, the file you tried to open can no longer be found. Please make sure the file still exists: {fileName}", "Cannot Find File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// A missing file is removed from the recent-files history. The menu is rebuilt
				// only when the list actually contained it, so an unknown path causes no rebuild.
				if (GlobalData.ApplicationHistory().RecentSpectrumFiles.Contains(fileName))
				{
					GlobalData.ApplicationHistory().RecentSpectrumFiles.Remove(fileName);
					m_mainMenu.m_view.RebuildRecentFileListMenu();
				}
				GC.KeepAlive(this);
			}
			else
			{
				// The form is passed for two interface parameters. SynchronizationContext.Current
				// is captured at call time, so the controller gets the caller's context.
				LoadTraceFromFileController newReadController = new LoadTraceFromFileController(fileName, this, this, SynchronizationContext.Current, GlobalData.UserSettings().UserExperienceLevel);
				m_traceReadController = newReadController;
				// The preferred output trace is set before Run is called, so the read sees the
				// value from the start.
				newReadController.PreferredOutputTrace = preferredTraceIndex;
				m_traceReadController.Run();
				// The path is recorded in the recent-files history right after Run is called, not
				// after the read reports a result.
				GlobalData.ApplicationHistory().RecentSpectrumFiles.Add(fileName);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Shared by the public overload. A non-negative index is checked for emptiness before any
		/// controller is created. The &amp;&amp; order means a negative index never indexes the
		/// collection and goes straight to Save. With a null path, no file name or format is preset
		/// on the controller.
		/// </summary>
		private void SaveTraceToFile(ITraceCollection traces, int traceIndex, string fileNameAndPath)
		{
			// Every non-negative index is checked for an empty trace. An empty trace is not
			// passed to the save controller.
			if (traceIndex >= 0 && traces[traceIndex].Empty)
			{
				GC.KeepAlive(this);
				return;
			}
			SaveTraceController saveTraceController = new SaveTraceController(this, traces);
			// The current display view is recorded on the controller before saving.
			saveTraceController.UsedDisplayView = GlobalData.UserSettings().DisplayView;
			if (null != fileNameAndPath)
			{
				saveTraceController.SetFileName(fileNameAndPath, SpectrumFileFormat.ThorlabsSPF2);
			}
			saveTraceController.Save(traceIndex);
			GC.KeepAlive(this);
		}
        /// <summary>
        /// Always saves from the form's own trace collection m_traces. Note the parameter order
        /// here is (fileName, traceIndex), while the private overload takes the index before the
        /// path.
        /// </summary>
        public virtual void SaveTraceToFile(string fileName, int traceIndex)
        {
            SaveTraceToFile(m_traces, traceIndex, fileName);
        }

        /// <summary>
        /// Ordered shutdown: components are disposed, then every acquisition device cancels its
        /// acquisition and device retrievals are stopped. Only after that are trace colors,
        /// analysis settings and plugin configuration copied into the settings object. The settings
        /// file and the application history are written last.
        /// </summary>
        private void SaveSettingsAndReleaseResources()
        {
            if (null != components)
            {
                components.Dispose();
            }
            IAcquisitionDevice[] acquisitionDeviceList = GlobalData.DeviceManager().ListAll<IAcquisitionDevice>();
            for (int ii = 0; ii < acquisitionDeviceList.Length; ++ii)
            {
                acquisitionDeviceList[ii].CancelAcquisition();
            }
            new DeviceLocator().StopAllRetrievalsOnGUIClose();
            SoftwareSettings userSettings = GlobalData.UserSettings();
            // Copies each trace's color into settings by index. With three traces, indices 0, 1
            // and 2 are written, so colors survive the next start. The uint counter is cast back
            // to int for both indexers.
            for (uint traceIndex = 0u; traceIndex < m_traces.Number; traceIndex++)
            {
                System.Drawing.Color color = m_traces[(int)traceIndex].Color;
                userSettings.trace.SetColorOfTrace((int)traceIndex, color);
            }
            StoreAnalysisSettings();
            userSettings.Plugins = GlobalData.DeviceManager().GetConfigurationOfPlugins();
            using (UserSettingsFileHandler userSettingsFileHandler = new UserSettingsFileHandler(userSettings))
            {
                userSettingsFileHandler.WriteSettings();
                GlobalData.ApplicationHistory().SaveToFile();
                // The graph area is disposed only if it implements IDisposable. This happens
                // inside the using block, before the settings file handler itself is disposed.
                if (graphAndAnalysisAreaContainer is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// When a downloaded installer is pending, it is launched as the application closes.
        /// </summary>
        private void OnApplicationClosing(object sender, EventArgs e)
        {
            if (SingletonResources.UpdateManager().HasInstallerToRun())
            {
                SingletonResources.UpdateManager().RunInstaller();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Closing is cancelled only while an update is downloading and the user answers Yes.
        /// Answering No, or having no download in progress, lets the close continue.
        /// </summary>
        private void OnApplicationAboutToClose(object sender, CancelEventArgs e)
        {
            if (SingletonResources.UpdateManager().IsDownloadingUpdate() && DialogResult.Yes == MessageBox.Show("An update is being downloaded, to you want to wait for the download to complete?",
                "Download in progress", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1))
            {
                e.Cancel = true;
            }
            GC.KeepAlive(this);
        }

        private void RunStartupScript()
        {
            // Needs both the flag and a script file. After the modal dialog closes, both are
            // cleared, so a given script runs at most once. If the flag is set but the file is
            // null, the flag stays set.
            if (m_isScriptToRun && !(null == m_scriptFileToRun))
            {
                using (StartUpScriptDialog startUpScriptDialog = new StartUpScriptDialog(m_scriptFileToRun, this))
                {
                    startUpScriptDialog.ShowDialog();
                    m_isScriptToRun = false;
                    m_scriptFileToRun = null;
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Called when device initialization finishes. The no-spectrometer box appears only for a
        /// user-started check that found zero spectrum devices; an automatic check with zero
        /// devices just updates the UI and status bar. A pending startup script runs only after the
        /// device list is known.
        /// </summary>
        private void OnInitializeDevicesDone(object sender, DeviceInitializationEventArgs e)
        {
            CloseWaitOverlay();
            if (!e.AutomaticCheck && 0 == e.NumberOfSpectrumDevices)
            {
                ShowMessageBox_WF("No spectrometer found. Please check the USB connection and try again", "No Spectrometer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            UpdateUIOnDeviceChange();
            ShowNumberOfDevicesInStatusBar(GlobalData.DeviceManager());
            if (m_isScriptToRun)
            {
                RunStartupScript();
            }
            // The device dialog button is enabled only for the first instance.
            if (GlobalData.UserSettings().FirstInstance)
            {
                m_mainMenu.m_view.tsbViewDeviceDialog.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        private void OnMessageDone(object sender, DeviceInitializationEventArgs e)
        {
            CloseWaitOverlay();
        }

        /// <summary>
        /// Counts spectrum devices only. For example, 0 gives "No spectrometer found", 1 gives "One
        /// spectrometer found", and 3 formats through {0:D} to "3 spectrometers found".
        /// </summary>
        private void ShowNumberOfDevicesInStatusBar(IDeviceManager deviceManager)
        {
            int deviceCount = deviceManager.ListAll<ISpectrumDevice>().Length;
            if (deviceCount == 0)
            {
                statusBar.StatusBar.ShowInstrumentStatusMessage("No spectrometer found");
            }
            else if (deviceCount == 1)
            {
                statusBar.StatusBar.ShowInstrumentStatusMessage("One spectrometer found");
            }
            else
            {
                statusBar.StatusBar.ShowInstrumentStatusMessage(string.Format("{0:D} spectrometers found", deviceCount));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Subscribes the form to the main menu's events and buttons. Since += adds a handler on
        /// every call, calling this twice would run each handler twice per click.
        /// </summary>
        private void SetupMenuConnections()
		{
			m_mainMenu.m_view.m_owner = this;
			m_mainMenu.OnCollapseExpandMenus += OnCollapseExpandMenus;
			m_mainMenu.m_view.OnToggleFullScreen += ToggleFullScreen;
			m_mainMenu.m_view.m_fileLoadUI = this;
			m_mainMenu.m_view.OnSaveActiveTrace += SaveActiveTrace;
			m_mainMenu.m_view.OnSaveAllTraces += SaveAllTraces;
			m_mainMenu.m_view.OnSaveAllVisibleTraces += SaveAllVisibleTraces;
			m_mainMenu.m_view.OnExportActiveTrace += ExportActiveTrace;
			Update_QuickLoadAcquisitionSettingsMenu();
			m_mainMenu.m_view.OnAutoSave += ShowAutoSaveDialogToUser;
			m_mainMenu.m_view.tsbReplay.Click += tsbReplay_Click;
			m_mainMenu.m_view.tsbSaveImage.Click += OnUserClicked_SaveScreenshot;
			m_mainMenu.m_view.tsbPrint.Click += OnUserClicked_PrintForm;
			m_mainMenu.m_view.tsbScript.Click += tsbScript_Click;
			m_mainMenu.m_view.tsbRepeat.Click += tsbRepeat_Click;
			m_mainMenu.m_view.tsbSingle.Click += tsbSingle_Click;
			m_mainMenu.m_view.tsbConnectDevices.Click += tsbConnectDevices_Click;
			m_mainMenu.m_view.tsbViewDeviceDialog.Click += tsbViewDeviceDialog_Click;
			m_mainMenu.m_view.tsbRunAutoSetup.Click += tsbRunAutoSetup_Click;
			// This is a split button: ButtonClick fires only for the main part, not for its
			// drop-down arrow.
			m_mainMenu.m_view.tsbLoadAcquisitionSettings.ButtonClick += tsbLoadAcquisitionSettings_Click;
			m_mainMenu.m_view.tsbSaveAcquisitionSettings.Click += tsbSaveAcquisitionSettings_Click;
			m_mainMenu.m_view.tsbDetectorSignal.Click += tsbDetectorSignal_Click;
			m_mainMenu.m_view.tsbPulsedAcquisition.Click += tsbPulsedAcquisition_Click;
			m_mainMenu.m_view.tsbCollectBackground.Click += tsbCollectBackground_Click;
			// Free-space align reuses the detector-signal handler, so both buttons behave the
			// same.
			m_mainMenu.m_view.tsbFreeSpaceAlign.Click += tsbDetectorSignal_Click;
			m_mainMenu.m_view.tsbPowerCalibration.Click += tsbPowerCalibration_Click;
			m_mainMenu.m_view.tsbWavelengthCalibration.Click += tsbWavelengthCalibration_Click;
			m_mainMenu.m_view.tsbMotorCalibration.Click += tsbMotorCalibration_Click;
			m_mainMenu.m_view.tsbSetPiezoAlignment.Click += tsbSetPiezoAlignment_Click;
			m_mainMenu.m_view.tsbRedoPiezoAlignment.Click += tsbRedoPiezoAlignment_Click;
			m_mainMenu.m_view.cbSplitView.SelectedIndexChanged += cbSplitView_SelectedIndexChanged;
			m_mainMenu.m_view.tsbDarkRoomMode.Click += tsbDarkRoomMode_Click;
			// The dark-room button's checked state starts from the saved setting, not from a
			// click.
			bool darkRoomModeActive = GlobalData.UserSettings().Graph.DarkRoomModeActive;
			m_mainMenu.m_view.tsbDarkRoomMode.Checked = darkRoomModeActive;
			m_mainMenu.m_view.tsbMarker1.Click += tsbMarker1_Click;
			m_mainMenu.m_view.tsbMarker2.Click += tsbMarker2_Click;
			m_mainMenu.m_view.tsbMarker3.Click += tsbMarker3_Click;
			m_mainMenu.m_view.tsbMarker4.Click += tsbMarker4_Click;
			m_mainMenu.m_view.tsbPeakFindMovableMarker.Click += tsbPeakFindMovableMarker_Click;
			m_mainMenu.m_view.tsbValleyFindMovableMarker.Click += tsbValleyFindMovableMarker_Click;
			m_mainMenu.m_view.tsbMovableMarkerSearchRight.Click += tsbMovableMarkerSearchRight_Click;
			m_mainMenu.m_view.tsbMovableMarkerSearchLeft.Click += tsbMovableMarkerSearchLeft_Click;
			m_mainMenu.m_view.tsbAddFixedMarker.Click += tsbAddFixedMarker_Click;
			m_mainMenu.m_view.tsbRemoveFixedMarker.Click += tsbRemoveFixedMarker_Click;
			m_mainMenu.m_view.tsbClearFixedMarkers.Click += tsbClearFixedMarkers_Click;
			m_mainMenu.m_view.tsbPeakFindMarker.Click += tsbPeakFindMarker_Click;
			m_mainMenu.m_view.tsbValleyFindMarker.Click += tsbValleyFindMarker_Click;
			// Ten analysis buttons, from here through tsbStatistics, share one handler. It
			// receives the clicked button as sender.
			m_mainMenu.m_view.tsbWavemeter.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbCoherence.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbOSNR.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbORR.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbPeakTracking.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbValleyTracking.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbColor.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbCurveFitAnalysis.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbPower.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbStatistics.Click += tsbAnalysis_Click;
			m_mainMenu.m_view.tsbTimeSeries.Click += tsbTimeSeries_Click;
			m_mainMenu.m_view.tsbSpectrumMath.Click += tsbSpectrumMath_Click;
			m_mainMenu.m_view.tsbCutTrace.Click += tsbCutTrace_Click;
			m_mainMenu.m_view.tsbZeroOut.Click += tsbZeroOut_Click;
			m_mainMenu.m_view.tsbSmooth.Click += tsbSmooth_Click;
			m_mainMenu.m_view.tsbDerivative.Click += tsbDerivative_Click;
			m_mainMenu.m_view.tsbInvert.Click += tsbInvert_Click;
			m_mainMenu.m_view.tsbAddNoise.Click += tsbAddNoise_Click;
			m_mainMenu.m_view.tsbResample.Click += tsbResample_Click;
			m_mainMenu.m_view.tsbCreateBlackbody.Click += tsbCreateBlackBodySpectrum_Click;
			m_mainMenu.m_view.tsbStitch.Click += tsbStitch_Click;
			m_mainMenu.m_view.tsbCurveFit.Click += tsbCurveFit_Click;
			m_mainMenu.m_view.tsbCalculateSpectrum.Click += tsbCalculateSpectrum_Click;
			m_mainMenu.m_view.tsbApodize.Click += tsbApodize_Click;
			m_mainMenu.m_view.tsbUndo.Click += tsbUndo_Click;
			m_mainMenu.m_view.tsbRedo.Click += tsbRedo_Click;
			m_mainMenu.m_view.tsbReferenceDatabase.Click += tsbReferenceDatabase_Click;
			m_mainMenu.m_view.tsbReferenceFit.Click += tsbReferenceFit_Click;
			m_mainMenu.m_view.tsbBaseline.Click += tsbBaseline_Click;
			m_mainMenu.m_view.tsbMeasurementAssistant.Click += tsbMeasurementAssistant_Click;
			m_mainMenu.m_view.OnShowSetupDialog += ShowSetupDialog;
			GC.KeepAlive(this);
		}

        private void Form1_Shown(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// Created lazily on first access and then reused. The created controller gets the form as
		/// its UIControl.
		/// </summary>
		private OSADeviceController OSAController
		{
			get
			{
				if (null == m_OSAController)
				{
					m_OSAController = new OSADeviceController(GlobalData.UserSettings(), m_dataCollection, Display, settingsBar, this);
					m_OSAController.UIControl = this;
				}
				return m_OSAController;
			}
		}

		/// <summary>
		/// Marshals to the UI thread like the CurrentDisplayView setter, but an Invoke failure is
		/// logged to the trace log instead of being swallowed silently. The invoked delegate
		/// targets this same two-argument overload.
		/// </summary>
		private void ShowWaitOverlay(string message, DeviceSetupEventType eventType)
		{
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    object[] arg = new object[2] { message, eventType };
                    this.Invoke(new System.Action<string, DeviceSetupEventType>(ShowWaitOverlay), arg);
                    return;
                }
                catch (Exception e)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to invoke show wait overlay, error was: " + e.ToString());
                    return;
                }
            }
            m_waitOverlay.ShowPleaseWaitOverlay(message, eventType);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Single-argument variant with the same UI-thread marshalling and failure logging,
        /// forwarding only the message to the overlay.
        /// </summary>
        private void ShowWaitOverlay(string message)
        {
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    object[] arg = new object[1] { message };
                    this.Invoke(new Action<string>(ShowWaitOverlay), arg);
                    return;
                }
                catch (Exception e)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to invoke show wait overlay, error was: " + e.ToString());
                    return;
                }
            }
            m_waitOverlay.ShowPleaseWaitOverlay(message);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Does nothing when m_waitOverlay is null. Unlike the show methods, this one does not
        /// marshal to the UI thread.
        /// </summary>
        private void CloseWaitOverlay()
		{
			m_waitOverlay?.HideOverlay();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shows the overlay, then starts a fresh helper with IsFinished false and OnMessageDone as
		/// its completion callback, which hides the overlay. Any previous helper in m_overlayHelper
		/// is replaced without being marked finished.
		/// </summary>
		private void StartMessageOverlayTask(string message)
		{
			ShowWaitOverlay(message);
			m_overlayHelper = new OverlayMessageHelper();
			m_overlayHelper.IsFinished = false;
			m_overlayHelper.ShowOverlay(OnMessageDone);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Pairs with StartMessageOverlayTask by marking the current helper finished. If no task
		/// was ever started, this does nothing.
		/// </summary>
		private void CloseMessageOverlayTask()
		{
			if (m_overlayHelper != null)
			{
				m_overlayHelper.IsFinished = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Snapshots both y-axis units before the unit controller updates them. If an update
		/// changed a unit, that axis is rescaled even when the caller did not ask. For example,
		/// with bRescaleY false and the primary unit changed from A to B, bRescaleY becomes true.
		/// The x-axis value is read and discarded, so an x-unit change never forces an x rescale
		/// here.
		/// </summary>
		private void UpdateGraph(bool bRescaleX, bool bRescaleY, bool bRescaleY2)
		{
			_ = GlobalData.UserSettings().xAxisUnit;
			RalleLin.Unit primaryYAxisUnit = GlobalData.UserSettings().PrimaryYAxisUnit;
			RalleLin.Unit secondaryYAxisUnit = GlobalData.UserSettings().SecondaryYAxisUnit;
			MainGraph_UnitController mainGraph_UnitController = new MainGraph_UnitController(m_traces, GlobalData.UserSettings());
			display.XAxisUnit = mainGraph_UnitController.GetXAxisUnits();
			mainGraph_UnitController.UpdateYAxisUnits();
			if (!bRescaleY)
			{
				bRescaleY = !primaryYAxisUnit.Equals(GlobalData.UserSettings().PrimaryYAxisUnit);
			}
			if (!bRescaleY2)
			{
				bRescaleY2 = !secondaryYAxisUnit.Equals(GlobalData.UserSettings().SecondaryYAxisUnit);
			}
			m_controller.OnUpdateGraph(bRescaleX, bRescaleY, bRescaleY2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Uses the same flag for the primary and secondary y axes.
		/// </summary>
		private void UpdateGraph(bool bRescaleX, bool bRescaleY)
		{
			UpdateGraph(bRescaleX, bRescaleY, bRescaleY);
		}

		/// <summary>
		/// Switches the view only when the active view flag does not match the new trace's kind.
		/// For example, showing a spectrum while loading an interferogram triggers the switch. If
		/// no view fits the trace, an exception is thrown.
		/// </summary>
		private void SetViewForTraceData(ITraceData newTrace)
		{
			if ((GlobalData.UserSettings().IsShowingInterferogram && !newTrace.IsInterferogram()) || (GlobalData.UserSettings().IsShowingSpectrum && !newTrace.IsSpectrum()) || (GlobalData.UserSettings().IsShowingRawInterferogram && !newTrace.IsRawInterferogram()) || (GlobalData.UserSettings().IsShowingRawSpectrum && !newTrace.IsRawSpectrum()) || (GlobalData.UserSettings().IsShowingOscilloscopeSampling && !newTrace.IsOscilloscopeSampling()))
			{
				if (!SetCurrentDisplayViewForNewTrace(newTrace))
				{
					throw new Exception("View of the loaded trace is undefined.");
				}
			}
		}

		/// <summary>
		/// Picks the view from the trace kind in a fixed order: spectrum, interferogram, raw
		/// interferogram, raw spectrum, then oscilloscope sampling. It returns false, leaving the
		/// view unchanged, when none applies. MarshalAs U1 only affects how the bool is marshalled
		/// as one byte in interop.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool SetCurrentDisplayViewForNewTrace(ITraceData newTrace)
		{
			// A trace whose Type is EmissionSpectrum gets the spectrum view even when IsSpectrum()
			// returns false.
			if (!newTrace.IsSpectrum() && newTrace.Type != SpectrumType.EmissionSpectrum)
			{
				if (newTrace.IsInterferogram())
				{
					CurrentDisplayView = DisplayView.Interferogram;
				}
				else if (newTrace.IsRawInterferogram())
				{
					CurrentDisplayView = DisplayView.RawInterferogram;
				}
				else if (newTrace.IsRawSpectrum())
				{
					CurrentDisplayView = DisplayView.RawSpectrum;
				}
				else
				{
                    if (!newTrace.IsOscilloscopeSampling())
                        return false;

					CurrentDisplayView = DisplayView.OscilloscopeSampling;
				}
			}
			else
			{
				CurrentDisplayView = DisplayView.Spectrum;
			}
			return true;
		}
	}
}
