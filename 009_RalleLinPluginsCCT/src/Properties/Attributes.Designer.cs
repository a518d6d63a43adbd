namespace RalleLin.Plugins.CCT.Properties {
    /// <summary>
    /// This class is used to store settings
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
    internal sealed partial class Attributes : global::System.Configuration.ApplicationSettingsBase {
        /// <summary>
        /// Define an initial instance of this class
        /// </summary>
        private static Attributes defaultInstance = ((Attributes)(global::System.Configuration.SettingsBase.Synchronized(new Attributes())));
        /// <summary>
        /// Static property to address the settings of the control
        /// </summary>
        public static Attributes Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Get the name of the plugin.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CCT")]
        public string PluginName {
            get {
                return ((string)(this["PluginName"]));
            }
        }
        
        /// <summary>
        /// Get the name and a short description of the plugin.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Compact Spectrometers Plugin for Contoso ThorSpectra Software")]
        public string PluginNameDescription {
            get {
                return ((string)(this["PluginNameDescription"]));
            }
        }
        
        /// <summary>
        /// Get a detailed description of the plugin.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Plugin for Contoso Compact Spectrometers")]
        public string PluginDescription {
            get {
                return ((string)(this["PluginDescription"]));
            }
        }
        
        /// <summary>
        /// Get the group name of all Compact Spectrometers.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Compact Spectrometers")]
        public string PluginGroup {
            get {
                return ((string)(this["PluginGroup"]));
            }
        }
        
        /// <summary>
        /// Identifies Compact Spectrometer series devices.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MUN_COMPACT_SPECTROMETERS")]
        public string SeriesIdentifier {
            get {
                return ((string)(this["SeriesIdentifier"]));
            }
        }
        
        /// <summary>
        /// Get the Url used for update (required field)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.contoso.example/software_pages/check_updates.cfm?ItemID=CCT")]
        public string PluginUpdateURL {
            get {
                return ((string)(this["PluginUpdateURL"]));
            }
        }
        
        /// <summary>
        /// Current version of the plugin.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3.39")]
        public string PluginVersion {
            get {
                return ((string)(this["PluginVersion"]));
            }
        }
        
        /// <summary>
        /// Name of channel of the device. This name is required for collection of informtion through the spectrum database.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Master")]
        public string ChannelIdentifier {
            get {
                return ((string)(this["ChannelIdentifier"]));
            }
        }
        
        /// <summary>
        /// Increment of the excitation wavelength of the Raman laser
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.1")]
        public decimal ExcitationWavelengthIncrement {
            get {
                return ((decimal)(this["ExcitationWavelengthIncrement"]));
            }
            set {
                this["ExcitationWavelengthIncrement"] = value;
            }
        }
        
        /// <summary>
        /// Excitation wavelength Ramnan Laser
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("785")]
        public double DefaultExcitationWavelength {
            get {
                return ((double)(this["DefaultExcitationWavelength"]));
            }
        }
        
        /// <summary>
        /// RemoteAccessDevice.EmptyMessage
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Empty message")]
        public string EmptyMessage {
            get {
                return ((string)(this["EmptyMessage"]));
            }
        }
        
        /// <summary>
        /// Contains Changelog
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Plugin_Raman_Changelog.txt")]
        public string FileChangelog {
            get {
                return ((string)(this["FileChangelog"]));
            }
        }
        
        /// <summary>
        /// Filename of the read-me file.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Plugin_Raman_ReadMe.txt")]
        public string FileReadMe {
            get {
                return ((string)(this["FileReadMe"]));
            }
        }
        
        /// <summary>
        /// Contains Informaiton about safety relevant topics.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Plugin_Raman_Disclaimer.txt")]
        public string FileDisclaimer {
            get {
                return ((string)(this["FileDisclaimer"]));
            }
        }
        
        /// <summary>
        /// Filename of Raman user manaual
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Contoso_Compact-Spectrometer_User-Guide.pdf")]
        public string FileManual {
            get {
                return ((string)(this["FileManual"]));
            }
        }
        
        /// <summary>
        /// Link to Raman Kit website
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.contoso.example/newgrouppage9.cfm?objectgroup_ID=14241")]
        public string LinkWebsiteRamanKit {
            get {
                return ((string)(this["LinkWebsiteRamanKit"]));
            }
        }
        
        /// <summary>
        /// Link to Raman Spectrometer website
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.contoso.example/newgrouppage9.cfm?objectgroup_id=15634")]
        public string LinkWebsiteRASPx {
            get {
                return ((string)(this["LinkWebsiteRASPx"]));
            }
        }
        
        /// <summary>
        /// Maximum time waiting until the calibration executing prco
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300000")]
        public int DefaultMaxInitializationRun_ms {
            get {
                return ((int)(this["DefaultMaxInitializationRun_ms"]));
            }
            set {
                this["DefaultMaxInitializationRun_ms"] = value;
            }
        }
        
        /// <summary>
        /// Excitation wavelength Ramnan Laser Module 2
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("680")]
        public double DefaultExcitationWavelengthSecondary {
            get {
                return ((double)(this["DefaultExcitationWavelengthSecondary"]));
            }
        }
        /// <summary>
        /// Translated Device Model name for Raman Kit Model RSB (Laser sold separately).
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Raman Spectroscopy Kit")]
        public string DeviceModelRamanKitModular {
            get {
                return ((string)(this["DeviceModelRamanKitModular"]));
            }
        }
        
        /// <summary>
        /// Translated Device Model name for Model RASP(1|2) Raman Spectrometer.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Raman Spectrometer")]
        public string DeviceModelRASPx {
            get {
                return ((string)(this["DeviceModelRASPx"]));
            }
        }
        
        /// <summary>
        /// Translated Device Model name for Model RASPsingle Raman Spectrometer with a singe probe.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RASP1")]
        public string DeviceModelRASPsingle {
            get {
                return ((string)(this["DeviceModelRASPsingle"]));
            }
        }
        
        /// <summary>
        /// Translated Device Model name for Model RASP2 Raman Spectrometer with two probes.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RASP2")]
        public string DeviceModelRASPdouble {
            get {
                return ((string)(this["DeviceModelRASPdouble"]));
            }
        }
        
        /// <summary>
        /// Version of the first version of modular Raman systems.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RSB1")]
        public string DeviceModelRamanKitFirst {
            get {
                return ((string)(this["DeviceModelRamanKitFirst"]));
            }
        }
        
        /// <summary>
        /// Separator between PID and pSerial identifier.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-")]
        public string DeviceModelSeparatorID {
            get {
                return ((string)(this["DeviceModelSeparatorID"]));
            }
        }
        
        /// <summary>
        /// Default text displayed in device selection in case the device model identification is missing.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CCT")]
        public string DeviceModelDefault {
            get {
                return ((string)(this["DeviceModelDefault"]));
            }
        }
        
        /// <summary>
        /// Exposure time of Raman measurements in ms
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public double DefaultManualExposure {
            get {
                return ((double)(this["DefaultManualExposure"]));
            }
        }
        
        /// <summary>
        /// Gain of Raman measurements
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DefaultManualGain {
            get {
                return ((double)(this["DefaultManualGain"]));
            }
        }
        
        /// <summary>
        /// Black level value which represents the corrected zero level adjusted by the device user.
        /// </summary>
        /// <remarks>Can be be overwritten by server calibration data</remarks>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public uint DefaultManualBlackLevel {
            get {
                return ((uint)(this["DefaultManualBlackLevel"]));
            }
        }
        
        /// <summary>
        /// Maximum (absolve) temperature difference between measured temperature and reference temperature for server calibration data obtainment.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double DefaultTempearatureChangeThreshold {
            get {
                return ((double)(this["DefaultTempearatureChangeThreshold"]));
            }
        }
        
        /// <summary>
        /// Default device code for spectrum files acquired with this device class.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CCTxx")]
        public string DeviceModelDefaultCode {
            get {
                return ((string)(this["DeviceModelDefaultCode"]));
            }
        }
        
        /// <summary>
        /// Workaround to detect EOperationCanceledException in the VB host software.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-2146233029")]
        public int OperationCanceledExceptionHResult {
            get {
                return ((int)(this["OperationCanceledExceptionHResult"]));
            }
        }
        
        /// <summary>
        /// Get the human readable name of the pdf document containing the user manual
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Contoso Compact Spectrometer User Guide")]
        public string FileManualDescription {
            get {
                return ((string)(this["FileManualDescription"]));
            }
        }
        
        /// <summary>
        /// Get the filename of the pdf document containing the SDK documentation
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("../Examples/Contoso_Compact-Spectrometer_CCT-SDK.pdf")]
        public string FileManualSdk {
            get {
                return ((string)(this["FileManualSdk"]));
            }
        }
        
        /// <summary>
        /// Get the human reablable string of the SDK documentation
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Contoso Compact Spectrometer SDK Documentation")]
        public string FileManualSdkDescription {
            get {
                return ((string)(this["FileManualSdkDescription"]));
            }
        }
        
        /// <summary>
        /// Get the location where SDK example files are stored.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("../Examples")]
        public string LocationSdk {
            get {
                return ((string)(this["LocationSdk"]));
            }
        }
        
        /// <summary>
        /// Get the human readable location where SDK example files are stored.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Contoso Compact Spectrometer SDK Examples")]
        public string LocationSdkDescription {
            get {
                return ((string)(this["LocationSdkDescription"]));
            }
        }
    }
}
