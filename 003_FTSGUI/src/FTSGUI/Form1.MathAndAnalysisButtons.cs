/*
 * Toolbar and trace-list handlers on the main form that start math, analysis, alignment and
 * long-term measurement tools on the form's trace collections. Most handlers follow one pattern:
 * build a controller or window, register m_traces or m_dataCollection with the current
 * DisplayView, the user settings and the form itself as GUI, then show it modally or as an owned
 * modeless window. The trace-math dialog is kept as a single instance in m_traceMathDialog, which
 * is cleared again by its closing handler. Undo and redo keep the two toolbar buttons in step with
 * what m_traces reports. Adding, removing and resetting traces change the user-settings trace
 * count and the five per-view trace collections together.
 */
using System;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;
using RalleLin.Analysis;
using RalleLin.LongTermTracking;
using System.Timers;
using System.Diagnostics;
using DataPlot;
using System.Collections.Generic; // for Dictionary
using System.IO.Ports;
using FTSUserInterface;
using FTSUserInterface.MainWindow;
using FTSGUIController;
using FTSGUIController.AutoSave;
using FTSUserInterface.Printing;
using FTSGUIController.LongTermTracking;
using FTSUserInterface.Dialogs;
using FTSGUIController.Spectroscopy;

namespace FTSGUI
{
    internal partial class Form1 : FTSUserInterface.Printing.PrintableForm, FTSGUIMainUserInterface, ITraceFileIOInterface, IUserInterface
    {
        /// <summary>
        /// Builds the long-term test setup dialog, with a time-series controller and an auto-save
        /// controller in one window; only when the user confirms is the configuration written, the
        /// test started and the auto-save settings applied.
        /// </summary>
        private void tsbTimeSeries_Click(object sender, EventArgs e)
        {
            TimeSeriesSetupWindow setupWindow = null;

            // Analysis settings are stored before the analysis manager for the time series is
            // fetched.
            StoreAnalysisSettings();

            var analysesManager = GetAnalysisManagerForTimeSeries();
            var controller = new TimeSeriesSetupController(analysesManager, GlobalData.DeviceManager(),
                GlobalData.UserSettings(), m_controller.FixedMarkers,
                new TimeSeriesSetupController_ParameterSelection(
                    new LongTermParameterSetupPanel(m_traces)));

            LongTermTest longTermTest = new LongTermTest();

            controller.RegisterLongTermTest(longTermTest);

            // The controller is seeded from LongTermSetup.xml, and the same file receives the
            // edited configuration after OK, so the last accepted setup is shown on the next run.
            controller.LoadConfigurationFromFile("LongTermSetup.xml");
            controller.RegisterDisplay(Display);

            // The auto-save controller gets all five trace collections (interferogram, spectrum,
            // raw interferogram, raw spectrum, oscilloscope sampling) together with the shared
            // settings and device manager.
            var autoSaveController = new AutoSaveConfigurationController(AutoSave, GlobalData.UserSettings(),
                GlobalData.DeviceManager(), m_interferogramTraces, m_spectrumTraces,
                m_rawInterferogramTraces, m_rawSpectrumTraces, m_oscilloscopeSamplingTraces);

            var timeSeriesSetupWindow = new TimeSeriesSetupWindow();
            try
            {
                setupWindow = timeSeriesSetupWindow;
                setupWindow.AddController(controller);
                setupWindow.AddController(autoSaveController);

                setupWindow.AddAutoSaveTab(GlobalData.ApplicationHistory());

                // On Cancel nothing is saved and the LongTermTest registered above is never
                // started.
                if (setupWindow.ShowDialog() == DialogResult.OK)
                {
                    controller.WriteConfigurationToFile("LongTermSetup.xml");
                    StartLongTermTest(longTermTest);
                    autoSaveController.ApplyUserSettings();
                    statusBar.Update(false);
                }
            }
            finally
            {
                // The window is disposed in finally, so it is released after OK, after Cancel and
                // when a step inside the try throws.
                setupWindow.Dispose();
            }
        }

        /// <summary>
        /// Handles requests raised by analysis controllers; only the "UpdateGui" action is served,
        /// by refreshing the acquisition controls, and any other action is written to the trace log
        /// as an error.
        /// </summary>
        private void DoRequestFromAnalysisController(object sender, AnalysisEventArgs e)
        {
            // The argument is cast with "as", so the handler expects an
            // AnalysisNeedsForm1EventArgs instance.
            String action = (e as AnalysisNeedsForm1EventArgs).NeededAction;

            if (action == "UpdateGui")
            {
                m_controller.UpdateAcquisitionControls();
            }
            else
            {
                String message;
                String controllerString = "";

                message = String.Format("The controller {0} requested an action which was not found: {1}.", controllerString, action);

                TraceLogGUI.AddTrace(TraceLogLevel.Error, message);
            }
        }

        //calculates index of first empty trace - returns -1 if operation failed
        private int GetAvailableOutputTrace()
        {
            // Scans the traces from index 0 and returns the first empty one; for example, with
            // traces 0 and 1 holding data and trace 2 empty, the result is 2 and no dialog
            // appears.
            if (0 < m_traces.Number)
            {
                uint emptyTraceIdx = 0;
                do
                {
                    if (m_traces[emptyTraceIdx].Empty)
                    {
                        return (int)emptyTraceIdx;
                    }
                    else
                    {
                        emptyTraceIdx++;
                    }
                }
                while (emptyTraceIdx < m_traces.Number);
            }

            // Reached only when no trace is empty: the trace labels are built for the current
            // display view and the user picks the target trace.
            String[] traceStringArray = new String[m_traces.Number];

            for(uint i = 0; i < m_traces.Number; ++i)
            {
                string tempString = "Trace " + RalleLin.Data.Trace.GetLetterStringFromIndex (i, GlobalData.UserSettings().DisplayView);
                traceStringArray[i] = tempString;
            }

            //query the user, if all traces have data in them
            QuerySelectionDialog selectDialog = new QuerySelectionDialog();
            selectDialog.Query = "Select which trace should store the result";
            // View 1 selects the list-of-traces layout, as the trailing note says; SelectedValue 0
            // preselects the first trace.
            selectDialog.View = 1; // list of traces
            selectDialog.SelectedValue = 0;
            selectDialog.StartPosition = FormStartPosition.CenterParent;
            selectDialog.RegisterElements(traceStringArray);

            //handle the result
            if (DialogResult.OK != selectDialog.ShowDialog(this))
            {
                // Cancelling the choice gives -1, the failure value callers must check before
                // using the result as an index.
                return -1;
            }

            return (int)selectDialog.SelectedValue;
        }

        private void tsbSpectrumMath_Click(object sender, EventArgs e)
        {
            // Only one trace-math window exists at a time: a second click brings the open one to
            // the front instead of creating another.
            if (m_traceMathDialog == null)
            {
                // create a new dialog
                m_traceMathDialog = new FTSUserInterface.Dialogs.AdvancedMathWindow(this);
                // Switching to the interferogram view inside the dialog is allowed only when the
                // settings bar would enable that view.
                m_traceMathDialog.EnableDisplayViewSwitching = settingsBar.ShouldEnable_InterferogramView();

                // create the controller
                FTSUserInterface.Controllers.TraceMathController traceMathController = new FTSUserInterface.Controllers.TraceMathController(m_traceMathDialog, -1, GlobalData.DeviceManager(), GlobalData.UserSettings().DisplayView);
                // register for the ending of this dialog
                traceMathController.OnClosing += OnSpectrumMathDialogIsClosing;

                // The controller works on the whole data collection, not only on m_traces, with
                // the current display view.
                IDataCollection dataCollection = m_dataCollection;
                traceMathController.RegisterTraces(dataCollection, GlobalData.UserSettings().DisplayView);

                traceMathController.RegisterUserInterface(this);
                traceMathController.RegisterGUIInterface(this);

                //set dialog position and size from user_settings
                traceMathController.Configuration = GlobalData.UserSettings().GetDialogConfiguration(traceMathController.GetType());

                //show UI
                traceMathController.ShowDialog();
            }
            else
            {
                m_traceMathDialog.BringWindowToFront();
            }
        }

        /// <summary>
        /// Runs when the trace-math controller closes: saves its window position and size,
        /// unsubscribes itself and clears m_traceMathDialog so that the next click creates a fresh
        /// dialog.
        /// </summary>
        private void OnSpectrumMathDialogIsClosing(object sender, System.EventArgs e)
        {
            //store dialog position and size in user_settings
            FTSUserInterface.Controllers.TraceMathController traceMathController = sender as FTSUserInterface.Controllers.TraceMathController;

            // A sender of any other type is ignored, and in that case the stored dialog reference
            // stays set.
            if (traceMathController != null)
            {
                GlobalData.UserSettings().StoreDialogConfiguration(traceMathController.GetType(), traceMathController.Configuration);

                traceMathController.OnClosing -= OnSpectrumMathDialogIsClosing;

                m_traceMathDialog = null;
            }
        }

        /// <summary>
        /// Opens the cut-trace dialog; when exactly two line markers are enabled, their positions
        /// become the suggested cut range.
        /// </summary>
        private void tsbCutTrace_Click(object sender, EventArgs e)
        {
            FTSGUIController.CutTraceDialogController controller = new FTSGUIController.CutTraceDialogController(FTSGUIController.ControllerFactory.Instance());

            IMarker[] enabledMarkers = Display.LineMarkers().GetEnabledMarkers();

            if (null != enabledMarkers && 2 == enabledMarkers.Length)
            {
                // The second enabled marker is taken as the start and the first as the end;
                // XAxisRange then receives the end position first and the start position second,
                // in the current x-axis unit.
                IMarker startMarker = enabledMarkers[1];
                IMarker endMarker = enabledMarkers[0];

                XAxisRange range = new XAxisRange(endMarker.Position, startMarker.Position, GlobalData.UserSettings().xAxisUnit);
                controller.SetInitialMarkerRange(range);
            }

            controller.RegisterTraceCollection(m_traces, GlobalData.UserSettings().DisplayView);
            controller.RegisterSettings(GlobalData.UserSettings());
            controller.RegisterGUI(this);
            controller.ShowDialog(this);
        }

        /// <summary>
        /// Opens the zero-out dialog, wired the same way as the other option dialogs: trace
        /// collection with view, settings, then this form as GUI.
        /// </summary>
        private void tsbZeroOut_Click(object sender, EventArgs e)
        {
            FTSGUIController.ZeroOutDialogController zeroOutController = new FTSGUIController.ZeroOutDialogController(FTSGUIController.ControllerFactory.Instance());

            zeroOutController.RegisterTraceCollection(m_traces, GlobalData.UserSettings().DisplayView);
            zeroOutController.RegisterSettings(GlobalData.UserSettings());
            zeroOutController.RegisterGUI(this);
            zeroOutController.ShowDialog(this);
        }

        /// <summary>
        /// Opens the smoothing options dialog on the current traces and view.
        /// </summary>
        private void tsbSmooth_Click(object sender, EventArgs e)
        {
            FTSGUIController.SmoothOptionDialogController smoothController = new FTSGUIController.SmoothOptionDialogController(FTSGUIController.ControllerFactory.Instance());

            smoothController.RegisterTraceCollection(m_traces, GlobalData.UserSettings().DisplayView);
            smoothController.RegisterSettings(GlobalData.UserSettings());
            smoothController.RegisterGUI(this);
            smoothController.ShowDialog(this);
        }

        /// <summary>
        /// Opens the derivative options dialog on the current traces and view.
        /// </summary>
        private void tsbDerivative_Click(object sender, EventArgs e)
        {
            FTSGUIController.DerivativeOptionDialogController derivativeController = new FTSGUIController.DerivativeOptionDialogController(FTSGUIController.ControllerFactory.Instance());

            derivativeController.RegisterTraceCollection(m_traces, GlobalData.UserSettings().DisplayView);
            derivativeController.RegisterSettings(GlobalData.UserSettings());
            derivativeController.RegisterGUI(this);
            derivativeController.ShowDialog(this);
        }

        /// <summary>
        /// Invert goes through the shared manual trace-math runner, which receives the clicked
        /// button as sender.
        /// </summary>
        private void tsbInvert_Click(object sender, EventArgs e)
        {
            Run_ManualTraceMathManipulationController(sender);
        }

        /// <summary>
        /// Adding noise uses the same shared runner, which is passed the clicked button.
        /// </summary>
        private void tsbAddNoise_Click(object sender, EventArgs e)
        {
            Run_ManualTraceMathManipulationController(sender);
        }

        /// <summary>
        /// Opens the resample window modelessly, owned by this form and centred on it; the view
        /// model starts on the active trace index.
        /// </summary>
        private void tsbResample_Click(object sender, EventArgs e)
        {
            FTSUserInterface.Dialogs.MathOperations.ResampleTraceWindowViewModel viewModel
                = new FTSUserInterface.Dialogs.MathOperations.ResampleTraceWindowViewModel(
                    m_traces, (int)m_traces.ActiveTraceIdx, this);
            FTSUserInterface.Dialogs.MathOperations.ResampleTraceWindow resampleTraceWindow
                = new FTSUserInterface.Dialogs.MathOperations.ResampleTraceWindow(viewModel);
            WindowsFormsUtil.SetOwnerOfWindow(this, resampleTraceWindow);
            resampleTraceWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            resampleTraceWindow.Show();
        }

        /// <summary>
        /// Turns the active spectrum trace into an interferogram and shows it in the interferogram
        /// view.
        /// </summary>
        private void tsbCalculateInterferogram_Click(object sender, EventArgs e)
        {
            // The spectrum view counts as shown when none of the interferogram, raw interferogram,
            // oscilloscope sampling or raw spectrum views is shown.
            bool areTracesSpectrum = !(GlobalData.UserSettings().IsShowingInterferogram || GlobalData.UserSettings().IsShowingRawInterferogram || GlobalData.UserSettings().IsShowingOscilloscopeSampling || GlobalData.UserSettings().IsShowingRawSpectrum);

            if (areTracesSpectrum)
            {
                ITraceData traceData = m_traces.ActiveTrace().data;

                // Even in the spectrum view, the active trace data itself must be a spectrum
                // before it is cast to TraceData_Spectrum.
                if (!traceData.IsSpectrum())
                {
                    MessageBox.Show("The current trace is not a spectrum, cannot convert", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                TraceData_Interferogram traceDataForInterferogram = null;
                TraceData_Spectrum traceDataForSpectrum = (TraceData_Spectrum)traceData;

                try
                {
                    traceDataForInterferogram = new SpectrumToInterferogram().Calculate(traceDataForSpectrum);

                    // The view is switched to Interferogram before LoadTrace, so the new trace is
                    // loaded while that view is current; label panel and graph are then refreshed.
                    CurrentDisplayView = DisplayView.Interferogram;
                    LoadTrace(new RalleLin.Data.Trace(traceDataForInterferogram));
                    traceLabelPanel.UpdateDisplay();
                    UpdateGraph(true, true);
                }
                catch (Exception generalException)
                {
                    // Any exception from the conversion or loading is shown to the user instead of
                    // being passed on, and the form stays as it was before the error.
                    MessageBox.Show(String.Format("Failed to calculate interferogram: {0:S}", generalException.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show("The current trace is not a spectrum, cannot convert", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
        }

        /// <summary>
        /// Calculates the spectrum of the active interferogram trace and loads it in the spectrum
        /// view.
        /// </summary>
        private void tsbCalculateSpectrum_Click(object sender, EventArgs e)
        {
            ITraceData traceData = m_traces.ActiveTrace().data;
            // Both the interferogram view must be shown and the active trace must hold
            // interferogram data.
            if (!GlobalData.UserSettings().IsShowingInterferogram || !traceData.IsInterferogram())
            {
                MessageBox.Show("The current trace is not an interferogram, cannot convert", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                TraceData_Spectrum spectrum;
                // The conversion object is disposed as soon as the spectrum has been calculated,
                // before the result is loaded.
                using (var conversion = new InterferogramToSpectrum())
                {
                    spectrum = conversion.Calculate(traceData);
                }
                CurrentDisplayView = DisplayView.Spectrum;
                LoadTrace(new RalleLin.Data.Trace(spectrum));
                traceLabelPanel.UpdateDisplay();
                UpdateGraph(true, true);
            }
            catch (Exception generalException)
            {
                MessageBox.Show(String.Format("Failed to calculate spectrum: {0:S}", generalException.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Opens the pulsed measurement of the active instrument.
        /// </summary>
        private void tsbPulsedAcquisition_Click(object sender, EventArgs e)
        {
            // Nothing happens when the active device does not support pulsed measurement.
            var pulsedDevice = GlobalData.DeviceManager().GetActive<RalleLin.Devices.IPulsedMeasuringDevice>();
            if (null == pulsedDevice)
                return;
            // One trace per sensitivity and the result trace after them.
            NumberOfTraces = Math.Max(NumberOfTraces, pulsedDevice.SensitivityMode.ListAll().Length + 1);
            // The pulsed controller writes into the spectrum traces and is given the trace count
            // after it has been raised above.
            var controller = new FTSUserInterface.Controllers.AutomaticProcedures.PulsedMode.PulsedController(pulsedDevice, GlobalData.DeviceManager(), m_spectrumTraces, Display, NumberOfTraces);
            controller.ShowPulsedWindow(this);
        }

        /// <summary>
        /// Switches the background correction of the active instrument: the next spectra are the
        /// difference to the background collected when it is switched on.
        /// </summary>
        private void tsbCollectBackground_Click(object sender, EventArgs e)
        {
            // Toggles background correction on the active spectrum device, using the default
            // channel of that device for the spectrum view; the menu is refreshed so it shows the
            // new state.
            ISpectrumDevice device = GlobalData.DeviceManager().GetActive<ISpectrumDevice>();
            if (null == device)
                return;
            // The new state is the opposite of the current one, so each click switches it on or
            // off in turn.
            bool enable = !m_dataCollection.IsEnabledBackgroundCorrection(device);
            m_dataCollection.EnableBackgroundCorrectionForDevice(device, GlobalData.DeviceManager().GetDefaultChannelIndexForActiveDevice(DisplayView.Spectrum), enable);
            m_controller.UpdateMenu();
        }

        /// <summary>
        /// The black-body spectrum is created through the shared manual trace-math runner.
        /// </summary>
        private void tsbCreateBlackBodySpectrum_Click(object sender, EventArgs e)
        {
            Run_ManualTraceMathManipulationController(sender);
        }

        /// <summary>
        /// Stitching uses the same shared runner as invert and noise.
        /// </summary>
        private void tsbStitch_Click(object sender, EventArgs e)
        {
            Run_ManualTraceMathManipulationController(sender);
        }

        /// <summary>
        /// Opens the curve-fit dialog on the current traces and view.
        /// </summary>
        private void tsbCurveFit_Click(object sender, EventArgs e)
        {
            FTSGUIController.CurveFitDialogController curveFitController = new FTSGUIController.CurveFitDialogController(FTSGUIController.ControllerFactory.Instance());

            curveFitController.RegisterTraceCollection(m_traces, GlobalData.UserSettings().DisplayView);
            curveFitController.RegisterSettings(GlobalData.UserSettings());
            curveFitController.RegisterGUI(this);
            curveFitController.ShowDialog(this);
        }

        /// <summary>
        /// The convolve window is modeless; its Closed handler disposes it, since nothing else
        /// keeps a reference to it.
        /// </summary>
        private void tsbConvolveTrace_Click(object sender, EventArgs e)
        {
            FTSUserInterface.Dialogs.MathOperations.Convolve convolveWindow
                = new FTSUserInterface.Dialogs.MathOperations.Convolve(m_traces, GlobalData.UserSettings().DisplayView, this);
            WindowsFormsUtil.SetOwnerOfWindow(this, convolveWindow);
            convolveWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            convolveWindow.Closed += ConvolveWindowClosed;
            convolveWindow.Show();
        }

        /// <summary>
        /// Disposes any closed window that implements IDisposable; other senders, and null, are
        /// ignored.
        /// </summary>
        private void ConvolveWindowClosed(object sender, EventArgs e)
        {
            if (sender != null)
            {
                IDisposable window = sender as IDisposable;

                if (window != null)
                {
                    window.Dispose();
                }
            }
        }

        /// <summary>
        /// Opens the apodization options dialog on the current traces and view.
        /// </summary>
        private void tsbApodize_Click(object sender, EventArgs e)
        {
            FTSGUIController.ApodizationOptionDialogController apodizationController = new FTSGUIController.ApodizationOptionDialogController(ControllerFactory.Instance());

            apodizationController.RegisterTraceCollection(m_traces, GlobalData.UserSettings().DisplayView);
            apodizationController.RegisterSettings(GlobalData.UserSettings());
            apodizationController.RegisterGUI(this);
            apodizationController.ShowDialog(this);
        }

        /// <summary>
        /// Phase correction runs only when none of the spectrum, raw interferogram, oscilloscope
        /// sampling or raw spectrum views is shown.
        /// </summary>
        private void tsbPhaseCorrectInterferogram_Click(object sender, EventArgs e)
        {
            bool areTracesPurelyInterferogram = GlobalData.UserSettings().IsShowingSpectrum;
            areTracesPurelyInterferogram |= GlobalData.UserSettings().IsShowingRawInterferogram;
            areTracesPurelyInterferogram |= GlobalData.UserSettings().IsShowingOscilloscopeSampling;
            areTracesPurelyInterferogram |= GlobalData.UserSettings().IsShowingRawSpectrum;

            if (areTracesPurelyInterferogram)
            {
                return;
            }

            Run_ManualTraceMathManipulationController(sender);
        }

        private void tsbRedo_Click(object sender, EventArgs e)
        {
            // Redo gives the index of the trace it restored; only a non-negative index leads to
            // adapting that trace to the current settings and redrawing.
            int unfoldedFromTrace = m_traces.Redo();

            if (unfoldedFromTrace >= 0)
            {
                AdaptNewTraceToCurrentSettings((uint)unfoldedFromTrace);
                UpdateGraph(false, false);
                statusBar.ShowStatusMessage("Last operation redone");
                // After a redo an undo is always possible again, while redo stays enabled only if
                // m_traces has more to redo.
                m_mainMenu.m_view.tsbUndo.Enabled = true;
                m_mainMenu.m_view.tsbRedo.Enabled = m_traces.RedoAvailable();
            }
        }

        /// <summary>
        /// Called after a trace manipulation: undo becomes available and redo is always switched
        /// off.
        /// </summary>
        private void EnableUndoButton()
        {
            if (!m_mainMenu.m_view.tsbUndo.Enabled)
            {
                m_mainMenu.m_view.tsbUndo.Enabled = true;
            }

            m_mainMenu.m_view.tsbRedo.Enabled = false;
        }

        private void tsbUndo_Click(object sender, EventArgs e)
        {
            // Mirrors redo: a non-negative index names the restored trace, which is adapted and
            // redrawn.
            int unfoldedFromTrace = m_traces.Undo();

            if (unfoldedFromTrace >= 0)
            {
                // If the restored trace is empty, it is adapted with updateImmediately set to
                // false.
                bool updateImmediately = (!m_traces[unfoldedFromTrace].Empty);
                AdaptNewTraceToCurrentSettings((uint)unfoldedFromTrace, updateImmediately);
                UpdateGraph(false, false);
                statusBar.ShowStatusMessage("Last operation undone");
                m_mainMenu.m_view.tsbRedo.Enabled = true;
                // After an undo a redo is always possible, and undo stays enabled only while
                // m_traces reports more history.
                m_mainMenu.m_view.tsbUndo.Enabled = m_traces.UndoAvailable();
            }
        }

        private void tsbReferenceDatabase_Click(object sender, EventArgs e)
        {
            // Opens the shared reference database dialogue, passing null as its argument.
            FTSUserInterface.SingletonResources.ShowReferenceDatabaseDialogue(null);
        }

        private void tsbReferenceFit_Click(object sender, EventArgs e)
        {
            // The reference fit needs at least one trace; it works on the traces of the spectrum
            // view whatever view is shown.
            if (m_traces.Number <= 0)
            {
                return;
            }

            FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit.ReferenceFitWindow referenceFit = new FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit.ReferenceFitWindow(m_dataCollection.GetTracesInView(DisplayView.Spectrum), FTSUserInterface.SingletonResources.ReferenceDatabase());
            WindowsFormsUtil.SetOwnerOfWindow(this, referenceFit);
            referenceFit.Closed += ReferenceWindowClosed;
            referenceFit.Show();
        }

        /// <summary>
        /// Disposes the reference-fit window once it has closed; senders of other types are left
        /// alone.
        /// </summary>
        private void ReferenceWindowClosed(object sender, EventArgs e)
        {
            FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit.ReferenceFitWindow window = sender as FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit.ReferenceFitWindow;
            if (window != null)
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Opens the baseline correction dialog; unlike the other option dialogs, its controller is
        /// built without the controller factory.
        /// </summary>
        private void tsbBaseline_Click(object sender, EventArgs e)
        {
            BaselineCorrectionDialogController baselineDialogueController = new BaselineCorrectionDialogController();
            baselineDialogueController.RegisterTraces(m_traces, GlobalData.UserSettings().DisplayView);
            baselineDialogueController.RegisterSettings(GlobalData.UserSettings());
            baselineDialogueController.RegisterGUI(this);
            baselineDialogueController.ShowDialog(this);
        }

        /// <summary>
        /// Opens the measurement assistant modelessly, owned by this form, on the shared device
        /// manager.
        /// </summary>
        private void tsbMeasurementAssistant_Click(object sender, EventArgs e)
        {
            FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants.MeasurementAssistant assistant
                = new FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants.MeasurementAssistant(GlobalData.DeviceManager());
            WindowsFormsUtil.SetOwnerOfWindow(this, assistant);
            assistant.Show();
        }

        /// <summary>
        /// Line search works on the spectrum-view traces against the shared reference database, in
        /// a modeless window owned by this form.
        /// </summary>
        private void tsbLineSearch_Click(object sender, EventArgs e)
        {
            FTSUserInterface.Dialogs.Spectroscopy.LineSearch.LineSearchWindow lineSearchWindow
                = new FTSUserInterface.Dialogs.Spectroscopy.LineSearch.LineSearchWindow(m_dataCollection.GetTracesInView(DisplayView.Spectrum), FTSUserInterface.SingletonResources.ReferenceDatabase());
            WindowsFormsUtil.SetOwnerOfWindow(this, lineSearchWindow);
            lineSearchWindow.Show();
        }

        private void tsbRedoPiezoAlignment_Click(object sender, EventArgs e)
        {
            // The handler does nothing unless the toolbar button is enabled.
            if (m_mainMenu.m_view.tsbRedoPiezoAlignment.Enabled)
            {
                try
                {
                    ISpectrumDevice deviceAsSpectrum = GlobalData.DeviceManager().GetActive<ISpectrumDevice>();
                    IDeviceWithPiezoAlignment piezoDevice = deviceAsSpectrum as IDeviceWithPiezoAlignment;
      
                    // The active spectrum device is cast to OSA and then to
                    // IInterferogramAcquiringDevice to read whether it is virtual; an exception
                    // raised on the way ends in the catch below.
                    bool isVirtual = ((IInterferogramAcquiringDevice)(deviceAsSpectrum as OSA)).IsVirtual;

                    if (piezoDevice != null)
                    {
                        // A virtual device cannot run the alignment, so the user is warned and no
                        // dialog is opened.
                        if (isVirtual)
                        {
                            MessageBox.Show("Oups, we couldn't find a physical OSA device.", "No physical device", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        RedoAutoAlignmentController runAlignmentWithUI = new RedoAutoAlignmentController(piezoDevice);
                        DialogResult result = runAlignmentWithUI.Show();

                        if (result == DialogResult.OK)
                        {
                            // The chosen source channel is narrowed to UInt16 and then checked
                            // against the device's channel count.
                            UInt16 channelIndex = (UInt16)runAlignmentWithUI.ChannelIndexOfChosenSource;
                            if (channelIndex >= 0 && channelIndex < deviceAsSpectrum.NumberOfChannels)
                            {
                                // A wait overlay is shown before the alignment is started;
                                // OnMessageDone is passed as the callback the helper uses when it
                                // finishes.
                                ShowWaitOverlay("Running Alignment routine");
                                OverlayMessageHelper helper = new OverlayMessageHelper();
                                helper.RedoPiezo(piezoDevice, channelIndex, false, OnMessageDone);
                            }
                            else
                            {
                                MessageBox.Show("Error: Source index out of range.");
                                return;
                            }
                        }
                    }
                }
                catch (Exception messageException)
                {
                    // Any failure during the checks, the dialog or the start is shown as an error
                    // box with the exception's message.
                    string message = "Failed to redo automatic alignment. Reason given was: " + messageException.Message;
                    MessageBox.Show(message, "Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Returns the dialog result and passes back, through the ref argument, the XY voltage the
        /// user selected.
        /// </summary>
        /// <summary>
        /// Lets the user set the piezo alignment voltages of the active instrument by hand.
        /// </summary>
        private void tsbSetPiezoAlignment_Click(object sender, EventArgs e)
        {
            // Asks the user for X and Y piezo voltages and applies them to the active device;
            // nothing happens without such a device or when the dialog is not confirmed.
            IDeviceWithPiezoAlignment piezoDevice = GlobalData.DeviceManager().GetActive<IDeviceWithPiezoAlignment>();
            if (null == piezoDevice)
                return;
            System.ValueType xyVoltage = null;
            if (DialogResult.OK == OpenResetVoltagePiezoAlignmentDialog(piezoDevice, ref xyVoltage))
            {
                // The value passed back through the ref argument is a boxed Point and is unboxed
                // here; X and Y carry the two voltages.
                System.Drawing.Point voltage = (System.Drawing.Point)xyVoltage;
                ResetXYPiezoAlignment(piezoDevice, voltage.X, voltage.Y);
            }
        }

        /// <summary>
        /// Returns the dialog result and passes back the XY voltage the user selected through the
        /// ref argument; the value is copied whatever the dialog result.
        /// </summary>
        DialogResult OpenResetVoltagePiezoAlignmentDialog(IDeviceWithPiezoAlignment piezoDevice, ref System.ValueType xyVoltage)
        {
            ResetVoltagePiezoAlignment windowController = new ResetVoltagePiezoAlignment(piezoDevice);
            DialogResult result = windowController.OpenResetVoltageDialog();
            xyVoltage = windowController.xyVoltageUserSelected;
            return result;
        }

        /// <summary>
        /// Applies the given X and Y voltages to the device's piezo alignment.
        /// </summary>
        void ResetXYPiezoAlignment(IDeviceWithPiezoAlignment piezoDevice, int x, int y)
        {
            piezoDevice.ResetPiezoAlignmentToVoltageXY(x, y);
        }

        /// <summary>
        /// Opens the setup window editable, on the shared user settings, peak-track options and
        /// spectrum and interferogram traces; its three events are wired to this form and to the
        /// controller before it is shown modally.
        /// </summary>
        private void ShowSetupDialog(object sender, EventArgs e)
        {
            SetupWindow setupWindow = new SetupWindow();
            setupWindow.m_userSettings = GlobalData.UserSettings();
            setupWindow.m_peakTrackOptions = m_controller.PeakTrack.Options;
            setupWindow.m_spectrumTraces = m_spectrumTraces;
            setupWindow.m_interferogramTraces = m_interferogramTraces;
            setupWindow.m_isReadOnly = false;

            setupWindow.ChangeUserSettings += new UserSettingsChangeHandler(setupWindow_OnChangeSettings);
            setupWindow.AdvBasicModeButtonClicked += new System.EventHandler(setupWindow_OnAdvBasicButtonClick);
            setupWindow.RestoreDefaultSettings += new System.EventHandler(m_controller.RestoreDefaultSettings);

            setupWindow.ShowDialog();
        }

        // =========================== callback methods ============================ //

        private void traceCtrl_OnChange(object sender, TraceChangeEventArgs args)
        {
            // Trace change events with an invalid index are ignored; valid ones redraw the graph
            // and refresh the menu.
            if (IsValidTraceIndex(args.TraceIndex))
            {
                UpdateGraph(false, false);
                m_controller.UpdateMenu();
            }
        }

        private void traceCtrl_OnAxisChanged(object sender, TraceChangeEventArgs args)
        {
            if (IsValidTraceIndex(args.TraceIndex))
            {
                // An axis change can alter whether the secondary y-axis is needed, so its
                // visibility is recalculated and passed to the redraw.
                bool showYAxis2 = UpdateVisiblityOfSecondaryYAxis();

                UpdateGraph(false, false, showYAxis2);
                m_controller.UpdateMenu();
            }
        }

        void traceCtrl_OnVisibilityChanged(object sender, TraceChangeEventArgs args)
        {
            if (IsValidTraceIndex(args.TraceIndex))
            {
                // Hiding or showing a trace can also change the need for the secondary y-axis.
                bool showYAxis2 = UpdateVisiblityOfSecondaryYAxis();
                UpdateGraph(false, false, showYAxis2);
                m_controller.UpdateMenu();
            }
        }

        /// <summary>
        /// Adds or removes a trace from the label panel; args.Value true means add and false means
        /// remove the trace at args.TraceIndex.
        /// </summary>
        void traceCtrl_OnAddRemove(object sender, FTSUserInterface.MainWindow.TraceBooleanEventArgs args)
        {
            uint traceIndex = args.TraceIndex;
            bool value = args.Value;

            if (value == true)
            {
                // Adding stops silently at TraceCollection.MAX_CAPACITY; otherwise the
                // NumberOfTraces setter grows the trace count by one from the count in the user
                // settings.
                if (m_traces.Number == TraceCollection.MAX_CAPACITY)
                {
                    return;
                }

                NumberOfTraces = GlobalData.UserSettings().trace.Number + 1;
            }
            else
            {
                // Removal is refused when either the settings count or m_traces holds a single
                // trace, so at least one trace always remains.
                if (GlobalData.UserSettings().trace.Number != 1 && m_traces.Number != 1)
                {
                    try
                    {
                        // The count in the settings and the label panel are reduced first, then
                        // the same index is removed from all five view collections, so they stay
                        // aligned.
                        int updatedNumberOfTrace = GlobalData.UserSettings().trace.Number - 1;
                        GlobalData.UserSettings().trace.Number = updatedNumberOfTrace;
                        traceLabelPanel.ChangeTraceLabelNum((uint)GlobalData.UserSettings().trace.Number);

                        m_spectrumTraces.RemoveTrace(traceIndex);
                        m_interferogramTraces.RemoveTrace(traceIndex);

                        m_rawInterferogramTraces.RemoveTrace(traceIndex);
                        m_oscilloscopeSamplingTraces.RemoveTrace(traceIndex);
                        m_rawSpectrumTraces.RemoveTrace(traceIndex);

                        m_mainMenu.UpdateCurrentSubMenu();

                        bool showYAxis2 = UpdateVisiblityOfSecondaryYAxis();
                        UpdateGraph(false, false, showYAxis2);
                    }
                    catch (ArgumentOutOfRangeException argumentOutOfRange)
                    {
                        const string caption = "Operation failed";

                        MessageBox.Show("Failed to remove trace. Error message given was: " + argumentOutOfRange.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // The warning is shown modally and no trace is changed.
                    FTSUserInterface.Dialogs.FTSMessageBox warningBox = new FTSUserInterface.Dialogs.FTSMessageBox("Cannot delete the only remaining trace.", "Warning", FTSUserInterface.Dialogs.FTSMessageBoxIcon.Warning);
                    warningBox.ShowDialog();
                }
            }
        }

        /// <summary>
        /// After the user confirms, clears and resets all traces, then removes every trace above
        /// the first four from the settings count and all five view collections.
        /// </summary>
        void traceCtrl_ResetAllTracesWithUserConfirmation(object sender, FTSUserInterface.MainWindow.TraceBooleanEventArgs args)
        {
            using (FTSUserInterface.Dialogs.FTSMessageBox messageBox = new FTSUserInterface.Dialogs.FTSMessageBox(
                "This will clear the contents of all traces and reset all traces to default", "Warning",
                FTSUserInterface.Dialogs.FTSMessageBoxIcon.Warning))
            {
                messageBox.AcceptButtonText = "Reset";
                messageBox.CancelButtonText = "Cancel";

                if (DialogResult.OK == messageBox.ShowDialog(this))
                {
                    ClearAllTraces();

                    // ResetTraces returns the trace count that the loop below trims, before
                    // InitializeTraces rebuilds the default trace state.
                    int count = m_traces.ResetTraces();
                    
                    InitializeTraces();
                    traceLabelPanel.UpdateDisplay();

                    try
                    {
                        // Counts down from the highest index to 4, so indices 0 to 3 stay; for
                        // example, with a count of 7, traces 6, 5 and 4 are removed and the
                        // settings count drops by three.
                        for (count = count - 1; count >= 4; count--)
                        {
                            int updatedTrace = GlobalData.UserSettings().trace.Number - 1;
                            GlobalData.UserSettings().trace.Number = updatedTrace;

                            // Each index is removed from all five view collections so they stay in
                            // step with the reduced settings count.
                            m_spectrumTraces.RemoveTrace((uint)count);
                            m_interferogramTraces.RemoveTrace((uint)count);

                            m_rawInterferogramTraces.RemoveTrace((uint)count);
                            m_oscilloscopeSamplingTraces.RemoveTrace((uint)count);
                            m_rawSpectrumTraces.RemoveTrace((uint)count);

                            traceLabelPanel.ChangeTraceLabelNum((uint)GlobalData.UserSettings().trace.Number);
                            traceLabelPanel.UpdateDisplay();
                        }

                        for (int i = 3; i >= 0; i--)
                        {
                            traceLabelPanel.UpdateDisplay();
                        }

                        // With fewer traces the secondary y-axis may no longer be needed, so its
                        // visibility is recalculated before the final redraw.
                        bool showYAxis2 = UpdateVisiblityOfSecondaryYAxis();
                        UpdateGraph(false, false, showYAxis2);
                    }
                    catch (ArgumentOutOfRangeException argumentOutOfRange)
                    {
                        const string caption = "Operation failed";

                        MessageBox.Show("Failed to remove trace. Error message given was: " + argumentOutOfRange.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
}
