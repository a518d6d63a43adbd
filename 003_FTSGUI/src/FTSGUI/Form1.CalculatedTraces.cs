/*
 * Part of the main window's partial class that refreshes the display when a trace is recalculated
 * or an acquisition starts or stops, sets up the five trace collections and the menu bar layout,
 * finds free output traces and handles file drops. Handlers that can be raised on worker threads
 * re-post themselves to the UI thread with BeginInvoke and do their work only on that second call.
 * Each calculated-trace handler acts only when its own display view is the current one; it
 * refreshes that trace's label and, for the active trace, forwards the event to m_controller. When
 * no empty output trace is left, GetNextAvailableOutputTrace raises NumberOfTraces by one. Dispose
 * saves settings before the base form releases its handle.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

using DataPlot;

using MessageBox = System.Windows.Forms.MessageBox;
using FTSUserInterface.MainWindow;
using RalleLin;
using RalleLin.Data;
using RalleLin.Threading;
using RalleLin.Analysis;
using FTSGUIController;
using FTSUserInterface.MainWindow.Views;
using FTSUserInterface;

namespace FTSGUI
{
    internal partial class Form1 : FTSUserInterface.Printing.PrintableForm,
                            FTSGUIMainUserInterface, ITraceFileIOInterface, RalleLin.IUserInterface
    {
        #region init

        //Add calculated trace to the display
        //the client calls this function to add the newely calculated trace to 
        //the display, the SpectrumFunctionEventsArgs (inherited from EventArgs)
        //could yield any specific event characterised by the arguments 
        //the particular trace that needs to be added is determined by the  
        //function name.
        private void OnCalculatedSpectrumTrace(object sender, TraceUpdateEventArgs e)
        {
            // When raised off the UI thread, the same handler is queued with the same sender and
            // arguments, and nothing else runs on this call. BeginInvoke does not wait, so the
            // worker thread is not blocked by the redraw.
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    BeginInvoke(new System.EventHandler<TraceUpdateEventArgs>(this.OnCalculatedSpectrumTrace), sender, e);
                }
                catch (Exception)
                {
                    //ok, this can happen if the underlying window handle was already disposed
                }
                return; // returning while already inside a callback -> boom!
            }

            // The handler runs only when none of the four other views is shown, which is how the
            // spectrum view is detected here.
            if (GlobalData.UserSettings().IsShowingInterferogram || GlobalData.UserSettings().IsShowingRawInterferogram || GlobalData.UserSettings().IsShowingOscilloscopeSampling || GlobalData.UserSettings().IsShowingRawSpectrum)
            {
                // GC.KeepAlive keeps the form reachable until this point on every exit path; the
                // same call ends the other methods in this file.
                GC.KeepAlive(this);
                return;
            }

            UInt32 idx = (uint)e.Index;
            // Updates for indices that are no longer in the collection are dropped. For example,
            // with Number = 4 an event for Index 4 returns here. If Index is a negative signed
            // value, the unchecked cast gives a very large number, so this check drops it too.
            if (idx >= m_traces.Number)
            {
                GC.KeepAlive(this);
                return;
            }

			// The label row is refreshed before unit adaptation, so it is updated even if the
			// conversion below fails.
			traceLabelPanel.UpdateDisplay(idx);
			try
            {
                // The trace is brought to the current display settings and keeps its own Show
                // flag. A failed unit conversion is only logged, so the active-trace notification
                // below still runs.
                AdaptNewTraceToCurrentSettings(idx, m_traces[idx].Show);
            }
            catch (ConversionException conversionException)
            {
                RalleLin.TraceLogGUI.AddTrace(TraceLogLevel.Error, "Error converting units: " + conversionException.ToString());
            }
            // Only an update to the active trace reaches the controller, and it gets the original
            // sender and event args.
            if (idx == m_traces.ActiveTraceIdx)
            {
                m_controller.OnIndexOfActiveTraceChange(sender, e);
            }

            GC.KeepAlive(this);
        }

        //Add calculated trace to the display
        //the client calls this function to add the newely calculated trace to 
        //the display, the SpectrumFunctionEventsArgs (inherited from EventArgs)
        //could yield any specific event characterised by the arguments 
        //the particular trace that needs to be added is determined by the  
        //function name.
        private void OnCalculatedInterferogramTrace(object sender, TraceUpdateEventArgs e)
        {
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    BeginInvoke(new System.EventHandler<TraceUpdateEventArgs>(this.OnCalculatedInterferogramTrace), sender, e);
                }
                catch (Exception)
                {
                    //ok, this can happen if the underlying window handle was already disposed
                }
                return; // returning while already inside a callback -> boom!
            }
            // Unlike the other handlers, this one checks no index bound and never notifies the
            // controller; it only refreshes the label of the given index.
            if (GlobalData.UserSettings().IsShowingSpectrum || GlobalData.UserSettings().IsShowingRawInterferogram || GlobalData.UserSettings().IsShowingOscilloscopeSampling || GlobalData.UserSettings().IsShowingRawSpectrum)
            {
                GC.KeepAlive(this);
                return;
            }

			traceLabelPanel.UpdateDisplay((uint)e.Index);

			GC.KeepAlive(this);
        }

        /// <summary>
        /// Same steps as the spectrum handler, except that no unit adaptation is done. It acts only
        /// when the raw interferogram view is the one shown.
        /// </summary>
        private void OnCalculatedRawInterferogramTrace(object sender, TraceUpdateEventArgs e)
        {
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    BeginInvoke(new System.EventHandler<TraceUpdateEventArgs>(this.OnCalculatedRawInterferogramTrace), sender, e);
                }
                catch (Exception)
                {
                    //ok, this can happen if the underlying window handle was already disposed
                }
                return; // returning while already inside a callback -> boom!
            }

			if (GlobalData.UserSettings().IsShowingInterferogram || GlobalData.UserSettings().IsShowingOscilloscopeSampling || GlobalData.UserSettings().IsShowingSpectrum || GlobalData.UserSettings().IsShowingRawSpectrum)
            {
                GC.KeepAlive(this);
                return;
            }
            UInt32 idx = (uint)e.Index;
            if (idx >= m_traces.Number)
            {
                GC.KeepAlive(this);
                return;
            }

			traceLabelPanel.UpdateDisplay(idx);
            if (idx == m_traces.ActiveTraceIdx)
            {
                m_controller.OnIndexOfActiveTraceChange(sender, e);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same pattern as the raw interferogram handler, for the oscilloscope sampling view. It
        /// refreshes the label and notifies the controller only for the active trace.
        /// </summary>
        private void OnCalculatedOscilloscopeSamplingTrace(object sender, TraceUpdateEventArgs e)
        {
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    BeginInvoke(new System.EventHandler<TraceUpdateEventArgs>(this.OnCalculatedOscilloscopeSamplingTrace), sender, e);
                }
                catch (Exception)
                {
                    //ok, this can happen if the underlying window handle was already disposed
                }
                return; // returning while already inside a callback -> boom!
            }

			if (GlobalData.UserSettings().IsShowingInterferogram || GlobalData.UserSettings().IsShowingSpectrum || GlobalData.UserSettings().IsShowingRawInterferogram || GlobalData.UserSettings().IsShowingRawSpectrum)
            {
                GC.KeepAlive(this);
                return;
            }
            UInt32 idx = (uint)e.Index;
            if (idx >= m_traces.Number)
            {
                GC.KeepAlive(this);
                return;
            }

            traceLabelPanel.UpdateDisplay(idx);
            if (idx == m_traces.ActiveTraceIdx)
            {
                m_controller.OnIndexOfActiveTraceChange(sender, e);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same pattern again, for the raw spectrum view. It needs the other four view flags to be
        /// off.
        /// </summary>
        private void OnCalculatedRawSpectrumTrace(object sender, TraceUpdateEventArgs e)
        {
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    BeginInvoke(new System.EventHandler<TraceUpdateEventArgs>(this.OnCalculatedRawSpectrumTrace), sender, e);
                }
                catch (Exception)
                {
                    //ok, this can happen if the underlying window handle was already disposed
                }
                return; // returning while already inside a callback -> boom!
            }

			if (GlobalData.UserSettings().IsShowingInterferogram || GlobalData.UserSettings().IsShowingSpectrum || GlobalData.UserSettings().IsShowingRawInterferogram || GlobalData.UserSettings().IsShowingOscilloscopeSampling)
            {
                GC.KeepAlive(this);
                return;
            }
            UInt32 idx = (uint)e.Index;
            if (idx >= m_traces.Number)
            {
                GC.KeepAlive(this);
                return;
            }

            traceLabelPanel.UpdateDisplay(idx);
            if (idx == m_traces.ActiveTraceIdx)
            {
                m_controller.OnIndexOfActiveTraceChange(sender, e);
            }

            GC.KeepAlive(this);
        }

        private void ShowTraceLogDialog()
        {
            // The log dialog gets two new BackgroundWorker instances of its own. It is shown
            // modeless and without an owner, so it can stay open while the main window is used.
            FTSUserInterface.Dialogs.TraceLogDialog form 
                      = new FTSUserInterface.Dialogs.TraceLogDialog(
                                     new System.ComponentModel.BackgroundWorker(),
                                     new System.ComponentModel.BackgroundWorker());
            
            form.Show();
            
            GC.KeepAlive(this);
        }

        private void ShowScriptingDialog()
        {
            ScriptSetupDialog dialog = new ScriptSetupDialog();
            // The dialog is given this form before it is shown, so it can call back into the main
            // window.
            dialog.m_gui = this;
            dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            // The dialog is shown modeless but owned by this form, so it stays above the main
            // window and closes with it.
            dialog.Show(this);
        }

        /// <summary>
        /// The right-hand Y axis is shown when any trace is assigned to it, whether shown or empty.
        /// Returns true only when the visibility changed. For example, it returns true when it was
        /// hidden and a trace has just been moved to the right axis.
        /// </summary>
        private bool UpdateVisiblityOfSecondaryYAxis()
        {
            var beforeState = display.ShowSecondaryY;
            display.ShowSecondaryY = ExistsTraceOnSecondaryAxis();
            // The marker panel may not exist yet, so it is updated only when present and mirrors
            // the axis state just set.
            if (null != movableMarkerPanel)
                movableMarkerPanel.SetShowYAxis(display.ShowSecondaryY);
            GC.KeepAlive(this);
            return (beforeState != display.ShowSecondaryY);
        }

        /// <summary>
        /// Stricter than ExistsTraceOnSecondaryAxis: it counts a trace only if it is non-empty, on
        /// the right axis and currently shown.
        /// </summary>
        private bool ExistsTraceDisplayedOnSecondaryAxis()
        {
            foreach (RalleLin.Data.Trace trace in m_traces.NonEmptyTraces())
            {
                if (trace.Axis == PlotAxis.Right && trace.Show)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Any trace in AllTraces counts, including hidden and empty ones, as soon as its Axis is
        /// Right.
        /// </summary>
        private bool ExistsTraceOnSecondaryAxis()
        {
            foreach (RalleLin.Data.Trace trace in m_traces.AllTraces())
            {
                if (trace.Axis == PlotAxis.Right)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        private void CheckCommandLineArguments()
        {
            var cliChecker = new FTSUserInterface.CommandLineChecker(System.Environment.GetCommandLineArgs());
            // A script file on the command line wins: it is only flagged here for later running,
            // and any spectrum files given with it are not loaded.
            if (null != cliChecker.ScriptFile)
            {
                this.m_isScriptToRun = true;
                this.m_scriptFileToRun = cliChecker.ScriptFile;                
            }
            else
            {
                foreach (string fn in cliChecker.ReadableSpectrumFiles)
                {
                    // Each file is read to its end and its traces handed over before the next read
                    // starts; the traces go to the next free traces, as with a drop on no label.
                    using (var reader = new FTSUserInterface.Controllers.FileIO.LoadTraceFromFileController(fn, this, this, System.Threading.SynchronizationContext.Current, GlobalData.UserSettings().UserExperienceLevel))
                    {
                        reader.Run(false);
                    }
                    // A file is added to the recent list only after its load controller has run
                    // and been disposed.
                    GlobalData.ApplicationHistory().RecentSpectrumFiles.Add(fn);
                }
            }

            // The graph is redrawn in both branches, even when nothing was loaded.
            UpdateGraph(true, true);
        }
        #endregion //init

        #region on event register
        //those functions are being called by events, this is why they look 
        //somewhat like event handlers. They indicate that some devices as 
        //got updated calibration, which is why some updates will be needed.

        #region on calibration
        
        private void WarnUserOfNoUpdatedSpectrum()
        {
            statusBar.ShowStatusMessage("No Spectrum Trace in Write/Average.", FTSUserInterface.Controls.StatusMessageIcon.Warning);
            GC.KeepAlive(this);
        }

        private void WarnUserOfDeviceCalibrationRange()
        {
            string message = InstrumentStatusWarnings.DeviceCalibrationRangeWarning(GlobalData.DeviceManager().GetActive<RalleLin.Devices.IAcquisitionDevice>());
            // The device manager's active acquisition device is checked against its calibration
            // range. An empty or null message means no warning, and the status bar is left alone.
            if (!string.IsNullOrEmpty(message)) ShowStatusMessage(message);
        }

        private void OnUserRequestedDisplayViewChange(object sender, DisplayViewChangeEventArgs e)
        {
            // The view is switched only when it differs from the stored one, so a request for the
            // current view does not trigger a redundant switch.
            if (e.NewDisplayView != GlobalData.UserSettings().DisplayView)
            {
                this.CurrentDisplayView = e.NewDisplayView;
            }
            GC.KeepAlive(this);
        }

        private void OnSingleAcquisitionStarting(object sender, EventArgs ignored)
        {
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    BeginInvoke(new System.EventHandler(this.OnSingleAcquisitionStarting), sender, ignored);
                }
                catch (Exception)
                {
                    //ok, this can happen if the underlying window handle was already disposed
                }
                return; // returning while already inside a callback -> boom!
            }
            // An old status message is cleared before the status bar enters single-acquisition
            // mode. Then the acquisition controls are refreshed and keyboard focus is put back on
            // the graph.
            statusBar.ShowStatusMessage(string.Empty);
            this.statusBar.OnStartSingleAcquisition();
            m_controller.UpdateAcquisitionControls();
            display.SetFocusOnGraph();
            GC.KeepAlive(this);
        }

        private void OnCCSPixel(object sender, EventArgs ignored)
        {
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    BeginInvoke(new System.EventHandler(this.OnCCSPixel), sender, ignored);
                }
                catch (Exception)
                {
                    //ok, this can happen if the underlying window handle was already disposed
                }
                return; // returning while already inside a callback -> boom!
            }

            // The warning is modal and is built only on the UI thread, after the re-post above.
            var warningBox = new FTSUserInterface.Dialogs.FTSMessageBox("Some analysis modes and math function may not function properly when the unit 'Pixels' is used. Unclick the 'View Raw Data from Device' box in the Devices setup menu", "Warning", FTSUserInterface.Dialogs.FTSMessageBoxIcon.Warning);
            warningBox.ShowDialog();
        }

        private void OnContinuousAcquisitionStarting(object sender, EventArgs ignored)
        {
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    BeginInvoke(new System.EventHandler(this.OnContinuousAcquisitionStarting), sender, ignored);
                }
                catch (Exception)
                {
                    //ok, this can happen if the underlying window handle was already disposed
                }
                return; // returning while already inside a callback -> boom!
            }
            // Same order as the single-acquisition start, but the status bar is put into
            // repeated-acquisition mode.
            statusBar.ShowStatusMessage(string.Empty);
            this.statusBar.OnStartRepeatedAcquisition();
            m_controller.UpdateAcquisitionControls();
            display.SetFocusOnGraph();
            GC.KeepAlive(this);
        }

        private void OnAcquisitionStopped(object sender, EventArgs ignored)
        {
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    BeginInvoke(new System.EventHandler(this.OnAcquisitionStopped), sender, ignored);
                }
                catch (Exception)
                {
                    //ok, this can happen if the underlying window handle was already disposed
                }
                return; // returning while already inside a callback -> boom!
            }
            // Any failure while updating the controls is written to debug output and not rethrown,
            // because this runs as a queued UI callback.
            try 
            {
                this.statusBar.OnStopRepeatedAcquisition();
                m_controller.UpdateAcquisitionControls();
                display.SetFocusOnGraph();
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Exception in OnAcquisitionStopped: {0} with stack trace {1}", new object[] { e.Message, e.StackTrace });
            }
            GC.KeepAlive(this);
        }

        private void SetMainMenuHeight(uint height)
        {
            // Every item on the main toolbar gets the same height. Convert.ToInt32 throws
            // OverflowException for a height above int.MaxValue.
            foreach (ToolStripItem o in m_mainMenu.m_view.tb_MainMenu.Items)
            {
                o.Height = Convert.ToInt32(height);
            }

            Point location = new Point(0, Convert.ToInt32(height));
            // The instrument toolbar is placed right under the main toolbar, at y = height.
            m_mainMenu.m_view.tb_Instrument.Location = location;

            // The settings bar goes below both toolbars with a 2-pixel gap. For example, height 30
            // and an instrument bar 25 high put it at y = 57.
            Point settingsBarLocation = new Point(0, m_mainMenu.m_view.tb_Instrument.Height + Convert.ToInt32(height) + 2);
            settingsBar.Location = settingsBarLocation;
            GC.KeepAlive(this);
        }

        private void ShowSecondaryMenu(bool show)
        {
            // The layout below is computed from the toolbar heights, not from this strip's
            // visibility.
            m_mainMenu.m_view.m_curToolStrip.Visible = show;

            int settingsbarHeight;
            // With the instrument bar shown, main menu 30, instrument 25 and settings bar 40 give
            // a settings bar at y = 57 and a container at 40 + 55 + 4 = 99. Hidden, they give y =
            // 32 and 40 + 30 + 4 = 74.
            if (show)
            {
                int instrumentHeight = m_mainMenu.m_view.tb_Instrument.Height;
                Point location = new Point(0, m_mainMenu.m_view.tb_MainMenu.Height + instrumentHeight +2);
                settingsBar.Location = location;

                int mainMenuHeight = m_mainMenu.m_view.tb_MainMenu.Height;
                int menusHeights = m_mainMenu.m_view.tb_Instrument.Height + mainMenuHeight;
                Point containerLocation = new Point(0, settingsBar.Height + menusHeights + 4);
                graphAndTraceLabelPanelContainer.Location = containerLocation;

            }
            else
            {
                Point location = new Point(0, m_mainMenu.m_view.tb_MainMenu.Height + 2);
                settingsBar.Location = location;

                int mainMenuHeight = m_mainMenu.m_view.tb_MainMenu.Height;
                Point containerLocation = new Point(0, settingsBar.Height + mainMenuHeight + 4);
                graphAndTraceLabelPanelContainer.Location = containerLocation;
            }

            // The container is stretched from its new top down to the top of the status bar, so
            // the graph area fills whatever the menus leave free.
            settingsbarHeight = (statusBar.View().Location.Y - graphAndTraceLabelPanelContainer.Location.Y);
            graphAndTraceLabelPanelContainer.Height = settingsbarHeight;
            
            GC.KeepAlive(this);
        }

        private void Run_ManualTraceMathManipulationController(object buttonPressed)
        {
            // The controller is picked from the pressed button and the menu view. It must be given
            // the traces, the current view, this GUI and the settings before Run is called.
            var builder = Module1.GetController(m_mainMenu.m_view, buttonPressed);
            builder.RegisterTraces(this.m_traces, GlobalData.UserSettings().DisplayView);
            builder.RegisterGUIInterface(this);
            builder.RegisterSettings(GlobalData.UserSettings());
            builder.Run();
            GC.KeepAlive(this);
        }

        private void StoreAnalysisSettings()
        {
            SoftwareSettings settings = GlobalData.UserSettings();
            foreach (IAnalysisController con in m_createdAnalysisModes)
            {
                // Only modes with at least one parameter are stored. Each entry is keyed by the
                // mode's runtime type name, and a later store replaces the earlier one.
                if (con.Options.ListAllParameters().Count > 0)
                {
                    settings.AnalysisSettings[con.Mode().GetType().ToString()] = con.Options.Serialize(); 
                }
            }
            GC.KeepAlive(this);
        }

        private void Form1_Init_SetupTraces()
        {
            ushort i = 0;
            // The do-while is guarded, so a trace count of zero colors nothing. Each index i gets
            // the same configured color in all five collections, so each collection needs at least
            // trace.Number entries.
            if (0u < GlobalData.UserSettings().trace.Number)
            {
                do
                {
                    var color = GlobalData.UserSettings().trace.TraceColor(i);
                    this.m_spectrumTraces[i].Color = color;

					var interferogramTraceColor = GlobalData.UserSettings().trace.TraceColor(i);
					this.m_interferogramTraces[i].Color = interferogramTraceColor;

					var rawInterferogramTraceColor = GlobalData.UserSettings().trace.TraceColor(i);
					this.m_rawInterferogramTraces[i].Color = rawInterferogramTraceColor;

					var oscilloscopeSamplingColor = GlobalData.UserSettings().trace.TraceColor(i);
					this.m_oscilloscopeSamplingTraces[i].Color = oscilloscopeSamplingColor;

					var rawSpectrumTraceColor = GlobalData.UserSettings().trace.TraceColor(i);
					this.m_rawSpectrumTraces[i].Color = rawSpectrumTraceColor;

					++i;
                }
                while (i < GlobalData.UserSettings().trace.Number);
            }
            // Every collection starts with trace 0 as its active trace.
            this.m_spectrumTraces.ActiveTraceIdx = 0;
            this.m_interferogramTraces.ActiveTraceIdx = 0;
            this.m_rawInterferogramTraces.ActiveTraceIdx = 0;
            this.m_oscilloscopeSamplingTraces.ActiveTraceIdx = 0;
            this.m_rawSpectrumTraces.ActiveTraceIdx = 0;

            UInt32 spectralWriteIdx = 0;
            UInt32 sharedSerialWriteIdx = 0;
            UInt32 rawIntWriteIdx = 0;
            UInt32 ossipWriteIdx = 0;
            UInt32 rawSpecWriteIdx = 0;
            // Each collection has its own write index, which grows by one for each device that can
            // feed it. Devices that are not IMultipleChannelSpectrumDevice are skipped for all
            // five kinds.
            ISpectrumDevice[] devices = GlobalData.DeviceManager().ListAll<ISpectrumDevice>();
            int deviceIdx = 0;
            if (0 < devices.Length)
            {
                do
                {
                    ISpectrumDevice device = devices[deviceIdx];
                    IMultipleChannelSpectrumDevice multipleResampling = device as IMultipleChannelSpectrumDevice;
                    if (multipleResampling != null)
                    {
                        // The next free spectrum trace is set to write the device's default
                        // spectrum channel, tagged with its serial and channel identifier, and
                        // shown. If the collection is full, the device is not assigned here.
                        if (spectralWriteIdx < this.m_spectrumTraces.Number && null != device as RalleLin.Devices.ISpectrumAcquisitionDevice)
                        {
                            UInt16 spcectrumChannel = multipleResampling.GetDefaultWriteChannel(DisplayView.Spectrum);
                            this.m_spectrumTraces[spectralWriteIdx].SetToWrite(device.GetSerial(), spcectrumChannel, multipleResampling.GetChannelIdentifier(spcectrumChannel), string.Empty);
                            this.m_spectrumTraces[spectralWriteIdx].Show = true;
                            ++spectralWriteIdx;
                        }
                        // Likewise for interferogram-capable devices. For example, two such
                        // devices fill interferogram traces 0 and 1.
                        if (sharedSerialWriteIdx < this.m_interferogramTraces.Number && null != device as RalleLin.Devices.IInterferogramAcquisitionDevice)
                        {
                            UInt16 interferogramChannel = multipleResampling.GetDefaultWriteChannel(DisplayView.Interferogram);
                            this.m_interferogramTraces[sharedSerialWriteIdx].SetToWrite(device.GetSerial(), interferogramChannel, multipleResampling.GetChannelIdentifier(interferogramChannel), string.Empty);
                            this.m_interferogramTraces[sharedSerialWriteIdx].Show = true;
                            ++sharedSerialWriteIdx;
                        }
                        // The raw interferogram, oscilloscope and raw spectrum branches all test
                        // the same resampling interface, so their indices advance together while
                        // their collections have room.
                        if (rawIntWriteIdx < this.m_rawInterferogramTraces.Number && null != device as RalleLin.Devices.IMultipleChannelResamplingAcquisitionDevice)
                        {
                            UInt16 rawInterferogramChannel = multipleResampling.GetDefaultWriteChannel(DisplayView.RawInterferogram);
                            this.m_rawInterferogramTraces[rawIntWriteIdx].SetToWrite(device.GetSerial(), rawInterferogramChannel, multipleResampling.GetChannelIdentifier(rawInterferogramChannel), string.Empty);
                            this.m_rawInterferogramTraces[rawIntWriteIdx].Show   = true;
                            ++rawIntWriteIdx;
                        }
                        if (ossipWriteIdx < this.m_oscilloscopeSamplingTraces.Number && null != device as RalleLin.Devices.IMultipleChannelResamplingAcquisitionDevice)
                        {
                            UInt16 oscilloscopeChannel = multipleResampling.GetDefaultWriteChannel(DisplayView.OscilloscopeSampling);
                            this.m_oscilloscopeSamplingTraces[ossipWriteIdx].SetToWrite(device.GetSerial(), oscilloscopeChannel, multipleResampling.GetChannelIdentifier(oscilloscopeChannel), string.Empty);
							this.m_oscilloscopeSamplingTraces[ossipWriteIdx].Show = true;
							++ossipWriteIdx;
                        }
                        if (rawSpecWriteIdx < this.m_rawSpectrumTraces.Number && null != device as RalleLin.Devices.IMultipleChannelResamplingAcquisitionDevice)
                        {
                            UInt16 rawSpectrumChannel = multipleResampling.GetDefaultWriteChannel(DisplayView.RawSpectrum);
                            this.m_rawSpectrumTraces[rawSpecWriteIdx].SetToWrite(device.GetSerial(), rawSpectrumChannel, multipleResampling.GetChannelIdentifier(rawSpectrumChannel), string.Empty);
                            this.m_rawSpectrumTraces[rawSpecWriteIdx].Show   = true;
                            ++rawSpecWriteIdx;
                        }
                    }
                    ++deviceIdx;
                }
                while (deviceIdx < devices.Length);
            }
            // Any kind that no device could feed gets trace 0 set to write from the update source.
            // Trace 0 is indexed without a check, so every collection must hold at least one
            // trace.
            if (0u == spectralWriteIdx)
            {
                this.m_spectrumTraces[0].SetToWriteFromUpdateSource();
            }
            if (0u == sharedSerialWriteIdx)
            {
                this.m_interferogramTraces[0].SetToWriteFromUpdateSource();
            }
            if (0u == rawIntWriteIdx)
            {
                this.m_rawInterferogramTraces[0].SetToWriteFromUpdateSource();
            }
            if (0u == ossipWriteIdx)
            {
                this.m_oscilloscopeSamplingTraces[0].SetToWriteFromUpdateSource();
            }
            if (0u == rawSpecWriteIdx)
            {
                this.m_rawSpectrumTraces[0].SetToWriteFromUpdateSource();
            }
            GC.KeepAlive(this);
        }
        #region FindFocusedControl
        /// <summary>
        /// Follows ActiveControl down through nested ContainerControls and returns the innermost
        /// control. A non-container is returned unchanged. A container without an active control
        /// yields null, because null is not a ContainerControl and the loop then ends.
        /// </summary>
        private static System.Windows.Forms.Control FindFocusedControl(System.Windows.Forms.Control control)
        {
            ContainerControl container = control as ContainerControl;
            if (container != null)
            {
                do
                {
                    control = container.ActiveControl;
                    container = control as ContainerControl;
                }
                while (container != null);
            }
            return control;
        }
        #endregion
        #endregion    
    
        #endregion //on event register

        #region other

        /// <summary> 
        /// Finds the first trace available to store results in
        /// </summary> 
        /// <returns>greater or equal to 0 if an empty trace was found</returns> 
        private int GetNextAvailableOutputTrace(ITraceCollection traceColl)
        {
            // The first empty trace is made active, set to Fix and shown, and its index is
            // returned. This method never returns a negative value; each failure is reported with
            // a message box and an exception.
            UInt32 iTrace = 0;
            if (0u < traceColl.Number)
            {
                do
                {
                    if(traceColl[iTrace].Empty)
                    {
                        traceColl.ActiveTraceIdx = iTrace;
                        traceColl[iTrace].SetToFix();
                        traceColl[iTrace].Show = true;
                        return (int)iTrace;
                    }
                    ++iTrace;
                }
                while (iTrace < traceColl.Number);
            }

			// A full collection at maximum capacity cannot grow, so the user is told and the call
			// throws.
			if (traceColl.Number == TraceCollection.MAX_CAPACITY)
            {
                MessageBox.Show("No trace available to store result in. Please clear one spectrum trace and try again", "No more traces", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                throw new Exception("No available output trace");
            }
            int number = NumberOfTraces;
            // Growing is done through the NumberOfTraces property. If the value reads back
            // unchanged, the growth was refused and the same failure is raised. For example, 4
            // full traces lead to NumberOfTraces = 5, and trace 4 is returned.
            NumberOfTraces = (int)traceColl.Number + 1;
            if (number == this.NumberOfTraces)
            {
                MessageBox.Show("No trace available to store result in. Please clear one spectrum trace and try again", "No more traces", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                throw new Exception("No available output trace");
            }
            // The new last index is read from traceColl.Number after the setter, so the code
            // expects the collection to have grown along with NumberOfTraces.
            traceColl.ActiveTraceIdx = traceColl.Number - 1;
            traceColl[traceColl.Number - 1].SetToFix();
            traceColl[traceColl.Number - 1].Show = true;
            UInt32 identifier = traceColl.Number - 1;
            GC.KeepAlive(this);
            return (int)identifier;
        }

        private int GetNextAvailableOutputTrace()
        {
            // Uses m_traces, so the output slot is searched in the form's current trace
            // collection.
            return GetNextAvailableOutputTrace(m_traces);
            
        }

        private UInt32 MoveTraceBetweenTraceCollections(ITraceCollection destination, ITraceCollection source, UInt32 sourceIndex)
        {
            // The free slot index comes from GetAvailableOutputTrace and is used directly as an
            // index into destination. A negative result falls through to the exception below.
            int nextEmpty = GetAvailableOutputTrace();
            if (0 <= nextEmpty)
            {
                // The source data is copied and the new trace is shown and labelled before the
                // source slot is cleared, so the data is not lost between the two steps.
                destination.SetData((UInt32)nextEmpty, source[sourceIndex].data);
                destination[(int)nextEmpty].Show = true;
                traceLabelPanel.UpdateDisplay((uint)nextEmpty);
                source.Clear(sourceIndex);
                
                GC.KeepAlive(this);
                return (uint)nextEmpty;
            }
            throw new Exception("No available output trace");
        }

        /// <summary> 
        /// Handles Drop event on trace label panels and main window 
        /// </summary> 
        /// <param name="sender">Sender.</param> 
        /// <param name="e">Arguments.</param> 
        public void OnDragDropSPF(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // -1 means no particular trace was chosen, as for a drop on the main window.
            short traceToWrite = -1;
            var panel = sender as TraceLabelPanel;
            if(null != panel)
            {
                traceToWrite = panel.TraceToWrite;
                // The panel's target is reset right away, so a later drop elsewhere does not reuse
                // it.
                panel.TraceToWrite = -1;
            }
            // Drops that carry no file list are ignored, and of several dropped files only the
            // first is loaded.
            if (e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop) is string[] data)
            {
                if (0 < data.Length)
                {
                    LoadTraceFromFile(data[0], traceToWrite);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary> 
        /// Handles DragEnter event on trace label panels and main window 
        /// </summary> 
        /// <param name="sender">Sender.</param> 
        /// <param name="e">Arguments.</param> 
        public void OnDragEnterSPF(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Copy is offered for any dragged data; whether it holds files is checked only on
            // drop.
            e.Effect = System.Windows.Forms.DragDropEffects.Copy;
            GC.KeepAlive(this);
        }
        #endregion // other

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // A managed dispose saves settings first, and the finally makes sure the base form is
            // disposed even if saving throws. The finalizer path skips saving and disposes only
            // the base.
            if (disposing)
            {
                try
                {
                    this.SaveSettingsAndReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
