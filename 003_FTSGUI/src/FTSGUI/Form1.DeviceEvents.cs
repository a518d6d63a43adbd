/*
 * Handles device, trace-loading and save events on the main form: it files incoming traces into
 * the trace collections, refreshes the graph and bars when devices report data, and shows or
 * closes wait overlays during device setup and initialization. A loaded trace passes through
 * LoadNewTraceToTraceCollection or SetTraceOfTraceCollection, which switch the view for its data
 * and store it in a slot. AdaptNewTraceToCurrentSettings then moves the trace to a view that is
 * shown and converts its units to the user's settings. Most device callbacks first check for the
 * UI thread and, if needed, re-dispatch themselves through BeginInvoke or Invoke before touching
 * controls. The define at the top makes the Debug.WriteLine calls here compile in every build
 * configuration.
 */
#define DEBUG

using System;

namespace FTSGUI
{
    internal partial class Form1 : FTSUserInterface.Printing.PrintableForm, FTSGUIMainUserInterface, FTSUserInterface.MainWindow.ITraceFileIOInterface, RalleLin.IUserInterface {
        #region Methods
        /// <summary>
        /// Sets visibility, then handles a trace whose type's view is not shown. In that case it
        /// switches CurrentDisplayView to the trace's own view and moves the trace into the
        /// collection of the first shown view, in an order fixed per branch. The move returns the
        /// trace's new index, which replaces traceIndex for the rest of the method. The five
        /// display flags are read once, before any view switch, so every later check uses those
        /// values. If no flag is set, the view is still switched but the trace is not moved.
        /// </summary>
        void AdaptNewTraceToCurrentSettings(uint traceIndex, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool show) {
            // At this point traceIndex still refers to the slot the trace was loaded into, before
            // any move.
            m_traces[traceIndex].Show = show;

            // The label panel is refreshed right after Show changes, so it reflects the new
            // visibility before the trace is moved.
            traceLabelPanel.UpdateDisplay();

            //Get the current display settings
            bool Spectrum_display = GlobalData.UserSettings().IsShowingSpectrum;
            bool Interferogram_display = GlobalData.UserSettings().IsShowingInterferogram;
            bool Raw_display = GlobalData.UserSettings().IsShowingRawSpectrum;
            bool Raw_Interferogram_display = GlobalData.UserSettings().IsShowingRawInterferogram;
            bool Oscilloscope_display = GlobalData.UserSettings().IsShowingOscilloscopeSampling;

            // For a Spectrum trace, the targets are tried in this order: raw spectrum,
            // interferogram, raw interferogram, oscilloscope.
            if ((m_traces[traceIndex].TypeOfTrace == RalleLin.TraceType.Spectrum) && !Spectrum_display)
            {
                CurrentDisplayView = RalleLin.DisplayView.Spectrum;
                //Check the other display options
                if (Raw_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_spectrumTraces, m_rawSpectrumTraces, traceIndex);
                }
                else if (Interferogram_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_spectrumTraces, m_interferogramTraces, traceIndex);
                }
                else if (Raw_Interferogram_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_spectrumTraces, m_rawInterferogramTraces, traceIndex);
                }
                else if (Oscilloscope_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_spectrumTraces, m_oscilloscopeSamplingTraces, traceIndex);
                }
            }
            else if ((m_traces[traceIndex].TypeOfTrace == RalleLin.TraceType.Interferogram) && !Interferogram_display)
            {
                CurrentDisplayView = RalleLin.DisplayView.Interferogram;
                //Check the other display options
                if (Raw_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_interferogramTraces, m_rawSpectrumTraces, traceIndex);
                }
                else if (Spectrum_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_interferogramTraces, m_spectrumTraces, traceIndex);
                }
                else if (Raw_Interferogram_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_interferogramTraces, m_rawInterferogramTraces, traceIndex);
                }
                else if (Oscilloscope_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_interferogramTraces, m_oscilloscopeSamplingTraces, traceIndex);
                }
            }
            else if ((m_traces[traceIndex].TypeOfTrace == RalleLin.TraceType.RawInterferogram) && !Raw_Interferogram_display)
            {
                CurrentDisplayView = RalleLin.DisplayView.RawInterferogram;
                //Check the other display options
                if (Spectrum_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_rawInterferogramTraces, m_spectrumTraces, traceIndex);
                }
                else if (Interferogram_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_rawInterferogramTraces, m_interferogramTraces, traceIndex);
                }
                else if (Raw_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_rawInterferogramTraces, m_rawSpectrumTraces, traceIndex);
                }
                else if (Oscilloscope_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_rawInterferogramTraces, m_oscilloscopeSamplingTraces, traceIndex);
                }
            }
            else if ((m_traces[traceIndex].TypeOfTrace == RalleLin.TraceType.RawSpectrum) && !Raw_display)
            {
                CurrentDisplayView = RalleLin.DisplayView.RawSpectrum;
                if (Spectrum_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_rawSpectrumTraces, m_spectrumTraces, traceIndex);
                }
                else if (Interferogram_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_rawSpectrumTraces, m_interferogramTraces, traceIndex);
                }
                else if (Raw_Interferogram_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_rawSpectrumTraces, m_rawInterferogramTraces, traceIndex);
                }
                else if (Oscilloscope_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_rawSpectrumTraces, m_oscilloscopeSamplingTraces, traceIndex);
                }
            }
            else if ((m_traces[traceIndex].TypeOfTrace == RalleLin.TraceType.OscilloscopeSampling) && !Oscilloscope_display)
            {
                CurrentDisplayView = RalleLin.DisplayView.OscilloscopeSampling;
                if (Spectrum_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_oscilloscopeSamplingTraces, m_spectrumTraces, traceIndex);
                }
                else if (Interferogram_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_oscilloscopeSamplingTraces, m_interferogramTraces, traceIndex);
                }
                else if (Raw_Interferogram_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_oscilloscopeSamplingTraces, m_rawInterferogramTraces, traceIndex);
                }
                else if (Raw_display)
                {
                    traceIndex = MoveTraceBetweenTraceCollections(m_oscilloscopeSamplingTraces, m_rawSpectrumTraces, traceIndex);
                }
            }
            //Update the unit and y-axis display format
            if (Spectrum_display)
            {
                // The y data is converted to the unit that matches the current unit, given the
                // user's y-axis scaling and power mode, so a new trace lines up with the traces
                // already plotted.
                RalleLin.Unit newUnit = RalleLin.UnitConversions.GetEquivalentUnit(m_traces[traceIndex].data.GetYAxisUnit(), GlobalData.UserSettings().yAxisScaling, GlobalData.UserSettings().SpectrumDisplay.YAxisPowerMode);
                m_traces[traceIndex].data.ConvertYAxisDataTo(newUnit);

                // The modal warning blocks until the user dismisses it, and it appears before the
                // x-axis conversion below.
                if (9 == m_traces[traceIndex].data.GetXAxisUnit().ToInt())
                {
                    new FTSUserInterface.Dialogs.FTSMessageBox("The unit 'Pixels' is used in the loaded file. Some analysis tools and math functions may not function properly when the unit 'Pixels' is used.", "Warning", FTSUserInterface.Dialogs.FTSMessageBoxIcon.Warning).ShowDialog();
                }
                // Units are compared by their integer code, and the x data is converted only when
                // the codes differ.
                if (GlobalData.UserSettings().xAxisUnit.ToInt() != m_traces[traceIndex].data.GetXAxisUnit().ToInt())
                {
                    m_traces[traceIndex].data.ConvertXAxisDataTo(GlobalData.UserSettings().xAxisUnit);
                }
            }
            else if (Interferogram_display && GlobalData.UserSettings().InterferogramDisplay.scaleInterferogramToPercent) {
                m_traces[traceIndex].data.ConvertYAxisDataTo(new RalleLin.Percent());
            }
            else if (Interferogram_display)
            {
                m_traces[traceIndex].data.ConvertYAxisDataTo(new RalleLin.Counts());
            }
            // The controller is told with both flags true and gets the index after any move. The
            // undo button is only ever enabled here, never disabled.
            m_controller.OnContentsOfTraceChange(this, new RalleLin.Data.TraceUpdateEventArgs(m_traces, (int)traceIndex, true, true));
            UpdateVisiblityOfSecondaryYAxis();
            if (m_traces.UndoAvailable())
                EnableUndoButton();
        }

        /// <summary>
        /// Convenience overload that always makes the trace visible.
        /// </summary>
        void AdaptNewTraceToCurrentSettings(uint traceIndex) {
            AdaptNewTraceToCurrentSettings(traceIndex, true);
        }

        /// <summary>
        /// Loads a trace into the next free output slot and returns that slot's index, or -1 after
        /// logging any exception. The view is set from the trace's data before a slot is chosen.
        /// The trace takes the colour of the slot it replaces, so slot colours stay stable. The
        /// InvalidCastException handler does the same as the general handler.
        /// </summary>
        int LoadNewTraceToTraceCollection(RalleLin.ITrace trace) {
try {
                SetViewForTraceData(trace.data);
                
                int index = GetNextAvailableOutputTrace();
                trace.Color = m_traces[index].Color;
                m_traces.SetData((uint)index, trace);
                OnRawTraceLoaded((uint)index);
                return index;
            }
            catch (InvalidCastException e)
            {
                RalleLin.TraceLogGUI.AddTrace(RalleLin.TraceLogLevel.Error, "Error loading trace: " + e.ToString());
                return -1;
            }
            catch (Exception e)
            {
                RalleLin.TraceLogGUI.AddTrace(RalleLin.TraceLogLevel.Error, "Error loading trace: " + e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Stores a trace at a given index, growing the collection if the index is past its end.
        /// The as-cast gives null for a trace that is not a RalleLin.Data.Trace; trace.data then
        /// throws, and the catch returns -1. Every failure returns -1 without logging, unlike
        /// LoadNewTraceToTraceCollection.
        /// </summary>
        int SetTraceOfTraceCollection(RalleLin.ITrace newTrace, uint index) {
            RalleLin.Data.Trace trace = newTrace as RalleLin.Data.Trace;
            try
            {
                SetViewForTraceData(trace.data);
                // Growth happens only while the collection is below MAX_CAPACITY, and it is
                // clamped to that capacity. For example, with Number 3 and index 5, NumberOfTraces
                // becomes 7, provided MAX_CAPACITY is at least 7. At capacity, the collection is
                // left as it is.
                if (index >= m_traces.Number)
                {
                    if (m_traces.Number < RalleLin.Data.TraceCollection.MAX_CAPACITY)
                    {
                        NumberOfTraces = System.Math.Min((int)RalleLin.Data.TraceCollection.MAX_CAPACITY, (int)index + 2);
                    }
                }
                // A negative DesignatedIndex marks the slot as fixed and copies in only the data.
                // Otherwise the whole trace object is stored.
                if (trace.DesignatedIndex < 0)
                {
                    m_traces[index].SetToFix();
                    m_traces.SetData(index, trace.data);
                }
                else
                {
                    m_traces.SetData(index, trace);
                }
                OnRawTraceLoaded(index);
                return (int)index;
            }
            catch (System.Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// When called off the UI thread, the handler re-posts itself asynchronously with
        /// BeginInvoke and returns at once. If posting throws, the event is dropped silently.
        /// </summary>
        void OnUpdatedSpectrum(object sender, RalleLin.DataUpdateEventArgs e) {
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.BeginInvoke((System.EventHandler<RalleLin.DataUpdateEventArgs>)this.OnUpdatedSpectrum, sender, e);
                    return;
                }
                catch (System.Exception)
                {
                    return;
                }
            }
            try
            {
                // Only the first trace whose update source matches the event's channel and device
                // serial is handled; the break ends the loop after it.
                foreach (RalleLin.Data.Trace currentTrace in m_traces)
                {
                    if (currentTrace.UpdateSource.ChannelIndex == e.UpdatedChannelIndex && currentTrace.UpdateSource.Serial == e.Device.GetSerial())
                    {
                        ShowStatusMessage("");

                        RalleLin.Devices.IAcquisitionDevice device = e.Device as RalleLin.Devices.IAcquisitionDevice;
                        bool TraceIsRunningContinuousAcq = device != null ? device.IsRunningContinuousAcquisition() : false;
                        UpdateDisplayWithNewData(TraceIsRunningContinuousAcq);
                        UpdateStatusbarWithChannel((short)e.UpdatedChannelIndex);

                        // The flag becomes true if any trace from the same device on a different
                        // channel has an update option string without "Fixed". For example, with a
                        // device on channels 0 and 1, an event for channel 0 with zero traces
                        // updated gives the no-update warning only when channel 1's trace is
                        // fixed. If channel 1 is still updating, the calibration-range warning is
                        // shown instead.
                        bool canDisplayNoUpdateWarning = false;
                        foreach (RalleLin.Data.Trace value in m_traces)
                        {
                            if (value.UpdateSource.Serial == currentTrace.UpdateSource.Serial && value.UpdateSource.ChannelIndex != currentTrace.UpdateSource.ChannelIndex)
                            {
                                canDisplayNoUpdateWarning |= value.GetUpdateOptionString().Contains("Fixed") ? false : true;
                            }
                        }

                        if (0 == e.NumberOfTracesUpdated && GlobalData.UserSettings().IsShowingSpectrum && !canDisplayNoUpdateWarning)
                        {
                            WarnUserOfNoUpdatedSpectrum();
                        }
                        else
                        {
                            WarnUserOfDeviceCalibrationRange();
                        }
                        break;
                    }
                } 
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Exception happened in Form1::OnUpdatedSpectrum. Exception was: " + ex);
                return;
            }
            // GC.KeepAlive keeps the form reachable until this point of the handler.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the same marshal-to-UI-thread pattern as OnUpdatedSpectrum, then refreshes the
        /// display without matching traces or showing warnings.
        /// </summary>
        void OnUpdatedInterferogram(object sender, RalleLin.DataUpdateEventArgs e) {
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.BeginInvoke((System.EventHandler<RalleLin.DataUpdateEventArgs>)this.OnUpdatedInterferogram, sender, e);
                    return;
                }
                catch (System.Exception)
                {
                    return;
                }
            }
            RalleLin.Devices.IAcquisitionDevice device = e.Device as RalleLin.Devices.IAcquisitionDevice;
            bool isRunningContinuousAcquisition = device != null ? device.IsRunningContinuousAcquisition() : false;
            UpdateDisplayWithNewData(isRunningContinuousAcquisition);
        }

        /// <summary>
        /// Does the same as OnUpdatedInterferogram, for oscilloscope sampling data.
        /// </summary>
        void OnUpdatedOscilloscopeSampling(object sender, RalleLin.DataUpdateEventArgs e) {
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.BeginInvoke((System.EventHandler<RalleLin.DataUpdateEventArgs>)this.OnUpdatedOscilloscopeSampling, sender, e);
                    return;
                }
                catch (System.Exception)
                {
                    return;
                }
            }
            RalleLin.Devices.IAcquisitionDevice device = e.Device as RalleLin.Devices.IAcquisitionDevice;
            bool isRunningContinuousAcquisition = device != null ? device.IsRunningContinuousAcquisition() : false;
            UpdateDisplayWithNewData(isRunningContinuousAcquisition);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Does the same as OnUpdatedInterferogram, for raw interferogram data.
        /// </summary>
        void OnUpdatedRawInterferogram(object sender, RalleLin.DataUpdateEventArgs e) {
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.BeginInvoke((System.EventHandler<RalleLin.DataUpdateEventArgs>)this.OnUpdatedRawInterferogram, sender, e);
                    return;
                }
                catch (System.Exception)
                {
                    return;
                }
            }
            RalleLin.Devices.IAcquisitionDevice device = e.Device as RalleLin.Devices.IAcquisitionDevice;
            bool isRunningContinuousAcquisition = device != null ? device.IsRunningContinuousAcquisition() : false;
            UpdateDisplayWithNewData(isRunningContinuousAcquisition);
        }

        /// <summary>
        /// Does the same as OnUpdatedInterferogram, for raw spectrum data.
        /// </summary>
        void OnUpdatedRawSpectrum(object sender, RalleLin.DataUpdateEventArgs e) {
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.BeginInvoke((System.EventHandler<RalleLin.DataUpdateEventArgs>)this.OnUpdatedRawSpectrum, sender, e);
                    return;
                }
                catch (System.Exception)
                {
                    return;
                }
            }
            RalleLin.Devices.IAcquisitionDevice device = e.Device as RalleLin.Devices.IAcquisitionDevice;
            bool isRunningContinuousAcquisition = device != null ? device.IsRunningContinuousAcquisition() : false;
            UpdateDisplayWithNewData(isRunningContinuousAcquisition);
        }
        /// <summary>
        /// Passes a single-value reading to the data collection on channel 0. Readings without a
        /// device are ignored. This handler does not marshal, so it runs on the raising thread.
        /// </summary>
        void OnUpdatedSVMeasurement(object sender, RalleLin.Devices.SingleValueDeviceReadingEventArgs args) {
            if (null != args.Device)
            {
                m_dataCollection.OnNewValue(args.Device, 0, args.ValueRead);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds an error text, shows it in a modal box, then resets the bars once the user closes
        /// it. A removed device gets a "cannot be found" text. Otherwise all error strings are
        /// joined with no separator. The :S format specifier does nothing for string arguments.
        /// </summary>
        void OnFatalErrorInAcquisition(object sender, RalleLin.Devices.DeviceExceptionEventArgs args) {
            string str = string.Empty;
            if (args.DeviceRemoved)
            {
                str = System.String.Format("The device {0:S}({1:S}) cannot be found by the system. Please check the spectrometer and the USB-link and try again.", args.Device.GetDeviceModel(), args.Device.GetSerial());
            }
            else
            {
                string buffer = "";
                foreach (SelteTia.ErrorMessage error in args.ErrorMessages)
                {
                    buffer += error.errorString;
                }
                str = System.String.Format("Acquisition from the device {0:S}({1:S}) has been stopped with the following error message: {2:S}. If error message doesn't provide any help please check the spectrometer and the USB-link and try again.",
                    args.Device.GetDeviceModel(), args.Device.GetSerial(), buffer);
            }


            System.Windows.Forms.MessageBox.Show(this, str,
                                      "Error",
                                      System.Windows.Forms.MessageBoxButtons.OK,
                                      System.Windows.Forms.MessageBoxIcon.Error);
            // These steps run only after the message box is closed, so the bars show the stopped
            // state afterwards.
            settingsBar.Update();
            statusBar.OnStopRepeatedAcquisition();
            statusBar.Update(false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A device that is still acquiring only gets a status bar refresh. In every other case,
        /// including a null or non-acquisition device, both the settings bar and the status bar are
        /// refreshed.
        /// </summary>
        void OnTemporaryErrorInAcquisition(object sender, RalleLin.Devices.DeviceExceptionEventArgs args) {
            RalleLin.Devices.IAcquisitionDevice device = args.Device as RalleLin.Devices.IAcquisitionDevice;
            if (null != device && device.IsRunningAcquisition())
            {
                statusBar.Update(false);
            }
            else
            {
                if (null == device)
                    statusBar.Update(false);
                settingsBar.Update();
                statusBar.Update(false);
            }
            GC.KeepAlive(this);
        }

        void OnStatusBarUpdate(string message) {
            statusBar.ShowStatusMessage(message);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Shared refresh used by every data-update handler: it redraws the graph with all three
        /// flags false and updates menus, status bar and settings bar. The status bar is told
        /// whether a continuous acquisition is running.
        /// </summary>
        void UpdateDisplayWithNewData([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isRunningContinuousAcquisition) {
            UpdateGraph(false, false, false);

            m_controller.UpdateMenu();
            statusBar.Update(isRunningContinuousAcquisition);
            settingsBar.Update();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Makes sure the peak-track result matches the active spectrum, then passes it to the
        /// movable-marker searcher.
        /// </summary>
        void UpdateMovableMarkerSearchWithNewPeakTrackData() {
            RalleLin.Analysis.PeakTrackAnalysisController peakTrack = m_controller.PeakTrack;
            //Check if there is an updated measurement of peak trivial the peak track will not be outdated
            if (null == peakTrack.LastResult || (peakTrack.LastResult as RalleLin.Analysis.PeakTrackData).TimeStamp != m_traces.ActiveTrace().Spectrum.TimeStamp)
            {
                //If not temporarily add this analysis and update the result
                if (!m_analysis.Contains(peakTrack))
                {
                    // The analysis is added only for the Update call and removed straight
                    // afterwards, so m_analysis is left as it was.
                    m_analysis.Add(peakTrack);
                    peakTrack.Update();
                    m_analysis.Remove(peakTrack);
                }
                else
                {
                    peakTrack.Update();
                }
            }
            RalleLin.Analysis.PeakTrackData lastPeakTrackResult = peakTrack.LastResult as RalleLin.Analysis.PeakTrackData;
            // The searcher is created lazily on first use and reused after that.
            if (null == m_movableMarkerPeakSearcher)
            {
                m_movableMarkerPeakSearcher = new FTSUserInterface.Analysis.MovableMarkerSearch();
            }
            m_movableMarkerPeakSearcher.UpdatePeakTrackResult(lastPeakTrackResult);
            GC.KeepAlive(this);
        }
        #region deviceEventHandlers
        /// <summary>
        /// Shows the wait overlay when device setup starts. The ignore-aiming-beam check runs
        /// before marshaling, so external-alignment events are dropped on any thread.
        /// </summary>
        void OnDeviceSetupStart(object sender, RalleLin.Devices.DeviceSetupEventArgs args) {
            if (args.SetupType == RalleLin.Devices.DeviceSetupEventType.ExternalAlignment && GlobalData.UserSettings().IgnoreAimingBeamStatus)
                return;
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    // Invoke is synchronous, so the device thread waits until the UI work
                    // finishes; the data handlers use BeginInvoke instead. A failed Invoke drops
                    // the event.
                    this.Invoke((System.EventHandler<RalleLin.Devices.DeviceSetupEventArgs>)this.OnDeviceSetupStart, sender, args);
                    return;
                }
                catch (System.Exception e)
                {
                    return;
                }
            }
            // Only external alignment passes its setup type to the overlay, which selects a
            // different overlay form.
            if (args.SetupType == RalleLin.Devices.DeviceSetupEventType.ExternalAlignment)
            {
                ShowWaitOverlay(args.Message, args.SetupType);
            }
            else
            {
                ShowWaitOverlay(args.Message);
            }
            m_controller.UpdateAcquisitionControls();
            settingsBar.Update();
            display.SetFocusOnGraph();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Progress only changes the overlay message. It uses the same filtering and marshaling as
        /// OnDeviceSetupStart.
        /// </summary>
        void OnDeviceSetupProgress(object sender, RalleLin.Devices.DeviceSetupEventArgs args) {
            if (args.SetupType == RalleLin.Devices.DeviceSetupEventType.ExternalAlignment && GlobalData.UserSettings().IgnoreAimingBeamStatus)
                return;
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.Invoke((System.EventHandler<RalleLin.Devices.DeviceSetupEventArgs>)this.OnDeviceSetupProgress, sender, args);
                    return;
                }
                catch (System.Exception e)
                {
                    return;
                }
            }
            ShowWaitOverlay(args.Message);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Closes the overlay and refreshes the controls, reversing OnDeviceSetupStart, with the
        /// same filtering and marshaling.
        /// </summary>
        void OnDeviceSetupDone(object sender, RalleLin.Devices.DeviceSetupEventArgs args) {
            if (args.SetupType == RalleLin.Devices.DeviceSetupEventType.ExternalAlignment && GlobalData.UserSettings().IgnoreAimingBeamStatus)
                return;
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.Invoke((System.EventHandler<RalleLin.Devices.DeviceSetupEventArgs>)this.OnDeviceSetupDone, sender, args);
                    return;
                }
                catch (System.Exception e)
                {
                    return;
                }
            }
            CloseWaitOverlay();
            m_controller.UpdateAcquisitionControls();
            settingsBar.Update();
            display.SetFocusOnGraph();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Initialization start works like OnDeviceSetupStart, without the alignment filter, and is
        /// public.
        /// </summary>
        public void OnInitializeInstrumentStart(object sender, RalleLin.Devices.DeviceInitializationEventArgs args)
        {
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.Invoke((System.EventHandler<RalleLin.Devices.DeviceInitializationEventArgs>)this.OnInitializeInstrumentStart, sender, args);
                    return;
                }
                catch (System.Exception e)
                {
                    return;
                }
            }
            ShowWaitOverlay(args.Message);
            m_controller.UpdateAcquisitionControls();
            settingsBar.Update();
            display.SetFocusOnGraph();
            GC.KeepAlive(this);
        }

        public void OnInitializeInstrumentProgress(object sender, RalleLin.Devices.DeviceInitializationEventArgs args)
        {
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.Invoke((System.EventHandler<RalleLin.Devices.DeviceInitializationEventArgs>)this.OnInitializeInstrumentProgress, sender, args);
                    return;
                }
                catch (System.Exception e)
                {
                    return;
                }
            }
            // Status values 264 and 296 show a modal error box, 320 and 321 start and close a
            // message overlay task, and any other status updates the wait overlay text.
            if (args.Status == 264 || 
                args.Status == 296)
            {
                System.String str = System.String.Format("{0:S}", args.Message);
                System.Windows.Forms.MessageBox.Show(this, str,
                                          "Error",
                                          System.Windows.Forms.MessageBoxButtons.OK,
                                          System.Windows.Forms.MessageBoxIcon.Error);
            }
            else if (args.Status == 320) {
                StartMessageOverlayTask(args.Message);
            }
            else if (args.Status == 321) {
                CloseMessageOverlayTask();
            }
            else
            {                
                ShowWaitOverlay(args.Message);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Closes the wait overlay and refreshes the controls, like OnDeviceSetupDone.
        /// </summary>
        public void OnInitializeInstrumentDone(object sender, RalleLin.Devices.DeviceInitializationEventArgs args)
        {
            if (!RalleLin.Threading.ThreadUtils.IsUiThread)
            {
                try
                {
                    this.Invoke((System.EventHandler<RalleLin.Devices.DeviceInitializationEventArgs>)this.OnInitializeInstrumentDone, sender, args);
                    return;
                }
                catch (System.Exception e)
                {
                    return;
                }
            }
            CloseWaitOverlay();
            m_controller.UpdateAcquisitionControls();
            settingsBar.Update();
            display.SetFocusOnGraph();
            GC.KeepAlive(this);
        }
        #endregion
        #region TraceSaving
        /// <summary>
        /// Saves the active trace unless it is empty, passing its index and a null first argument.
        /// </summary>
        void SaveActiveTrace(object sender, System.EventArgs e)
        {
            if (!m_traces.ActiveTrace().Empty)
                SaveTraceToFile(null, (int)m_traces.ActiveTraceIdx);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes -2 instead of a trace index, with no emptiness check.
        /// </summary>
        void SaveAllVisibleTraces(object sender, System.EventArgs e)
        {
            SaveTraceToFile(null, -2);
        }
        #endregion
        #region TraceExport
        /// <summary>
        /// Exports the active trace unless it is empty, creating a new SaveTraceController for each
        /// call.
        /// </summary>
        void ExportActiveTrace(object sender, System.EventArgs e)
        {
            if (!m_traces.ActiveTrace().Empty)
            {
                SaveTraceController controller = new SaveTraceController(this, m_traces);
                controller.Export((int)m_traces.ActiveTraceIdx);
            }
            GC.KeepAlive(this);
        }
        #endregion
        #region autosave
        /// <summary>
        /// A new configuration controller is built over all five trace collections on each call. If
        /// no device allows autosave, the user is told and the method returns before the status bar
        /// refresh.
        /// </summary>
        void ShowAutoSaveDialogToUser(object sender, System.EventArgs e) {
            RalleLin.Data.InterferogramTraceCollection interferogramTraces = m_interferogramTraces;
            RalleLin.ITraceCollection spectrumTraces = m_spectrumTraces;
            RalleLin.ITraceCollection rawInterferogramTraces = m_rawInterferogramTraces;
            RalleLin.ITraceCollection rawSpectrumTraces = m_rawSpectrumTraces;
            RalleLin.ITraceCollection oscilloscopeSamplingTraces = m_oscilloscopeSamplingTraces;
            FTSGUIController.AutoSave.AutoSaveConfigurationController autoSaveController = new FTSGUIController.AutoSave.AutoSaveConfigurationController(AutoSave, GlobalData.UserSettings(), GlobalData.DeviceManager(), interferogramTraces, spectrumTraces, rawInterferogramTraces, rawSpectrumTraces, oscilloscopeSamplingTraces);
            if (!autoSaveController.CanStartAutoSave())
            {
                System.Windows.Forms.MessageBox.Show("There are no devices connected. One or more device is needed to configure the autosave feature.", "Not available!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                return;
            }
            // Settings are applied only on OK. The status bar is refreshed after either OK or
            // cancel.
            if (System.Windows.Forms.DialogResult.OK == autoSaveController.ShowDialog(GlobalData.ApplicationHistory()))
            {
                autoSaveController.ApplyUserSettings();
            }
            statusBar.Update(false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Does nothing when AutoSave is null. Otherwise it builds a temporary controller only to
        /// pass the new experience level to it.
        /// </summary>
        void UpdateAutoSaveController(RalleLin.Settings.UserExperienceLevel newLevel) {
            if (null != AutoSave) {
                RalleLin.Data.InterferogramTraceCollection interferogramTraces = m_interferogramTraces;
                RalleLin.ITraceCollection spectrumTraces = m_spectrumTraces;
                RalleLin.ITraceCollection rawInterferogramTraces = m_rawInterferogramTraces;
                RalleLin.ITraceCollection rawSpectrumTraces = m_rawSpectrumTraces;
                RalleLin.ITraceCollection oscilloscopeSamplingTraces = m_oscilloscopeSamplingTraces;
                FTSGUIController.AutoSave.AutoSaveConfigurationController autoSaveController = new FTSGUIController.AutoSave.AutoSaveConfigurationController(AutoSave, GlobalData.UserSettings(), GlobalData.DeviceManager(), interferogramTraces, spectrumTraces, rawInterferogramTraces, rawSpectrumTraces, oscilloscopeSamplingTraces);
                autoSaveController.UpdateUserLevel(newLevel);
            }
            GC.KeepAlive(this);
        }

        #endregion autosave
        #endregion Methods
    }
}
