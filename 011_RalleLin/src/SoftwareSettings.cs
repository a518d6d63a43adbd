using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SelteTia;
using RalleLin;
using RalleLin.Settings;
using RalleLin.XML;
using System.Drawing;

namespace RalleLin
{
public class SoftwareSettings
	{
		public static readonly double DefaultScreenDPI = 96.0;
		public static readonly uint DefaultNumberOfTraces    = 4;

        private const string DefaultEthernetSettingValue = "";
        
        // The 2 Y axis units currently shown
        private Unit[] _yAxisUnit;
        // The view currently shown
        private DisplayView _spectrumToShow;
        private Settings.UserExperienceLevel _UserExperienceLevel;

		public SoftwareSettings()
		{
			SetToDefault();
            ClearDataOnDeviceModeChange = true;
            IgnoreInterferogramTraceUpdateForPowerDown = false;
            IgnoreAimingBeamStatus = false;
            OscilloscopeMasterSwitchEnabled = false;
		}
		public SoftwareSettings(SoftwareSettings other)
		{
			SetToDefault();
			SetTo(other);
		}
        /// <summary>
        /// Loads from XML. The element may be a full settings document that wraps everything in an
        /// "FTSSettings" child, or that "FTSSettings" element itself. Anything missing from the XML
        /// keeps the value SetToDefault gave it.
        /// </summary>
        public SoftwareSettings(XElement serialization)
        {
            // Defaults come first, so every property has a value even when the XML leaves an
            // element out.
            SetToDefault();
            if (serialization == null)
            {
                throw new ArgumentException("SoftwareSettings called with a null serialization.");
            }
            if (serialization.Element("FTSSettings") != null)
            {
                // with the presence of this, we are dealing with the full settings object.
                serialization = serialization.Element("FTSSettings");
            }
            // Reads the basic and debug settings before the UserSettingsElements. XPMode is
            // applied first and sets or clears the service bit through UserExperienceLevel.
            // DebugMode is applied next and replaces the whole debug level, so a saved DebugMode
            // decides the final service bit.
            Deserialize(serialization);
            // The display elements appear in both arrays. They are read under "Display" first, and
            // then again from any element of the same name directly under the root, so a top-level
            // copy is applied last and wins.
            Settings.UserSettingsElement[] parts   = { trace, environment, Plugins, InterferogramDisplay, SpectrumDisplay, Graph, autoSaveSettings ,
            RawInterferogramDisplay, RawSpectrumDisplay, OscilloscopeSamplingDisplay};
            Settings.UserSettingsElement[] display = { InterferogramDisplay, SpectrumDisplay, Graph, RawInterferogramDisplay, RawSpectrumDisplay ,
            OscilloscopeSamplingDisplay};
            {
                XElement analysisRoot = serialization.Element("Analysis");
                if (analysisRoot != null)
                {
                    // Each analysis entry is stored under its element name, and only the first
                    // child of that element is kept. This mirrors SerializeParts, which wraps each
                    // value in an element named by its key.
                    foreach (XElement serialized in analysisRoot.Elements())
                    {
                        string AnalysisSettingname = serialized.Name.ToString();
                        // A repeated name overwrites the earlier entry, so the last one in the
                        // document is kept.
                        AnalysisSettings[AnalysisSettingname] = XMLUtil.GetFirstChildElement(serialized);
                    }
                }
            }
            // Deserialize display settings.
            {
                XElement displayRoot = serialization.Element("Display");
                if (displayRoot != null)
                {
                    foreach (Settings.UserSettingsElement element in display)
                    {
                       
                        var displaySetting = displayRoot.Element(element.SerializedName());
                        if (displaySetting != null)
                        {
                            element.DeSerialize(displaySetting);
                        }
                    }
                    // Analysis Colors.
                    {
                        Color value;
                        var  parser = new XElementParser(displayRoot);
                        // A colour that is missing or does not parse leaves the default colour
                        // (black foreground, white background) in place.
                        if (parser.TryGetColor("analysisForegroundColor", out value))
                        {
                            AnalysisForegroundColor = value;
                        }
                        if (parser.TryGetColor("analysisBackgroundColor", out value))
                        {
                            AnalysisBackgroundColor = value;
                        }
                    }
                }
            }
            // Deserialize all remaining elements.
            foreach (Settings.UserSettingsElement element in parts)
            {
                XElement settingsRoot = serialization.Element(element.SerializedName());
                if (settingsRoot != null)
                {
                    element.DeSerialize(settingsRoot);
                }
            }       
        }

		/// <summary>
		/// Copies every value from another instance. The display, trace, auto-save and environment
		/// settings are cloned, so later edits to either instance do not reach the other.
		/// ClearDataOnDeviceModeChange, FirstInstance, the Ignore flags, the calibration and
		/// autogain flags, UseLocalURLForUpdate, Revision and the dialog cache are not copied.
		/// </summary>
		public void SetTo(SoftwareSettings other)
		{
		    if (other == null)
		        throw new ArgumentException("Illegal argument, null object passed to SoftwareSettings.SetTo().");

            // Copies the display data to all UserSettingsElements
            CopySettingsFrom(other);            

            // Runs after the copy, so each value is compared with the state just copied and
            // written only where it differs. The x and y scaling setters also re-derive the y
            // units for the view now shown.
            if(other.DisplayedUnits() != null)
                UpdateDisplayedUnits(new DisplaySettings(other.DisplayedUnits().XAxisUnit,
                    other.DisplayedUnits().YAxisScaling, other.DisplayedUnits().YAxisPowerMode));
                  trace       = other.trace.Clone()       as TraceSettings;
            autoSaveSettings = other.autoSaveSettings.Clone() as AutoSaveSettings;
            environment = other.environment.Clone() as EnvironmentSettings;
		}

        /// <summary>
        /// The order matters. DebugLevelMode is copied before UserExperienceLevel, and the
        /// experience level then sets or clears the service bit. The service bit therefore follows
        /// the copied experience level, not the copied debug bits.
        /// </summary>
        private void CopySettingsFrom(SoftwareSettings other)
        {    
            ScreenDPI = other.ScreenDPI;
            // A new array, so later unit changes here do not write into the other instance. The
            // Unit objects themselves are shared.
            _yAxisUnit = new[] { other._yAxisUnit[0], other._yAxisUnit[1] };
            yAxisScaling = other.yAxisScaling;
            _spectrumToShow = other._spectrumToShow;
            DebugLevelMode  = other.DebugLevelMode;
            UserExperienceLevel = other.UserExperienceLevel;
            SpectrumDisplay = other.SpectrumDisplay.Clone() as SpectrumDisplaySettings;
            InterferogramDisplay = other.InterferogramDisplay.Clone() as InterferogramDisplaySettings;
            OscilloscopeSamplingDisplay = other.OscilloscopeSamplingDisplay.Clone() as OscilloscopeSamplingDisplaySettings;
            RawInterferogramDisplay = other.RawInterferogramDisplay.Clone() as RawInterferogramDisplaySettings;
            RawSpectrumDisplay = other.RawSpectrumDisplay.Clone() as RawSpectrumDisplaySettings;
            Graph = other.Graph.Clone() as GraphSettings;
            Plugins = other.Plugins.Clone() as PluginsSettings;
            AnalysisSettings = new Dictionary<string, XElement>();
            foreach (var pair in other.AnalysisSettings)
            {
                // Deep-copies each XElement, so editing an analysis setting here leaves the source
                // untouched.
                AnalysisSettings[pair.Key] = new XElement(pair.Value);
            }
            _zoomOutGraphMode = other._zoomOutGraphMode;
            AnalysisForegroundColor = other.AnalysisForegroundColor;
            AnalysisBackgroundColor = other.AnalysisBackgroundColor;
            OscilloscopeMasterSwitchEnabled = other.OscilloscopeMasterSwitchEnabled;
            ExcitationWavelengthRaman_nm = other.ExcitationWavelengthRaman_nm;
            EthernetAddress = other.EthernetAddress;
        }

        /// <summary>
        /// Resets the display, colour, trace, network and zoom state. It does not touch the debug
        /// level, the experience level or the flags set only in the constructor.
        /// </summary>
        public void SetToDefault()
        {
            ScreenDPI  = DefaultScreenDPI;
            SpectrumDisplay = new SpectrumDisplaySettings();
            SpectrumDisplay.XAxisUnit = new NanometersVacuum();
            InterferogramDisplay = new InterferogramDisplaySettings();
            InterferogramDisplay.XAxisUnit  = new Centimeter();
            OscilloscopeSamplingDisplay = new OscilloscopeSamplingDisplaySettings();
            OscilloscopeSamplingDisplay.XAxisUnit = new Second();
            RawInterferogramDisplay = new RawInterferogramDisplaySettings();
            RawInterferogramDisplay.XAxisUnit = new Second();
            RawSpectrumDisplay = new RawSpectrumDisplaySettings();
            RawSpectrumDisplay.XAxisUnit = new Hertz();
            // Both y axes start in counts, for the left and the right axis.
            _yAxisUnit = new Unit[]{ new Counts(), new Counts()};

            _spectrumToShow = DisplayView.Spectrum;
            Graph                = new GraphSettings();
            Plugins              = new PluginsSettings();
            AnalysisSettings     = new Dictionary<string, XElement>();
            AnalysisForegroundColor = Color.Black;
            AnalysisBackgroundColor = Color.White;
            trace                = new TraceSettings();
            autoSaveSettings     = new AutoSaveSettings();
            environment          = new EnvironmentSettings();
            //There is no need to serialize this so ZoomOutGraph not shown is default.
            _zoomOutGraphMode    = ZoomOutGraphState.NotShown;
            OscilloscopeMasterSwitchEnabled = false;
            ExcitationWavelengthRaman_nm = 0.0;
            // The EthernetAddress setter ignores an empty value, so this leaves a previously set
            // address and EthernetAddressShared unchanged.
            EthernetAddress = DefaultEthernetSettingValue;
            UseLocalURLForUpdate = false;
        }

        public double ScreenDPI { get; set; }

        public Settings.UserExperienceLevel UserExperienceLevel
        {
            get { return _UserExperienceLevel; }
            // Keeps the service debug bit in step with the level. Because this goes through
            // DebugLevelMode, a change is also pushed to LibSettings.
            set
            {
                _UserExperienceLevel = value;
                if(_UserExperienceLevel == Settings.UserExperienceLevel.Service)
                {
                    ServiceModeEnabled = true;
                }
                else
                {
                    ServiceModeEnabled = false;
                }
            }
        }

        public ushort Revision { get; set; }
        public PluginsSettings Plugins { get; set; }
        public EnvironmentSettings environment { get; set; }
        public AutoSaveSettings autoSaveSettings { get; set; }
        private string _ethernetSettings = DefaultEthernetSettingValue;
        public string EthernetAddress
        {
            get { return _ethernetSettings; }
            // Null, empty and unchanged values are ignored. A stored address can therefore never
            // be cleared through this setter.
            set
            {
                if (!string.IsNullOrEmpty(value) && !value.Equals(_ethernetSettings) )
                {
                    // Static, so it holds the last non-empty address set on any instance.
                    EthernetAddressShared = value;
                    _ethernetSettings = value;
                }
            }
        }
        /// <summary>
        /// Shared by all instances and only written by the EthernetAddress setter. It is null until
        /// some instance sets an address.
        /// </summary>
        public static string EthernetAddressShared { get; private set; }

        public DisplayView DisplayView
        {
            get { return _spectrumToShow; }
            // Each Show method first saves the current primary y unit into the view being left,
            // and then loads the y units stored for the new view. An unknown enum value throws and
            // leaves the view unchanged.
            set
            {
                switch (value)
                {
                    case DisplayView.Spectrum:
                        ShowSpectrum();
                        break;

                    case DisplayView.Interferogram:
                        ShowInterferogram();
                        break;

                    case DisplayView.OscilloscopeSampling:
                        ShowOscilloscopeSampling();
                        break;

                    case DisplayView.RawInterferogram:
                        ShowRawInterferogram();
                        break;

                    case DisplayView.RawSpectrum:
                        ShowRawSpectrum();
                        break;

                    default:
                        throw new InvalidOperationException(string.Format("Cannot set an unknown display view: {0}.", value));
                }
            }
        }

        public bool IsShowingInterferogram
        {
            get { return DisplayView == DisplayView.Interferogram; }
        }

        public bool IsShowingSpectrum
        {
            get { return DisplayView == DisplayView.Spectrum; }
        }

        public bool IsShowingRawInterferogram
        {
            get { return DisplayView == DisplayView.RawInterferogram; }
        }
        
        public bool IsShowingOscilloscopeSampling
        {
            get { return DisplayView == DisplayView.OscilloscopeSampling; }
        }

        public bool IsShowingRawSpectrum
        {
            get { return DisplayView == DisplayView.RawSpectrum; }
        }
        public double ExcitationWavelengthRaman_nm { get; set; }

        /// <summary>
        /// Reads the stored x unit of any view without switching to it.
        /// </summary>
        public virtual Unit XAxisUnitIn(DisplayView view)
        {
            return GetDisplaySettings(view).XAxisUnit;
        }

        /// <summary>
        /// Gets or sets the unit on the displayed x-axis.
        /// </summary>
        public Unit xAxisUnit
        {
            // Follows the current view. After a view switch this returns a different unit even
            // though nothing was assigned.
            get { return this.GetDisplaySettings(this.DisplayView).XAxisUnit; }
            set { this.SetXAxisUnit(value); }
        }

        /// <summary>
        /// Gets the the unit which the given axis is using.
        /// </summary>
        /// <param name="axis">The axis, whose unit is being asked for.</param>
        /// <returns>The unit on the axis.</returns>
        public Unit AxisUnit(PlotAxis axis)
        {
            switch (axis)
            {
                case PlotAxis.Bottom:
                    // The bottom axis always reports the x unit of the current view.
                    return this.xAxisUnit;
                case PlotAxis.Left:
                    // Index 0 is the left (primary) axis and index 1 is the right (secondary)
                    // axis, matching PrimaryYAxisUnit and SecondaryYAxisUnit.
                    return this._yAxisUnit[0];
                case PlotAxis.Right:
                    return this._yAxisUnit[1];
                default:
                    throw new NotImplementedException("Cannot get the unit in an axis which is not defined.");
            }
            
        }

        /// <summary>
        /// Sets the unit of an axis.
        /// </summary>
        /// <param name="axis">The axis to set the unit of.</param>
        /// <param name="value">The new unit to set on the axis.</param>
        public void SetUnit(PlotAxis axis, Unit value)
        {
            switch (axis)
            {
                case PlotAxis.Bottom:
                    this.SetXAxisUnit(value);
                    break;

                case PlotAxis.Left:
                    this.SetYAxisUnit(PlotAxis.Left, value);
                    break;

                case PlotAxis.Right:
                    this.SetYAxisUnit(PlotAxis.Right, value);
                    break;

                default:
                    throw new NotImplementedException("Cannot set the unit in an axis which is not defined.");
            }
        }

        /// <summary>
        /// Setting this also writes the unit into the current view's settings, so it is restored
        /// when the view is shown again.
        /// </summary>
        public Unit PrimaryYAxisUnit
        {
            get { return _yAxisUnit[0]; }
            set { SetYAxisUnit(PlotAxis.Left, value); }
        }
        
        public Unit SecondaryYAxisUnit
        {
            get { return _yAxisUnit[1]; }
            set { SetYAxisUnit(PlotAxis.Right, value); }
        }
        
        public AxisScaling yAxisScaling
        {
            get
            {
                // Only the raw spectrum keeps its own scaling. Every other view, including the
                // interferogram views, reports the spectrum's scaling.
                return DisplayView == DisplayView.RawSpectrum ? RawSpectrumDisplay.YAxisScaling : SpectrumDisplay.YAxisScaling;
            }
            set
            {
                SetYAxisScaling(value);
            }
        }
        /// <summary>
        /// Always uses the spectrum's power mode, whichever view is current.
        /// </summary>
        public DisplaySettings DisplayedUnits()
        {
            return new DisplaySettings(xAxisUnit, yAxisScaling, SpectrumDisplay.YAxisPowerMode); 
        }
        
        /// <summary>
        /// For the current spectrum or raw spectrum view, the live units are returned. Otherwise
        /// the scaling and power mode are inferred from the stored primary y unit: a log unit gives
        /// Log, and a normalized unit gives Normalized. The time-domain views are always linear
        /// absolute power.
        /// </summary>
        public DisplaySettings DisplayedUnits(DisplayView view)
        {
            switch (view)
            {
                case DisplayView.Spectrum:
                    if (IsShowingSpectrum)
                    {
                        return new DisplaySettings(xAxisUnit, yAxisScaling, SpectrumDisplay.YAxisPowerMode);
                    }
                    return new DisplaySettings(SpectrumDisplay.XAxisUnit,
                        UnitProperties.IsLogUnit(SpectrumDisplay.PrimaryYAxisUnit) ? AxisScaling.Log : AxisScaling.Linear,
                        UnitProperties.IsNormalizedUnit(SpectrumDisplay.PrimaryYAxisUnit) ? AxisPowerMode.PowerDensity : AxisPowerMode.AbsolutePower);

                case DisplayView.Interferogram:
                    return new DisplaySettings(InterferogramDisplay.XAxisUnit, AxisScaling.Linear, AxisPowerMode.AbsolutePower);

                case DisplayView.OscilloscopeSampling:
                    return new DisplaySettings(OscilloscopeSamplingDisplay.XAxisUnit, AxisScaling.Linear, AxisPowerMode.AbsolutePower, ElectricCurrentMode.AC);

                case DisplayView.RawInterferogram:
                    return new DisplaySettings(RawInterferogramDisplay.XAxisUnit, AxisScaling.Linear, AxisPowerMode.AbsolutePower);

                case DisplayView.RawSpectrum:
                    if (IsShowingRawSpectrum)
                    {
                        return new DisplaySettings(xAxisUnit, yAxisScaling, AxisPowerMode.AbsolutePower);
                    }
                    return new DisplaySettings(RawSpectrumDisplay.XAxisUnit,
                        UnitProperties.IsLogUnit(RawSpectrumDisplay.PrimaryYAxisUnit) ? AxisScaling.Log : AxisScaling.Linear,
                        UnitProperties.IsNormalizedUnit(RawSpectrumDisplay.PrimaryYAxisUnit) ? AxisPowerMode.PowerDensity : AxisPowerMode.AbsolutePower);

                default:
                    return new DisplaySettings((Unit)Unit.nmAir, AxisScaling.Linear, AxisPowerMode.AbsolutePower);
            }
        }

        public void UpdateDisplayedUnits(DisplaySettings newSettings)
        {
            // Each value is written only when it differs, so an unchanged scaling does not
            // re-derive and overwrite the y units. The x unit is applied first, then the power
            // mode, then the scaling.
            if (newSettings.XAxisUnit != xAxisUnit)
            {
                xAxisUnit = newSettings.XAxisUnit;
            }
            if (newSettings.YAxisPowerMode != SpectrumDisplay.YAxisPowerMode)
            {
                SpectrumDisplay.YAxisPowerMode = newSettings.YAxisPowerMode;
            }
            if (newSettings.YAxisScaling != yAxisScaling)
            {
                yAxisScaling = newSettings.YAxisScaling;
            }
        }

        /// <summary>
        /// Gets the display settings belonging to the given view.
        /// </summary>
        private Settings.DisplaySettings GetDisplaySettings(DisplayView view)
        {
            // Maps a view to its settings object. An unknown view throws, so every caller also
            // throws for unknown views.
            switch (view)
            {
                case DisplayView.Interferogram:
                    return InterferogramDisplay;
                case DisplayView.Spectrum:
                    return SpectrumDisplay;
                case DisplayView.RawInterferogram:
                    return RawInterferogramDisplay;
                case DisplayView.OscilloscopeSampling:
                    return OscilloscopeSamplingDisplay;
                case DisplayView.RawSpectrum:
                    return RawSpectrumDisplay;
                default:
                    throw new NotImplementedException("Cannot get the display settings in an unknown display view.");
            }
        }

        /// Gets or sets the display settings for spectra.
        public SpectrumDisplaySettings SpectrumDisplay { get; set; }

        /// Gets or sets the display settings for interferograms.
        public InterferogramDisplaySettings InterferogramDisplay { get; set; }

        public OscilloscopeSamplingDisplaySettings OscilloscopeSamplingDisplay { get; set; }

        public RawInterferogramDisplaySettings RawInterferogramDisplay { get; set; }

        public RawSpectrumDisplaySettings RawSpectrumDisplay { get; set; }

        public GraphSettings Graph { get; set; }

        /// <summary>
        /// Sets the display region of the currently selected view to be used the next time it is descrobed.
        /// </summary>
        public void SetDisplayRegion(RectangleF FullDisplayArea,RectangleF ZoomArea)
        {
            if (IsShowingInterferogram)
            {
                InterferogramDisplay.FullDisplayArea = FullDisplayArea;
                InterferogramDisplay.ZoomArea = ZoomArea;
            }
            else if (IsShowingSpectrum)
            {
                SpectrumDisplay.FullDisplayArea = FullDisplayArea;
                SpectrumDisplay.ZoomArea = ZoomArea;
            }
            else if (IsShowingOscilloscopeSampling)
            {
                OscilloscopeSamplingDisplay.FullDisplayArea = FullDisplayArea;
                OscilloscopeSamplingDisplay.ZoomArea = ZoomArea;
            }
            else if (IsShowingRawInterferogram)
            {
                RawInterferogramDisplay.FullDisplayArea = FullDisplayArea;
                RawInterferogramDisplay.ZoomArea = ZoomArea;
            }
            else if (IsShowingRawSpectrum)
            {
                RawSpectrumDisplay.FullDisplayArea = FullDisplayArea;
                RawSpectrumDisplay.ZoomArea = ZoomArea;
            }
        }
        public bool ClearDataOnDeviceModeChange { get; set; }
        
        public bool FirstInstance { get; set; }

        public bool IgnoreInterferogramTraceUpdateForPowerDown { get; set; }

        public bool OscilloscopeMasterSwitchEnabled { get; set; }

        public bool IgnoreAimingBeamStatus { get; set; }

        public Dictionary<string, XElement> AnalysisSettings { get; private set; }

        public Color AnalysisForegroundColor { get; set; }

        /// <summary>
        /// Gets or sets the background color used for analysis trace.
        /// </summary>
        public Color AnalysisBackgroundColor { get; set; }

        /// <summary>
        /// Indexes 0 to 26 have fixed colours. Any other index, including a negative one, gets
        /// blue.
        /// </summary>
        public static Color GetDefaultTraceColor(int index)
        {
            switch (index)
            {
                case 0:
                    return Color.Navy;
                case 1:
                    return Color.DarkGreen;
                case 2:
                    return Color.DeepSkyBlue;
                case 3:
                    return Color.Black;
                case 4:
                    return Color.MediumOrchid;
                case 5:
                    return Color.SaddleBrown;
                case 6:
                    return Color.DarkSlateBlue;
                case 7:
                    return Color.DarkMagenta;
                case 8:
                    return Color.DarkGreen;
                case 9:
                    return Color.CadetBlue;
                case 10:
                    return Color.Crimson;
                case 11:
                    return Color.Olive;
                case 12:
                    return Color.BlueViolet;
                case 13:
                    return Color.BurlyWood;
                case 14:
                    return Color.Brown;
                case 15:
                    return Color.CornflowerBlue;
                case 16:
                    return Color.DarkKhaki;
                case 17:
                    return Color.DarkOrange;
                case 18:
                    return Color.DarkSalmon;
                case 19:
                    return Color.DarkViolet;
                case 20:
                    return Color.DimGray;
                case 21:
                    return Color.ForestGreen;
                case 22:
                    return Color.Goldenrod;
                case 23:
                    return Color.IndianRed;
                case 24:
                    return Color.LightSeaGreen;
                case 25:
                    return Color.Maroon;
                case 26:
                    return Color.MediumVioletRed;
            }
            return Color.Blue;
        }

        /// <summary>
        /// Gets the configuration for the dialog of the given type.
        /// </summary>
        /// <param name="dialogType">The type of the dialog for which we are asking for a configuration.</param>
        /// <returns>The configuration for the dialog.</returns>
        public XElement GetDialogConfiguration(Type dialogType)
        {
            if (null == dialogType) throw new ArgumentNullException("dialogType", "Cannot retrieve the configuration for a null dialog type.");
            // Returns null both when nothing was ever stored and when this type has no entry. The
            // stored instance is returned, not a copy, so changes to it change the cache.
            if ((null == _dialogConfigurations) || (!_dialogConfigurations.ContainsKey(dialogType))) return null;

            XElement conf;
            return _dialogConfigurations.TryGetValue(dialogType, out conf) ? conf : null;
        }

        /// <summary>
        /// Stores a configuration for a dialog of the given type.
        /// </summary>
        /// <param name="dialogType">The type of the dialog.</param>
        /// <param name="conf">The configuration for the dialog.</param>
        public void StoreDialogConfiguration(Type dialogType, XElement conf)
        {
            if (null == dialogType) throw new ArgumentNullException("dialogType", "Cannot store the configuration for a null dialog type.");
            // A null configuration is ignored, so an entry can be replaced but never removed. A
            // second store for the same type overwrites the first.
            if (conf == null) return;
            if (null == _dialogConfigurations)
            {
                _dialogConfigurations = new Dictionary<Type, XElement>();
            }
            _dialogConfigurations[dialogType] = conf;
        }

        /// <summary>
        /// Gets or sets whether or not the graph which displays a range around a selected marker (see GraphView.ShouldShowZoomedOutSpectrum()) should be showing its spectrum.
        /// </summary>
        /// <remarks>
        /// If set to true the normal spectrum is no longer displayed.
        /// Property does not affect views of the interferogram and spectra without markers, raw interferogram, raw spectra, the raw interferogram has it't own zoom out display.
        /// Under the graph there are buttons which toggle this.
        /// </remarks>
        public bool ShowingZoomOutSpectrum
        {
            // The zoom-range spectrum and the zoom-out interferogram share one state, so at most
            // one is true. Setting either property to false returns to NotShown, even if the other
            // one was the one showing.
            get { return _zoomOutGraphMode == ZoomOutGraphState.ShowZoomRange; }
            set
            {
                if (value)
                {
                    _zoomOutGraphMode = ZoomOutGraphState.ShowZoomRange;
                }
                else
                {
                    _zoomOutGraphMode = ZoomOutGraphState.NotShown;
                }
            }
        }

        /// <summary>
        /// Gets or set whether or not the graph which displays a range around a selected marker (see GraphView.ShouldShowZoomedOutSpectrum()) should be showing an interferogram.
        /// </summary>
        /// <remarks>
        /// If set to true the normal interferogram is no longer displayed.
        /// Property does not affect views of the interferogram and spectra without markers, raw interferogram, raw spectra, the raw interferogram has it't own zoom out display.
        /// Under the graph there are buttons which toggle this.
        /// </remarks>
        public bool ShowingZoomOutInterferogram
        {
            get { return _zoomOutGraphMode == ZoomOutGraphState.ShowInterferogram; }
            set
            {
                if (value)
                {
                    _zoomOutGraphMode = ZoomOutGraphState.ShowInterferogram;
                }
                else
                {
                    _zoomOutGraphMode = ZoomOutGraphState.NotShown;
                }
            }
        }

        /// <summary>
        /// Gets or sets the settings concerning the trace.
        /// </summary>
        public TraceSettings trace { get; set; }

        /// <summary>
        /// Serializes the contents in a way which allows the system to persist itself across system starts.
        /// </summary>
        /// <returns></returns>
        public XElement Serialize()
        {
            // The layout written here is what the XElement constructor reads back. The display
            // elements go under "Display" along with the two analysis colours as ARGB integers,
            // and the rest go directly under "FTSSettings". Revision is read back but never
            // written.
            XElement settingsSerialized = environment.Serialize();
            XElement interferogram = InterferogramDisplay.Serialize();
            XElement spectrum = SpectrumDisplay.Serialize();
            XElement OscilloscopeSampling = OscilloscopeSamplingDisplay.Serialize();
            XElement rawInterferogram = RawInterferogramDisplay.Serialize();
            XElement rawSpectrum = RawSpectrumDisplay.Serialize();
            XElement graph = Graph.Serialize();
            XElement DisplayElement = new XElement("Display", interferogram, spectrum, rawInterferogram, rawSpectrum , OscilloscopeSampling, graph);
            // ToArgb keeps the alpha channel. For example, opaque black is written as -16777216.
            DisplayElement.Add(new XElement("analysisForegroundColor", AnalysisForegroundColor.ToArgb()));
            DisplayElement.Add(new XElement("analysisBackgroundColor", AnalysisBackgroundColor.ToArgb()));
            XElement TraceElement = trace.Serialize();
            XElement autoSaveSettingsElement = autoSaveSettings.Serialize();
            // Written with XElement's own number formatting, which is culture-invariant.
            XElement ExcitationWavelengthRaman = new XElement("ExcitationWavelengthRaman", ExcitationWavelengthRaman_nm);
            XElement EthernetAddressElement = new XElement("EthernetAddress", EthernetAddress);
            return new XElement(
                "FTSSettings",
                settingsSerialized, 
                DisplayElement,
                TraceElement,
                SerializeParts(),
                autoSaveSettingsElement,
                ExcitationWavelengthRaman,
                EthernetAddressElement
                );
        }

        private object[] SerializeParts()
        {
            XElement pluginsSerialized = Plugins.Serialize();
            XElement AnalysisSettingsSerialized = new XElement("Analysis");
            foreach (KeyValuePair<string, XElement> entry in AnalysisSettings)
            {
                // The key becomes an element name, so it must be a valid XML name. Otherwise the
                // XElement constructor throws and the whole Serialize call fails.
                AnalysisSettingsSerialized.Add(new XElement(entry.Key, entry.Value));
            }

            // The experience level and the debug bits are written as invariant decimal integers of
            // the enum value, matching the Int32 parsing in Deserialize.
            XElement basicSettingsRoot = new XElement("BasicSettings",
                                                      new XElement("XPMode",
                                                                   ((int) UserExperienceLevel).ToString("D",
                                                                                                        CultureInfo.
                                                                                                            InvariantCulture)));
            XElement debugSettingsRoot = new XElement("DebugSettings",
                                                      new XElement("DebugMode",
                                                                   ((int) DebugLevelMode).ToString("D",
                                                                                                   CultureInfo.
                                                                                                       InvariantCulture)));
            return new object[]
                   {
                        pluginsSerialized,
                        AnalysisSettingsSerialized,
                        basicSettingsRoot,
                        debugSettingsRoot
                   };
        }

        /// <summary>
        /// Handles only the scalar settings: experience level, debug bits, revision, Raman
        /// excitation wavelength and network address. Absent elements leave the current values
        /// unchanged.
        /// </summary>
        private void Deserialize(XElement serialization)
        {
            XElement basicSettingsRoot = serialization.Element("BasicSettings");
            if (basicSettingsRoot != null)
            {
                int value;
                if (new XElementParser(basicSettingsRoot).TryGetInt32Element("XPMode", out value))
                {
                    // Any integer is accepted and cast straight to the enum, even one that no
                    // member defines. Anything other than Service clears the service bit.
                    UserExperienceLevel = (UserExperienceLevel) value;
                }
            }
            XElement debugSettingsRoot = serialization.Element("DebugSettings");
            if (debugSettingsRoot != null)
            {
                var parser = new XElementParser(debugSettingsRoot);
                int value;
                if (parser.TryGetInt32Element("DebugMode", out value))
                {
                    // Replaces all debug bits at once, including the service bit just derived from
                    // XPMode.
                    DebugLevelMode = (DebugLevel)value;
                }
                if (parser.TryGetInt32Element("Revision", out value))
                {
                    // This cast truncates to 16 bits in the default unchecked context. For
                    // example, 65537 becomes 1.
                    Revision = (ushort)value;
                }
            }
            var ExcitationWavelengthRamanSerialized = serialization.Element("ExcitationWavelengthRaman");
            if(ExcitationWavelengthRamanSerialized != null)
            {
                var parser = new XElementParser(serialization);
                double temp;
                // If the element is present but does not parse, the wavelength is reset to 0. If
                // the element is absent, the current value is kept.
                ExcitationWavelengthRaman_nm = parser.TryGetFloatElement("ExcitationWavelengthRaman", out temp) ? temp : 0;
            }
            var ethernetElement = serialization.Element("EthernetAddress");
            if (ethernetElement != null)
            {
                // An empty element leaves the current address, because the setter ignores empty
                // strings.
                EthernetAddress = ethernetElement.Value;
            }
        }

        /// <summary>
        /// Debug mode bits.
        /// </summary>
        public DebugLevel DebugLevelMode
        {
            get { return _debugLevel; }
            // LibSettings is told only about real changes, so assigning the same value again does
            // not call it.
            set
            {
                if (value != _debugLevel)
                {
                    _debugLevel = value;
                    LibSettings.SetDebugLevel((ushort)_debugLevel);
                }
            }
        }

        /// <summary>
        /// Updates current debug level value by the given part and the value.
        /// </summary>
        /// <param name="debugLevelPart">Debug level part.</param>
        /// <param name="debugLevelPartValue">New value.</param>
        public void UpdateDebugLevel(DebugLevel debugLevelPart, bool debugLevelPartValue)
        {
            // Sets or clears only the bits in debugLevelPart and keeps the others. For example,
            // with old bits 0101, clearing 0100 gives 0001 and setting 0010 gives 0111. Every flag
            // property below and ServiceModeEnabled funnel through here.
            DebugLevel oldDebugLevel = DebugLevelMode;
            DebugLevel newDebugLevel;
            if (debugLevelPartValue)
            {
                newDebugLevel = oldDebugLevel | debugLevelPart;
            } 
            else
            {
               newDebugLevel = oldDebugLevel & ~debugLevelPart;
            }
            DebugLevelMode = newDebugLevel;
        }

        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties. (RawInterferogramViewEnabled, etc.)
        /// </summary>
        /// <remarks>Determines the state of the debug mode properties. The functionality described herein is accessed by diagnostics mode only.</remarks>
        /// <remarks>Used for data acquisition strictly - i.e. data to be analyzed later on - 
        /// for the purpose of design and development. <see cref="RalleLin.Settings.DebugLevel.RawInterferogramEnabled"/>.</remarks>
        public bool RawInterferogramViewEnabled
        {
            // The flag setter records the bit even without service mode. The getter reports true
            // only when the service bit is also set, so clearing service mode hides all these
            // flags without erasing them.
            get { return (DebugLevelMode.HasFlag(DebugLevel.RawInterferogramEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.RawInterferogramEnabled, value); }
        }

        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties.
        /// </summary>
        public bool RawSpectrumViewEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.RawSpectrumEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.RawSpectrumEnabled, value); }
        }

        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties.
        /// </summary>
        /// <remarks>
        /// <para>Whether reference compensation is enabled. Reference compensation is the way of preventing 
        /// synthesis errors stemming from the difference in depth of the reference signal modulation depth between columns.</para>
        /// </remarks>
        public bool ResampleReferenceModeEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.ResampleReferenceEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.ResampleReferenceEnabled, value); }
        }

        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties.
        /// </summary>
        /// <remarks>
        /// <para>Whether DC offset is turned on. Usually when the signal is very small and the resolution very high.</para>
        /// </remarks>
        public bool DCOffsetEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.DCOffsetEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.DCOffsetEnabled, value); }
        }

        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties.
        /// </summary>
        /// <remarks>
        /// <para>Whether temperature compensation is turned on for DC offset. Usually when the signal is very small and the resolution very high.</para>
        /// </remarks>
        public bool DCOffsetTemperatureCompensatedEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.DCOffsetTemperatureCompensatedEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.DCOffsetTemperatureCompensatedEnabled, value); }
        }

        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties.
        /// </summary>
        /// <remarks>
        /// <para>Whether control system will persevere in analysis of saturated light which stemming from the sensor becoming defective at some point in its life
        /// or being exposed to too much light due to the saturation level becoming a function of temperature.</para>
        /// </remarks>
        public bool KeepSaturatedEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.KeepSaturatedEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.KeepSaturatedEnabled, value); }
        }

        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties.
        /// </summary>
        public bool OnlyRawEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.OnlyRawEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.OnlyRawEnabled, value); }
        }

        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties.
        /// </summary>
        /// <remarks>
        /// <para>Whether recon will ignore piezo feedback.</para>
        /// </remarks>
        public bool SkipPiezoEnabled
        {
            get { return ((DebugLevelMode.HasFlag(DebugLevel.SkipPiezoEnabled)) && ServiceModeEnabled); }
            set { UpdateDebugLevel(DebugLevel.SkipPiezoEnabled, value); }
        }

        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Whether sanity checks should discard data that do not match the reference.
        /// </para>
        /// </remarks>
        public bool DontThrowAwayStageErrorsEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.DontThrowAwayStageErrorsEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.DontThrowAwayStageErrorsEnabled, value); }
        }
        
        /// <summary>
        /// Used for logging to the recon log the gain value information with every column (usually at DEBUG_VERBOSE level
        /// </summary>
        public bool AutoGainLoggingEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.AutoGainLoggingEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.AutoGainLoggingEnabled, value); }
        }

        /// <summary>
        /// Used for logging to the recon logt he autofilter value information
        /// </summary>
        public bool AutoFilterLoggingEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.AutoFilterLoggingEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.AutoFilterLoggingEnabled, value); }
        }
        /// <summary>
        /// Debug mode: when not set this value is always returned as false when accessed on public properties.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Disables automatic offset adjustments.
        /// </para>
        /// </remarks>
        public bool DisableAutoOffsetEnabled
        {
            get { return (DebugLevelMode.HasFlag(DebugLevel.DisableAutoOffsetEnabled)) && ServiceModeEnabled; }
            set { UpdateDebugLevel(DebugLevel.DisableAutoOffsetEnabled, value); }
        }

        /// <summary>
        /// Debug mode: enables to use basic experience level as service experience level.
        /// </summary>
        public bool ServiceModeEnabled
        {
            // Unlike the flags above, this is not gated. It is the gate itself, and
            // UserExperienceLevel also writes it.
            get { return (DebugLevelMode.HasFlag(DebugLevel.ServiceModeEnabled)); }
            set { UpdateDebugLevel(DebugLevel.ServiceModeEnabled, value); }
        }

        /// <summary>
        /// Debug mode: controls usage of various test servers for update.
        /// Only exposed on dialog, no debug mode specific settings are used.
        /// </summary>
        public bool UseLocalURLForUpdate
        {
            get { return _useTestingServerForUpdate; }
            set { _useTestingServerForUpdate = value; }
        }

        /// <remarks>
        /// <para>
        /// Indicates whether calibration mode should be used when configuring the spectrometer instead of a more relaxed once.
        /// </para>
        /// </remarks>
        public bool CalibrationModeEnabled { get; set; }

        /// <remarks>
        /// <para>
        /// Indicates whether the debug autogain mode is on: with this flag set, spectrometer autogain is replaced with NIR autogain.
        /// </para>
        /// </remarks>
        public bool DebugAutogainEnabled { get; set; }

        private void SetXAxisUnit(Unit newUnit)
        {
            // A null unit or the same unit is ignored silently. The comparison uses the current
            // view's x unit.
            if ((null == newUnit) || xAxisUnit.Equals(newUnit))
                return;

            // The interferogram's x unit cannot be changed here. The attempt is only logged with
            // the unit's integer value. ShowInterferogram writes centimetres directly, bypassing
            // this check.
            if (DisplayView == DisplayView.Interferogram)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, Resources.MSG_InvalidXAxisUnitOfInterferogram_Attempted + newUnit.ToInt());
                return;
            }
            // Stored in the current view's settings, so each view keeps its own x unit.
            GetDisplaySettings(DisplayView).XAxisUnit = newUnit;
        }

        /// <summary>
        /// Writes both the live array and the current view's settings, so the two stay equal for
        /// the view shown. Null units and any axis other than Left or Right throw.
        /// </summary>
        private void SetYAxisUnit(PlotAxis axis, Unit newUnit)
        {
            if (null == newUnit)
                throw new ArgumentNullException("newUnit", "Attempted to set the y-axis unit to null.");
            if(axis != PlotAxis.Left && axis != PlotAxis.Right)
                throw new ArgumentException("Invalid axis given when calling SetYAxisUnit, the axis was: " + axis, " axis.");
            if(axis == PlotAxis.Left)
            {
                _yAxisUnit[0] = newUnit;
                GetDisplaySettings(DisplayView).PrimaryYAxisUnit = newUnit;
            }
            else
            {
                _yAxisUnit[1] = newUnit;
                GetDisplaySettings(DisplayView).SecondaryYAxisUnit = newUnit;
            }
        }

        private void SetYAxisScaling(AxisScaling newScaling)
        {
            // Log scaling is refused silently for the three time-domain views, which stay linear.
            if(DisplayView == DisplayView.Interferogram && newScaling == AxisScaling.Log)
                return;
            if (DisplayView == DisplayView.OscilloscopeSampling && newScaling == AxisScaling.Log)
                return;
            if (DisplayView == DisplayView.RawInterferogram && newScaling == AxisScaling.Log)
                return;
            if (newScaling == AxisScaling.Linear)
            {
                // Only the spectrum and raw spectrum views keep a scaling. Any other view that
                // gets here writes the raw spectrum's scaling.
                if (DisplayView == DisplayView.Spectrum)
                    SpectrumDisplay.YAxisScaling = newScaling;
                else
                    RawSpectrumDisplay.YAxisScaling = newScaling;

                // Both y units are converted to their linear counterparts, so the units always
                // agree with the scaling that was set.
                SetYAxisUnit(PlotAxis.Left, UnitConversions.GetLinearEquivalent(PrimaryYAxisUnit));
                SetYAxisUnit(PlotAxis.Right, UnitConversions.GetLinearEquivalent(SecondaryYAxisUnit));
                return;
            }
            if (newScaling == AxisScaling.Log)
            {
                if (DisplayView == DisplayView.Spectrum)
                    SpectrumDisplay.YAxisScaling = newScaling;
                else
                    RawSpectrumDisplay.YAxisScaling = newScaling;
                
                // Both y units are converted to their logarithmic counterparts, so the units
                // always agree with the scaling that was set.
                SetYAxisUnit(PlotAxis.Left, UnitConversions.GetLogarithmicEquivalent(PrimaryYAxisUnit));
                SetYAxisUnit(PlotAxis.Right, UnitConversions.GetLogarithmicEquivalent(SecondaryYAxisUnit));
                return;
            }
            throw new ArgumentException("Illegal scaling type given to UserSettings.yAxisScaling.set");
        }

        private void ShowSpectrum()
        {
            // Switches first, so the x unit assignment below goes to the spectrum settings.
            ShowView(DisplayView.Spectrum);
            if(!UnitProperties.IsLegalSpectrumXaxisUnit(SpectrumDisplay.XAxisUnit))
            {
                // An x unit that is not valid for a spectrum is replaced with air nanometres. A
                // valid stored unit is kept.
                xAxisUnit = new NanometersAir();
            }
            // Re-applying the stored units through the setters reloads the live y-axis array from
            // this view. A null secondary unit keeps the previous right-axis unit.
            PrimaryYAxisUnit = SpectrumDisplay.PrimaryYAxisUnit;
            if (SpectrumDisplay.SecondaryYAxisUnit != null)
                SecondaryYAxisUnit = SpectrumDisplay.SecondaryYAxisUnit;
        }

        private void ShowInterferogram()
        {
            ShowView(DisplayView.Interferogram);
            // Read after ShowView, so these are the units stored for the interferogram and not the
            // ones of the view being left.
            Unit primaryYAxisUnitNow = InterferogramDisplay.PrimaryYAxisUnit;
            Unit secondaryYAxisUnitNow = InterferogramDisplay.SecondaryYAxisUnit;
            // Forced to centimetres on every show. A different unit stored in the settings is not
            // kept.
            InterferogramDisplay.XAxisUnit = new Centimeter();
            PrimaryYAxisUnit = primaryYAxisUnitNow;
            if (secondaryYAxisUnitNow != null)
                SecondaryYAxisUnit = secondaryYAxisUnitNow;
        }

        /// <summary>
        /// Showing the current view again does nothing, so no units are saved. Only the primary y
        /// unit of the view being left is saved; its secondary unit was already written there by
        /// SetYAxisUnit.
        /// </summary>
        private void ShowView(DisplayView viewToShow)
        {
            if (viewToShow == _spectrumToShow)
                return;
            Settings.DisplaySettings wasShown = GetDisplaySettings(_spectrumToShow);
            _spectrumToShow = viewToShow;
            wasShown.PrimaryYAxisUnit = PrimaryYAxisUnit;
        }

        private void ShowRawInterferogram()
        {
            ShowView(DisplayView.RawInterferogram);
            Unit primaryYAxisUnitNow = RawInterferogramDisplay.PrimaryYAxisUnit;
            Unit secondaryYAxisUnitNow = RawInterferogramDisplay.SecondaryYAxisUnit;
            // Forced to seconds on every show of the raw interferogram.
            RawInterferogramDisplay.XAxisUnit = new Second();
            PrimaryYAxisUnit = primaryYAxisUnitNow;
            if (secondaryYAxisUnitNow != null)
                SecondaryYAxisUnit = secondaryYAxisUnitNow;
        }

        private void ShowOscilloscopeSampling()
        {
            ShowView(DisplayView.OscilloscopeSampling);
            Unit primaryYAxisUnitNow = OscilloscopeSamplingDisplay.PrimaryYAxisUnit;
            Unit secondaryYAxisUnitNow = OscilloscopeSamplingDisplay.SecondaryYAxisUnit;
            // Forced to seconds on every show of oscilloscope sampling.
            OscilloscopeSamplingDisplay.XAxisUnit = new Second();
            PrimaryYAxisUnit = primaryYAxisUnitNow;
            if (secondaryYAxisUnitNow != null)
                SecondaryYAxisUnit = secondaryYAxisUnitNow;
        }

        private void ShowRawSpectrum()
        {
            ShowView(DisplayView.RawSpectrum);
            Unit primaryYAxisUnitNow = RawSpectrumDisplay.PrimaryYAxisUnit;
            Unit secondaryYAxisUnitNow = RawSpectrumDisplay.SecondaryYAxisUnit;
            // Forced to hertz on every show of the raw spectrum.
            RawSpectrumDisplay.XAxisUnit = new Hertz();
            PrimaryYAxisUnit = primaryYAxisUnitNow;
            if(secondaryYAxisUnitNow != null)
                SecondaryYAxisUnit = secondaryYAxisUnitNow;
        }

        /// <summary>
        /// One state for both zoom-out graphs, which makes them mutually exclusive. It is not
        /// serialized, so each start begins at NotShown.
        /// </summary>
        private enum ZoomOutGraphState
        {
            NotShown,
            ShowZoomRange,
            ShowInterferogram
        }
		private ZoomOutGraphState _zoomOutGraphMode;
        private DebugLevel _debugLevel;
        private bool _useTestingServerForUpdate = false;

        /// <summary>
        /// Cache for configurations of dialogs.
        /// </summary>
        private Dictionary<Type, XElement> _dialogConfigurations;
	}
}
