/*
 * Starts the application and holds helpers shared by the UI. Main runs a fixed sequence: it
 * creates a named mutex, installs exception handlers, and loads system settings, user settings and
 * history. It then builds the analysis manager, controllers, main form, data collection and plots,
 * and wires them together. Finally it runs the message loop and cleans up devices once the form
 * closes. The other methods label auto-save items, test the zoom state, size a window to the
 * screen, read link or menu tags, seed analysis settings, cap the MaxNumber option, and map
 * toolbar buttons to trace manipulation controllers.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FTSGUI;
using RalleLin;
using RalleLin.Analysis;
using AutoSaveData = RalleLin.AutoSaveData;

internal partial class Module1 {
    [DllImport("User32.dll", EntryPoint = "SetWindowPos")]
    public static extern void SetWindowPos(nint hwnd, nint hwndInsertAfter, int X, int Y, int width, int height, uint flags);

    [DllImport("User32.dll", EntryPoint = "GetSystemMetrics")]
    public static extern int GetSystemMetrics(int which);

    /// <summary>
    /// Trace item types are labelled with their SourceDevice, and spectrum or interferogram item
    /// types with their SourceSerial.
    /// </summary>
    internal static string FormatItemForUser(AutoSaveData.AutoSaveItem item) {
        if (item.SourceType == AutoSaveData.AutoSaveItemType.InterferogramTrace) {
            return "Interferogram Trace " + item.SourceDevice;
        }
        else if (item.SourceType == AutoSaveData.AutoSaveItemType.SpectrumTrace) {
            return "Spectrum Trace " + item.SourceDevice;
        }
        else if (item.SourceType == AutoSaveData.AutoSaveItemType.Spectrum) {
            return "Spectra from " + item.SourceSerial;
        }
        else if (item.SourceType == AutoSaveData.AutoSaveItemType.Interferogram) {
            return "Interferograms from " + item.SourceSerial;
        }
        else if (item.SourceType == AutoSaveData.AutoSaveItemType.RawInterferogramTrace) {
            return "Raw Interferogram Trace " + item.SourceDevice;
        }
        else if (item.SourceType == AutoSaveData.AutoSaveItemType.RawSpectrumTrace) {
            return "Raw Spectrum Trace " + item.SourceDevice;
        }
        else if (item.SourceType == AutoSaveData.AutoSaveItemType.RawSpectrum) {
            return "Raw Spectra from " + item.SourceSerial;
        }
        else if (item.SourceType == AutoSaveData.AutoSaveItemType.RawInterferogram) {
            return "Raw Interferograms from " + item.SourceSerial;
        }
        // Any other source type falls back to the item's own name.
        return item.Name;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsZoomedOutFully(LinePlot.IDataDisplay plot) {
        // Both x limits must match the full extent to within float.Epsilon, the smallest positive
        // float, so this is in effect an exact comparison.
        return Math.Abs(plot.MinX() - plot.FullPlotMinX) < float.Epsilon && Math.Abs(plot.MaxX() - plot.FullPlotMaxX) < float.Epsilon;
    }

    internal static void SetWindowToFullScreen(nint hwnd) {
        // Indices 1 and 0 are the Win32 SM_CYSCREEN and SM_CXSCREEN metrics, the primary screen's
        // height and width in pixels.
        int fullArea_Y = GetSystemMetrics(1);
        int fullArea_X = GetSystemMetrics(0);
        // A zero insert-after handle is HWND_TOP, and 0x40 is SWP_SHOWWINDOW, so the window is
        // shown at the screen origin covering the whole primary screen.
        SetWindowPos(hwnd, IntPtr.Zero, 0, 0, fullArea_X, fullArea_Y, 0x40u);
    }

    [STAThread]
    internal static int Main(string[] args) {
        //Exit code
        int exitCode = 0;

        bool createdNew;
        // createdNew is false when another process already owns a mutex of this name; the only use
        // made of it is the flag stored just below.
        Mutex mutex = new Mutex(initiallyOwned: true, "{9100E965-2CC7-FCBB-3902-C8BC692C7AC4}", out createdNew);
        try {
            // The flag is only recorded here; this method does not stop a second instance from
            // starting.
            GlobalData.UserSettings().FirstInstance = createdNew;
            try {
                var CustomExceptionHandler = new FTSUserInterface.CustomExceptionHandler();
                // The first handler covers exceptions on the UI thread during the message loop,
                // and the second covers unhandled exceptions on any thread.
                Application.ThreadException += new ThreadExceptionEventHandler(CustomExceptionHandler.OnThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CustomExceptionHandler.OnUnhandledException);
                RalleLin.TraceLogGUI.InitTraceGUI();

                Thread.CurrentThread.Name = "MainGUI";

                // Both calls must come before the first window is created, because
                // SetCompatibleTextRenderingDefault throws once a window exists.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(defaultValue: false);

                //First of all, setup the system settings
                SetupSystemSettings();

                //Next, setup the user settings
                SetupUserSettings(args);
                // History is loaded after the user settings, which are read just above.
                GlobalData.ApplicationHistory().LoadFromFile();

                //Setup the analysis manager after the user settings
                var analysisManager = new RalleLin.Analysis.AnalysisManager();

                // The collection starts with the settings, devices and analysis; the form,
                // displays, settings row and menu are registered into it further down.
                var UIcollection = new UIControllerCollection(GlobalData.UserSettings(), GlobalData.DeviceManager(), analysisManager);

                var mainViewController = new MainViewController(UIcollection);

                var form = new Form1(mainViewController);
                // The DPI comes from the constructed form and is stored in the user settings
                // before the plot is built from those same settings.
                GlobalData.UserSettings().ScreenDPI = form.GetScreenResolution_DPI();

                // The number of traces comes from the user settings; the traces for the currently
                // selected DisplayView feed the plot.
                var data = new FTSUserInterface.Data.DataCollection((uint)GlobalData.UserSettings().trace.Number, GlobalData.UserSettings());
                var traces = data.GetTracesInView(GlobalData.UserSettings().DisplayView);

                var plot = new DataPlot.DataPlotControl(GlobalData.UserSettings(), traces)
                {
                    Data = data,
                    ShowTraceLetterInLegend = true
                };

                // Files dropped onto the plot are handled by the form's drag handlers.
                plot.AllowDrop = true;
                plot.DragEnter += form.OnDragEnterSPF;
                plot.DragDrop += form.OnDragDropSPF;

                var secondarySourcePlot = new LinePlot.LinePlotControl();

                // The analysis manager sees every view, not only the one on screen.
                analysisManager.RegisterTraceCollections(data.GetTracesInView(RalleLin.DisplayView.Interferogram),
                                                            data.GetTracesInView(RalleLin.DisplayView.Spectrum),
                                                            data.GetTracesInView(RalleLin.DisplayView.RawInterferogram),
                                                            data.GetTracesInView(RalleLin.DisplayView.RawSpectrum),
                                                            data.GetTracesInView(RalleLin.DisplayView.OscilloscopeSampling));

                analysisManager.RegisterDeviceManager(GlobalData.DeviceManager());
                analysisManager.RegisterUserSettings(GlobalData.UserSettings());

                var settingsRow = new FTSGUIController.SettingsRowController(GlobalData.DeviceManager(), GlobalData.UserSettings());
                var mainMenuSystem = new FTSGUIController.MainMenuController(GlobalData.DeviceManager(), GlobalData.UserSettings());

                // These subscriptions are made before the message loop starts, so instrument
                // changes and initialization progress raised from the UI reach the view controller
                // and the form.
                GlobalData.DeviceManager().OnActiveInstrumentOrChannelChanged += mainViewController.OnUserChangeActiveInstrument;
                GlobalData.DeviceManager().OnInstrumentInitializationStarted += form.OnInitializeInstrumentStart;
                GlobalData.DeviceManager().OnInstrumentInitializationProgress += form.OnInitializeInstrumentProgress;
                GlobalData.DeviceManager().OnInstrumentInitializationDone += form.OnInitializeInstrumentDone;

                // The form receives its parts first; the collection registrations and the menu's
                // display link follow, and the menu reads form.Display only after SetDisplay.
                form.SetAnalysisManager(analysisManager);
                form.SetDisplay(plot);
                form.SetSecondaryDisplay(secondarySourcePlot);
                form.SetSettingsRow(settingsRow);
                form.SetDataCollection(data);
                form.SetMainMenuSystem(mainMenuSystem);

                UIcollection.RegisterGUI(form);
                UIcollection.RegisterDisplays(plot, secondarySourcePlot);
                UIcollection.RegisterSettingsDisplay(settingsRow);
                UIcollection.RegisterMainMenu(mainMenuSystem);
                mainMenuSystem.RegisterDisplay(form.Display);

                // The menu and form are set up only after all wiring is done; Application.Run then
                // blocks until the main form closes.
                mainMenuSystem.InitializeComponent();
                form.Setup();
                Application.Run(form);

                // Devices are cleaned up only when the message loop returns; if an exception
                // reaches the catch below, this cleanup is skipped.
                GlobalData.DeviceManager().CleanupAllDevices();
            }
            catch (Exception exception) {
                // Any exception from setup or from the loop ends here; the user sees its message
                // and stack trace, and exitCode stays 0.
                MessageBox.Show(string.Format("An unusual bug was caught. Please contact Example Optics with the following information and try to restart the software:         \nError: {0} \n         \nStack: {1}", exception.Message, exception.StackTrace), "Error with the application", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        finally {
            // The mutex handle is released on every path, including after the catch.
            mutex.Dispose();
        }
        // The catch does not change the code, so the value returned is 0.
        return exitCode;
    }

    internal static void SetupSystemSettings() {
        // The operator is the OS account name, and the operator library is the application data
        // folder.
        GlobalData.SystemSettings().OperatorName = Environment.UserName;
        GlobalData.SystemSettings().OperatorLibrary = RalleLin.ApplicationData.GetApplicationDataFolder();
        GlobalData.SystemSettings().LogTraceLogMessages = false;

        var softwareFlash = "Branch: v3.39\nCommit ID: 05a7002ee0d544881466e0f40e198122334cbe97\nCommit Date: 2026-04-29 15:06:47 +0200";
        // The version text is stored exactly as written above.
        GlobalData.SystemSettings().SoftwareVersion = softwareFlash;
    }

    /// <summary>
    /// Reads the user settings saved by the last run; without a saved file, or with one that
    /// cannot be read, the defaults stay. The argument "-defaultsettings" skips the saved file.
    /// </summary>
    internal static void SetupUserSettings(string[] args) {
        // Null args count as no switch; the comparison ignores case, so "-DefaultSettings" also
        // skips the file.
        if (null != args && Array.Exists(args, arg => string.Equals(arg, "-defaultsettings", StringComparison.OrdinalIgnoreCase))) {
            return;
        }
        try {
            // The using block disposes the handler even when ReadSettings throws, before the
            // catches below run.
            using (var settingsFile = new RalleLin.FileIO.UserSettingsFileHandler(GlobalData.UserSettings())) {
                settingsFile.ReadSettings();
            }
        }
        catch (System.IO.FileNotFoundException) {
            // A missing file is normal on a first run, so it is logged only at Information level.
            TraceLogGUI.AddTrace(TraceLogLevel.Information, "No saved user settings found, the defaults are used.");
        }
        catch (Exception ex) {
            TraceLogGUI.AddTrace(TraceLogLevel.Error, "The saved user settings could not be read, the defaults are used: " + ex.Message);
        }
    }

    internal static string GetTagStringFromObject(object sender) {
        // The Tag is returned only when it is a string; a LinkLabel or ToolStripMenuItem with any
        // other tag yields null.
        if (sender as LinkLabel is LinkLabel linkLabel) {
            return linkLabel.Tag as string;
        }

        if (sender as ToolStripMenuItem is ToolStripMenuItem toolStripMenuItem) {
            return toolStripMenuItem.Tag as string;
        }

        // Any other sender yields null, so callers must handle a missing tag.
        return null;
    }

    internal static void InitializeAnalysisSettings(FTSGUI.DisplayWrapper m_displayWrapper, ITraceCollection m_traces, IAnalysisController analysisController) {
        try {
            // The range is read for the axis of the active trace and passed on as a nullable
            // value.
            DisplayRange value = m_displayWrapper.GetDisplayRange(m_traces.ActiveTrace().Axis);
            analysisController.InitializeSettings((DisplayRange?)value);
        }
        catch (NullReferenceException ex) {
            // Only a NullReferenceException is logged, with its stack trace, and settings are then
            // not initialized; any other exception propagates to the caller.
            TraceLogGUI.AddTrace(TraceLogLevel.Error, "A null reference exception happened while setting up: " + ex.StackTrace);
        }
    }

    internal static void LimitMaxNumbeOfControllerTo(IAnalysisController controller, int number) {
        // Controllers that do not list MaxNumber are left unchanged; for the others the value is
        // stored unitless, so a number of 3 becomes 3 with NoUnit.
        if (controller.Options.ListAllParameters().Contains(FTSAnalysisOptions.MaxNumber)) {
            PhysicalValue physicalValue = new PhysicalValue(number, new NoUnit());
            controller.Options.Parameters[FTSAnalysisOptions.MaxNumber] = physicalValue;
        }
    }

    internal static ManualTraceManipulationController GetController(MainMenuSystem menu, object buttonPressed) {
        // Buttons are compared by reference against the menu's toolbar items, and each match
        // returns a new controller instance.
        if (buttonPressed == menu.tsbAddNoise) {
            return new NoiseGenerationController();
        }
        if (buttonPressed == menu.tsbCreateBlackbody) {
            return new BlackBodySpectrumGenerationController();
        }
        if (buttonPressed == menu.tsbInvert) {
            return new InvertTraceController();
        }
        if (buttonPressed == menu.tsbStitch) {
            return new StitchTracesController();
        }

        if (buttonPressed == menu.tsbPhaseCorrectInterferogram) {
            return new InterferogramPhaseCorrectionController();
        }

        // A sender that matches none of the five buttons throws instead of returning null.
        throw new ArgumentException("Unknown button pressed.");
    }
}
