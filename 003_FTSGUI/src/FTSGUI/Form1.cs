/*
 * Builds and runs the application's main window and gives other code access to its traces. The
 * host first supplies the collaborators through the Set* methods: menu, display, settings row,
 * analysis manager and data collection. Setup then dereferences them in order: it wires the five
 * view-specific trace collections, registers data, analysis, traces and view with the
 * MainViewController, loads plugins and reference data, creates the controls, re-applies OSA modes
 * and builds the analysis mode controllers. Acquisition results reach the form through events of
 * the DataUpdateController created in SetDataCollection. Trace reads go through GetTrace, which
 * picks the collection for a DisplayView and range-checks the index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Linq;

using DataPlot;
using LinePlot;
using SelteTia;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using System.Security.Cryptography;
using RalleLin.Devices;
using FTSUserInterface.Analysis;
using FTSGUIController;
using FTSUserInterface;
using FTSUserInterface.Controllers.FileIO;

using FTSUserInterface.Controls;
using FTSUserInterface.Controllers;
using FTSUserInterface.Dialogs;
using FTSUserInterface.MainWindow;

using System.Windows.Forms.Integration;


namespace FTSGUI
{
    using FTSCalibrationAssistant;

    internal partial class Form1 : FTSUserInterface.Printing.PrintableForm, FTSGUIMainUserInterface, ITraceFileIOInterface, RalleLin.IUserInterface
    {

        #region Fields

        /// <summary>
        /// Starts as false in the constructor; together with m_scriptFileToRun it describes a
        /// script queued for execution.
        /// </summary>
        private bool m_isScriptToRun;
        private string m_scriptFileToRun;
        private System.Windows.Forms.Panel graphPanel;
        private DataPlotControl display;
        private GeneralDataPlot displayGeneral;
        private LinePlotControl lpZoomOutGraph;
        private MainMenuController m_mainMenu;
        private SettingsRowController settingsBar;
        private StatusBarController statusBar;
        /// <summary>
        /// Typed as a view interface, so the concrete marker panel can vary.
        /// </summary>
        private FTSUserInterface.MainWindow.Views.IMovableMarkerView movableMarkerPanel;
        private TraceLabelPanel traceLabelPanel;
        private System.Windows.Forms.Panel graphAndTraceLabelPanelContainer;
        /// <summary>
        /// Exposes the analysis area, whose visibility Setup switches off at startup.
        /// </summary>
        private IDisplaySplitter graphAndAnalysisAreaContainer;
        /// <summary>
        /// Panel1 holds the zoom-out graph; Setup collapses it and clears ShowingZoomOutSpectrum to
        /// match.
        /// </summary>
        private System.Windows.Forms.SplitContainer graphAndZoomOutGraphContainer;
        /// <summary>
        /// Readonly and assigned before the constructor's try block, so it is set even when the
        /// rest of construction fails.
        /// </summary>
        private readonly FormState m_formState;
        private System.Windows.Forms.OpenFileDialog openSpecFileDialog;
        private System.Windows.Forms.SaveFileDialog saveDataFileDialog;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created in SetDataCollection; its update and error events drive the form's OnUpdated*
        /// and acquisition error handlers.
        /// </summary>
        private IDataUpdateController m_dataController;
        private OSADeviceController m_OSAController;
        private MainViewController m_controller;
        private IDataCollection m_dataCollection;
        /// <summary>
        /// Points at one of the five view collections below, chosen in SetupTraces from the user's
        /// current view setting, and is passed to the controller in Setup.
        /// </summary>
        private ITraceCollection m_traces;
        private ITraceCollection m_spectrumTraces;
        /// <summary>
        /// Kept as the concrete InterferogramTraceCollection type, because SetupTraces calls
        /// EnableScalingOfInterferograms on it.
        /// </summary>
        private InterferogramTraceCollection m_interferogramTraces;
        private ITraceCollection m_rawInterferogramTraces;
        private ITraceCollection m_rawSpectrumTraces;
        private ITraceCollection m_oscilloscopeSamplingTraces;
        private IAnalysisManager m_analysis;
        private IAdvancedMathWindow m_traceMathDialog;
        /// <summary>
        /// Each controller made by InitializeAnalysisMode is appended here in creation order; the
        /// list exists only after InitAnalysisModes starts.
        /// </summary>
        private LinkedList<IAnalysisController> m_createdAnalysisModes;
        private DisplayWrapper m_displayWrapper;
        private LoadTraceFromFileController m_traceReadController;
        private MovableMarkerSearch m_movableMarkerPeakSearcher;
        private IAutoSaveManager m_autoSave;
        private OverlayMessageHelper m_overlayHelper;
        /// <summary>
        /// Created in Setup and also handed to the main menu view, so both share one overlay.
        /// </summary>
        private PleaseWaitOverlay m_waitOverlay;
        private string statusBarMessage;
        private CalibrationAssistant formCalibrationAssistant;

        #endregion

        #region Constructor & Destructor

        public Form1(MainViewController controller) 
        {
            // Created outside the try, so it exists even if a later step throws.
            m_formState = new FormState();
            try
            {
                m_controller = controller;

                // These subscriptions tie the form to the controller, the window closing events
                // and the device manager before any Set* call is made.
                m_controller.OnXAxisUnitChange += this.OnXAxisUnitChange;
                Closing += this.OnApplicationAboutToClose;
                Application.ApplicationExit += OnApplicationClosing;

                GlobalData.DeviceManager().OnDeviceListChanged += this.OnDeviceListChanged;

                m_isScriptToRun = false;
                m_scriptFileToRun = string.Empty;

                // The form registers itself both as the main trace-loading interface and as the
                // main window, so other code can reach it through SingletonResources.
                SingletonResources.RegisterMainTraceLoadInterface(this);
                SingletonResources.RegisterMainWindow(this);
            }
            catch
            {
                // A partly built form releases what it holds; the bare throw then passes the
                // original exception and stack trace to the caller.
                Dispose(true);
                throw;
            }

        }

        #endregion

        #region Public API Functions

        /// <summary>
        /// Sets the same field as SetAnalysisModels; whichever is called last wins. Setup passes
        /// the value to m_controller.RegisterAnalysis.
        /// </summary>
        public void SetAnalysisManager(IAnalysisManager m)
        {
            this.m_analysis = m;
        }

        public void SetAnalysisModels(IAnalysisManager m)
        {
            m_analysis = m;
        }

        /// <summary>
        /// Must be called before Setup, which reads m_mainMenu.m_view right away to attach the wait
        /// overlay.
        /// </summary>
        public void SetMainMenuSystem(MainMenuController s)
{
            m_mainMenu = s;
        }

        public void SetDisplay(DataPlotControl d)
        {
            this.display = d;
            // Key presses in the plot control are routed to the form's OnProcessPressedKey
            // handler.
            this.display.ProcessPressedKey += new KeyPressedEventHandler(this.OnProcessPressedKey);

            // GC.KeepAlive keeps the form reachable at least until this point; the same call ends
            // most methods here.
            System.GC.KeepAlive(this);
        }

        public void SetSecondaryDisplay(LinePlotControl l)
        {
            this.lpZoomOutGraph = l;
        }

        /// <summary>
        /// Must run before Setup, because SetupTraces and RegisterData both dereference
        /// m_dataCollection.
        /// </summary>
        public void SetDataCollection(IDataCollection data)
        {
            m_dataCollection = data;
            IDataCollection dataCollection = m_dataCollection;
            // The update controller gets the global device manager and user settings along with
            // the collection, and raises one event per kind of acquired data.
            m_dataController = new FTSUserInterface.Data.DataUpdateController(GlobalData.DeviceManager(), dataCollection, GlobalData.UserSettings());
            m_dataController.InterferogramsUpdated +=  new System.EventHandler<RalleLin.DataUpdateEventArgs>(OnUpdatedInterferogram);
            m_dataController.SpectraUpdated +=  new System.EventHandler<RalleLin.DataUpdateEventArgs>(OnUpdatedSpectrum);
            m_dataController.RawInterferogramsUpdated +=  new System.EventHandler<RalleLin.DataUpdateEventArgs>(OnUpdatedRawInterferogram);
            m_dataController.RawSpectraUpdated +=  new System.EventHandler<RalleLin.DataUpdateEventArgs>(OnUpdatedRawSpectrum);
            m_dataController.OscilloscopeSamplingsUpdated +=  new System.EventHandler<RalleLin.DataUpdateEventArgs>(OnUpdatedOscilloscopeSampling);
            // Fatal and temporary acquisition errors go to separate handlers, so the form can
            // react differently to each.
            m_dataController.FatalAcquisitionError +=  new System.EventHandler<RalleLin.Devices.DeviceExceptionEventArgs>(OnFatalAcquisitionError);
            m_dataController.TemporaryAcquisitionError +=  new System.EventHandler<RalleLin.Devices.DeviceExceptionEventArgs>(OnTemporaryAcquisitionError);

            System.GC.KeepAlive(this);
        }

        public void SetSettingsRow(FTSGUIController.SettingsRowController v)
        {
            this.settingsBar = v;
        }

        /// <summary>
        /// Ordering matters here: SetupTraces must run before RegisterTraces, which needs m_traces.
        /// InitializeComponent runs inside this method, not in the constructor, so the panels and
        /// splitters exist only from that point on.
        /// </summary>
        public void Setup()
        {
            // Each phase below is bracketed by Stop, a Debug.WriteLine of the elapsed
            // milliseconds, and Start, giving a per-phase timing trace in the debug output.
            PerformanceTiming timeIt = new PerformanceTiming();
            timeIt.Start();

            var waitOverlay = new PleaseWaitOverlay();
            m_waitOverlay = waitOverlay;
            // The overlay is owned by the form, so it stays tied to the main window while startup
            // messages are shown.
            WindowsFormsUtil.SetOwnerOfWindow(this, waitOverlay);

            m_mainMenu.m_view.SetupOverlay(m_waitOverlay);
            ShowWaitOverlay("Starting the OSA application...");

            TraceLogGUI.AddTrace(TraceLogLevel.Information, GlobalData.SystemSettings().SoftwareVersion);
            SetupTraces();

            m_controller.RegisterData(m_dataCollection);
            m_controller.RegisterAnalysis(m_analysis);
            m_controller.RegisterTraces(m_traces);
            // The form is passed twice, as the two interfaces RegisterView expects, along with the
            // plot display.
            m_controller.RegisterView(this, this, Display);


            timeIt.Stop();
            System.Diagnostics.Debug.WriteLine(String.Format("+++ Starting the GUI took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
            timeIt.Start();
        
            // Initialize Devices

            ShowWaitOverlay("Initializing Devices, Please Wait");
            
            var startup = new ApplicationStartup();
            // Plugins come from the user settings list; OnInitializeDevicesDone is passed as the
            // callback for when device initialization finishes.
            startup.LoadPlugins(GlobalData.DeviceManager(), GlobalData.UserSettings().Plugins, this.OnInitializeDevicesDone);

            timeIt.Stop();
            System.Diagnostics.Debug.WriteLine(String.Format("+++ Loading plug-ins took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
            timeIt.Start();

            // Load the HITRAN reference database
            startup.LoadReferenceDatabase();

            timeIt.Stop();
            System.Diagnostics.Debug.WriteLine(String.Format("+++ Loading HITRAN references took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
            timeIt.Start();

            timeIt.Stop();
            System.Diagnostics.Debug.WriteLine(String.Format("+++ Initializing devices took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
            timeIt.Start();

            // Both settings objects are disposed when this block ends, and the block wraps the
            // rest of the setup.
            using (var acquisitionSettings = new FTSAcquisitionSettings(0))
            using (var instrumentSettings = new FTSInstrumentSettings(0))
            {
                // For each quantity the acquisition does not measure, the manual value from the
                // user environment settings is written to the instrument settings instead:
                // temperature in degC, pressure in hPa, humidity in percent.
                if (!acquisitionSettings.MeasureTemperature) { instrumentSettings.Temperature = GlobalData.UserSettings().environment.manuallySetTemperature_degC; }
                if (!acquisitionSettings.MeasurePressure) { instrumentSettings.Pressure = GlobalData.UserSettings().environment.manuallySetPressure_hPa; }
                if (!acquisitionSettings.MeasureHumidity) { instrumentSettings.Humidity = GlobalData.UserSettings().environment.manuallySetHumidity_percent; }

                Form1_Init_SetupTraces();

                timeIt.Stop();
                Debug.WriteLine(String.Format("+++ Setting up traces took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
                timeIt.Start();

                // Creates the form's controls; code after this point can use
                // graphAndZoomOutGraphContainer, traceLabelPanel and the other designer fields.
                InitializeComponent();
                SetupMenuConnections();

                timeIt.Stop();
                Debug.WriteLine(String.Format("+++ Initializing the GUI components took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
                timeIt.Start();


                // Applies the user settings to the freshly created controls before the startup
                // view state below overrides some of them.
                m_controller.OnUserSettingsChange(true);
                m_mainMenu.ShowSubMenu(MainMenuController.SubMenu.Instrument);
                // The connect-devices and device-dialog buttons start disabled.
                m_mainMenu.m_view.tsbConnectDevices.Enabled = false;
                m_mainMenu.m_view.tsbViewDeviceDialog.Enabled = false;
                // Startup state: the zoom-out graph is collapsed, its settings flag is cleared to
                // agree, and the analysis area is hidden.
                graphAndZoomOutGraphContainer.Panel1Collapsed = true;
                GlobalData.UserSettings().ShowingZoomOutSpectrum = false;
                graphAndAnalysisAreaContainer.AnalysisArea.Show = false;

                timeIt.Stop();
                System.Diagnostics.Debug.WriteLine(String.Format("+++ Applying GUI settings took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
                timeIt.Start();

                m_controller.UpdateSingleValueDeviceList();

                timeIt.Stop();
                Debug.WriteLine(String.Format("+++ Updating Single Value Devices took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
                timeIt.Start();

                // With no OSA devices, the secondary X axis gets a fixed zoom range of 0 to 10;
                // otherwise the devices are registered and their modes set.
                var OSAs = GlobalData.DeviceManager().ListAll<OSA>();
                if (OSAs.Length == 0)
                {
                    this.display.m_displaySettings[PlotAxis.SecondaryXAxis].zoomRange.min = 000;
                    this.display.m_displaySettings[PlotAxis.SecondaryXAxis].zoomRange.max = 10;
                }
                else
                {
                    OSAController.RegisterOSADevices(OSAs);
                    foreach (OSA osa in OSAs)
                    {
                        try
                        {
                            // Writes each device's current resolution mode back to it. A
                            // DeviceFailureException is logged with its instrument error code, and
                            // any other exception is dropped, so one failing device or mode does
                            // not stop the setup of the rest.
                            osa.ResolutionMode.Set(osa.ResolutionMode.CurrentValue());
                        }
                        catch (DeviceFailureException exception)
                        {
                            System.Diagnostics.Debug.WriteLine(exception.Message + ". Error code was: " + exception.InstrumentErrorCode + ". StackTrace: " + exception.StackTrace);
                        }
                        catch (Exception) { }
                        try
                        {
                            // Does the same for the sensitivity mode, in its own try, so a failed
                            // resolution step does not skip this one.
                            osa.SensitivityMode.Set(osa.SensitivityMode.CurrentValue());
                        }
                        catch (DeviceFailureException exception)
                        {
                            System.Diagnostics.Debug.WriteLine(exception.Message + ". Error code was: " + exception.InstrumentErrorCode + ". StackTrace: " + exception.StackTrace);

                        }
                        catch (Exception) { }

                    }
                }


                timeIt.Stop();
                Debug.WriteLine(String.Format("+++ Setting up the display settings took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
                timeIt.Start();

                // Runs after InitializeComponent and the menu setup, since each mode is bound to a
                // menu button.
                InitAnalysisModes();

                timeIt.Stop();
                Debug.WriteLine(String.Format("+++ Setting up the analysis modes took: {0:N} ms", timeIt.GetElapsedMilliseconds()));
                timeIt.Start();

                settingsBar.Update();
                // The trace label panel is told which view the user settings show, so its labels
                // match m_traces.
                this.traceLabelPanel.SetDisplayView(GlobalData.UserSettings().DisplayView);

                // Allow the user to drag files into our application
                this.AllowDrop = true;
                // The form and the trace label panel get the same enter and drop handlers, so a
                // file can be dropped on either.
                this.DragEnter += new DragEventHandler(this.OnDragEnterSPF);
                this.DragDrop += new DragEventHandler(this.OnDragDropSPF);
                this.traceLabelPanel.DragEnter += new DragEventHandler(this.OnDragEnterSPF);
                this.traceLabelPanel.DragDrop += new DragEventHandler(this.OnDragDropSPF);

                this.WindowState = FormWindowState.Maximized;

                // The controller is registered as owner of single value devices only after all the
                // wiring above is done.
                ControllerFactory.Instance().RegisterSingleValueDeviceOwner(m_controller);

                timeIt.Stop();
                Debug.WriteLine(String.Format("+++ Finalizing the setup took: {0:N} ms", timeIt.GetElapsedMilliseconds()));

                // The calibration range warning and the command-line check run after the window is
                // fully set up.
                this.WarnUserOfDeviceCalibrationRange();
                this.CheckCommandLineArguments();

                // The update check runs last, with the main menu controller cast to IMainMenu.
                ApplicationStartup.CheckForUpdates((FTSUserInterface.Controls.IMainMenu)m_controller.GetMainMenuController(), this, GlobalData.DeviceManager(), GlobalData.UserSettings());
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Called from Setup before the controller gets m_traces. Fetches the per-view collections,
        /// hooks each one's OnChangeTrace to its own handler, and applies the interferogram scaling
        /// setting.
        /// </summary>
        public void SetupTraces()
        {
            m_spectrumTraces = m_dataCollection.GetTracesInView(DisplayView.Spectrum);
            // The cast throws InvalidCastException if the interferogram view does not return an
            // InterferogramTraceCollection.
            m_interferogramTraces = (InterferogramTraceCollection)m_dataCollection.GetTracesInView(DisplayView.Interferogram);
            m_rawInterferogramTraces = m_dataCollection.GetTracesInView(DisplayView.RawInterferogram);
            m_oscilloscopeSamplingTraces = m_dataCollection.GetTracesInView(DisplayView.OscilloscopeSampling);
            m_rawSpectrumTraces = m_dataCollection.GetTracesInView(DisplayView.RawSpectrum);

            m_spectrumTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnCalculatedSpectrumTrace);
            m_interferogramTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnCalculatedInterferogramTrace);
            {
                bool enableScaled = GlobalData.UserSettings().InterferogramDisplay.scaleInterferogramToPercent;
                m_interferogramTraces.EnableScalingOfInterferograms(enableScaled);
            }
            m_rawInterferogramTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnCalculatedRawInterferogramTrace);
            m_oscilloscopeSamplingTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnCalculatedOscilloscopeSamplingTrace);
            m_rawSpectrumTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnCalculatedRawSpectrumTrace);
            // Precedence when several flags are set: interferogram, raw interferogram,
            // oscilloscope sampling, raw spectrum, and spectrum when none is set. For example,
            // with both IsShowingInterferogram and IsShowingRawSpectrum true, m_traces becomes the
            // interferogram collection.
            if (GlobalData.UserSettings().IsShowingInterferogram) { m_traces = m_interferogramTraces; }
            else if (GlobalData.UserSettings().IsShowingRawInterferogram) { m_traces = m_rawInterferogramTraces; }
            else if (GlobalData.UserSettings().IsShowingOscilloscopeSampling) { m_traces = m_oscilloscopeSamplingTraces; }
            else if (GlobalData.UserSettings().IsShowingRawSpectrum) { m_traces = m_rawSpectrumTraces; }
            else { m_traces = m_spectrumTraces; }
        }

        /// <summary>
        /// Order matters: the peak track controller is made before OSNR and fixed markers, which
        /// receive it, and the valley track controller before fixed markers. The list is created
        /// first, because InitializeAnalysisMode appends to it.
        /// </summary>
        public void InitAnalysisModes()
        {
            var menu = m_mainMenu.m_view;
            m_createdAnalysisModes = new LinkedList<IAnalysisController>();

            InitializeAnalysisMode(new WavelengthMeterAnalysis(), menu.tsbWavemeter);
            InitializeAnalysisMode(new CoherenceLengthAnalysis(), menu.tsbCoherence);
            InitializeAnalysisMode(new DetectorSignalAnalysis(), menu.tsbDetectorSignal);
            InitializeAnalysisMode(new PowerAnalysis(), menu.tsbPower);
            InitializeAnalysisMode(new StatisticsAnalysis(), menu.tsbStatistics);
            InitializeAnalysisMode(new CurveFitAnalysis(), menu.tsbCurveFitAnalysis);
            // The controller returned for each mode is cast with as, to the type the later wiring
            // needs.
            m_controller.PeakTrack = InitializeAnalysisMode(new PeakTrackAnalysis(), menu.tsbPeakTracking) as PeakTrackAnalysisController;
            (InitializeAnalysisMode(new OSNRAnalysis(), menu.tsbOSNR) as OSNRAnalysisController).SetPeakTrackController(m_controller.PeakTrack);
            InitializeAnalysisMode(new ORRAnalysis(), menu.tsbORR);
            ValleyTrackAnalysisController valleyController = InitializeAnalysisMode(new ValleyTrackAnalysis(), menu.tsbValleyTracking) as ValleyTrackAnalysisController;
            InitializeAnalysisMode(new RalleLin.Analysis.ColorAnalysis(), menu.tsbColor);
            InitializeAnalysisMode(new PassFailTestAnalysis(), menu.tsbPassFail);
            InitializeAnalysisMode(new FreeSpaceDetectorSignalAnalysis(), menu.tsbFreeSpaceAlign);
            m_controller.FixedMarkers = (InitializeAnalysisMode(new FixedMarkerAnalysis(), menu.tsbAddFixedMarker) as FixedMarkerAnalysisController);
            m_controller.FixedMarkers.PeakTrackController = m_controller.PeakTrack;
            m_controller.FixedMarkers.ValleyTrackController = valleyController;
            // The fixed marker button is made non-checkable, and its controller is then registered
            // with the main menu.
            menu.tsbAddFixedMarker.Checkable = false;
            m_mainMenu.RegisterFixedMarkers(m_controller.FixedMarkers);

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates a controller for the mode, links it to its menu button both ways through Tag,
        /// and sets the button icon. Saved options are restored from AnalysisSettings, keyed by the
        /// mode's full type name.
        /// </summary>
        public IAnalysisController InitializeAnalysisMode(IAnalysisMode mode, TouchScreenMenuButton button)
        {
            IAnalysisController controller;
            String name = mode.GetType().ToString();

            controller = mode.NewController();

            controller.Tag = button;
            button.Tag = controller;
            button.Image = mode.Icon;

            // Saved options are loaded only when the controller has parameters.
            // PassFailTestAnalysis is always excluded, by its full type name.
            if ((controller.Options.ListAllParameters().Count > 0) && (!name.Equals("RalleLin.Analysis.PassFailTestAnalysis")))
            {
                SoftwareSettings settings = GlobalData.UserSettings();
                if (settings.AnalysisSettings.ContainsKey(name))
                {
                    try
                    {
                        controller.Options.DeSerialize(settings.AnalysisSettings[name]);
                    }
                    catch (TargetInvocationException exception)
                    {
                        // A TargetInvocationException during deserialization is logged and shown
                        // as a warning; the controller keeps its current options and startup goes
                        // on. Other exceptions propagate.
                        Debug.WriteLine(string.Format("+++ Problem loading analysis settings for {0:S}. Error was: {1:S}", name, exception.Message));
                        System.Windows.Forms.MessageBox.Show(String.Format("There was a problem reading the saved user settings. The corrupt setting (in {0:s}) was skipped, but if the problem persists, try deleting the UserSettings.xml file in the AppData folder.", name), "Couldn't read user settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }

            // Appends to the list made by InitAnalysisModes; calling this first fails, because the
            // list is still null.
            m_createdAnalysisModes.AddLast(controller);
            System.GC.KeepAlive(this);
            return controller;
        }

        /// <summary>
        /// Reads the horizontal DPI and stores it in the user settings. On any exception
        /// DefaultScreenDPI is stored instead, and the return value is read back from the settings
        /// so it always matches the stored value.
        /// </summary>
        public double GetScreenResolution_DPI()
        {
            double returnVal;
            try
            {
                double dpi = this.CreateGraphics().DpiX;

                GlobalData.UserSettings().ScreenDPI = dpi;
            }
            catch (Exception)
            {
                GlobalData.UserSettings().ScreenDPI = SoftwareSettings.DefaultScreenDPI;
            }
            returnVal = GlobalData.UserSettings().ScreenDPI;
            System.GC.KeepAlive(this);
            return returnVal;
        }

        #endregion

        #region Updating

        /// <summary>
        /// A change of X axis unit only refreshes the status bar.
        /// </summary>
        public void OnXAxisUnitChange(object sender, UnitChangeEventArgs e)
        {
            UpdateStatusbar();
        }

        /// <summary>
        /// Reads the active index of the collection for the view and fetches the trace through the
        /// typed getters, which use GetTrace. An active index outside 0 to Number-1 therefore
        /// raises ArgumentOutOfRangeException; an unhandled view raises an Exception with an empty
        /// message.
        /// </summary>
        public virtual ITrace GetActiveTrace(DisplayView view)
        {
            ITrace activeTrace;
            switch (view)
            {
                case DisplayView.Interferogram:
                    activeTrace = this.GetInterferogramTrace((int)m_interferogramTraces.ActiveTraceIdx);
                    break;
                case DisplayView.Spectrum:
                    activeTrace = this.GetSpectrumTrace((int)m_spectrumTraces.ActiveTraceIdx);
                    break;
                case DisplayView.RawInterferogram:
                    activeTrace = this.GetRawInterferogramTrace((int)m_rawInterferogramTraces.ActiveTraceIdx);
                    break;
                case DisplayView.RawSpectrum:
                    activeTrace = this.GetRawSpectrumTrace((int)m_rawSpectrumTraces.ActiveTraceIdx);
                    break;
                case DisplayView.OscilloscopeSampling:
                    activeTrace = this.GetOscilloscopeSamplingTrace((int)m_oscilloscopeSamplingTraces.ActiveTraceIdx);
                    break;

                default:
                    throw new Exception("");
            }

            System.GC.KeepAlive(this);
            return activeTrace;
        }

        public virtual void SetActiveTrace(DisplayView view, int index)
        {
            // Clamps the index to 0..NumberOfTraces, then casts it to ushort. For example, with
            // NumberOfTraces 8, index -3 becomes 0 and index 12 becomes 8.
            ushort iNewActive = (ushort)Math.Max(0, Math.Min(index, this.NumberOfTraces));
            switch (view)
            {
                case DisplayView.Interferogram:
                    m_interferogramTraces.ActiveTraceIdx = iNewActive;
                    break;
                case DisplayView.Spectrum:
                    m_spectrumTraces.ActiveTraceIdx = iNewActive;
                    break;
                case DisplayView.RawInterferogram:
                    m_rawInterferogramTraces.ActiveTraceIdx = iNewActive;
                    break;
                case DisplayView.RawSpectrum:
                    m_rawSpectrumTraces.ActiveTraceIdx = iNewActive;
                    break;
                case DisplayView.OscilloscopeSampling:
                    m_oscilloscopeSamplingTraces.ActiveTraceIdx = iNewActive;
                    break;

                // Any view not listed sets the spectrum collection's active index.
                default:
                    m_spectrumTraces.ActiveTraceIdx = iNewActive;
                    break;

            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Each case checks the index against that collection's current Number and throws
        /// ArgumentOutOfRangeException, quoting the count, when it is out of range. For example,
        /// with Number 4, index 3 is valid and index 4 throws. An unknown view throws
        /// ArgumentException.
        /// </summary>
        public virtual ITrace GetTrace(DisplayView view, int index)
        {
            switch (view)
            {
                case DisplayView.Spectrum:
                    if (index < 0 || index >= this.m_spectrumTraces.Number)
                    {
                        throw new ArgumentOutOfRangeException("index", "Invalid number passed to GetTrace. The number of traces is currently set to " + this.m_spectrumTraces.Number);
                    }

                    var spectrumTrace = this.m_spectrumTraces[index];
                    System.GC.KeepAlive(this);
                    return spectrumTrace;

                case DisplayView.Interferogram:
                    if (index < 0 || index >= this.m_interferogramTraces.Number)
                    {
                        throw new ArgumentOutOfRangeException("index", "Invalid number passed to GetTrace. The number of traces is currently set to " + this.m_interferogramTraces.Number);
                    }

                    var interferogramTrace = this.m_interferogramTraces[index];
                    System.GC.KeepAlive(this);
                    return interferogramTrace;

                case DisplayView.RawInterferogram:
                    if (index < 0 || index >= this.m_rawInterferogramTraces.Number)
                    {
                        throw new ArgumentOutOfRangeException("index", "Invalid number passed to GetTrace. The number of traces is currently set to " + this.m_rawInterferogramTraces.Number);
                    }

                    var rawInterferogramTrace = this.m_rawInterferogramTraces[index];
                    System.GC.KeepAlive(this);
                    return rawInterferogramTrace;

                case DisplayView.OscilloscopeSampling:
                    if (index < 0 || index >= this.m_oscilloscopeSamplingTraces.Number)
                    {
                        throw new ArgumentOutOfRangeException("index", "Invalid number passed to GetTrace. The number of traces is currently set to " + this.m_oscilloscopeSamplingTraces.Number);
                    }

                    var oscilloscopeSamplingTrace = this.m_oscilloscopeSamplingTraces[index];
                    System.GC.KeepAlive(this);
                    return oscilloscopeSamplingTrace;

                case DisplayView.RawSpectrum:
                    if (index < 0 || index >= this.m_rawSpectrumTraces.Number)
                    {
                        throw new ArgumentOutOfRangeException("index", "Invalid number passed to GetTrace. The number of traces is currently set to " + this.m_rawSpectrumTraces.Number);
                    }

                    var rawSpectrumTrace = this.m_rawSpectrumTraces[index];
                    System.GC.KeepAlive(this);
                    return rawSpectrumTrace;

                default:
                    throw new ArgumentException("Invalid view passed to GetTrace.");
            }
        }

        /// <summary>
        /// Each typed getter below only passes its DisplayView to GetTrace, so they share its range
        /// check and exceptions.
        /// </summary>
        public virtual ITrace GetSpectrumTrace(int index)
        {
            return this.GetTrace(DisplayView.Spectrum, index);
        }

        public virtual ITrace GetInterferogramTrace(int index)
        {
            return this.GetTrace(DisplayView.Interferogram, index);
        }

        public virtual ITrace GetRawInterferogramTrace(int index)
        {
            return this.GetTrace(DisplayView.RawInterferogram, index);
        }

        public virtual ITrace GetOscilloscopeSamplingTrace(int index)
        {
            return this.GetTrace(DisplayView.OscilloscopeSampling, index);
        }

        public virtual ITrace GetRawSpectrumTrace(int index)
        {
            return this.GetTrace(DisplayView.RawSpectrum, index);
        }


        #endregion


    }
}
