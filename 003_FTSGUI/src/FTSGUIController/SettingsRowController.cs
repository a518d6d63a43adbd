/*
 * Drives a toolbar settings row. It builds its SettingsRow view lazily and keeps an instrument
 * quick-select dropdown in line with the device manager's spectrum devices. It also installs the
 * active device's small setup panel and refreshes the view, lin/log, x-axis, secondary x-axis,
 * power-mode and AC/DC dropdowns from the user settings. View changes are not written here but
 * requested through OnSwitchIntSpecView. Scaling, power, current and unit changes go to the
 * registered IDisplay, followed by a view Update. The dropdown items carry device serials in their
 * Tag, which the list comparison, the check marks and the click handler all read.
 * m_activeDeviceOnLastUpdate and m_panel decide when the setup panel is rebuilt.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Devices.OSA30X.Configuration;
using RalleLin.Threading;
using RalleLin.Plugins;
using FTSGUI;
namespace FTSGUIController
{
    /// <summary>
    /// Implements the main window's settings-row controller interface. m_settings, m_deviceMgr and
    /// m_spectrumTraces are base-class members, and this class reads them throughout.
    /// </summary>
    class SettingsRowController : DataDependentUIController, FTSUserInterface.MainWindow.ISettingsRowController
    {
        #region Data Members
        /// <summary>
        /// Stays null until InitializeComponent first runs. Most public entry points check it and
        /// create the view before use.
        /// </summary>
        private SettingsRow m_view;

        //Instrument Quick Select Support
        private ISpectrumDevice m_activeDeviceOnLastUpdate;

        //Panel Support
        private IDeviceSetupPanel m_panel;
        /// <summary>
        /// Only ever set to true, in UpdateViewSwitch, so that branch hands m_panel to the view at
        /// most once. Later panel changes reach the view through UpdateDeviceSetupPanel.
        /// </summary>
        private bool m_panelVisible;

        private IDisplay m_display;

        /// <summary>
        /// Created on demand by GetInstrumentList. Each drop-down item's Tag holds a device serial
        /// string.
        /// </summary>
        private ToolStripDropDownButton tsdb_InstrumentQuickSelect;
        /// <summary>
        /// Kept so that a view created after Location was set still receives the position.
        /// </summary>
        private System.Drawing.Point m_setLocation;

        /// <summary>
        /// Holds the last button passed to UpdateSecondaryXAxisUnitSwitch.
        /// </summary>
        private ToolStripDropDownButton m_parent;

        #endregion


        #region Event Handlers for Toggle Buttons
        /// <summary>
        /// The view is made on first use (see InitializeComponent).
        /// </summary>
        public SettingsRowController(IDeviceManagerWithPlugins deviceManager, SoftwareSettings settings)
        {
            // Only registers the base-class dependencies. The view is not created here.
            RegisterDeviceManager(deviceManager);
            RegisterUserSettings(settings);
        }

        public void RegisterDisplay(IDisplay display)
        {
            // Must be called before the Set... methods and the secondary-axis refresh methods,
            // which use m_display without a null check.
            m_display = display;
        }
        #endregion

        #region FormView Update
        public void Update()
        {
            // Creates the view on first use, then refreshes it.
            if (null == m_view) InitializeComponent();
            m_view.Update();
        }
        #endregion

        #region Set Properties
        public System.Drawing.Point Location { set {
            // Stored even when the view does not exist yet, so InitializeComponent can apply it
            // later.
            m_setLocation = value;
            if (null != m_view) m_view.Location = value;
        } }

        public int Height { get { return m_view.Height; } set { m_view.Height = value; } }

        /// <summary>
        /// Reading View is enough to create the view.
        /// </summary>
        public FTSGUI.SettingsRow View { get { if (null == m_view) InitializeComponent(); return m_view; } }
        #endregion

        #region Public API for controlling turning on and off raman and units like m and THz. Possibly more later.
        public int SecondaryXAxis
        {
            // The option is an int code compared against the Unit constants, as in the switch in
            // UpdateSecondaryXAxisUnitSwitch.
            get { return m_settings.Graph.SecondaryXAxisOption; }
            set
            {
                m_settings.Graph.SecondaryXAxisOption = value;
            }
        }

        /// <summary>
        /// Uses the same test that shows or hides the Raman entries in the unit dropdowns.
        /// </summary>
        public bool ShowRamanUnit { get { return ShouldEnable_ExcitationWavelengthRaman(); } }

        public void OnTraceUpdated()
        {
            bool turnRamanOn = false;
            bool turnNormalUnitsOn = false;
            // Scans every trace and sets one flag for Raman spectra and one for any other type. A
            // mix of types sets both.
            foreach (ITrace trace in m_spectrumTraces.AllTraces())
            {
                if (SpectrumType.Raman == trace.Spectrum.Type) turnRamanOn = true;
                if (SpectrumType.Raman != trace.Spectrum.Type) turnNormalUnitsOn = true;
            }
        }
        #endregion

        #region setters and getters for this view and for panel
        public void UpdateInstrumentControls()
        {
            if (null == m_view) InitializeComponent();
            // From a worker thread the update is queued on the view's UI thread with BeginInvoke
            // and runs later. If the call throws, the update is skipped.
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    m_view.BeginInvoke(new MethodInvoker(UpdateInstrumentControls_NotThreadSafe));
                }
                catch (Exception)
                {
                    // Can throw if handle not created.
                }
            }
            else UpdateInstrumentControls_NotThreadSafe();
        }
        /// <summary>
        /// Order matters: the list is rebuilt first so the check mark is placed on current items,
        /// then the panel is refreshed. With no active device, the view's panel is cleared by
        /// passing null.
        /// </summary>
        public void UpdateInstrumentControls_NotThreadSafe()
        {
            if (null == m_view) InitializeComponent();
            RebuildInstrumentList();
            ISpectrumDevice activeDevice = m_deviceMgr.GetActive<ISpectrumDevice>();
            if (null != activeDevice)
            {
                CheckActiveDeviceInDeviceList(activeDevice);
                // Passes the oscilloscope switch and service-mode state so ShouldUpdate can detect
                // changes that need a different panel.
                UpdateDeviceSetupPanel(activeDevice, m_settings.OscilloscopeMasterSwitchEnabled, GetIsServiceModeEnabled());
            }
            else m_view.SetSmallDeviceSetupPanel(null);
        }


        /// <summary>
        /// Only an OSASmallDeviceSetupPanel takes a trigger level. Any other panel, or none,
        /// ignores the call.
        /// </summary>
        public void UpdateOscilloscopeTriggerLevels(double trigLevel)
        {
            OSASmallDeviceSetupPanel panel = m_panel as OSASmallDeviceSetupPanel;
            if (panel != null) panel.UpdateOscilloscopeTriggerLevel(trigLevel);
        }
        /// <summary>
        /// Example: the manager has 3 devices and the list has 2 items, so the first test returns
        /// true. With 2 and 2, it returns true only if some manager serial is absent from the
        /// items. With 0 and 0, it returns false.
        /// </summary>
        public bool NeedToUpdateInstrumentList()
        {
            // The number of devmgr devices differs from the number of instruments in the instrument list.
            if (m_deviceMgr.SpectrumDeviceNum != tsdb_InstrumentQuickSelect.DropDownItems.Count) return true;
            // There are no devmgr devices, and nothing to check in the list.
            if (0 == m_deviceMgr.SpectrumDeviceNum) return false;
            // Are there any devmgr devices that are not in instrument dropdown list?
            foreach (ISpectrumDevice devmgrDevice in m_deviceMgr.ListAll<ISpectrumDevice>())
            {
                // Checks only in one direction: each manager device must have an item with its
                // serial.
                if (!DeviceExistsInInstrumentQuickSet(devmgrDevice)) return true;
            }
            return false;
        }

        // Portions of this used to be on the settings row UI (for the instrument select pull down and the num selected channels and such.
        public uint GetInstrumentNum()
        {
            return m_deviceMgr.SpectrumDeviceNum;
        }

        public uint GetChannelNum()
        {
            return m_deviceMgr.ActiveDeviceChannelNum;
        }

        public uint GetSelectedChannelsNum()
        {
            // Casts the manager's channel count to uint for the interface.
            return (uint)m_deviceMgr.GetNumberOfChannelsToProcess();
        }
        public bool GetOscilloscopeMasterSwitchEnabled() { return m_settings.OscilloscopeMasterSwitchEnabled; }
        /// <summary>
        /// Service mode means the experience level equals Service exactly; any other level is
        /// false.
        /// </summary>
        public bool GetIsServiceModeEnabled() { return (m_settings.UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.Service); }
        public DisplayView GetDisplayView() { return m_settings.DisplayView; }

        public ToolStripDropDownButton GetInstrumentList()
        {
            // Built on first call. It starts in the no-device state, then an update is requested,
            // which runs at once on the UI thread or later through BeginInvoke.
            if (null == tsdb_InstrumentQuickSelect)
            {
                tsdb_InstrumentQuickSelect = new ToolStripDropDownButton();
                tsdb_InstrumentQuickSelect.DisplayStyle = ToolStripItemDisplayStyle.Text;
                tsdb_InstrumentQuickSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
                tsdb_InstrumentQuickSelect.Name = "tsdb_InstrumentQuickSelect";
                tsdb_InstrumentQuickSelect.Size = new System.Drawing.Size(164, 20);
                tsdb_InstrumentQuickSelect.ToolTipText = "Toggle the Active Instrument. Click to See All Connected Devices.";
                SetInstrumentSelectorToDisplayNoDevice();
                UpdateInstrumentControls();
            }
            return tsdb_InstrumentQuickSelect;
        }
        public void SelectInterferogramView()
        {
            // These Select methods leave m_settings unchanged. They raise OnSwitchIntSpecView only
            // when the view is not already shown and a handler is attached, so requesting the
            // current view does nothing.
            if (!m_settings.IsShowingInterferogram) OnSwitchIntSpecView?.Invoke(this, new DisplayViewChangeEventArgs(DisplayView.Interferogram));
        }
        public void SelectSpectrumView()
        {
            if (!m_settings.IsShowingSpectrum) OnSwitchIntSpecView?.Invoke(this, new DisplayViewChangeEventArgs(DisplayView.Spectrum));
        }

        public void SelectRawInterferogramView()
        {
            if (!m_settings.IsShowingRawInterferogram) OnSwitchIntSpecView?.Invoke(this, new DisplayViewChangeEventArgs(DisplayView.RawInterferogram));
        }
        public void SelectOscilloscopeSamplingView()
        {
            if (!m_settings.IsShowingOscilloscopeSampling) OnSwitchIntSpecView?.Invoke(this, new DisplayViewChangeEventArgs(DisplayView.OscilloscopeSampling));
        }

        public void SelectRawSpectrumView()
        {
            if (!m_settings.IsShowingRawSpectrum) OnSwitchIntSpecView?.Invoke(this, new DisplayViewChangeEventArgs(DisplayView.RawSpectrum));
        }
        public void SetDisplayScaling(AxisScaling newScalingMode)
        {            
            
            // A Log request in either interferogram view is dropped silently, with no display call
            // or view refresh.
            if ((m_settings.IsShowingInterferogram || m_settings.IsShowingRawInterferogram) && newScalingMode == AxisScaling.Log )
            {
                // log scaling not allowed for interferograms.
                return ;
            } 

            // The view must exist before the display is changed, because it is refreshed right
            // after.
            if (null == m_view) InitializeComponent();
            m_display.SetYAxisScaling(newScalingMode);
            m_view.Update();
        }
        public void SetDisplayPowerMode(AxisPowerMode newScalingMode)
        {
            // Power mode applies only when none of the four non-spectrum views is shown. Otherwise
            // the request is ignored.
            if (!m_settings.IsShowingInterferogram && !m_settings.IsShowingRawInterferogram && !m_settings.IsShowingOscilloscopeSampling && !m_settings.IsShowingRawSpectrum)
            {
                if (null == m_view) InitializeComponent();
                m_display.SetYAxisPowerMode(newScalingMode);
                m_view.Update();
            }
        }
        public void SetDisplayElectricCurrentMode(ElectricCurrentMode newElectricCurrentMode)
        {
            // AC/DC mode changes are accepted only while the oscilloscope master switch is on.
            if (!m_settings.OscilloscopeMasterSwitchEnabled)
            {
                return;
            }

            if (null == m_view) InitializeComponent();
            m_display.SetElectricCurrentMode(newElectricCurrentMode);
            m_view.Update();
        }
        public void SetXAxisUnit(Unit newXAxisUnit)
        {
            // The x-axis unit can change only in the plain spectrum view. In the other views the
            // unit is fixed; see UpdateXAxisUnitSwitch.
            if (!m_settings.IsShowingInterferogram && !m_settings.IsShowingRawInterferogram && !m_settings.IsShowingOscilloscopeSampling && !m_settings.IsShowingRawSpectrum)
            {
                if (null == m_view) InitializeComponent();
                m_display.SetXAxisUnit(newXAxisUnit);
                m_view.Update();
            }
        }
        #endregion

        #region Switches
        /// <summary>
        /// With the oscilloscope switch off, each menu item is shown or hidden by its ShouldEnable
        /// test. If the view currently showing loses its item, a fallback view is requested. With
        /// the switch on, only the sampling and renamed raw-spectrum items remain. Example: the
        /// device supports neither spectrum nor interferogram and the spectrum view is showing. The
        /// spectrum item is hidden and raw interferogram is requested.
        /// </summary>
        public void UpdateViewSwitch(ToolStripDropDownButton parent, ToolStripMenuItem specView, ToolStripMenuItem igramView, ToolStripMenuItem rawInterferogramView, ToolStripMenuItem rawSpectrumView, ToolStripMenuItem oscilloscopeSamplingView)
        {

            // make sure it's on and up to date.
            parent.Visible = true;

            bool enableSpectrumView = ShouldEnable_ComboBox();
            // The whole dropdown is enabled or disabled by the base-class ShouldEnable_ComboBox
            // test. It is read once and reused for the labeling below.
            parent.Enabled = enableSpectrumView;

            if (!m_settings.OscilloscopeMasterSwitchEnabled) //Oscilloscope Switch is off
            {
                if (ShouldEnable_SpectrumView())
                {
                    if (!specView.Available) specView.Available = true;
                }
                else
                {
                    if (specView.Available) specView.Available = false;
                    if (m_settings.IsShowingSpectrum)
                    {
                        // Fallback when the spectrum view becomes unavailable while it is shown.
                        SelectRawInterferogramView();
                    }
                }

                if (ShouldEnable_InterferogramView())
                {
                    if (!igramView.Available) igramView.Available = true;
                }
                else
                {
                    if (igramView.Available) igramView.Available = false;
                    // if we received a device that doesn't do interferogram but the user wants interferogram, switch to spectrum view
                    if (m_settings.IsShowingInterferogram)
                    {
                        // Depends on specView.Available having been updated earlier in this same
                        // call, so the spectrum block must stay before this one.
                        if (specView.Available) SelectSpectrumView();
                        else SelectRawInterferogramView(); //if both spectrum and interferogram views are not available switch to rawInterferogram view
                    }
                }

                if (ShouldEnable_RawSpectrumView())
                {
                    // The text is restored because the oscilloscope branch renames this same item.
                    rawSpectrumView.Text = "Raw Spectrum View";
                    if (!rawSpectrumView.Available) rawSpectrumView.Available = true;
                }
                else
                {
                    if (rawSpectrumView.Available) rawSpectrumView.Available = false;
                    if (m_settings.IsShowingRawSpectrum)
                    {
                        // Raw spectrum, raw interferogram and sampling all fall back to the
                        // spectrum view when their item is withdrawn.
                        SelectSpectrumView();
                    }
                }


                if (ShouldEnable_RawInterferogramView())
                {
                    if (!rawInterferogramView.Available) rawInterferogramView.Available = true;
                }
                else
                {
                    if (rawInterferogramView.Available) rawInterferogramView.Available = false;
                    if (m_settings.IsShowingRawInterferogram)
                    {
                        SelectSpectrumView();
                    }
                }

                if (ShouldEnable_OscilloscopeSamplingView())
                {
                    if (!oscilloscopeSamplingView.Available) oscilloscopeSamplingView.Available = true;
                }
                else
                {
                    if (oscilloscopeSamplingView.Available) oscilloscopeSamplingView.Available = false;
                    if (m_settings.IsShowingOscilloscopeSampling)
                    {
                        SelectSpectrumView();
                    }
                }

                // When the dropdown is enabled, exactly one item is checked and the button label
                // is set. The first matching flag wins, in this order: interferogram, raw
                // spectrum, raw interferogram, sampling; otherwise spectrum.
                if (enableSpectrumView)
                {
                    parent.ToolTipText = "Switch Between Working with Spectra or Working with Interferograms (Ctrl+D)";

                    if (!m_panelVisible)
                    {
                        m_panelVisible = true;
                        // m_panel is handed over as it is, which may be null if
                        // UpdateDeviceSetupPanel has not yet obtained a panel.
                        m_view.SetSmallDeviceSetupPanel(m_panel);
                    }

                    if (m_settings.IsShowingInterferogram)
                    {
                        parent.Text = "Interferogram View";
                        specView.Checked = false;
                        igramView.Checked = true;
                        rawSpectrumView.Checked = false;
                        rawInterferogramView.Checked = false;
                        oscilloscopeSamplingView.Checked = false;
                    }
                    else if (m_settings.IsShowingRawSpectrum)
                    {
                        parent.Text = "Raw Spectrum View";
                        specView.Checked = false;
                        igramView.Checked = false;
                        rawSpectrumView.Checked = true;
                        rawInterferogramView.Checked = false;
                        oscilloscopeSamplingView.Checked = false;
                    }
                    else if (m_settings.IsShowingRawInterferogram)
                    {
                        parent.Text = "Raw Interferogram View";
                        specView.Checked = false;
                        igramView.Checked = false;
                        rawSpectrumView.Checked = false;
                        rawInterferogramView.Checked = true;
                        oscilloscopeSamplingView.Checked = false;
                    }
                    else if (m_settings.IsShowingOscilloscopeSampling)
                    {
                        parent.Text = "Oscilloscope Sampling View";
                        specView.Checked = false;
                        igramView.Checked = false;
                        rawSpectrumView.Checked = false;
                        rawInterferogramView.Checked = false;
                        oscilloscopeSamplingView.Checked = true;
                    }
                    else
                    {
                        parent.Text = "Spectrum View";
                        specView.Checked = true;
                        igramView.Checked = false;
                        rawSpectrumView.Checked = false;
                        rawInterferogramView.Checked = false;
                        oscilloscopeSamplingView.Checked = false;
                    }
                }
                else
                {
                    // A disabled dropdown forces a spectrum-view request and labels the button to
                    // match.
                    SelectSpectrumView();
                    parent.Text = "Spectrum View";
                    parent.ToolTipText = "Switch to Advanced level to enable Interferogram view";
                }
            }
            else //Oscilloscope Switch is on
            {
                // With the oscilloscope on, only sampling and raw spectrum (renamed to
                // oscilloscope spectrum) stay offered.
                if (!oscilloscopeSamplingView.Available) oscilloscopeSamplingView.Available = true;
                if (!rawSpectrumView.Available) rawSpectrumView.Available = true;

                rawSpectrumView.Text = "Oscilloscope Spectrum View";
                specView.Available = false;
                igramView.Available = false;                
                rawInterferogramView.Available = false;

                // In this branch IsShowingRawSpectrum is true, so SelectRawSpectrumView raises no
                // event. Any other current view leads to a request for oscilloscope sampling.
                if (m_settings.IsShowingRawSpectrum)
                {
                    SelectRawSpectrumView();
                    oscilloscopeSamplingView.Checked = false;
                    rawSpectrumView.Checked = true;
                    // The label copies the item text, so it reads the renamed "Oscilloscope
                    // Spectrum View".
                    parent.Text = rawSpectrumView.Text;
                }
                else
                {
                    SelectOscilloscopeSamplingView();
                    oscilloscopeSamplingView.Checked = true;
                    rawSpectrumView.Checked = false;
                    parent.Text = oscilloscopeSamplingView.Text;
                }

                if (!m_panelVisible)
                {
                    m_panelVisible = true;
                    m_view.SetSmallDeviceSetupPanel(m_panel);
                }

            }
            
        }

        /// <summary>
        /// The switch is usable only with the oscilloscope off and neither interferogram view
        /// shown. Otherwise it displays Lin and is disabled; the yAxisScaling setting itself is not
        /// changed here.
        /// </summary>
        public void UpdateLinLogSwitch(ToolStripDropDownButton parent, ToolStripMenuItem linMode, ToolStripMenuItem logMode)
        {
            //logarithmic scaling is not supported yet by the Oscilloscope UI and cant be set in the interferogram mode

            if ((!m_settings.OscilloscopeMasterSwitchEnabled && !m_settings.IsShowingInterferogram && !m_settings.IsShowingRawInterferogram))
            {
                parent.Enabled = true;
                if (m_settings.yAxisScaling == AxisScaling.Log)
                {
                    parent.Text = "Log";
                    linMode.Checked = false;
                    logMode.Checked = true;
                }
                else
                {
                    parent.Text = "Lin";
                    linMode.Checked = true;
                    logMode.Checked = false;
                }
            }
            else
            {
                parent.Text = "Lin";
                linMode.Checked = true;
                logMode.Checked = false;
                parent.Enabled = false;
            }
        }
        public void UpdateXAxisUnitSwitch(ToolStripDropDownButton parent)
        {
            // The foreach casts every drop-down item to ToolStripMenuItem, so any other item type
            // throws. Items tagged with a RamanWavenumber are shown only when Raman applies, and
            // their text is blanked while hidden.
            foreach (ToolStripMenuItem item in parent.DropDownItems)
            {
                Unit u = item.Tag as RamanWavenumber;
                if (u != null)
                {
                    item.Visible =  ShouldEnable_ExcitationWavelengthRaman();
                    item.Text = ShouldEnable_ExcitationWavelengthRaman() ? new RamanWavenumber().ToString() : "";
                }
            }
            // if we're in interferogram mode, the switch should be off.
            if (m_settings.IsShowingInterferogram)
            {
                parent.Text = "cm";
                parent.Enabled = false;
            }
            else if (m_settings.IsShowingRawInterferogram)
            {
                parent.Text = "sec";
                // raw interferograms use seconds
                parent.Enabled = false;
            }
            else if (m_settings.IsShowingOscilloscopeSampling)
            {
                parent.Text = "sec";
                parent.Enabled = false;

            }
            else if (m_settings.IsShowingRawSpectrum)
            {
                parent.Text = "Hz";
                parent.Enabled = false;
            }
            else
            {
                Unit xAxisUnit = m_settings.xAxisUnit;
                string s = xAxisUnit.ToString();
                // The checks are rebuilt only when the label text changes. Returning from a fixed
                // label such as "sec" therefore always refreshes them.
                if (!s.Equals(parent.Text))
                {
                    // update navigation button's text
                    parent.Text = s;
                    // update it's drop down list
                    Boolean atLeast1Enabled = false;
                    foreach (ToolStripMenuItem item in parent.DropDownItems)
                    {
                        Unit u = item.Tag as Unit;
                        // Compares with the Unit == operator against each item's Tag; an item
                        // whose Tag is not a Unit gives null.
                        item.Checked = xAxisUnit == u;
                        // Example: the items are nm and THz and the current unit is nm. THz
                        // differs, so the button is enabled. If every item equals the current
                        // unit, there is nothing to switch to and the button is disabled.
                        atLeast1Enabled = atLeast1Enabled || (xAxisUnit != u);
                    }
                    parent.Enabled = atLeast1Enabled;
                }
            }
        }

        /// <summary>
        /// Item Tags here are unboxed with (int), so each must hold a boxed int, or the cast
        /// throws.
        /// </summary>
        public void UpdateSecondaryXAxisUnitSwitch(ToolStripDropDownButton parent)
        {
            m_parent = parent;
            if (!m_settings.IsShowingInterferogram && !m_settings.IsShowingRawInterferogram && !m_settings.IsShowingOscilloscopeSampling && !m_settings.IsShowingRawSpectrum) //second x axis not available for interferograms
            {
                parent.Visible = true;
                string s;
                int xAxisUnit = m_settings.Graph.SecondaryXAxisOption;
                // Maps the stored code to its label. Any code not listed, including an unset
                // option, shows "2nd x-Axis Off".
                switch (xAxisUnit)
                {
                    case (Unit.wavenumbers):
                        s = new Wavenumbers().ToString();
                        break;
                    case (Unit.THz):
                        s = "THz";
                        break;
                    case (Unit.nmVac):
                        s = "nm(vac)";
                        break;
                    case (Unit.nmAir):
                        s = "nm(air)";
                        break;
                    case (Unit.eV):
                        s = "eV";
                        break;
                    case (Unit.ramanShiftWavenumber):
                        s = new RamanWavenumber().ToString();
                        break;
                    default:
                        s = "2nd x-Axis Off";
                        break;
                }
                foreach (ToolStripMenuItem item in parent.DropDownItems)
                {
                    // The Raman item's visibility is refreshed on every call, whether or not the
                    // label changed below.
                    if (Unit.ramanShiftWavenumber == (int)item.Tag)
                    {
                        item.Visible = ShouldEnable_ExcitationWavelengthRaman();
                    }
                }
                // As with the main x-axis, check marks and the enabled state are refreshed only
                // when the label text changes.
                if (!s.Equals(parent.Text))
                {
                    // update navigation button's text
                    parent.Text = s;
                    // update nav button's drop down list
                    bool atLeast1Enabled = false;
                    foreach (ToolStripMenuItem item in parent.DropDownItems)
                    {
                        int u = (int)item.Tag;
                        item.Checked = xAxisUnit == u;
                        // Example: option THz and items {off, THz, eV}. Off and eV differ, so the
                        // button stays enabled.
                        atLeast1Enabled = atLeast1Enabled || (xAxisUnit != u);
                    }
                    parent.Enabled = atLeast1Enabled;
                }
            }
            else
            {
                // The secondary axis is hidden in every non-spectrum view. Its text is reset to
                // the off label.
                parent.Text = "2nd x-Axis Off";
                parent.Visible = false;
            }

        }
        public void UpdatePowerModeSwitch(ToolStripDropDownButton parent, ToolStripMenuItem absMode, ToolStripMenuItem densityMode)
        {
            bool enablePowerUnitToggle = ShouldEnable_PowerModeToggle();
            // When the toggle is hidden, the item check marks are left as they were.
            parent.Visible = enablePowerUnitToggle;
            if (enablePowerUnitToggle)
            {
                // Any mode other than AbsolutePower is shown as density.
                if (m_settings.SpectrumDisplay.YAxisPowerMode == AxisPowerMode.AbsolutePower)
                {
                    parent.Text = absMode.Text;
                    absMode.Checked = true;
                    densityMode.Checked = false;
                }
                else
                {
                    parent.Text = densityMode.Text;
                    absMode.Checked = false;
                    densityMode.Checked = true;
                }
            }

        }

        public void UpdateElectricCurrentModeSwitch(ToolStripDropDownButton parent, ToolStripMenuItem acMode, ToolStripMenuItem dcMode)
        {
            bool enableElectricCurrentModeToggle = ShouldEnable_ElectricCurrentModeToggle();
            parent.Visible = enableElectricCurrentModeToggle;
            if (enableElectricCurrentModeToggle)
            {
                // Any mode other than AC is shown as DC.
                if (m_settings.OscilloscopeSamplingDisplay.ElectricCurrentMode == ElectricCurrentMode.AC)
                {
                    parent.Text = acMode.Text;
                    acMode.Checked = true;
                    dcMode.Checked = false;
                }
                else
                {
                    parent.Text = dcMode.Text;
                    acMode.Checked = false;
                    dcMode.Checked = true;
                }
            }
        }

        public void SecondaryXAxisUpdateDisplay()
        {
            m_display.UpdateGraph(false, false); // changing uints may have digits left or added right, need to update ticks.
        }

        public void ResetSecondaryXAxisUnit()
        {
            // Resets the stored option to Unit.noUnit before redrawing.
            m_settings.Graph.SecondaryXAxisOption = Unit.noUnit;
            m_display.UpdateGraph(false, false); // changing uints may have digits left or added right, need to update ticks.
        }

        #endregion

        #region User Actions
        /// <summary>
        /// Click handler attached to each instrument item in RebuildInstrumentList, so the sender's
        /// Tag is the serial. An ArgumentException from the manager shows an error box and returns,
        /// leaving the traces untouched. On success, trace 0 is pointed at the new device.
        /// </summary>
        private void UserChangeInstrument(object sender, EventArgs e)
        {
            string serial = ((ToolStripMenuItem)sender).Tag as string;
            try
            {
                m_deviceMgr.SetActiveInstrument(serial);
            }
            catch (ArgumentException)
            {
                MessageBox.Show(String.Format("The device {0:S} cannot be found by the system. Please check the spectrometer and the USB-link and try again.", serial), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Both casts apply to the same active acquisition device. The single-channel test runs
            // first, so a device implementing both interfaces is handled as single-channel.
            IMultipleChannelSpectrumDevice multiOSADev = m_deviceMgr.GetActive<IAcquisitionDevice>() as IMultipleChannelSpectrumDevice;
            ISingleChannelSpectrumDevice osaSingleDev = m_deviceMgr.GetActive<IAcquisitionDevice>() as ISingleChannelSpectrumDevice;

            if (null != osaSingleDev)
            {
                ITrace workTrace = m_spectrumTraces.GetTrace(0) /* trace A is the write trace */;
                // A single-channel device always feeds channel 0 with an empty wavelength range.
                Source newSource = new Source(osaSingleDev.GetSerial(), 0, osaSingleDev.GetChannelIdentifier(0), string.Empty);
                workTrace.UpdateSource = newSource;
                workTrace.SetToWriteFromUpdateSource();
            }
            else if (null != multiOSADev)
            {
                DisplayView view = m_settings.DisplayView;
                int defaultChannel = multiOSADev.GetDefaultWriteChannel(view);
                ITrace workTrace = m_spectrumTraces.GetTrace(0) /* trace A is the write trace */;
                string writeString = "Write";
                // A multi-channel device is rewired only when trace 0 is in "Write" mode, or is
                // empty with a stitched option. Any other update option is left as the user set
                // it.
                if (workTrace.GetUpdateOptionString().Equals(writeString) || (workTrace.data.IsEmpty() && workTrace.GetUpdateOptionString().Contains("Stitched")))
                {
                    string wlRange = string.Empty;
                    // The range is looked up only for an index inside OSAChannels. Example: 2
                    // channels and default channel 2 leaves the range empty, but channel 2 is
                    // still used.
                    if (defaultChannel < multiOSADev.OSAChannels.Length) wlRange = multiOSADev.OSAChannels[defaultChannel].GetWavelengthRange();
                    ushort channel = (ushort)defaultChannel;
                    Source newSource = new Source(multiOSADev.GetSerial(), channel, multiOSADev.GetChannelIdentifier(channel), wlRange);
                    workTrace.UpdateSource = newSource;
                    workTrace.SetToWriteFromUpdateSource();

                    // Make sure the Write trace stays shown as it might be the last.
                    workTrace.Show = true;
                }
            }
        }

        #endregion

        #region Event Handlers for Toggle Buttons
        /// <summary>
        /// Raised by the Select...View methods with the DisplayView being requested.
        /// </summary>
        public event EventHandler<DisplayViewChangeEventArgs> OnSwitchIntSpecView;
        #endregion

        #region Internal Help Functions

        /// <summary>
        /// Returns false when settings exist and the spectrum view is not shown. It also returns
        /// false when devices are present but none is active as an interferogram acquisition
        /// device. Otherwise it returns true. Example: no devices and the spectrum view shown gives
        /// true.
        /// </summary>
        private bool ShouldEnable_PowerModeToggle()
        {
            if (null != m_settings && !m_settings.IsShowingSpectrum) return false;
            if (m_deviceMgr.SpectrumDeviceNum != 0 && m_deviceMgr.GetActive<IInterferogramAcquisitionDevice>() == null)
                return false;
            if (m_deviceMgr.SpectrumDeviceNum != 0 && !ExistsInterferogramDevice() && !ExistsDataFromOSAInTraceCollection())
                return true;
            return true;
        }

        /// <summary>
        /// Returns true when the Raman excitation wavelength holds a value other than 0 or
        /// double.MaxValue. Otherwise it is true only if a Raman device exists or the active,
        /// non-empty trace is Raman. Example: wavelength 0, no Raman device and a Raman active
        /// trace gives true.
        /// </summary>
        private bool ShouldEnable_ExcitationWavelengthRaman()
        {
            bool isSpectrumOfTypeRaman = false;
            if (null != m_spectrumTraces && null != m_spectrumTraces.ActiveTrace() && !m_spectrumTraces.ActiveTrace().Empty)
            {
                isSpectrumOfTypeRaman = (SpectrumType.Raman == m_spectrumTraces.ActiveTrace().TypeOfSpectrum);
            };

            int retVal = 0;
            if (m_settings.ExcitationWavelengthRaman_nm == double.MaxValue || m_settings.ExcitationWavelengthRaman_nm == 0)
            {
                if (!ExistsRamanDevice() && !isSpectrumOfTypeRaman) retVal = 0;
                else retVal = 1;
            }
            else retVal = 1;
            return (retVal != 0);
        }

        /// <summary>
        /// Returns true when settings are null. Otherwise it is true only outside the spectrum and
        /// both interferogram views, and raw spectrum counts only with the oscilloscope on.
        /// Example: sampling view gives true; raw spectrum with the switch off gives false.
        /// </summary>
        private bool ShouldEnable_ElectricCurrentModeToggle()
        {
            return (null == m_settings || (!m_settings.IsShowingSpectrum && !m_settings.IsShowingInterferogram 
                && !m_settings.IsShowingRawInterferogram 
                && (m_settings.OscilloscopeMasterSwitchEnabled || !m_settings.IsShowingRawSpectrum) 
                )) ? true : false;
        }

        #endregion

        #region Instrument Quick-Select Toolbar
        // Functions to support Changing the Active Instrument
        private void ClearInstrumentDropDownList()
        {
            tsdb_InstrumentQuickSelect.DropDownItems.Clear();
        }

        /// <summary>
        /// Rebuilds only when NeedToUpdateInstrumentList reports a difference. With no devices it
        /// leaves an empty list in the no-device state. The item array is sized by the device count
        /// and filled in ListAll order.
        /// </summary>
        private void RebuildInstrumentList()
        {
            if (!NeedToUpdateInstrumentList()) return;
            ClearInstrumentDropDownList();

            if (0 == GetInstrumentNum())
            {
                SetInstrumentSelectorToDisplayNoDevice();
                return;
            }
            if (!tsdb_InstrumentQuickSelect.Enabled) tsdb_InstrumentQuickSelect.Enabled = true;

            uint instrument = 0;
            ToolStripMenuItem[] m_tsmi_DropDown_SelectInstrument = new System.Windows.Forms.ToolStripMenuItem[GetInstrumentNum()];
            string label = string.Empty;
            foreach (ISpectrumDevice device in m_deviceMgr.ListAll<ISpectrumDevice>())
            {
                string serial = device.GetSerial();
                string model = device.GetDeviceModel();
                m_tsmi_DropDown_SelectInstrument[instrument] = new System.Windows.Forms.ToolStripMenuItem();
                m_tsmi_DropDown_SelectInstrument[instrument].Name = "tsdb_InstrumentQuickSelect_" + serial;
                m_tsmi_DropDown_SelectInstrument[instrument].ToolTipText = "Click to Select " + model + "(" + serial + ") as Active Device";
                // The device label is appended only for devices that report supporting one.
                if (device.ImplementsDeviceLabel) label = model + "(" + serial + ": " + device.DeviceLabel + ")";
                else label = model + "(" + serial + ")";
                m_tsmi_DropDown_SelectInstrument[instrument].Text = label;
                // The serial in Tag is read by UserChangeInstrument, CheckActiveDeviceInDeviceList
                // and DeviceExistsInInstrumentQuickSet.
                m_tsmi_DropDown_SelectInstrument[instrument].Tag = device.GetSerial();
                m_tsmi_DropDown_SelectInstrument[instrument].Click += new EventHandler(UserChangeInstrument);
                ++instrument;
            }

            tsdb_InstrumentQuickSelect.DropDownItems.AddRange(m_tsmi_DropDown_SelectInstrument);

            // With several devices the selector is enabled with a drop arrow. With one it is
            // disabled, and its tooltip uses the label built for that device in the loop.
            if (m_tsmi_DropDown_SelectInstrument.Length > 1)
            {
                tsdb_InstrumentQuickSelect.Enabled = true;
                tsdb_InstrumentQuickSelect.ToolTipText = "Toggle the Active Instrument. Click to See All Connected Devices";
                tsdb_InstrumentQuickSelect.ShowDropDownArrow = true;
            }
            else
            {
                tsdb_InstrumentQuickSelect.Enabled = false;
                tsdb_InstrumentQuickSelect.ToolTipText = "The Only Connected Instrument is " + label;
                tsdb_InstrumentQuickSelect.ShowDropDownArrow = false;
            }
        }

        /// <summary>
        /// Skipped when the list is current and the active device equals the one from the last
        /// panel rebuild. Otherwise the item whose serial matches the active device is checked, its
        /// text goes on the button, and every other item is unchecked.
        /// </summary>
        private void CheckActiveDeviceInDeviceList(ISpectrumDevice activeDevice)
        {
            if (!NeedToUpdateInstrumentList() && null != m_activeDeviceOnLastUpdate && activeDevice.Equals(m_activeDeviceOnLastUpdate)) return;

            foreach (ToolStripMenuItem tsmi in tsdb_InstrumentQuickSelect.DropDownItems)
            {
                string serial = tsmi.Tag as string;
                if (null != serial && activeDevice.GetSerial().Equals(serial))
                {
                    tsmi.Checked = true;
                    tsdb_InstrumentQuickSelect.Text = tsmi.Text;
                }
                else tsmi.Checked = false;
            }
        }

        /// <summary>
        /// When ShouldUpdate agrees, the active device is recorded before the panel is fetched. If
        /// the device returns no panel, the old m_panel stays, and nothing is retried until the
        /// device or mode changes. A device that is neither single- nor multi-channel throws
        /// ArgumentException.
        /// </summary>
        private void UpdateDeviceSetupPanel(ISpectrumDevice activeDevice, bool isOscilloscopeMasterSwitchEnabled, bool isServiceModeEnabled)
        {
            OSASmallDeviceSetupPanel existingPanel = m_panel as OSASmallDeviceSetupPanel;
            if (ShouldUpdate(existingPanel, isOscilloscopeMasterSwitchEnabled, activeDevice, isServiceModeEnabled))
            {
                m_activeDeviceOnLastUpdate = activeDevice;

                ISingleChannelSpectrumDevice singleDevice = activeDevice as ISingleChannelSpectrumDevice;
                IMultipleChannelSpectrumDevice multiDevice = activeDevice as IMultipleChannelSpectrumDevice;

                if (null != singleDevice)
                {
                    IDeviceSetupPanel panel = singleDevice.GetSmallDeviceSetupPanel();
                    if (panel != null)
                    {
                        m_panel = panel;
                        panel.RegisterUserSettings(m_settings);
                        m_view.SetSmallDeviceSetupPanel(panel);
                    }

                }
                else if (null != multiDevice)
                {
                    // The multi-channel panel depends on the oscilloscope switch and the user
                    // experience level.
                    IDeviceSetupPanel panel = multiDevice.GetSmallDeviceSetupPanel(m_settings.OscilloscopeMasterSwitchEnabled, m_settings.UserExperienceLevel);
                    if (panel != null)
                    {
                        m_panel = panel;
                        panel.RegisterUserSettings(m_settings);
                        m_view.SetSmallDeviceSetupPanel(panel);
                    }

                }
                else
                {
                    throw new ArgumentException("Device is neither singleChannelDevice nor multipleChannelDevice", "activeDevice");
                }
            }
        }

        /// <summary>
        /// In the RawSpectrum view the panel is never rebuilt. Otherwise a rebuild is needed when
        /// the active device differs from the recorded one, or none is recorded. It is also needed
        /// when an existing OSA panel's oscilloscope or service-mode state no longer matches.
        /// Example: same device and a panel built with the switch off, now switched on, gives true.
        /// For a non-OSA panel, only a device change counts.
        /// </summary>
        private bool ShouldUpdate(OSASmallDeviceSetupPanel panel, bool isOscilloscopeMasterSwitchEnabled, ISpectrumDevice activeDevice, bool isServiceModeEnabled)
        {
            if (m_settings.DisplayView != DisplayView.RawSpectrum)
            {
                return !(null != m_activeDeviceOnLastUpdate && activeDevice.Equals(m_activeDeviceOnLastUpdate)) || ((null != panel) && ((panel.OscilloscopeMasterSwitchEnabled != isOscilloscopeMasterSwitchEnabled) || (((panel.userExpLevel == RalleLin.Settings.UserExperienceLevel.Service) != isServiceModeEnabled))));
            }
            return false;
        }

        /// <summary>
        /// Creates the view, registers this controller with it and applies any location stored
        /// earlier.
        /// </summary>
        private void InitializeComponent()
        {
            m_view = new SettingsRow();
            m_view.RegisterController(this);
            m_view.Location = m_setLocation;
            //
            // settingsBar
            //
            m_view.Name = "settingsBar";
            m_view.AutoSize = false;
            m_view.Size = new System.Drawing.Size(1059, 30);
            m_view.TabIndex = 4;
            m_view.Text = "settingsBar";
            m_view.Dock = DockStyle.None;
            m_view.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
        }

        /// <summary>
        /// Scans the items linearly by serial. An item without a string Tag yields null, which
        /// never equals a device serial.
        /// </summary>
        private bool DeviceExistsInInstrumentQuickSet(ISpectrumDevice device)
        {
            string serial;
            foreach (ToolStripItem ttsi in tsdb_InstrumentQuickSelect.DropDownItems)
            {
                serial = ttsi.Tag as string;
                if (device.GetSerial().Equals(serial))
                {
                    return true ;
                }
            }
            return false;
        }

        /// <summary>
        /// Clearing m_activeDeviceOnLastUpdate makes the next active device count as new for
        /// ShouldUpdate. Existing drop-down items are left as they are.
        /// </summary>
        private void SetInstrumentSelectorToDisplayNoDevice()
        {
            tsdb_InstrumentQuickSelect.Enabled = false;
            tsdb_InstrumentQuickSelect.Text = "No Device";
            m_activeDeviceOnLastUpdate = null;
            tsdb_InstrumentQuickSelect.ToolTipText = "Click Connect Devices to discover instruments";
        }
        #endregion
    }
}
