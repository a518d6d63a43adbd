/*
 * Connects the main form's trace collections to the spectrometer devices and to the setup window.
 * When the device list changes, OnDeviceListChanged moves itself onto the UI thread and subscribes
 * to the acquisition and setup events of each spectrum device. It then binds empty traces in the
 * spectrum, interferogram, raw and oscilloscope collections to device channels. The field m_traces
 * holds the collection of the current view: SetCurrentTraceCollection picks it from the settings,
 * and ConfigureDisplayForView hands it to the plot, the controller and the label panel. Changes
 * made in the setup window are compared with the previous settings to decide which of these steps
 * and redraws to run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleLin.Analysis;
using FTSUserInterface.MainWindow;
using FTSUserInterface.Printing;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Analysis;
using FTSUserInterface.MainWindow.Views;
using RalleLin.Plugins;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Data;
using RalleLin.Threading;
using RalleLin.Settings;
using FTSGUIController;

namespace FTSGUI
{
    internal partial class Form1 : PrintableForm, FTSGUIMainUserInterface, ITraceFileIOInterface, IUserInterface
    {
        #region TraceController
        /// <summary>
        /// Asks for confirmation before ClearAllTraces runs, with a warning text that names the
        /// trace kind of the current display view.
        /// </summary>
        private void traceCtrl_ClearAllTracesWithUserConfirmation(object sender, TraceBooleanEventArgs args)
        {
            // Stays empty for any display view not matched below, so the dialog then shows no
            // question text.
            string questionString = "";

            if (GlobalData.UserSettings().DisplayView == DisplayView.Spectrum)
            {
                questionString = "This will clear the contents of all spectrum traces";
            }
            else if (GlobalData.UserSettings().DisplayView == DisplayView.Interferogram)
            {
                questionString = "This will clear the contents of all interferogram traces";
            }
            else if (GlobalData.UserSettings().DisplayView == DisplayView.RawInterferogram)
            {
                questionString = "This will clear the contents of all raw interferogram traces";
            }
            else if (GlobalData.UserSettings().DisplayView == DisplayView.RawSpectrum)
            {
                questionString = "This will clear the contents of all raw spectrum traces";
            }
            else if (GlobalData.UserSettings().DisplayView == DisplayView.OscilloscopeSampling)
            {
                questionString = "This will clear the contents of all oscilloscope traces";
            }

            FTSMessageBox dlg = new FTSMessageBox(questionString, "Warning");

            // The using block disposes the dialog whether or not the user confirms.
            using (FTSMessageBox messageBox = dlg)
            {
                messageBox.AcceptButtonText = "Clear All";
                messageBox.CancelButtonText = "Cancel";
                // Traces are cleared only when the dialog returns OK; Cancel or closing the dialog
                // leaves all traces unchanged.
                if (DialogResult.OK == messageBox.ShowDialog(this))
                {
                    ClearAllTraces();
                }
            }
        }

        /// <summary>
        /// Reapplies display settings to the trace whose update mode changed, then redraws the
        /// graph.
        /// </summary>
        private void traceCtrl_OnChangeUpdateMode(object sender, TraceChangeEventArgs args)
        {
            if (GlobalData.UserSettings().IsShowingInterferogram)
            {
                // The interferogram, raw and oscilloscope views get DisplaySettings built from a
                // null first argument, the y-axis scaling and the spectrum power mode; these four
                // branches are identical.
                m_traces.Update(args.TraceIndex, new RalleLin.DisplaySettings(null, GlobalData.UserSettings().yAxisScaling,
                    GlobalData.UserSettings().SpectrumDisplay.YAxisPowerMode));
            }
            else if (GlobalData.UserSettings().IsShowingRawInterferogram)
            {
                m_traces.Update(args.TraceIndex, new RalleLin.DisplaySettings(null, GlobalData.UserSettings().yAxisScaling,
                    GlobalData.UserSettings().SpectrumDisplay.YAxisPowerMode));
            }
            else if (GlobalData.UserSettings().IsShowingOscilloscopeSampling)
            {
                m_traces.Update(args.TraceIndex, new RalleLin.DisplaySettings(null, GlobalData.UserSettings().yAxisScaling,
                    GlobalData.UserSettings().SpectrumDisplay.YAxisPowerMode));
            }
            else if (GlobalData.UserSettings().IsShowingRawSpectrum)
            {
                m_traces.Update(args.TraceIndex, new RalleLin.DisplaySettings(null, GlobalData.UserSettings().yAxisScaling,
                    GlobalData.UserSettings().SpectrumDisplay.YAxisPowerMode));
            }
            else
            {
                // Only the spectrum view, reached when none of the four flags above is set,
                // updates the trace with the units currently displayed.
                m_traces.Update(args.TraceIndex, GlobalData.UserSettings().DisplayedUnits());
            }
            UpdateGraph(false, false);
        }
        #endregion

        #region Trace

        /// <summary>
        /// Reacts to a renamed or reconfigured trace by redrawing the graph when needed and
        /// refreshing that trace's label tooltip.
        /// </summary>
        private void traceCtrl_OnPropertyChange(object sender, TraceChangeEventArgs args)
        {
            // Any property name containing "Unit" triggers a redraw and returns early, so the
            // tooltip refresh below is skipped in that case.
            if (args.ChangedProperty.Contains("Unit"))
            {
                UpdateGraph(false, false);
                return;
            }
            // A name or comment change is only visible on the graph when the legend shows that
            // text, so other legend options need no redraw here.
            var option = GlobalData.UserSettings().Graph.LegendOption;
            if(option == LegendShowOption.Comment || option == LegendShowOption.Name )
            {
                if(m_traces[args.TraceIndex].Show) // check if trace is shown, then the graph has to be updated when the name has changed
                {
                    UpdateGraph(false, false);
                }
            }
            // The trace index is used directly as an index into the label list, so labels and
            // traces are expected to be in the same order and count.
            traceLabelPanel.GetTraceLabels()[(int)(args.TraceIndex)].Controller.UpdateTooltip();
            // GC.KeepAlive(this) keeps the form reachable up to this point of the method; the same
            // call ends most methods in this file.
            GC.KeepAlive(this);
        }
        #endregion

        #region DeviceSetup

        /// <summary>
        /// Refreshes the acquisition controls, device lists, status bar and settings bar, then
        /// rebuilds the trace label panel for the configured number of traces.
        /// </summary>
        private void UpdateUIOnDeviceChange()
        {
            m_controller.UpdateAcquisitionControls();
            m_controller.UpdateSingleValueDeviceList();
            statusBar.Update(false);
            settingsBar.Update();
            WarnUserOfDeviceCalibrationRange();
            traceLabelPanel.SetupTraceLabelPanel((uint)GlobalData.UserSettings().trace.Number);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Handles a device-list change: subscribes the form to each spectrum device's events and
        /// binds empty traces to that device's channels.
        /// </summary>
        private void OnDeviceListChanged(object sender, EventArgs e)
        {
            if (!ThreadUtils.IsUiThread)
            {
                //We are in a separate thread, so we need BeginInvoke to use UI methods                
                try
                {
                    // The handler re-posts itself to the UI thread with the same sender and
                    // arguments; if posting fails, for example because the form's handle no longer
                    // exists, the change is dropped.
                    BeginInvoke(new EventHandler(OnDeviceListChanged), sender, e);
                }
                catch (Exception)
                {
                    return;
                }
                return;
            }

            // When the program shuts down the device manager will calls this event method
            // to notify that it is removing all devices before program ends. Once that's
            // done in the device manager the form is already closed and disposed. Thus the
            // ObjectDisposedException will be thrown when trying to access those UI parts again.
            ProgramShutdownEventArgs se = e as ProgramShutdownEventArgs;
            // Only shutdown notifications with IsShutDown set stop here; any other EventArgs
            // continues into the device setup.
            if ((se != null) && (se.IsShutDown == true))
            {
                GC.KeepAlive(this);
                return;
            }
            IDeviceManagerWithPlugins manager = GlobalData.DeviceManager();
            // The OSA devices are registered with OSAController before the spectrum devices are
            // processed.
            OSAController.RegisterOSADevices(GlobalData.DeviceManager().ListAll<OSA>());
            // Each spectrum device gets its spectrum traces set up first, then either
            // interferogram handling or spectrum acquisition handling, depending on the interfaces
            // it implements.
            ISpectrumDevice[] devices = manager.ListAll<ISpectrumDevice>();
            for (int i = 0; i < devices.Length; ++i)
            {
                ISpectrumDevice device = devices[i];
                SetupSpectrumTraces(device);
                IInterferogramAcquisitionDevice interferogramDevice = device as IInterferogramAcquisitionDevice;
                if (null != interferogramDevice) //if the device can measure interferogram
                {
                    // Handlers are added with += on every device-list change. Each is removed first,
                    // so a device that stays listed keeps one subscription per handler.
                    interferogramDevice.OnSingleAcquisitionStarted -= OnSingleAcquisitionStarting;
                    interferogramDevice.OnContinuousAcquisitionStarted -= OnContinuousAcquisitionStarting;
                    interferogramDevice.OnAcquisitionStopped -= OnAcquisitionStopped;
                    interferogramDevice.OnSingleAcquisitionStarted += OnSingleAcquisitionStarting;
                    interferogramDevice.OnContinuousAcquisitionStarted += OnContinuousAcquisitionStarting;
                    interferogramDevice.OnAcquisitionStopped += OnAcquisitionStopped;

                    // The interferogram, raw and oscilloscope traces are only bound while the
                    // manager lists at least one device.
                    if (manager.ListAll<IDevice>().Length > 0)
                    {
                        SetupInterferogramTraces(interferogramDevice);
                        SetupRawViewsTraces(interferogramDevice);
                        // Oscilloscope traces are set up only for devices that also implement
                        // IOscilloscopeSamplingAcquisitionDevice.
                        if (null != device as IOscilloscopeSamplingAcquisitionDevice)
                        {
                            SetupOscilloscopeTraces(interferogramDevice);
                        }
                    }
                }
                else
                {
                    ISpectrumAcquisitionDevice spectrumDevice = device as ISpectrumAcquisitionDevice;
                    // A device that is neither interferogram- nor spectrum-acquiring shows an
                    // error and returns at once, so devices later in the list are not processed in
                    // this call.
                    if (null == spectrumDevice)
                    {
                        MessageBox.Show("Currently active device is not an ISpectrumAcquisitionDevice, cannot acquire data from it.", "Error in Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        GC.KeepAlive(this);
                        return;
                    }

                    spectrumDevice.OnSingleAcquisitionStarted -= OnSingleAcquisitionStarting;
                    spectrumDevice.OnContinuousAcquisitionStarted -= OnContinuousAcquisitionStarting;
                    spectrumDevice.OnAcquisitionStopped -= OnAcquisitionStopped;
                    spectrumDevice.OnSingleAcquisitionStarted += OnSingleAcquisitionStarting;
                    spectrumDevice.OnContinuousAcquisitionStarted += OnContinuousAcquisitionStarting;
                    spectrumDevice.OnAcquisitionStopped += OnAcquisitionStopped;


                    // CCS devices also report pixel events, subscribed with the same
                    // remove-then-add pattern.
                    CCS ccsDevice = device as CCS;
                    if (ccsDevice != null)
                    {
                        ccsDevice.OnCCSPixel -= OnCCSPixel;
                        ccsDevice.OnCCSPixel += OnCCSPixel;
                    }
                }

                // The setup progress events are hooked for every spectrum device, whatever
                // acquisition interface it has.
                device.OnSetupStart -= OnDeviceSetupStart;
                device.OnSetupProgress -= OnDeviceSetupProgress;
                device.OnSetupDone -= OnDeviceSetupDone;
                device.OnSetupStart += OnDeviceSetupStart;
                device.OnSetupProgress += OnDeviceSetupProgress;
                device.OnSetupDone += OnDeviceSetupDone;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Inits all devices using a ApplicationStartup object.
        /// Return from this method indicates only that the async operation
        /// to establish the connection to device(s) has begun, but NOT
        /// that it is completed
        /// </summary>
        public void InitializeDevicesWithCallbackHelper()
        {
            // Starts the device connection through a fresh ApplicationStartup;
            // OnInitializeDevicesDone is the callback for completion.
            new ApplicationStartup().InitializeDevices(GlobalData.DeviceManager(), GlobalData.UserSettings().Plugins, false, OnInitializeDevicesDone);

            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// True when the index lies inside the current collection: with 4 traces, indices 0 to 3
        /// pass and 4 fails.
        /// </summary>
        private bool IsValidTraceIndex(uint numberOfSender)
        {
            bool b = numberOfSender < m_traces.Number;
            GC.KeepAlive(this);
            return b;
        }

        /// <summary>
        /// Binds the first traces of the current view to the active spectrum device, so new data
        /// from that device is written into them.
        /// </summary>
        private void InitializeTraces()
        {
            //into m_spectrumTraces we want trace update from spectrometer!
            IDeviceManagerWithPlugins manager = GlobalData.DeviceManager();

            OSAController.RegisterOSADevices(GlobalData.DeviceManager().ListAll<OSA>());
            DisplayView displayView = this.Display.CurrentDisplayView;

            ISpectrumDevice spectrumDevice = manager.GetActive<ISpectrumDevice>();
            IInterferogramAcquisitionDevice interferogramDevice = spectrumDevice as IInterferogramAcquisitionDevice;
            // Any view other than Spectrum, when the active device can acquire interferograms,
            // gets interferogram and raw trace setup; every other case binds spectrum trace 0.
            if (displayView != DisplayView.Spectrum && null != interferogramDevice)//we want interferogram.
            {
                if (manager.ListAll<IDevice>().Length > 0)
                {
                    SetupInterferogramTraces(interferogramDevice);
                    SetupRawViewsTraces(interferogramDevice);
                }
            }
            else
            {
                // A single-channel device binds trace 0 to its channel 0 with an empty wavelength
                // range.
                ISingleChannelSpectrumDevice singleSpectrum = spectrumDevice as ISingleChannelSpectrumDevice;
                if (null != singleSpectrum)
                {
                    ITrace trace = m_spectrumTraces.GetTrace(0);
                    trace.UpdateSource = new Source(singleSpectrum.GetSerial(), 0, singleSpectrum.GetChannelIdentifier(0), string.Empty);
                    trace.SetToWriteFromUpdateSource();
                }
                // If the device implements both single- and multiple-channel interfaces, this
                // multiple-channel binding runs second and replaces the one above.
                IMultipleChannelSpectrumDevice multiSpectrum = spectrumDevice as IMultipleChannelSpectrumDevice;
                if (null != multiSpectrum)
                {
                    // The device chooses the default write channel for the current view; that
                    // channel's wavelength range is read only when the index lies within
                    // OSAChannels, and stays empty otherwise.
                    int channel = multiSpectrum.GetDefaultWriteChannel(displayView);
                    ITrace trace = m_spectrumTraces.GetTrace(0);

                    string wavelengthRange = string.Empty;
                    if (channel < multiSpectrum.OSAChannels.Length)
                    {
                        wavelengthRange = multiSpectrum.OSAChannels[channel].GetWavelengthRange();
                    }

                    // The channel index is narrowed to ushort for Source, so a value outside 0 to
                    // 65535 would wrap.
                    ushort channelIndex = (ushort) channel;
                    trace.UpdateSource = new Source(multiSpectrum.GetSerial(),
                                                    channelIndex,
                                                    multiSpectrum.GetChannelIdentifier(channelIndex),
                                                    wavelengthRange);

                    trace.SetToWriteFromUpdateSource();
                    trace.Show = true;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Makes sure the spectrum collection has a trace per device channel, activates a
        /// multiple-channel device and binds spectrum trace 0 to its default write channel.
        /// </summary>
        private void SetupSpectrumTraces(ISpectrumDevice dev)
        {
            if (dev == null)
            {
                GC.KeepAlive(this);
                return; 
            }

            // Each loop pass sets NumberOfTraces to the configured count plus one; the loop ends
            // once the spectrum collection holds at least as many traces as the device has
            // channels, e.g. a 4-channel device with 2 traces takes two passes.
            uint numberOfTracesInCurrentFormOrWindow = m_spectrumTraces.Number;
            if (dev.NumberOfChannels > numberOfTracesInCurrentFormOrWindow)
            {
                while (dev.NumberOfChannels > m_spectrumTraces.Number)
                {
                    NumberOfTraces = GlobalData.UserSettings().trace.Number+1;
                }
            }
            // Single-channel devices stop after the trace count check and are not made the active
            // instrument here.
            var multiSpectrum = dev as IMultipleChannelSpectrumDevice;
            if (multiSpectrum == null)
            {
                GC.KeepAlive(this);
                return;
            }

            try
            {
                // SetActiveInstrument throws ArgumentException when the device cannot be found;
                // the user is told to check the device and link, and the method returns without
                // binding a trace.
                GlobalData.DeviceManager().SetActiveInstrument(multiSpectrum);
            }
            catch (ArgumentException)
            {
                string messageString = String.Format("The device {0:S}({1:S}) cannot be found by the system. Please check the spectrometer and the USB-link and try again.", multiSpectrum.GetDeviceModel(), multiSpectrum.GetSerial());

                MessageBox.Show(this, messageString, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            int channel = multiSpectrum.GetDefaultWriteChannel(Display.CurrentDisplayView);
            ITrace trace = m_spectrumTraces.GetTrace(0);
            // Trace 0 is only rebound when its update option is exactly "Write", or when it is
            // empty and its option contains "Stitched"; any other configuration is left as the
            // user set it.
            if (!(trace.GetUpdateOptionString().Equals("Write") || (trace.data.IsEmpty() && trace.GetUpdateOptionString().Contains("Stitched"))))
            {
                GC.KeepAlive(this);
                return;
            }
            string wavelengthRange = string.Empty;
            if (multiSpectrum.OSAChannels.Length > channel)
            {
                wavelengthRange = multiSpectrum.OSAChannels[channel].GetWavelengthRange();
            }
            ushort channelIndex = (ushort) channel;
            trace.UpdateSource = new Source(multiSpectrum.GetSerial(),
                                          channelIndex,
                                          multiSpectrum.GetChannelIdentifier(channelIndex),
                                          wavelengthRange);

            // SetToWriteFromUpdateSource makes the trace write data coming from the Source just
            // assigned, and Show makes it visible.
            trace.SetToWriteFromUpdateSource();
            trace.Show = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Binds the interferogram traces to the device's non-reference channels, but only while
        /// every trace in that collection is still empty, so existing data is not redirected.
        /// </summary>
        private void SetupInterferogramTraces(IInterferogramAcquisitionDevice dev)
        {
            foreach (Trace trace in m_interferogramTraces.AllTraces())
            {
                if (!trace.Empty )
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            if (dev != null)
            {
                int numberOfUsedTraces = 0;
                uint numberOfTracesInCurrentFormOrWindow = m_interferogramTraces.Number;
                // The trace count grows with the same loop pattern as in SetupSpectrumTraces, here
                // compared against the interferogram collection.
                if (dev.NumberOfChannels > numberOfTracesInCurrentFormOrWindow)
                {
                    while (dev.NumberOfChannels > m_interferogramTraces.Number)
                    {
                        NumberOfTraces = GlobalData.UserSettings().trace.Number+1;
                    }
                }

                var multiInterferogram = dev as IMultipleChannelInterferogramAcquiringDevice;
                if (multiInterferogram == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // Reference channels are skipped and the other channels fill traces from index 0
                // in order: channels [reference, A, B] give trace 0 = A and trace 1 = B.
                IInterferogramAcquisitionChannel[] channels = multiInterferogram.InterferogramAcquisitionChannels;
                for (int i = 0; i < channels.Length; ++i)
                {
                    IInterferogramAcquisitionChannel channel = channels[i];
                    ITrace trace = m_interferogramTraces.GetTrace(numberOfUsedTraces);
                    if (!channel.IsReferenceChannel())
                    {
                        trace.UpdateSource = new Source(dev.GetSerial(),
                                                        channel.ChannelIndex,
                                                        dev.GetChannelIdentifier(channel.ChannelIndex),
                                                        channel.GetWavelengthRange());
                        trace.SetToWriteFromUpdateSource();
                        trace.Show = true;
                        numberOfUsedTraces++;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Binds raw interferogram and raw spectrum traces to every channel of the device,
        /// reference channels included, when both raw collections are still entirely empty.
        /// </summary>
        private void SetupRawViewsTraces(IInterferogramAcquisitionDevice dev)
        {

            foreach (Trace trace in m_rawInterferogramTraces.AllTraces())
            {
                if (!trace.Empty ) 
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            foreach (Trace rawSpectrumTrace in m_rawSpectrumTraces.AllTraces())
            {
                if (!rawSpectrumTrace.Empty )
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            // Unlike the other setup methods, dev is used without a null check, and the trace
            // count is compared only against the raw spectrum collection.
            int numberOfUsedTraces = 0;
            uint numberOfTracesInCurrentFormOrWindow = m_rawSpectrumTraces.Number;
            if (dev.NumberOfChannels > numberOfTracesInCurrentFormOrWindow)
            {
                while (dev.NumberOfChannels > m_rawSpectrumTraces.Number)
                {
                    NumberOfTraces = GlobalData.UserSettings().trace.Number+1;
                }
            }

            var multiInterferogram = dev as IMultipleChannelInterferogramAcquiringDevice;
            if (multiInterferogram == null)
            {
                GC.KeepAlive(this);
                return;
            }
            IInterferogramAcquisitionChannel[] channels = multiInterferogram.InterferogramAcquisitionChannels;
            // Both raw collections use the same index for each channel, so a 3-channel device
            // fills traces 0 to 2 in both, with identical sources.
            for (var i = 0; i < channels.Length; ++i)
            {
                var channel = channels[i];
                ITrace interferogramDataTrace = m_rawInterferogramTraces.GetTrace(numberOfUsedTraces);
                interferogramDataTrace.UpdateSource = new Source(dev.GetSerial(),
                                                                channel.ChannelIndex,
                                                                dev.GetChannelIdentifier(channel.ChannelIndex),
                                                                channel.GetWavelengthRange());
                interferogramDataTrace.SetToWriteFromUpdateSource();
                interferogramDataTrace.Show = true;

                ITrace spectrumDataTrace = m_rawSpectrumTraces.GetTrace(numberOfUsedTraces);
                spectrumDataTrace.UpdateSource = new Source(dev.GetSerial(),
                                                                channel.ChannelIndex,
                                                                dev.GetChannelIdentifier(channel.ChannelIndex),
                                                                channel.GetWavelengthRange());
                spectrumDataTrace.SetToWriteFromUpdateSource();
                spectrumDataTrace.Show = true;
                
                numberOfUsedTraces++;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Binds oscilloscope trace 0 to the first reference channel of the device when all
        /// oscilloscope traces are still empty.
        /// </summary>
        private void SetupOscilloscopeTraces(IInterferogramAcquisitionDevice dev)
        {
            foreach (Trace trace in m_oscilloscopeSamplingTraces.AllTraces())
            {
                if (!trace.Empty )
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            // Only trace 0 is used; other oscilloscope traces are never bound here.
            var interferogramDataTrace = m_oscilloscopeSamplingTraces.GetTrace(0);
            var multiInterferogram = dev as IMultipleChannelInterferogramAcquiringDevice;
            if (multiInterferogram == null)
            {
                GC.KeepAlive(this);
                return;
            }
            IInterferogramAcquisitionChannel[] channels = multiInterferogram.InterferogramAcquisitionChannels;
            for (var i = 0; i < channels.Length; ++i)
            {
                var channel = channels[i];
                // The first reference channel found wins and the method returns; with no reference
                // channel, trace 0 keeps its previous source.
                if (channel.IsReferenceChannel()){
                    interferogramDataTrace.UpdateSource = new Source(dev.GetSerial(),
                                                                    channel.ChannelIndex,
                                                                    dev.GetChannelIdentifier(channel.ChannelIndex),
                                                                    channel.GetWavelengthRange());
                    interferogramDataTrace.SetToWriteFromUpdateSource();
                    interferogramDataTrace.Show = true;
                    GC.KeepAlive(this);
                    return;
                    //only choose reference trace
                }
            }
        }

        /// <summary>
        /// Applies a setup-window change by comparing the previous settings with the current global
        /// settings and running only the updates each difference needs.
        /// </summary>
        private void setupWindow_OnChangeSettings(SoftwareSettings oldSettings)
        {
            SoftwareSettings settings;
            bool callUpdateGraph = false;
            settings = GlobalData.UserSettings();
            // The dark-room toolbar button is checked from the previous settings' colors: black
            // background with white grid.
            if (oldSettings.Graph.BackgroundColor == Color.Black && oldSettings.Graph.GridColor == Color.White)
            {
                m_mainMenu.m_view.tsbDarkRoomMode.Checked = true;
            }
            else
            {
                m_mainMenu.m_view.tsbDarkRoomMode.Checked = false;
            }
            // When the trace count changed, the stored count is set back to the old value before
            // NumberOfTraces receives the new one, so the settings hold the old count while that
            // assignment runs.
            if(oldSettings.trace.Number != settings.trace.Number )
            {
                uint newSize = (uint)(settings.trace.Number);
                uint oldSize = (uint)(oldSettings.trace.Number);
                settings.trace.Number = (int)(oldSize);
                NumberOfTraces = (int)newSize;
                callUpdateGraph = true;
            }

            {
                // A toggled percent scaling is passed to the interferogram collection; the
                // controller is notified and the graph fully redrawn only while the interferogram
                // view is showing.
                bool newScaling = settings.InterferogramDisplay.scaleInterferogramToPercent;
                if (oldSettings.InterferogramDisplay.scaleInterferogramToPercent != newScaling)
                {
                    ((InterferogramTraceCollection)m_dataCollection.GetTracesInView(DisplayView.Interferogram)).EnableScalingOfInterferograms(settings.InterferogramDisplay.scaleInterferogramToPercent);
                    if (settings.IsShowingInterferogram)
                    {
                        m_controller.OnTraceCollectionChanged();
                        UpdateGraph(true, true);
                        callUpdateGraph = true;
                    }
                }
            }

            // A changed display view reconfigures the plot, which redraws it itself.
            if (oldSettings.DisplayView != settings.DisplayView)
            {
                ConfigureDisplayForView(settings.DisplayView);
                callUpdateGraph = true;
            }

            // A legend change redraws only when no earlier branch set callUpdateGraph, so the same
            // change does not redraw twice.
            if (oldSettings.Graph.LegendOption != settings.Graph.LegendOption)
            {
                if (!callUpdateGraph)
                {
                    UpdateGraph(false, false);
                }
            }

            // The steps from here run on every settings change: y-axis units, the controller
            // notice with a flag for a changed x-axis unit, the settings bar and the
            // modified-settings notice.
            var unitController = new MainGraph_UnitController(m_traces, GlobalData.UserSettings());
            unitController.UpdateYAxisUnits();
            m_controller.OnUserSettingsChange(oldSettings.xAxisUnit != settings.xAxisUnit);
            settingsBar.Update();
            m_controller.OnModifiedUserSettings();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the trace labels and the auto-save handling after the advanced/basic switch in
        /// the setup window.
        /// </summary>
        private void setupWindow_OnAdvBasicButtonClick(object sender, EventArgs e)
        {
            if (traceLabelPanel != null)
            {
                traceLabelPanel.SetupTraceLabelPanel((uint)GlobalData.UserSettings().trace.Number);
            }
            // Check whether to save auto the data related to displayed traces
            UpdateAutoSaveController(GlobalData.UserSettings().UserExperienceLevel);
            // The window title is set only at the Basic level; switching back does not reset it
            // here.
            if (GlobalData.UserSettings().UserExperienceLevel == UserExperienceLevel.Basic)
                this.Text = "DortaLia";
        }

        /// <summary>
        /// Change all anaylsis elements to use a different display view (i.e., change dataview parameter in all analyses)
        /// </summary>
        /// <param name="newDisplayView">New display view to use.</param>
        private void SwitchDisplayViewOnAllAnalysis(DisplayView newDisplayView)
        {
            // Maps the view to the numeric DataView value: Spectrum and any unlisted view give 0,
            // Interferogram 1, RawInterferogram 2, RawSpectrum 3 and OscilloscopeSampling 4.
            double value = 0;

            if (newDisplayView == DisplayView.Interferogram)
            {
                value = 1;
            }
            else if (newDisplayView == DisplayView.RawInterferogram)
            {
                value = 2;
            }
            else if (newDisplayView == DisplayView.RawSpectrum)
            {
                value = 3;
            }
            else if (newDisplayView == DisplayView.OscilloscopeSampling)
            {
                value = 4;
            }

            // The value has a null unit and is shared by all analyses updated below.
            var displayView = new PhysicalValue(value, null);

            foreach (IAnalysisController item in m_analysis)
            {
                // Only analyses that list the DataView parameter are changed, and each is then
                // recomputed asynchronously.
                if (item.Options.ListAllParameters().Contains(FTSAnalysisOptions.DataView))
                {
                    item.Options.UpdateParameter(FTSAnalysisOptions.DataView, displayView, false);
                    item.UpdateAsynchronously();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Function that sets up the units to the data display component.
        /// </summary>
        /// <param name="settings"> New user settings used. </param>
        private void UpdateUnitsOfDataDisplay(SoftwareSettings settings)
        {
            display.XAxisUnit = settings.xAxisUnit;
            // The left y axis takes the primary unit and the right y axis the secondary unit.
            display.set_YAxisUnit(PlotAxis.Left, settings.PrimaryYAxisUnit);
            display.set_YAxisUnit(PlotAxis.Right, settings.SecondaryYAxisUnit);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shows the given view: the settings, the plot, the trace labels and the controllers
        /// switch to the traces and units of that view.
        /// </summary>
        private void ConfigureDisplayForView(DisplayView view)
        {
            // The view is stored in the global settings first, because SetCurrentTraceCollection
            // reads those settings to choose m_traces before the display and controller receive
            // it.
            SoftwareSettings settings = GlobalData.UserSettings();
            settings.DisplayView = view;
            SetCurrentTraceCollection(settings);
            display.Traces = m_traces;
            UpdateUnitsOfDataDisplay(settings);
            m_controller.RegisterTraces(m_traces);
            traceLabelPanel.SetDisplayView(view);
            UpdateGraph(true, true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Points m_traces at the collection of the view the settings show; the checks run in order
        /// and the spectrum collection is the fallback when none of the flags is set.
        /// </summary>
        private void SetCurrentTraceCollection(SoftwareSettings settings)
        {
            if (settings.IsShowingInterferogram)
            {
                    m_traces = m_interferogramTraces;
            }
            else if (settings.IsShowingRawInterferogram)
            {
                m_traces = m_rawInterferogramTraces;
            }
            else if (settings.IsShowingOscilloscopeSampling)
            {
                m_traces = m_oscilloscopeSamplingTraces;
            }
            else if (settings.IsShowingRawSpectrum)
            {
                m_traces = m_rawSpectrumTraces;
            }
            else
            {
                m_traces = m_spectrumTraces;
            }
        }

        /// <summary>
        /// Builds the movable-marker panel inside a new analysis control, registers its cursors
        /// with the controller and shows it in the analysis area.
        /// </summary>
        private IMovableMarkerView CreateCursorPanel()
        {
            AnalysisControl analysis = new AnalysisControl();
            // Quitting the analysis control goes to CloseCursorPanelFromView, while closing the
            // view itself goes to CloseCursorPanel.
            analysis.OnQuit += new EventHandler(CloseCursorPanelFromView);

            MovableMarkerView view = new MovableMarkerView(Display, analysis, GlobalData.UserSettings(), display.ShowSecondaryY);

            view.OnCloseView += CloseCursorPanel;
            view.Controller.Window = analysis;
            // The cursors are registered before the view becomes the control's contents and the
            // control is placed and shown.
            m_controller.RegisterCursors(view);
            analysis.AnalysisDisplayContents = view;
            analysis.AnalysisArea = graphAndAnalysisAreaContainer.AnalysisArea;
            analysis.Show();
            GC.KeepAlive(this);
            return view;
        }

        /// <summary>
        /// Removes the marker panel's window from the analysis area, unsubscribes from its close
        /// event and clears the field.
        /// </summary>
        private void CloseCursorPanel(object sender, EventArgs e)
        {
            // With no panel open the method does nothing, so a second call after the field has
            // been cleared has no effect.
            IMovableMarkerView panel = movableMarkerPanel;
            if (null != panel)
            {
                graphAndAnalysisAreaContainer.AnalysisArea.Remove(panel.Controller.Window);
                movableMarkerPanel.OnCloseView -= CloseCursorPanel;
                movableMarkerPanel = null;
            }
        }
    }
}
