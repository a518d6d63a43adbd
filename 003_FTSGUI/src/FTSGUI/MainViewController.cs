using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using FTSUserInterface;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Printing;
using FTSUserInterface.Scripting;
using FTSUserInterface.MainWindow.Views;

using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Settings;

using FTSGUIController;

using FTSCalibrationAssistant;

namespace FTSGUI
{
    /// <summary>
    /// This is a class for HigherControllers, developed in the Objective-C 'delegate' style.
    /// C# users are encouraged to follow the style presented here, where the HigherController publishes
    /// events to which OtherControllers subscribe. All signals passed to the other controllers are local to
    /// the HigherController, and do not pass information of the HigherController to the other controllers.
    /// </summary>
    internal partial class MainViewController : ISingleValueDeviceOwner
    {
        #region Events

        /// <summary>
        /// Occurs when the X axis unit changes automatically.
        /// </summary>
        public event EventHandler<UnitChangeEventArgs> OnXAxisUnitChange;

        /// <summary>
        /// Occurs when the primary Y axis unit changes automatically.
        /// </summary>
        public event EventHandler<UnitChangeEventArgs> OnPrimaryYAxisUnitChange;

        /// <summary>
        /// Occurs when the secondary Y axis unit changes automatically.
        /// </summary>
        public event EventHandler<UnitChangeEventArgs> OnSecondaryYAxisUnitChange;

        #endregion

        public bool IsFullScreen = false;

        private PeakTrackAnalysisController peakTrack;

        /// <summary>
        /// Gets or sets the peak track.
        /// </summary>
        /// <value>The peak track.</value>
        public PeakTrackAnalysisController PeakTrack
        {
            get { return this.peakTrack; }
            set { peakTrack = value; }
        }

        private UIControllerCollection m_uiControllers;

        private ITraceCollectionController m_traceController;

        private IAnalysisManager m_analysis;

        private IDataCollection m_dataCollection;

        private FixedMarkerAnalysisController _fixedMarkerController;

        /// <summary>
        /// Gets or sets the fixed markers.
        /// </summary>
        /// <value>The fixed markers.</value>
        public FixedMarkerAnalysisController FixedMarkers
        {
            get { return _fixedMarkerController; }
            set
            {
                _fixedMarkerController = value;
                // Setting the controller also registers it with the user interface controllers, so
                // both always refer to the same instance.
                m_uiControllers.RegisterFixedMarkers(value);
            }
        }

        private IPrintable m_view;

        private FTSGUIMainUserInterface m_gui;

        private IDisplay m_display;

        private CalibrationAssistant m_calibrationAssistant = null;

        private MotorCalibrationWindow m_motorcalibrationAssistant = null;
        private EventHandler motorCalibrationClosedHandler;
        private RunningScriptInformationDialog m_scriptDialog = null;

        private readonly UserSettingsWriter m_settingsWriter;

        private LinkedList<SingleValueDeviceDialogController> m_singleValueDeviceDialog;

        /// <summary>Initializes a new instance of the <see cref="MainViewController" /> class.</summary>
        /// <param name="uiControllers">The user interface controllers.</param>
        public MainViewController(UIControllerCollection uiControllers)
        {
            m_settingsWriter = new UserSettingsWriter();

            m_uiControllers = uiControllers;
            // Modifications reported by the user interface controllers are saved through the same
            // writer used elsewhere in this class.
            m_uiControllers.ModifiedUserSettings += OnModifiedUserSettings;

            //Instantiate the appropriate controllers.
            m_traceController = new TraceCollectionController();

            // When the active trace changes, its units are validated against the display before
            // the user interface is refreshed.
            m_traceController.OnActiveTraceChanged += (this.OnIndexOfActiveTraceChange);

            this.IsFullScreen = false;

            m_singleValueDeviceDialog = new LinkedList<SingleValueDeviceDialogController>();

            // Need a special handler for motor calibration assistant window to destroy it
            this.motorCalibrationClosedHandler = new EventHandler(this.motorCalibration_Closed);

        }

        /// <summary>Registers an analysis object with the parent controller.</summary>
        /// <param name="theAnalysis">The chain of analysis objects.</param>
        public void RegisterAnalysis(IAnalysisManager theAnalysis)
        {
            m_analysis = theAnalysis;
        }

        /// <summary>Registers the traces with the parent controller.</summary>
        /// <param name="theTraces">The collection of traces.</param>
        public void RegisterTraces(ITraceCollection theTraces)
        {
            m_traceController.RegisterTraces(theTraces);
            m_uiControllers.RegisterTraces(theTraces);
        }

        /// <summary>Registers the data collection with the parent controller.</summary>
        /// <param name="theData">The collection of data.</param>
        public void RegisterData(IDataCollection theData)
        {
            m_dataCollection = theData;
            m_uiControllers.RegisterData(theData);
        }

        /// <summary>
        /// Registers the view with the parent controller.
        /// </summary>
        /// <param name="mainForm">The main form.</param>
        /// <param name="userInterface">The user interface.</param>
        /// <param name="display">The display.</param>
        public void RegisterView(IPrintable mainForm, FTSGUIMainUserInterface userInterface, IDisplay display)
        {
            // All three views are required. Validation happens before any field is assigned, so a
            // failed call leaves the previous views in place.
            if (mainForm == null)
            {
                throw new ArgumentNullException("mainForm", "The main form must not be null when creating a main view controller.");
            }
            if (userInterface == null)
            {
                throw new ArgumentNullException("userInterface", "The user interface must not be null when creating a main view controller.");
            }
            if (display == null)
            {
                throw new ArgumentNullException("display", "The display must not be null when creating a main view controller.");
            }
            m_view = mainForm;
            m_gui = userInterface;
            m_display = display;
        }

        /// <summary>Registers the list of cursors with the parent controller.</summary>
        /// <param name="theCursors">The user's cursors.</param>
        public void RegisterCursors(IMovableMarkerView theCursors)
        {
            m_uiControllers.RegisterCursors(theCursors);
        }

        /// <summary>Provides a reference to the trace controller.</summary>
        /// <returns>A reference to the trace controller.</returns>
        public ITraceCollectionController GetTraceController()
        {
            return m_traceController;
        }

        /// <summary>
        /// Called by the 'MainForm' whenever the traces are changed.
        /// </summary>
        public virtual void OnTraceCollectionChanged()
        {
            m_uiControllers.OnTraceChange();
        }

        /// <summary>Performs updates after the contents of a trace have changed..</summary>
        /// <param name="sender">The object originating the message.</param>
        /// <param name="args">The event parameters, which are the index of the trace whose 
        ///                    contents changed.</param>
        public virtual void OnContentsOfTraceChange(object sender, TraceUpdateEventArgs args)
        {
            m_uiControllers.OnTraceChange();
        }

        /// <summary>Performs the action of changing the active trace.</summary>
        public virtual void OnIndexOfActiveTraceChange(object sender, TraceUpdateEventArgs args)
        {

            // Units are corrected before the user interface controllers redraw, so the redraw sees
            // valid units.
            m_traceController.MakeSureActiveTraceHasValidUnits(m_display);
            m_uiControllers.OnTraceChange();

        }

        /// <summary>Processes when the system receives a new interferogram from the spectrometer.</summary>
        public void OnNewInterferogram()
        {
            m_uiControllers.OnAcquisitionSettingsChange();

        }

        /// <summary>Method executed when there is a new spectrum.</summary>
        public void OnNewSpectrum()
        {
        }

        /// <summary>
        /// Instructs the GUI to update the graphical display. The intent is to perform repeated calls
        /// to the controllers only at a point which has completed all needed signal modifications.
        /// </summary>
        /// <param name="bRescaleX">if set to <c>true</c> [b re scale x].</param>
        /// <param name="bRescaleY">if set to <c>true</c> [b re scale y].</param>
        /// <param name="bRescaleY2">if set to <c>true</c> [b re scale Y2].</param>
        public void OnUpdateGraph([MarshalAs(UnmanagedType.U1)] bool bRescaleX, [MarshalAs(UnmanagedType.U1)] bool bRescaleY, [MarshalAs(UnmanagedType.U1)] bool bRescaleY2)
        {
            m_uiControllers.OnUpdateGraph(bRescaleX, bRescaleY, bRescaleY2);
        }

        /// <summary>
        /// Instructs the GUI to update the graphical display. The intent is to perform repeated calls
        /// to the controllers only at a point which has completed all needed signal modifications.
        /// </summary>
        public void OnUpdateGraph()
        {
            m_uiControllers.OnUpdateGraph(false, false, false);
        }

        /// <summary>
        /// Instructs the GUI to update the display of all movable markers.
        /// </summary>
        public void OnUpdateCursors()
        {
            m_uiControllers.OnUpdateCursors();
        }

        #region Unit changes

        protected void raise_OnXAxisUnitChange(object sender, UnitChangeEventArgs e)
        {
            // The delegate is copied to a local first, so that an unsubscription between the null
            // check and the call cannot cause a null invocation.
            EventHandler<UnitChangeEventArgs> tmp = this.OnXAxisUnitChange;

            if (tmp != null)
            {
                tmp(sender, e);
            }

        }

        protected void raise_OnPrimaryYAxisUnitChange(object sender, UnitChangeEventArgs e)
        {
            EventHandler<UnitChangeEventArgs> tmp = this.OnPrimaryYAxisUnitChange;

            if (tmp != null)
            {
                tmp(sender, e);
            }

        }

        protected void raise_OnSecondaryYAxisUnitChange(object sender, UnitChangeEventArgs e)
        {
            EventHandler<UnitChangeEventArgs> tmp = this.OnSecondaryYAxisUnitChange;

            if (tmp != null)
            {
                tmp(sender, e);
            }

        }

        /// <summary>
        /// This Y axis units change is driven by the Y axis power mode changes.
        /// </summary>
        /// <param name="newScaling">The new scaling.</param>
        public void OnUserChangeYAxisScaling(AxisScaling newScaling)
        {
            SoftwareSettings s = GlobalData.UserSettings();

            // Y scaling applies only to the spectrum and raw spectrum views. In every other view
            // the call is ignored and the settings are left unchanged.
            if (!s.IsShowingSpectrum && !s.IsShowingRawSpectrum)
                return;

            Unit oldPrimaryYAxisUnit = GlobalData.UserSettings().PrimaryYAxisUnit;
            Unit oldSecondaryYAxisUnit = GlobalData.UserSettings().SecondaryYAxisUnit;
            GlobalData.UserSettings().yAxisScaling = newScaling;
            m_traceController.OnUserChangeYAxisScaling(newScaling);
            // The new Y units are read back after the trace controller has handled the scaling
            // change, because that call may change PrimaryYAxisUnit and SecondaryYAxisUnit in the
            // settings. The old values captured above exist only to be passed along.
            ApplyNewPrimaryYAxisUnit(GlobalData.UserSettings().PrimaryYAxisUnit, oldPrimaryYAxisUnit);
            ApplyNewSecondaryYAxisUnit(GlobalData.UserSettings().SecondaryYAxisUnit, oldSecondaryYAxisUnit);
        }

        /// <summary>
        /// Made necessary by the Edit Y Axis Scale dialog. When a new power mode selection is made, the units need to be updated.
        /// </summary>
        /// <param name="newPowerMode">The new power mode.</param>
        public void OnUserChangePowerMode(AxisPowerMode newPowerMode)
        {

            GlobalData.UserSettings().SpectrumDisplay.YAxisPowerMode = newPowerMode;
            m_traceController.OnUserChangePowerMode(newPowerMode);

            // Each axis is mapped separately. A null result means that axis's unit does not depend
            // on the power mode, and that axis is left alone.
            Unit newPrimaryYAxisUnit = ChangeYAxisPowerMode_GetNewYAxisUnit(PlotAxis.Left, GlobalData.UserSettings().SpectrumDisplay.YAxisPowerMode, GlobalData.UserSettings());
            Unit newSecondaryYAxisUnit = ChangeYAxisPowerMode_GetNewYAxisUnit(PlotAxis.Right, GlobalData.UserSettings().SpectrumDisplay.YAxisPowerMode, GlobalData.UserSettings());

            if (newPrimaryYAxisUnit != null)
                ApplyNewPrimaryYAxisUnit(newPrimaryYAxisUnit, GlobalData.UserSettings().SpectrumDisplay.PrimaryYAxisUnit);
            if (newSecondaryYAxisUnit != null)
                ApplyNewSecondaryYAxisUnit(newSecondaryYAxisUnit, GlobalData.UserSettings().SpectrumDisplay.SecondaryYAxisUnit);
            // The settings are written even when neither axis changed.
            m_settingsWriter.Write(GlobalData.UserSettings());
        }

        /// <summary>
        /// Made necessary by the Electric Current Mode Dialog. When a new current mode selection is made, the units need to be updated.
        /// </summary>
        /// <param name="electricCurrentMode">The electric current mode.</param>
        public void OnUserChangeElectricCurrentMode(ElectricCurrentMode electricCurrentMode)
        {
            GlobalData.UserSettings().OscilloscopeSamplingDisplay.ElectricCurrentMode = electricCurrentMode;
            m_traceController.OnUserChangeElectricCurrentMode(electricCurrentMode);
            m_settingsWriter.Write(GlobalData.UserSettings());
        }

        /// <summary>
        /// This X axis 'unit' change is driven by the plot type being changed, 
        /// and is to be handled differently from when the user explicitly selects the units from the Unit menu.
        /// </summary>
        /// <param name="newXAxisUnit">New x axis unit.</param>
        public void OnUserChangeXAxisUnit(Unit newXAxisUnit)
        {

            if (!CanSetThisXAxisUnit(newXAxisUnit, GlobalData.UserSettings()))
                return;

            // A copy is taken because ApplyNewXAxisUnit replaces the settings unit.
            Unit oldXAxisUnit = GlobalData.UserSettings().xAxisUnit.Copy();
            ApplyNewXAxisUnit(newXAxisUnit, oldXAxisUnit);
            UnitChangeEventArgs eventArgs = new UnitChangeEventArgs(newXAxisUnit);

            EventHandler<UnitChangeEventArgs> handler = OnXAxisUnitChange;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        #endregion

        /// <summary>
        /// This function is called via main form's events handler
        /// when user clicks button/checkbox/radiobutton to change instrument
        /// </summary>
        /// <param name="sender">Object RalleLin::FTS_GUI::DeviceList that sent the event</param>
        /// <param name="e">Instrument Selection Arguments: activated device, ifActive</param>
        /// <returns>void</returns>
        public void OnUserChangeActiveInstrument(Object sender, SelectedDeviceEventArgs e)
        {
            // Selections that are not spectrum devices are ignored completely.
            ISpectrumDevice osaDevice = e.SelectedDevice as ISpectrumDevice;
            if (osaDevice == null)
                return;
            // Single-channel devices use channel 0 and an empty wavelength range.
            ushort activeChannel = 0;

            IMultipleChannelSpectrumDevice multiDevice = e.SelectedDevice as IMultipleChannelSpectrumDevice;
            string wavelengthRange = string.Empty;
            if (multiDevice != null)
            {
                activeChannel = multiDevice.GetDefaultWriteChannel(DisplayView.Spectrum);
                // The wavelength range is read only when the default write channel index lies
                // within OSAChannels. Otherwise the range stays empty rather than throwing an
                // index error.
                if (multiDevice.OSAChannels.Length > multiDevice.GetDefaultWriteChannel(DisplayView.Spectrum))
                {
                    int channelIndex = multiDevice.GetDefaultWriteChannel(DisplayView.Spectrum);
                    wavelengthRange = ((ISpectrumChannel)multiDevice.OSAChannels[channelIndex]).GetWavelengthRange();
                }
            }
            m_uiControllers.OnActiveInstrumentChange(osaDevice);
            m_traceController.RunInitialSetupAfterDeviceConnected(osaDevice.GetSerial(), activeChannel,
                osaDevice.GetChannelIdentifier(activeChannel), wavelengthRange);

            // An open calibration assistant is moved to the newly active OSA so that it does not
            // keep working on the previous instrument.
            if (m_calibrationAssistant != null)
            {
                OSA osa = GlobalData.DeviceManager().GetActive<OSA>();
                m_calibrationAssistant.UpdateInstrument(osa);
            }

            // Automatic trace wiring happens only at Beginner level. Other levels keep their
            // existing trace sources.
            if (UserExperienceLevel.Basic != GlobalData.UserSettings().UserExperienceLevel)
                return;

            ITraceCollection allTraces = m_dataCollection.GetInterferogramTraces();
            IMultipleChannelInterferogramAcquiringDevice multi = osaDevice as IMultipleChannelInterferogramAcquiringDevice;
            if (multi != null)
            {
                IInterferogramAcquisitionChannel[] ideas = multi.InterferogramAcquisitionChannels;
                // Each acquisition channel is bound to the interferogram trace with the same
                // index. This assumes there are at least as many traces as channels.
                for (int colorChannel = 0; colorChannel < ideas.Length; colorChannel++)
                {
                    IInterferogramAcquisitionChannel idea = ideas[colorChannel];
                    ITrace trace = allTraces.GetTrace(colorChannel);
                    var source = new Source(osaDevice.GetSerial(), idea.ChannelIndex,
                        osaDevice.GetChannelIdentifier(idea.ChannelIndex), idea.GetWavelengthRange());
                    trace.UpdateSource = source;
                    trace.SetToWriteFromUpdateSource();
                    trace.Show = true;
                }
            }

        }
        /// <summary>
        /// Starts the single acquisition.
        /// </summary>
        public void StartSingleAcquisition()
        {
        }

        /// <summary>
        /// Called by the form when a script has been started.
        /// This allows the Script handler to be notified of the activity.
        /// </summary>
        public void OnScriptStarted()
        {
        }

        /// <summary>
        /// Makes sure communication with osa is opened. If acquisitions are still running (for instance
        /// a thread is still waiting for a USB device request to return), this function bails.
        /// </summary>
        /// <param name="dev">The acquisition device needing communication.</param>
        /// <param name="mainForm">The main form from which this function is called.</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MakeSureCommunicationWithSpectrometerIsOpened(IAcquisitionDevice dev,
            Form1 mainForm)
        {
            // Devices that are not an OSA need no communication check, so they count as ready.
            OSA osa = dev as OSA;
            if (osa == null)
                return true;

            OSA[] existingOSAs = GlobalData.DeviceManager().ListAll<OSA>();
            // Devices are reinitialised when no spectrometer is listed or when the given one
            // reports OperationFailed. A healthy, listed device returns true without any further
            // action.
            if (existingOSAs.Length == 0 || osa.GetInstrumentHealth() == DeviceHealthLevel.Error)
            {
                // Reinitialising while any device is still acquiring is refused. The caller gets
                // false and no devices are touched.
                if (GlobalData.DeviceManager().AnyExistingDeviceIsRunningAcquisition())
                {
                    return false;
                }
                mainForm.InitializeDevicesWithCallbackHelper();
                // The device list is read again because the initialisation helper may have added
                // or removed spectrometers.
                existingOSAs = GlobalData.DeviceManager().ListAll<OSA>();

                if (existingOSAs.Length == 0)
                {
                    MessageBox.Show("No spectrometer found. Please check the USB connection and try again", "Error", MessageBoxButtons.OK);
                    // Clearing the active instrument keeps the user interface from pointing at a
                    // spectrometer that is no longer listed.
                    m_uiControllers.OnActiveInstrumentChange(null);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads the acquisition settings from the library, sends the settings to components in the GUI, and updates any displays.
        /// </summary>
        public void LoadAcquisitionSettingsFromLibrary(uint libraryItemIndex)
        {
            // Two independent copies of the current settings are taken: oldSettings keeps the
            // state before loading so each group of fields can be compared afterwards, and
            // newSettings receives the library element. The live settings are not touched until
            // the library element has been applied without an exception.
            SoftwareSettings oldSettings = new SoftwareSettings(GlobalData.UserSettings());
            SoftwareSettings newSettings = new SoftwareSettings(GlobalData.UserSettings());

            try
            {
                // If applying the library element throws, the error is shown and the method
                // returns before SetTo runs, so the live settings, the display view and the plugin
                // configurations keep their previous values.
                GlobalData.AcquisitionSettingsLibrary().ApplyElement(libraryItemIndex, newSettings);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Failed to load settings. Error message given was: {0:S}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // From here on, the live settings hold the loaded values. Every later comparison must
            // therefore use oldSettings and newSettings rather than GlobalData.UserSettings().
            GlobalData.UserSettings().SetTo(newSettings);

            SelteTia.LibSettings.SetDebugLevel((ushort)GlobalData.UserSettings().DebugLevelMode);

            // The display view is pushed to the user interface only when it differs from the
            // previous one. When the view is unchanged, the unit handlers below do the updating
            // instead.
            if (newSettings.DisplayView != oldSettings.DisplayView)
                m_gui.CurrentDisplayView = newSettings.DisplayView;
            if (newSettings.Plugins != null)
                GlobalData.DeviceManager().UpdatePluginConfigurations(newSettings.Plugins);

            // The per-view display settings are cloned immediately after loading. The unit
            // handlers below write into SpectrumDisplay and the other view blocks as a side
            // effect, and these clones are assigned back afterwards so that the loaded per-view
            // values win over anything those handlers wrote.
            SpectrumDisplaySettings spectrumDisplayCopy = (SpectrumDisplaySettings)GlobalData.UserSettings().SpectrumDisplay.Clone();
            InterferogramDisplaySettings interferogramDisplayCopy = (InterferogramDisplaySettings)GlobalData.UserSettings().InterferogramDisplay.Clone();
            RawInterferogramDisplaySettings raw = (RawInterferogramDisplaySettings)GlobalData.UserSettings().RawInterferogramDisplay.Clone();
            OscilloscopeSamplingDisplaySettings osd = (OscilloscopeSamplingDisplaySettings)GlobalData.UserSettings().OscilloscopeSamplingDisplay.Clone();
            RawSpectrumDisplaySettings rawspec = (RawSpectrumDisplaySettings)GlobalData.UserSettings().RawSpectrumDisplay.Clone();
            // Unit, scaling and power-mode handlers run only when the view stayed the same. Each
            // handler runs only for a field that actually differs, so loading an identical element
            // triggers none of them.
            if (oldSettings.DisplayView == newSettings.DisplayView)
            {
                if (oldSettings.xAxisUnit != newSettings.xAxisUnit)
                    OnUserChangeXAxisUnit(newSettings.xAxisUnit);

                if (oldSettings.yAxisScaling != newSettings.yAxisScaling)
                    OnUserChangeYAxisScaling(newSettings.yAxisScaling);

                if (oldSettings.SpectrumDisplay.YAxisPowerMode != newSettings.SpectrumDisplay.YAxisPowerMode)
                    OnUserChangePowerMode(newSettings.SpectrumDisplay.YAxisPowerMode);

                
            }
            // Restores the per-view settings cloned above. This must come after the handlers and
            // before OnUserSettingsChange, which reapplies scaling, the X unit and the power mode
            // from the restored values and then writes the settings.
            GlobalData.UserSettings().SpectrumDisplay = spectrumDisplayCopy;
            GlobalData.UserSettings().InterferogramDisplay = interferogramDisplayCopy;
            GlobalData.UserSettings().RawInterferogramDisplay = raw;
            GlobalData.UserSettings().RawSpectrumDisplay = rawspec;
            GlobalData.UserSettings().OscilloscopeSamplingDisplay = osd;
            OnUserSettingsChange(true);
        }

        /// <summary>A query which updates all GUI elements and relevant captions to reflect new user settings.</summary>
        public void OnUserSettingsChange([MarshalAs(UnmanagedType.U1)] bool displayUnitsChanged)
        {
            SoftwareSettings settings = GlobalData.UserSettings();
            if (displayUnitsChanged)
            {
                OnUserChangeYAxisScaling(settings.yAxisScaling);
                ApplyNewXAxisUnit(settings.xAxisUnit, null);
                OnUserChangePowerMode(settings.SpectrumDisplay.YAxisPowerMode);
            }
            m_uiControllers.OnUserSettingsChange();
            UpdateMenu();
            // Saves the settings after all updates above have been applied.
            OnModifiedUserSettings();
        }

        /// <summary>
        /// Toggles the dark room mode of the user interface.
        /// </summary>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void DarkRoomToggle([MarshalAs(UnmanagedType.U1)] bool active)
        {
            m_uiControllers.DarkRoomToggle(active);
        }

        /// <summary>
        /// Updates the menu when device status change.
        /// </summary>
        public void UpdateMenu()
        {
            m_uiControllers.GetMainMenuController().UpdateCurrentSubMenu();
        }

        /// <summary>
        /// Gets the main menu controller for other functions to access.
        /// </summary>
        /// <returns>a pointer to the main menu controller</returns>
        public MainMenuController GetMainMenuController()
        {
            return m_uiControllers.GetMainMenuController();
        }

        /// <summary>
        /// Invoked after the user selects 'Restore Default Settings' from menu.
        /// </summary>
        /// <param name="sender">The object originating the call.</param>
        /// <param name="e">The defined event arguments for the call.</param>
        public void RestoreDefaultSettings(object sender, System.EventArgs e)
        {
            m_uiControllers.RestoreDefaultSettings();
        }

        /// <summary>
        /// The version of RestoreDefaultSettings that is called from auto-configure.
        /// </summary>
        public void RestoreDefaultSettings()
        {
            m_uiControllers.RestoreDefaultSettings();
        }

        /// <summary>
        /// Invoked when the user settings have been modified.
        /// </summary>
        /// <param name="sender">Object that sent the message, which is this controller.  
        /// Needed because this function could also be called directly.</param>
        /// <param name="e">A pointer to the arguments defined by the event.</param>
        public void OnModifiedUserSettings(object sender, System.EventArgs e)
        {
            m_settingsWriter.Write(GlobalData.UserSettings());
        }

        /// <summary>
        /// Invoked when the user settings have been modified.
        /// </summary>
        public void OnModifiedUserSettings()
        {
            m_settingsWriter.Write(GlobalData.UserSettings());
        }

        /// <summary>Updates the appearance of controls relative to whether or not the 
        ///    instrument is presently acquiring.</summary>
        public void UpdateAcquisitionControls()
        {
            m_uiControllers.UpdateAcquisitionControls();
        }

        /// <summary>
        /// Updates the single value device list located under Inputs.
        /// </summary>
        public void UpdateSingleValueDeviceList()
        {
            m_uiControllers.GetMainMenuController().UpdateSingleValueDeviceList(GlobalData.DeviceManager(),
                OnShowSingleValueDeviceDialog);
        }

        /// <summary>
        /// starts a new script to run
        /// </summary>
        public void RunScript(OSAScript newScript)
        {
            try
            {
                // The dialog is created, shown and run in this order. If any step throws, the
                // error is shown and the dialog is closed and cleared so that no half-started
                // dialog remains.
                this.m_scriptDialog = new RunningScriptInformationDialog(newScript);

                // The main view is cast to a Form; the owner is therefore only meaningful when the
                // view is a Windows Forms form.
                WindowsFormsUtil.SetOwnerOfWindow(this.m_view as System.Windows.Forms.Form, this.m_scriptDialog);
                this.m_scriptDialog.Show();
                this.m_scriptDialog.Run();

                this.UpdateAcquisitionControls();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to run script. Error returned was: " + ex.Message, "Error running script", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (this.m_scriptDialog != null)
                {
                    this.m_scriptDialog.Close();
                    this.m_scriptDialog = null;
                }
            }
        }

        /// <summary>
        /// Adds new fixed markers
        /// </summary>
        /// <param name="xAxisPosition">The x axis position.</param>
        /// <param name="indexOfTrace">The index of trace.</param>
        public virtual void AddFixedMarker(PhysicalValue xAxisPosition, int indexOfTrace)
        {

            // Analysis is enabled when the first marker is about to be added, so it is requested
            // only while the count is zero.
            if (_fixedMarkerController.Markers.Number == 0)
                m_gui.EnableAnalysis(this, new AnalysisControllerEventArgs(_fixedMarkerController));

            // When the limit is reached, the marker is not added and the user is only informed.
            // The count is compared for equality, so the limit is expected never to be exceeded.
            if (_fixedMarkerController.Markers.Number == FixedMarkerAnalysis.MAX_MARKER_NUM)
            {
                MessageBox.Show(string.Format("The number of fixed markers is limited to {0:D}", FixedMarkerAnalysis.MAX_MARKER_NUM), "Max Fixed Markers", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // The trace index is cast to uint, so a negative index turns into a very large
                // value.
                _fixedMarkerController.AddMarker((uint)indexOfTrace, xAxisPosition);
                MainMenuController menu = m_uiControllers.GetMainMenuController();
                menu.UpdateCurrentSubMenu();
                ((StatusUpdateInterface)m_gui).ShowStatusMessage(string.Empty);
                m_uiControllers.OnUpdateGraph(false, false, false);
            }

        }

        /// <summary>Setup the fixed markers to be placed at the peaks available.</summary>
        public virtual void AddFixedMarkersToPeaks()
        {
            if (_fixedMarkerController.Markers.Number == 0)
                m_gui.EnableAnalysis(this, new AnalysisControllerEventArgs(_fixedMarkerController));

            // If marking finds nothing, analysis is disabled again. This undoes the enabling above
            // when the list started empty.
            _fixedMarkerController.MarkAllPeaks();
            if (0 == _fixedMarkerController.Markers.Number)
            {
                ((StatusUpdateInterface)m_gui).ShowStatusMessage("No peaks could be found. Please check the Peak Track settings in the Settings dialog and try again.");
                m_gui.DisableAnalysis(this, new AnalysisControllerEventArgs(_fixedMarkerController));
            }
            else
            {
                MainMenuController menu = m_uiControllers.GetMainMenuController();
                menu.UpdateCurrentSubMenu();
                ((StatusUpdateInterface)m_gui).ShowStatusMessage(string.Empty);
                m_uiControllers.OnUpdateGraph(false, false, false);
            }
        }

        /// <summary>Setup the fixed markers to be places at the valleys available.</summary>
        public virtual void AddFixedMarkersToValleys()
        {
            if (_fixedMarkerController.Markers.Number == 0)
                m_gui.EnableAnalysis(this, new AnalysisControllerEventArgs(_fixedMarkerController));

            // The same rule applies as for peaks: an empty result disables the fixed-marker
            // analysis.
            _fixedMarkerController.MarkAllValleys();
            if (0 == _fixedMarkerController.Markers.Number)
            {
                ((StatusUpdateInterface)m_gui).ShowStatusMessage("No valleys could be found, please check the valley-search settings and try again.");
                m_gui.DisableAnalysis(this, new AnalysisControllerEventArgs(_fixedMarkerController));
            }
            else
            {
                MainMenuController menu = m_uiControllers.GetMainMenuController();
                menu.UpdateCurrentSubMenu();
                ((StatusUpdateInterface)m_gui).ShowStatusMessage(string.Empty);
                m_uiControllers.OnUpdateGraph(false, false, false);
            }
        }

        /// <summary>
        /// Removes the fixed marker nearest to the given position; with none left the fixed-marker
        /// analysis is disabled, as RemoveAllFixedMarkers does.
        /// </summary>
        /// <param name="xAxisPosition">The x axis position.</param>
        public virtual void RemoveNearestFixedMarker(PhysicalValue xAxisPosition)
        {
            FixedMarker nearest = _fixedMarkerController.GetNearestMarker(xAxisPosition);
            if (null == nearest)
                return;

            _fixedMarkerController.RemoveMarker(nearest);
            if (0 == _fixedMarkerController.Markers.Number)
                m_gui.DisableAnalysis(this, new AnalysisControllerEventArgs(_fixedMarkerController));
            MainMenuController menu = m_uiControllers.GetMainMenuController();
            menu.UpdateCurrentSubMenu();
            ((StatusUpdateInterface)m_gui).ShowStatusMessage(string.Empty);
            m_uiControllers.OnUpdateGraph(false, false, false);
        }

        /// <summary>
        /// This function removes all the fixed markers from the display.
        /// </summary>
        public virtual void RemoveAllFixedMarkers()
        {
            // Analysis is disabled unconditionally, even if there were no markers to remove.
            _fixedMarkerController.RemoveAll();
            m_gui.DisableAnalysis(this, new AnalysisControllerEventArgs(_fixedMarkerController));
            MainMenuController menu = m_uiControllers.GetMainMenuController();
            menu.UpdateCurrentSubMenu();
            ((StatusUpdateInterface)m_gui).ShowStatusMessage(string.Empty);
            m_uiControllers.OnUpdateGraph(false, false, false);
        }

        /// <summary>
        /// Shows the calibration assistant.
        /// </summary>
        public void ShowCalibrationAssistant()
        {
            // Create an instance of the form
            OSA osa = GlobalData.DeviceManager().GetActive<OSA>();
            // The calibration assistant opens only for a real, non-virtual active OSA. Only one
            // instance exists at a time; a second request just brings the open window to the
            // front.
            if ((osa != null) && !osa.IsVirtual)
            {
                if (m_calibrationAssistant == null)
                {
                    m_calibrationAssistant = new CalibrationAssistant(osa, GlobalData.UserSettings().UserExperienceLevel);
                    // These subscriptions are removed in formCalibrationAssistant_Closed, which
                    // also clears the field so that the next request creates a new window.
                    m_calibrationAssistant.FormClosed += formCalibrationAssistant_Closed;
                    m_calibrationAssistant.InstrumentCalibrationChanged += new InstrumentCalibrationChangeHandle(OnInstrumentCalibrationChanged);
                    m_calibrationAssistant.Show();
                }
                else
                {
                    m_calibrationAssistant.BringToFront();
                }
            }
        }

        /// <summary>
        /// Shows the motor calibration assistant.
        /// </summary>
        public void ShowMotorCalibrationAssistant()
        {
            // Create an instance of the form
            OSA osa = GlobalData.DeviceManager().GetActive<OSA>();

            if (osa == null)
            {
                return;
            }

            // There is at most one motor calibration window. The field is cleared on close through
            // the stored handler, so that the same delegate instance can be unsubscribed.
            if (this.m_motorcalibrationAssistant == null)
            {
                MotorCalibrationWindow motorCalibration = new MotorCalibrationWindow(osa);
                this.m_motorcalibrationAssistant = motorCalibration;

                // To recode motor calibration closed signal
                this.m_motorcalibrationAssistant.Closed += motorCalibrationClosedHandler;

                this.m_motorcalibrationAssistant.Show();
            }
            else
            {
                this.m_motorcalibrationAssistant.BringToFront();
            }
        }

        private void formCalibrationAssistant_Closed(object sender, FormClosedEventArgs e)
        {
            // Unsubscribing with a new delegate works because delegate equality compares the
            // target and the method.
            m_calibrationAssistant.FormClosed -= formCalibrationAssistant_Closed;
            m_calibrationAssistant.InstrumentCalibrationChanged -= new InstrumentCalibrationChangeHandle(OnInstrumentCalibrationChanged);
            m_calibrationAssistant = null;
        }

        private void OnInstrumentCalibrationChanged()
        {
            // Power calibration coefficients are reloaded only if the active spectrum device
            // supports user power calibration. Other devices are ignored.
            IDeviceWithUserCalibratablePower dev = GlobalData.DeviceManager().GetActive<ISpectrumDevice>() as IDeviceWithUserCalibratablePower;
            if (dev != null)
                dev.ReadPowerCalibrationCoefficients();
        }

        void motorCalibration_Closed(object sender, EventArgs e)
        {
            // remove the event attached
            this.m_motorcalibrationAssistant.Closed -= motorCalibrationClosedHandler;
            this.m_motorcalibrationAssistant = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanChangeToThisYAxisScaling(AxisScaling newScaling,
            SoftwareSettings settings)
        {
            if (!settings.IsShowingSpectrum && !settings.IsShowingRawSpectrum)
                return false;

            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanSetThisXAxisUnit(Unit newXAxisUnit, SoftwareSettings settings)
        {
            // In the spectrum view only legal spectrum X units are accepted. The interferogram,
            // raw interferogram, oscilloscope and raw spectrum views accept no unit change here at
            // all.
            if (settings.IsShowingSpectrum && !UnitProperties.IsLegalSpectrumXaxisUnit(newXAxisUnit))
                return false;
            if (settings.IsShowingInterferogram || settings.IsShowingRawInterferogram ||
                settings.IsShowingOscilloscopeSampling || settings.IsShowingRawSpectrum)
                return false;
            return true;
        }

        private void ApplyNewXAxisUnit(Unit newUnit, Unit oldUnit)
        {
            // The comparison uses the != operator defined for Unit; the settings are written at
            // the end only when this reports a change.
            bool unitChanged = newUnit != GlobalData.UserSettings().xAxisUnit;
            if (unitChanged)
            {
                GlobalData.UserSettings().xAxisUnit = newUnit;
            }
            // Traces, user interface controllers and analyses are notified even when the unit did
            // not change. OnUserSettingsChange relies on this to refresh everything from the
            // current settings by passing the same unit again.
            m_traceController.OnXAxisUnitChange(newUnit);
            m_uiControllers.OnXAxisUnitChange(newUnit);
            m_analysis.UpdateDisplayUnits();

            // This line is needed to propagate the xAxisUnit change to LibSettings.UserSettings.Data.plotSettings
            GlobalData.UserSettings().xAxisUnit = GlobalData.UserSettings().xAxisUnit;

            // The unit is stored only in the display block of the view currently shown, checked in
            // this order. Spectrum is the fallback when none of the other views is active.
            if (GlobalData.UserSettings().IsShowingInterferogram)
            {
                GlobalData.UserSettings().InterferogramDisplay.XAxisUnit = GlobalData.UserSettings().xAxisUnit;
            }
            else if (GlobalData.UserSettings().IsShowingRawInterferogram)
            {
                GlobalData.UserSettings().RawInterferogramDisplay.XAxisUnit = GlobalData.UserSettings().xAxisUnit;
            }
            else if (GlobalData.UserSettings().IsShowingOscilloscopeSampling)
            {
                GlobalData.UserSettings().OscilloscopeSamplingDisplay.XAxisUnit = GlobalData.UserSettings().xAxisUnit;
            }
            else if (GlobalData.UserSettings().IsShowingRawSpectrum)
            {
                GlobalData.UserSettings().RawSpectrumDisplay.XAxisUnit = GlobalData.UserSettings().xAxisUnit;
            }
            else
            {
                GlobalData.UserSettings().SpectrumDisplay.XAxisUnit = GlobalData.UserSettings().xAxisUnit;
            }

            // The controller writes its settings only if the X axis unit has changed; otherwise 
            // the writing occurs within the enabling control.
            if (unitChanged)
            {
                m_settingsWriter.Write(GlobalData.UserSettings());
            }

        }

        private void ApplyNewPrimaryYAxisUnit(Unit newUnit, Unit oldUnit)
        {
            GlobalData.UserSettings().PrimaryYAxisUnit = newUnit;
            m_traceController.OnPrimaryYAxisUnitChange(newUnit);
            m_uiControllers.OnPrimaryYAxisUnitChange(newUnit);
            m_analysis.UpdateDisplayUnits();

            // Listeners are notified after the traces and analyses have the new unit, and the
            // settings are written last.
            UnitChangeEventArgs eventArgs = new UnitChangeEventArgs(newUnit);
            EventHandler<UnitChangeEventArgs> handler = OnPrimaryYAxisUnitChange;
            if (handler != null)
            {
                handler(this, eventArgs);
            }

            m_settingsWriter.Write(GlobalData.UserSettings());

        }

        private void ApplyNewSecondaryYAxisUnit(Unit newUnit, Unit oldUnit)
        {
            GlobalData.UserSettings().SecondaryYAxisUnit = newUnit;
            m_traceController.OnSecondaryYAxisUnitChange(newUnit);
            m_uiControllers.OnSecondaryYAxisUnitChange(newUnit);
            m_analysis.UpdateDisplayUnits();

            UnitChangeEventArgs eventArgs = new UnitChangeEventArgs(newUnit);
            EventHandler<UnitChangeEventArgs> handler = OnSecondaryYAxisUnitChange;
            if (handler != null)
            {
                handler(this, eventArgs);
            }

            m_settingsWriter.Write(GlobalData.UserSettings());
        }

        private Unit ChangeYAxisPowerMode_GetNewYAxisUnit(PlotAxis axis, AxisPowerMode newPowerMode,
            SoftwareSettings settings)
        {
            // Linear mode maps two unit codes to their counterpart unit classes, and any other
            // mode maps two other codes back. A unit not covered by this mapping gives null, so
            // the caller keeps the existing unit.
            Unit axisUnit = settings.AxisUnit(axis);
            if (newPowerMode == AxisPowerMode.PowerDensity)
            {
                if (axisUnit == 32773)
                {
                    return new MilliWattPerXUnit();
                }
                if (axisUnit == 32771)
                {
                    return new PowerdBmPerXUnit();
                }
                return null;
            }
            if (axisUnit == 32774)
            {
                return new MilliWatt();
            }
            if (axisUnit == 32772)
            {
                return new PowerdBm();
            }
            return null;
        }



        private void OnScriptCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.m_scriptDialog.Close();
            this.m_uiControllers.UpdateAcquisitionControls();
        }

        /// <summary>
        /// Shows the dialog of a single-value device, one dialog per device serial: an open one is
        /// brought to the front.
        /// </summary>
        public void ShowSingleValueDeviceDialog(ISingleValueDevice device)
        {
            foreach (SingleValueDeviceDialogController open in m_singleValueDeviceDialog)
            {
                if (open.DeviceSerial() == device.GetSerial() && open.IsShowing())
                {
                    open.BringToFront();
                    return;
                }
            }
            // Controllers whose dialog was closed are dropped before a new one is kept.
            var closed = new List<SingleValueDeviceDialogController>();
            foreach (SingleValueDeviceDialogController controller in m_singleValueDeviceDialog)
            {
                if (!controller.IsShowing())
                    closed.Add(controller);
            }
            foreach (SingleValueDeviceDialogController controller in closed)
                m_singleValueDeviceDialog.Remove(controller);

            var newController = new SingleValueDeviceDialogController(device);
            m_singleValueDeviceDialog.AddLast(newController);
            newController.Show();
        }

        private void OnShowSingleValueDeviceDialog(object sender, EventArgs e)
        {
            // Only menu items whose Tag holds a single-value device open a dialog. Any other
            // sender or tag is ignored.
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                ISingleValueDevice device = menuItem.Tag as ISingleValueDevice;
                if (device == null)
                    return;
                this.ShowSingleValueDeviceDialog(device);
            }
        }
    }
}
