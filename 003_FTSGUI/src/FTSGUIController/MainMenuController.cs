/*
 * Runs the main menu bar, with one SubMenuController per SubMenu value, each bound to a top-level
 * ToolStripButton and a ToolStrip panel. InitializeComponent builds the links: a button's Tag
 * holds its strip and the strip's Tag holds its controller. A click therefore walks button, strip,
 * controller to show that strip and call Update on it. All sub-menu controllers share one
 * SoftwareState built in the constructor, which also receives the registered data and display.
 * Change notifications from the rest of the UI become Update calls on the Display or Level
 * controller or on the visible strip, so InitializeComponent must run before any of them.
 */
namespace FTSGUIController;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.IO.Ports;
using System.Security.Cryptography;            
using System.Windows.Forms.Integration;
using DataPlot;
using FTSGUI;
using FTSUserInterface.Controllers;
using FTSUserInterface.Controls;
using FTSUserInterface.Services;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Plugins;


//main menu of the UI application
class MainMenuController : DataDependentUIController, ControllerCollection, IDisplayAwareController, IMainMenu
{
    /// <summary>
    /// Keys of the controller dictionary; Reference is bound to the view's Spectroscopy button and
    /// strip.
    /// </summary>
    public enum SubMenu : int
    {
        File,
        Instrument,
        Display,
        Level,
        Marker,
        Analysis,
        Math,
        Reference,
        Help
    };
    public const int MaximumNumberOfItemsInLoadAcquistionSettingDropDownMenu = 5;
    /// <summary>
    /// The menu view is built here; the sub-menus are set up by InitializeComponent once the
    /// display and the data are registered.
    /// </summary>
    public MainMenuController(IDeviceManagerWithPlugins deviceManager, SoftwareSettings settings)
    {
        // The same settings and device manager are also registered on a new SoftwareState, the one
        // state object every sub-menu controller receives.
        RegisterUserSettings(settings);
        SoftwareState state = new SoftwareState();
        state.RegisterDeviceManager(deviceManager);
        state.RegisterSettings(settings);
        m_state = state;
        // Only the view exists after construction. The controller dictionary is still null, so any
        // method that indexes m_menuController throws until InitializeComponent has run.
        m_view = new MainMenuSystem();
        // The menu starts expanded; this class reads the flag but never sets it again.
        IsMainMenuCollapsed = false;
    }
    /// <summary>
    /// Creates one sub-menu controller per strip, ties each top-level button to its strip (Tag)
    /// and each strip to its controller (Tag), and wires the top-level buttons.
    /// </summary>
    public void InitializeComponent()
    {
        IButtonStateManager buttonStateManager = new ButtonStateManager(m_state);
        m_menuController = new Dictionary<MainMenuController.SubMenu, SubMenuController>();
        AddSubMenu(MainMenuController.SubMenu.File, m_view.tsbFile, m_view.tb_File, new Main_FileMenuController(m_state, buttonStateManager));
        AddSubMenu(MainMenuController.SubMenu.Instrument, m_view.tsbInstrument, m_view.tb_Instrument, new Main_InstrumentMenuController(m_state, buttonStateManager));
        AddSubMenu(MainMenuController.SubMenu.Display, m_view.tsbDisplay, m_view.tb_Display, new Main_DisplayMenuController(m_state, m_settings, buttonStateManager));
        AddSubMenu(MainMenuController.SubMenu.Level, m_view.tsbLevel, m_view.tb_Level, new Main_LevelMenuController(m_state, m_settings, buttonStateManager));
        AddSubMenu(MainMenuController.SubMenu.Marker, m_view.tsbMarker, m_view.tb_Marker, new Main_MarkerMenuController(m_state, buttonStateManager));
        AddSubMenu(MainMenuController.SubMenu.Analysis, m_view.tsbAnalysis, m_view.tb_Analysis, new Main_AnalysisMenuController(m_state, buttonStateManager));
        AddSubMenu(MainMenuController.SubMenu.Math, m_view.tsbMath, m_view.tb_Math, new Main_MathMenuController(m_state, buttonStateManager));
        AddSubMenu(MainMenuController.SubMenu.Reference, m_view.tsbSpectroscopy, m_view.tb_Spectroscopy, new Main_ReferenceMenuController(m_state, buttonStateManager));
        AddSubMenu(MainMenuController.SubMenu.Help, m_view.tsbHelp, m_view.tb_Help, new Main_HelpMenuController(m_state, buttonStateManager));
        m_view.tsbCollapseMenu.Click += new System.EventHandler(tsbCollapseMenu_Click);
        RegisterMenuConnections();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// The display is handed over only if RegisterDisplay already ran, because a later
    /// RegisterDisplay updates the shared state but not these controllers. The two Tag assignments
    /// form the button-to-strip-to-controller chain used by clicks, ShowSubMenu and
    /// UpdateCurrentSubMenu.
    /// </summary>
    private void AddSubMenu(MainMenuController.SubMenu subMenu, ToolStripButton button, ToolStrip strip, SubMenuController controller)
    {
        controller.RegisterView(m_view);
        if (null != m_mainWindowDisplay)
        {
            controller.RegisterDisplay(m_mainWindowDisplay);
        }
        m_menuController[subMenu] = controller;
        button.Tag = strip;
        strip.Tag = controller;
        button.Click += new System.EventHandler(OnTopLevelButtonClick);
    }
    /// <summary>
    /// Reaches the Marker controller through the dictionary and a cast, so it needs
    /// InitializeComponent first.
    /// </summary>
    public void RegisterFixedMarkers(FixedMarkerAnalysisController m)
    {
        SubMenuController TmpSubMenuController = m_menuController[MainMenuController.SubMenu.Marker];
        ((Main_MarkerMenuController)TmpSubMenuController).RegisterFixedMarkers(m);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Data goes only to the shared state, which every sub-menu controller was given.
    /// </summary>
    public void RegisterData(IDataCollection data)
    {
        m_state.RegisterData(data);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Stores the display for later AddSubMenu calls and for the persistence toggle, and passes it
    /// to the shared state.
    /// </summary>
    public virtual void RegisterDisplay(IDisplay display)
    {
        m_mainWindowDisplay = display;
        m_state.RegisterDisplay(display);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Visible true shows the icon with the given text and keeps the action a click runs; false
    /// hides it and drops the action. Each true call adds one Click subscription and each false
    /// call removes one, so two true calls in a row make one click run the action twice.
    /// </summary>
    public virtual void DisplaySoftwareUpdateNotification(string text, bool visible, IActionController tag)
    {
        m_view.tsbUpdateAvailableNotification.Visible = visible;
        if (visible)
        {
            m_softwareUpdateAction = tag;
            m_view.tsbUpdateAvailableNotification.Text = text;
            m_view.tsbUpdateAvailableNotification.Click += new System.EventHandler(OnUserClickedOnSoftwareUpdateIcon);
        }
        else
        {
            m_softwareUpdateAction = null;
            m_view.tsbUpdateAvailableNotification.Click -= new System.EventHandler(OnUserClickedOnSoftwareUpdateIcon);
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Raised by the collapse button, and by any strip selection while IsMainMenuCollapsed is true.
    /// </summary>
    public event System.EventHandler OnCollapseExpandMenus;
    protected void raise_OnCollapseExpandMenus(object sender, EventArgs e)
    {
        System.EventHandler tmp = OnCollapseExpandMenus;
        if (tmp != null)
        {
            tmp(sender, e);
        }
    }
    /// <summary>
    /// Takes the same path as clicking the matching top-level button and relies on the Tags set in
    /// AddSubMenu. A value outside the enum matches no case and does nothing.
    /// </summary>
    public virtual void ShowSubMenu(MainMenuController.SubMenu newSubMenu)
    {
        switch (newSubMenu)
        {
            case MainMenuController.SubMenu.File:
            {
                ToolStripButton TmpToolStripButton = m_view.tsbFile as ToolStripButton;
                ToolStrip TmpToolStrip = TmpToolStripButton.Tag as ToolStrip;
                this.OnChangeToolStrip(TmpToolStrip, TmpToolStripButton);
            }
            break;
            case MainMenuController.SubMenu.Instrument:
            {
                ToolStripButton TmpToolStripButton = m_view.tsbInstrument as ToolStripButton;
                ToolStrip TmpToolStrip = TmpToolStripButton.Tag as ToolStrip;
                this.OnChangeToolStrip(TmpToolStrip, TmpToolStripButton);
            }
            break;
            case MainMenuController.SubMenu.Display:
            {
                ToolStripButton TmpToolStripButton = m_view.tsbDisplay as ToolStripButton;
                ToolStrip TmpToolStrip = TmpToolStripButton.Tag as ToolStrip;
                this.OnChangeToolStrip(TmpToolStrip, TmpToolStripButton);
            }
            break;
            case MainMenuController.SubMenu.Level:
            {
                ToolStripButton TmpToolStripButton = m_view.tsbLevel as ToolStripButton;
                ToolStrip TmpToolStrip = TmpToolStripButton.Tag as ToolStrip;
                this.OnChangeToolStrip(TmpToolStrip, TmpToolStripButton);
            }
            break;
            case MainMenuController.SubMenu.Marker:
            {
                ToolStripButton TmpToolStripButton = m_view.tsbMarker as ToolStripButton;
                ToolStrip TmpToolStrip = TmpToolStripButton.Tag as ToolStrip;
                this.OnChangeToolStrip(TmpToolStrip, TmpToolStripButton);
            }
            break;
            case MainMenuController.SubMenu.Analysis:
            {
                ToolStripButton TmpToolStripButton = m_view.tsbAnalysis as ToolStripButton;
                ToolStrip TmpToolStrip = TmpToolStripButton.Tag as ToolStrip;
                this.OnChangeToolStrip(TmpToolStrip, TmpToolStripButton);
            }
            break;
            case MainMenuController.SubMenu.Math:
            {
                ToolStripButton TmpToolStripButton = m_view.tsbMath as ToolStripButton;
                ToolStrip TmpToolStrip = TmpToolStripButton.Tag as ToolStrip;
                this.OnChangeToolStrip(TmpToolStrip, TmpToolStripButton);
            }
            break;
            case MainMenuController.SubMenu.Reference:
            {
                ToolStripButton TmpToolStripButton = m_view.tsbSpectroscopy as ToolStripButton;
                ToolStrip TmpToolStrip = TmpToolStripButton.Tag as ToolStrip;
                this.OnChangeToolStrip(TmpToolStrip, TmpToolStripButton);
            }
            break;
            case MainMenuController.SubMenu.Help:
            {
                ToolStripButton TmpToolStripButton = m_view.tsbHelp as ToolStripButton;
                ToolStrip TmpToolStrip = TmpToolStripButton.Tag as ToolStrip;
                this.OnChangeToolStrip(TmpToolStrip, TmpToolStripButton);
            }
            break;
        }
    }
    /// <summary>
    /// A new spectrum refreshes only the Display controller, whether or not its strip is visible.
    /// </summary>
    public virtual void OnNewSpectrumArrived(ISpectrumDevice device)
    {
        SubMenuController TmpSubMenuController = m_menuController[MainMenuController.SubMenu.Display];
        TmpSubMenuController.Update();
        GC.KeepAlive(this);
    }
    public virtual void OnTraceChange()
    {
        SubMenuController TmpSubMenuController = m_menuController[MainMenuController.SubMenu.Display];
        TmpSubMenuController.Update();
        GC.KeepAlive(this);
    }
    public virtual void OnPlotAxisChange()
    {
    }
    public virtual void RegisterLevelMarkers(LevelMarkerCollection markers)
    {
    }
    public virtual void RegisterLineMarkers(LineMarkerCollection markers)
    {
    }
    /// <summary>
    /// An X-unit change refreshes the Display and Level controllers whether or not they are
    /// visible, while the Y-unit changes below refresh only the visible strip.
    /// </summary>
    public virtual void OnXAxisUnitChange(RalleLin.Unit newUnit)
    {
        SubMenuController TmpSubMenuController_0 = m_menuController[MainMenuController.SubMenu.Display];
        TmpSubMenuController_0.Update();
        SubMenuController TmpSubMenuController_1 = m_menuController[MainMenuController.SubMenu.Level];
        TmpSubMenuController_1.Update();
        GC.KeepAlive(this);
    }
    public virtual void OnPrimaryYAxisUnitChange(RalleLin.Unit newUnit)
    {
        this.UpdateCurrentSubMenu();
    }
    public virtual void OnSecondaryYAxisUnitChange(RalleLin.Unit newUnit)
    {
        this.UpdateCurrentSubMenu();
    }
    /// <summary>
    /// These notifications need no menu work.
    /// </summary>
    public virtual void OnAcquisitionSettingsChange()
    {
    }
    public virtual void OnUserSettingsChange()
    {
    }
    public virtual void DarkRoomToggle(bool active)
    {
    }
    public virtual void OnActiveInstrumentChange(ISpectrumDevice device)
    {
        this.UpdateCurrentSubMenu();
    }
    public virtual void RestoreDefaultSettings()
    {
    }
    /// <summary>
    /// A horizontal rescale concerns the Display strip, and a vertical rescale the Level strip.
    /// </summary>
    public void OnHorizontalScaleChange()
    {
        SubMenuController TmpSubMenuController = m_menuController[MainMenuController.SubMenu.Display];
        TmpSubMenuController.Update();
        GC.KeepAlive(this);
    }
    public void OnVerticalScaleChange(RalleLin.PlotAxis axis)
    {
        SubMenuController TmpSubMenuController = m_menuController[MainMenuController.SubMenu.Level];
        TmpSubMenuController.Update();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Throws KeyNotFoundException for a SubMenu that InitializeComponent did not add.
    /// </summary>
    public void UpdateSubMenu(MainMenuController.SubMenu subMenu)
    {
        SubMenuController TmpSubMenuController = m_menuController[subMenu];
        TmpSubMenuController.Update();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Does nothing until a strip has been shown; the visible strip's Tag leads to its controller.
    /// </summary>
    public void UpdateCurrentSubMenu()
    {
        ToolStrip TmpToolStrip = m_view.m_curToolStrip;
        if (null != TmpToolStrip)
        {
            SubMenuController TmpSubMenuController = TmpToolStrip.Tag as SubMenuController;
            TmpSubMenuController.Update();
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// The quick-set array has SingleValueDeviceNum slots and is filled in order with every plugin
    /// type's connected devices, with DeviceIndex running on across types. For example, types with
    /// 2 and 1 connected devices give the items SingleValueDevice_0, _1 and _2, the third using the
    /// second type's icon. The code relies on the connected devices adding up to that count.
    /// </summary>
    public void UpdateSingleValueDeviceList(IDeviceManagerWithPlugins deviceMgr, EventHandler onClickFunction)
    {
        if ((null != deviceMgr) && deviceMgr.SingleValueDeviceNum != 0U)
        {
            m_view.tsbSingleValueDeviceDialog.Visible = true;
            m_view.tsbSingleValueDevice_QuickSetItem = new ToolStripMenuItem[deviceMgr.SingleValueDeviceNum];
            ToolStripMenuItem TmpToolStripMenuItem;
            uint DeviceIndex = 0;
            ushort TypeIndex = 0;
            while (TypeIndex < deviceMgr.SingleValueDeviceTypeNum)
            {
                ISingleValueDevicePlugin TmpISingleValueDevicePlugin = deviceMgr.GetSingleValueDeviceType(TypeIndex);
                System.Drawing.Image TmpImage = ((IDevicePlugin)TmpISingleValueDevicePlugin).Icon;
                foreach (ISingleValueDevice IteratorVar0 in TmpISingleValueDevicePlugin.GetAllConnectedDevices())
                {
                    ISingleValueDevice curDevice = IteratorVar0;
                    TmpToolStripMenuItem = new ToolStripMenuItem();
                    // The D format gives plain decimal digits, for example SingleValueDevice_3.
                    TmpToolStripMenuItem.Name = string.Format("SingleValueDevice_{0:D}", DeviceIndex);
                    // The menu text is the device serial.
                    TmpToolStripMenuItem.Text = ((IDevice)curDevice).GetSerial();
                    if (null != TmpImage)
                    {
                        TmpToolStripMenuItem.Image = TmpImage;
                    }
                    TmpToolStripMenuItem.AutoSize = true;
                    TmpToolStripMenuItem.DisplayStyle = TouchScreenMenuButton.DefaultDisplayStyle();
                    TmpToolStripMenuItem.ImageTransparentColor = TouchScreenMenuButton.TransparentColor();
                    TmpToolStripMenuItem.TextAlign = TouchScreenMenuButton.Alignment();
                    TmpToolStripMenuItem.TextImageRelation = TouchScreenMenuButton.TextToImageAlignment();
                    TmpToolStripMenuItem.Size = new Size(60, 60);
                    // The device is stored in Tag, where the shared click handler can reach it
                    // through the item it receives as sender.
                    TmpToolStripMenuItem.Tag = curDevice;
                    TmpToolStripMenuItem.Click += new System.EventHandler(onClickFunction);
                    m_view.tsbSingleValueDevice_QuickSetItem[DeviceIndex] = TmpToolStripMenuItem;
                    ++DeviceIndex;
                }
                ++TypeIndex;
            }
            // Clearing first makes each call replace the drop-down contents instead of adding to
            // them.
            m_view.tsbSingleValueDeviceDialog.DropDownItems.Clear();
            MainMenuSystem TmpMainMenuSystem = m_view;
            ToolStripMenuItem[] TmpToolStripItem = TmpMainMenuSystem.tsbSingleValueDevice_QuickSetItem;
            TmpMainMenuSystem.tsbSingleValueDeviceDialog.DropDownItems.AddRange((ToolStripItem[])TmpToolStripItem);
            GC.KeepAlive(this);
        }
        else
        {
            // With no manager or no devices, the button is hidden and the existing drop-down items
            // are left as they are.
            m_view.tsbSingleValueDeviceDialog.Visible = false;
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Both fixed-marker removal buttons always share one enabled state.
    /// </summary>
    public void EnableRemoveFixedMarkers(bool enable)
    {
        m_view.tsbClearFixedMarkers.Enabled = enable;
        m_view.tsbRemoveFixedMarker.Enabled = enable;
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Only the persistence toggle is wired here; the top-level buttons and the collapse button are
    /// wired during InitializeComponent.
    /// </summary>
    protected void RegisterMenuConnections()
    {
        m_view.tsbTogglePersistence.Click += new System.EventHandler(tsbTogglePersistence_Click);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Flips the persistence setting and mirrors it into the button check mark and the display's
    /// fade-out, then redraws without rescaling. For example, false becomes true, the button is
    /// checked and EnableFadeOut is set. Needs RegisterDisplay to have run first.
    /// </summary>
    protected void tsbTogglePersistence_Click(object sender, EventArgs e)
    {
        m_settings.Graph.EnableDisplayPersistence = !m_settings.Graph.EnableDisplayPersistence;
        m_view.tsbTogglePersistence.Checked = m_settings.Graph.EnableDisplayPersistence;
        m_mainWindowDisplay.EnableFadeOut = m_settings.Graph.EnableDisplayPersistence;
        m_mainWindowDisplay.UpdateGraph(false, false);
        GC.KeepAlive(this);
    }
    private void OnChangeToolStrip(ToolStrip newToolStrip, ToolStripButton newToolStripButton)
    {
        // While collapsed, any strip selection first raises OnCollapseExpandMenus, even when the
        // same strip is chosen again.
        if (this.IsMainMenuCollapsed)
        {
            System.EventHandler tmp = OnCollapseExpandMenus;
            if (tmp != null)
            {
                System.EventArgs args = EventArgs.Empty;
                tmp(this, args);
            }
        }
        ToolStrip curToolStrip = m_view.m_curToolStrip;
        // Reselecting the visible strip changes nothing else and does not refresh it.
        if (curToolStrip != newToolStrip)
        {
            // Null only before the first selection.
            if (curToolStrip != null)
            {
                curToolStrip.Visible = false;
                m_view.m_curToolStripButton.Checked = false;
            }
            m_view.m_curToolStrip = newToolStrip;
            m_view.m_curToolStrip.Visible = true;
            m_view.m_curToolStripButton = newToolStripButton;
            m_view.m_curToolStripButton.Checked = true;
            // The newly shown strip's controller is updated after the strip becomes visible.
            this.UpdateCurrentSubMenu();
        }
    }
    /// <summary>
    /// sender is a top-level button whose Tag was set to its strip in AddSubMenu.
    /// </summary>
    private void OnTopLevelButtonClick(object sender, EventArgs e)
    {
        ToolStripButton theButton = sender as ToolStripButton;
        ToolStrip newToolStrip = theButton.Tag as ToolStrip;
        this.OnChangeToolStrip(newToolStrip, theButton);
    }
    /// <summary>
    /// Only raises the event; IsMainMenuCollapsed is not changed here.
    /// </summary>
    private void tsbCollapseMenu_Click(object sender, EventArgs e)
    {
        System.EventHandler tmp = OnCollapseExpandMenus;
        if (tmp != null)
        {
            System.EventArgs args = EventArgs.Empty;
            tmp(this, args);
        }
    }
    /// <summary>
    /// The action is null once the icon has been hidden, in which case a click does nothing.
    /// </summary>
    private void OnUserClickedOnSoftwareUpdateIcon(object sender, EventArgs e)
    {
        IActionController action = m_softwareUpdateAction;
        if (null != action)
        {
            action.DoAction();
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// m_curToolStrip and m_curToolStripButton on this view track the visible strip and its checked
    /// button.
    /// </summary>
    public MainMenuSystem m_view;
    public bool IsMainMenuCollapsed;
    /// <summary>
    /// Shared by every sub-menu controller created in InitializeComponent.
    /// </summary>
    protected ISoftwareStateManager m_state;
    protected IDisplay m_mainWindowDisplay;
    /// <summary>
    /// Filled by AddSubMenu; null before InitializeComponent.
    /// </summary>
    private Dictionary<MainMenuController.SubMenu, SubMenuController> m_menuController;
    /// <summary>
    /// The action run when the update icon is clicked, set and cleared by
    /// DisplaySoftwareUpdateNotification.
    /// </summary>
    private IActionController m_softwareUpdateAction;
}
