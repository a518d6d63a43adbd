/*
 * Gathers the main window's UI controllers (display, main menu, settings row and the optional
 * movable-marker cursors) and passes each application notification on to them in a fixed order.
 * The constructor only stores the shared services. The controllers arrive later through the
 * Register methods, and most handlers use the display controller, main menu and settings row
 * without null checks, so RegisterDisplays, RegisterMainMenu and RegisterSettingsDisplay must run
 * first. The cursor controller is the one optional member, and every use of it tests for null.
 * Plot events such as scale changes and marker-bar moves come back in through private handlers
 * that route them to the same controllers.
 */
namespace FTSGUI;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using DataPlot;
using FTSGUIController;
using FTSUserInterface.MainWindow;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Plugins;


//central collection, initialization and distribution point for UI controllers
class UIControllerCollection : ControllerCollection
{
    /// <summary>
    /// The settings and the analysis manager stored here are later handed to the DisplayController
    /// that RegisterDisplays creates.
    /// </summary>
    public UIControllerCollection(SoftwareSettings settings, IDeviceManagerWithPlugins deviceMgr, IAnalysisManager analysis)
    {
        m_settings = settings;
        m_deviceMgr = deviceMgr;
        m_analysis = analysis;
    }
    /// <summary>
    /// Re-raised from the DisplayController's own ModifiedUserSettings event once RegisterDisplays
    /// has subscribed to it, with the original sender passed through unchanged.
    /// </summary>
    public event System.EventHandler ModifiedUserSettings;
    /// <summary>
    /// Copying the delegate to a local before the null test means a handler removed on another
    /// thread between the test and the call cannot lead to invoking null.
    /// </summary>
    protected void raise_ModifiedUserSettings(object sender, EventArgs e)
    {
        System.EventHandler tmp = ModifiedUserSettings;
        if (tmp != null)
        {
            tmp(sender, e);
        }
    }
    /// <summary>
    /// Only refreshes whichever main-menu strip is currently visible, which does nothing until a
    /// strip has been selected.
    /// </summary>
    public virtual void OnNewSpectrumArrived(ISpectrumDevice device)
    {
        MainMenuController TmpMainMenuController = m_mainMenu;
        TmpMainMenuController.UpdateCurrentSubMenu();
        // GC.KeepAlive(this) only keeps this instance reachable up to this point and does not
        // change any result; the same call ends most methods here.
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Cursors are recomputed first. Then the Display strip is updated even if it is not the
    /// visible one, then the visible strip (which may be Display again), then the settings row, and
    /// finally the plot.
    /// </summary>
    public virtual void OnTraceChange()
    {
        MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_0 = m_cursorController;
        if (null != TmpMovableMarkerDisplayViewModel_0)
        {
            TmpMovableMarkerDisplayViewModel_0.OnTraceChange();
        }
        MainMenuController TmpMainMenuController_1 = m_mainMenu;
        TmpMainMenuController_1.UpdateSubMenu(MainMenuController.SubMenu.Display);
        MainMenuController TmpMainMenuController_2 = m_mainMenu;
        TmpMainMenuController_2.UpdateCurrentSubMenu();
        SettingsRowController TmpSettingsRowController = m_settingsController;
        TmpSettingsRowController.Update();
        DisplayController TmpDisplayController = m_displayController;
        // The three false flags keep the X, primary Y and secondary Y scales where they are.
        TmpDisplayController.UpdateDataDisplay(false, false, false);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Does nothing; plot scale changes reach this class through OnHorizontalScaleChange and
    /// OnVerticalScaleChange instead.
    /// </summary>
    public virtual void OnPlotAxisChange()
    {
    }
    /// <summary>
    /// Redraws the plot with the caller's rescale choices, then only redraws the cursor view;
    /// unlike OnUpdateCursors it does not recompute marker values first.
    /// </summary>
    public void OnUpdateGraph(bool bRescaleX, bool bRescaleY, bool bRescaleY2)
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.UpdateDataDisplay(bRescaleX, bRescaleY, bRescaleY2);
        MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_1 = m_cursorController;
        if (null != TmpMovableMarkerDisplayViewModel_1)
        {
            TmpMovableMarkerDisplayViewModel_1.View.UpdateDisplay();
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Both marker-collection registrations are no-ops in this class.
    /// </summary>
    public virtual void RegisterLevelMarkers(LevelMarkerCollection markers)
    {
    }
    public virtual void RegisterLineMarkers(LineMarkerCollection markers)
    {
    }
    /// <summary>
    /// Must be called before any notification that reaches m_mainMenu; only RegisterTraces
    /// tolerates it being missing.
    /// </summary>
    public virtual void RegisterMainMenu(MainMenuController mainMenu)
    {
        m_mainMenu = mainMenu;
    }
    /// <summary>
    /// Fixed markers go only to the display controller, so RegisterDisplays must come first.
    /// </summary>
    public virtual void RegisterFixedMarkers(FixedMarkerAnalysisController markers)
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.RegisterFixedMarkers(markers);
        GC.KeepAlive(this);
    }
    public virtual void RegisterGUI(IUserInterface gui)
    {
        m_gui = gui;
    }
    /// <summary>
    /// An X-unit change recomputes cursor values but, unlike the primary Y case, does not redraw
    /// the cursor view itself.
    /// </summary>
    public virtual void OnXAxisUnitChange(RalleLin.Unit newUnit)
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.OnXAxisUnitChange(newUnit);
        MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_0 = m_cursorController;
        if (null != TmpMovableMarkerDisplayViewModel_0)
        {
            TmpMovableMarkerDisplayViewModel_0.OnTraceChange();
        }
        MainMenuController TmpMainMenuController = m_mainMenu;
        TmpMainMenuController.OnXAxisUnitChange(newUnit);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Cursor values are recomputed and their view redrawn before the menu is told of the new unit.
    /// </summary>
    public virtual void OnPrimaryYAxisUnitChange(RalleLin.Unit newUnit)
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.OnPrimaryYAxisUnitChange(newUnit);
        MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_0 = m_cursorController;
        if (null != TmpMovableMarkerDisplayViewModel_0)
        {
            TmpMovableMarkerDisplayViewModel_0.OnTraceChange();
            MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_1 = m_cursorController;
            TmpMovableMarkerDisplayViewModel_1.View.UpdateDisplay();
        }
        MainMenuController TmpMainMenuController = m_mainMenu;
        TmpMainMenuController.OnPrimaryYAxisUnitChange(newUnit);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Only the plot and the cursor view are touched; the main menu is not told of a secondary
    /// Y-unit change.
    /// </summary>
    public virtual void OnSecondaryYAxisUnitChange(RalleLin.Unit newUnit)
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.OnSecondaryYAxisUnitChange(newUnit);
        MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_0 = m_cursorController;
        if (null != TmpMovableMarkerDisplayViewModel_0)
        {
            TmpMovableMarkerDisplayViewModel_0.View.UpdateDisplay();
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Acquisition changes affect only the settings row.
    /// </summary>
    public virtual void OnAcquisitionSettingsChange()
    {
        SettingsRowController TmpSettingsRowController = m_settingsController;
        TmpSettingsRowController.Update();
        GC.KeepAlive(this);
    }
    public virtual void OnUserSettingsChange()
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.OnUserSettingsChange();
        SettingsRowController TmpSettingsRowController = m_settingsController;
        TmpSettingsRowController.Update();
        GC.KeepAlive(this);
    }
    public virtual void DarkRoomToggle(bool active)
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.DarkRoomToggle(active);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// UI-thread body shared by the public overload: visible strip first, then the display's user
    /// settings, then the settings row.
    /// </summary>
    private void OnActiveInstrumentChange()
    {
        MainMenuController TmpMainMenuController = m_mainMenu;
        TmpMainMenuController.UpdateCurrentSubMenu();
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.OnUserSettingsChange();
        SettingsRowController TmpSettingsRowController = m_settingsController;
        TmpSettingsRowController.Update();
        GC.KeepAlive(this);
    }
    public virtual void OnActiveInstrumentChange(ISpectrumDevice device)
    {
        // A call from another thread is posted to the primary display with BeginInvoke, which
        // returns at once; the refresh then runs later on the UI thread.
        if (!RalleLin.Threading.ThreadUtils.IsUiThread)
        {
            // If posting throws, for example because the control's window handle does not exist
            // yet, the exception is discarded and this change causes no refresh.
            try
            {
                DisplayController TmpDisplayController_0 = m_displayController;
                TmpDisplayController_0.GetPrimary().BeginInvoke(new System.Action(this.OnActiveInstrumentChange));
            }
            catch (System.Exception)
            {
            }
        }
        else
        {
            this.OnActiveInstrumentChange();
        }
    }
    /// <summary>
    /// Display defaults are restored first, then the visible strip is redrawn.
    /// </summary>
    public virtual void RestoreDefaultSettings()
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.RestoreDefaultSettings();
        MainMenuController TmpMainMenuController = m_mainMenu;
        TmpMainMenuController.UpdateCurrentSubMenu();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Refreshes the Instrument strip even when it is not the one shown.
    /// </summary>
    public void UpdateAcquisitionControls()
    {
        MainMenuController TmpMainMenuController = m_mainMenu;
        TmpMainMenuController.UpdateSubMenu(MainMenuController.SubMenu.Instrument);
        GC.KeepAlive(this);
    }
    public MainMenuController GetMainMenuController()
    {
        return m_mainMenu;
    }
    /// <summary>
    /// Creates the DisplayController, so this must run before every method that uses
    /// m_displayController. Each call subscribes the plot handlers again, so repeating it on the
    /// same control makes each scale change arrive twice.
    /// </summary>
    public void RegisterDisplays(DataPlot.DataPlotControl primary, LinePlot.LinePlotControl secondary)
    {
        m_display = primary;
        DisplayController TmpDisplayController = new DisplayController(primary, secondary, m_analysis);
        m_displayController = TmpDisplayController;
        TmpDisplayController.RegisterSettings(m_settings);
        // Scale changes made on the plot itself are routed through the private handlers below to
        // the display controller and the main menu.
        m_display.HorizontalChanged += new HorizontalScaleChangeHandle(OnHorizontalScaleChange);
        m_display.VerticalChanged += new VerticalScaleChangeHandle(OnVerticalScaleChange);
        DisplayController TmpDisplayController_0 = m_displayController;
        TmpDisplayController_0.ModifiedUserSettings += new System.EventHandler(OnModifiedUserSettings);
        GC.KeepAlive(this);
    }
    public void RegisterTraces(ITraceCollection traces)
    {
        // Kept so RegisterCursors can give the traces to a cursor controller registered later. A
        // cursor controller registered before this call keeps the traces it was given then.
        m_traces = traces;
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.RegisterTraces(traces);
        MainMenuController TmpMainMenuController = m_mainMenu;
        // The main menu may still be unregistered here, unlike in RegisterData, which calls it
        // without a check.
        if (TmpMainMenuController != null)
        {
            TmpMainMenuController.RegisterSpectrumTraces(traces);
        }
        GC.KeepAlive(this);
    }
    public void RegisterData(IDataCollection data)
    {
        DisplayController TmpDisplayController_0 = m_displayController;
        TmpDisplayController_0.RegisterData(data);
        MainMenuController TmpMainMenuController = m_mainMenu;
        TmpMainMenuController.RegisterData(data);
        SettingsRowController TmpSettingsRowController_0 = m_settingsController;
        if (TmpSettingsRowController_0 != null)
        {
            // Requires data to also implement ITraceDataOwner, or the cast throws
            // InvalidCastException. One trace list per view is handed over: spectrum,
            // interferogram, their raw forms, and oscilloscope sampling.
            ITraceDataOwner traceOwner = (ITraceDataOwner)data;
            TmpSettingsRowController_0.RegisterSpectrumTraces(traceOwner.GetTracesInView(DisplayView.Spectrum));
            TmpSettingsRowController_0.RegisterInterferogramTraces(traceOwner.GetTracesInView(DisplayView.Interferogram));
            TmpSettingsRowController_0.RegisterRawSpectrumTraces(traceOwner.GetTracesInView(DisplayView.RawSpectrum));
            TmpSettingsRowController_0.RegisterRawInterferogramTraces(traceOwner.GetTracesInView(DisplayView.RawInterferogram));
            TmpSettingsRowController_0.RegisterOscilloscopeTraces(traceOwner.GetTracesInView(DisplayView.OscilloscopeSampling));
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// A non-null view attaches cursors, and null detaches the current ones.
    /// </summary>
    public void RegisterCursors(FTSUserInterface.MainWindow.Views.IMovableMarkerView view)
    {
        if (null != view)
        {
            MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_0 = view.Controller;
            m_cursorController = TmpMovableMarkerDisplayViewModel_0;
            // Takes the traces from the last RegisterTraces call, which is null if that call has
            // not run.
            TmpMovableMarkerDisplayViewModel_0.Traces = m_traces;
            // m_display must already have been set by RegisterDisplays.
            m_display.VerticalBarChanged += new MarkerValueChanged(OnVerticalBarChanged);
            m_display.HorizontalBarChanged += new MarkerValueChanged(OnHorizontalBarChanged);
            // The view's marker-dialog request is served directly by the plot control.
            view.OnShowMarkerDialog += new System.EventHandler<MovableMarkerEventArgs>(m_display.OnShowMovableMarkerDialog);
        }
        else
        {
            // Removal works with freshly created delegates because delegates with the same target
            // and method compare equal.
            MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_1 = m_cursorController;
            if (null != TmpMovableMarkerDisplayViewModel_1 && null != TmpMovableMarkerDisplayViewModel_1.View)
            {
                DataPlot.DataPlotControl TmpDataPlotControl = m_display;
                MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_2 = m_cursorController;
                TmpMovableMarkerDisplayViewModel_2.View.OnShowMarkerDialog -= new System.EventHandler<MovableMarkerEventArgs>(TmpDataPlotControl.OnShowMovableMarkerDialog);
                DataPlot.DataPlotControl TmpDataPlotControl_3 = m_display;
                TmpDataPlotControl_3.VerticalBarChanged -= new MarkerValueChanged(OnVerticalBarChanged);
                DataPlot.DataPlotControl TmpDataPlotControl_4 = m_display;
                TmpDataPlotControl_4.HorizontalBarChanged -= new MarkerValueChanged(OnHorizontalBarChanged);
            }
            // After this, every cursor use in this class is skipped by its null check.
            m_cursorController = null;
        }
    }
    public void RegisterSettingsDisplay(SettingsRowController settingsController)
    {
        m_settingsController = settingsController;
    }
    /// <summary>
    /// Recomputes marker values, then redraws the cursor view; does nothing when no cursors are
    /// registered.
    /// </summary>
    public void OnUpdateCursors()
    {
        MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_0 = m_cursorController;
        if (null != TmpMovableMarkerDisplayViewModel_0)
        {
            TmpMovableMarkerDisplayViewModel_0.OnTraceChange();
            MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_1 = m_cursorController;
            TmpMovableMarkerDisplayViewModel_1.View.UpdateDisplay();
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Subscribed only while a cursor controller is registered, so it is used without a null check
    /// here; refreshes all line markers.
    /// </summary>
    private void OnVerticalBarChanged(uint markerIndex)
    {
        MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel = m_cursorController;
        TmpMovableMarkerDisplayViewModel.UpdateDisplay(RalleLin.MovableMarker.Line);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// A moved horizontal bar is a level marker, and its position becomes the oscilloscope trigger
    /// level. For example, dragging level marker 1 reads GetMarkerPosition(Level, 1) and passes
    /// that value to the settings row.
    /// </summary>
    private void OnHorizontalBarChanged(uint markerIndex)
    {
        MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_0 = m_cursorController;
        TmpMovableMarkerDisplayViewModel_0.UpdateDisplay(RalleLin.MovableMarker.Level);
        MovableMarkerDisplayViewModel TmpMovableMarkerDisplayViewModel_1 = m_cursorController;
        double triggerlevel = TmpMovableMarkerDisplayViewModel_1.GetMarkerPosition(RalleLin.MovableMarker.Level, (int)markerIndex);
        SettingsRowController TmpSettingsRowController = m_settingsController;
        TmpSettingsRowController.UpdateOscilloscopeTriggerLevels(triggerlevel);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// A horizontal rescale started on the plot goes to the display controller first, then to the
    /// menu's Display strip.
    /// </summary>
    private void OnHorizontalScaleChange()
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.OnHorizontalScaleChange();
        MainMenuController TmpMainMenuController = m_mainMenu;
        TmpMainMenuController.OnHorizontalScaleChange();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// A vertical rescale of the given axis goes to the display controller, then to the menu's
    /// Level strip.
    /// </summary>
    private void OnVerticalScaleChange(RalleLin.PlotAxis axis)
    {
        DisplayController TmpDisplayController = m_displayController;
        TmpDisplayController.OnVerticalScaleChange(axis);
        MainMenuController TmpMainMenuController = m_mainMenu;
        TmpMainMenuController.OnVerticalScaleChange(axis);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Handler for the DisplayController's event; it re-raises the event from this class with the
    /// original sender.
    /// </summary>
    private void OnModifiedUserSettings(object sender, System.EventArgs e)
    {
        System.EventHandler tmp = ModifiedUserSettings;
        if (tmp != null)
        {
            tmp(sender, e);
        }
    }
    /// <summary>
    /// The primary plot given to RegisterDisplays; its events are subscribed there and in
    /// RegisterCursors.
    /// </summary>
    private DataPlot.DataPlotControl m_display;
    private DisplayController m_displayController;
    /// <summary>
    /// Null until RegisterCursors receives a view, and null again after it receives null.
    /// </summary>
    private MovableMarkerDisplayViewModel m_cursorController;
    private SettingsRowController m_settingsController;
    private MainMenuController m_mainMenu;
    /// <summary>
    /// Constructor arguments; m_settings and m_analysis are passed on when RegisterDisplays builds
    /// the display controller.
    /// </summary>
    private SoftwareSettings m_settings;
    private IDeviceManagerWithPlugins m_deviceMgr;
    private IAnalysisManager m_analysis;
    private IUserInterface m_gui;
    /// <summary>
    /// The last traces from RegisterTraces, given to cursors registered after them.
    /// </summary>
    private ITraceCollection m_traces;
}
