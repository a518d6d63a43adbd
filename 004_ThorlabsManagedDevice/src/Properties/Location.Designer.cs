namespace Thorlabs.ManagedDevice.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
    internal sealed partial class Location : global::System.Configuration.ApplicationSettingsBase {
        
        private static Location defaultInstance = ((Location)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Location())));
        
        public static Location Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DeviceManager")]
        public string NameExceptionFolder {
            get {
                return ((string)(this["NameExceptionFolder"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Thorlabs")]
        public string FolderAppDataVendor {
            get {
                return ((string)(this["FolderAppDataVendor"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Spectroscopy")]
        public string FolderAppDataProduct {
            get {
                return ((string)(this["FolderAppDataProduct"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DeviceManager")]
        public string FolderAppDataDeviceManager {
            get {
                return ((string)(this["FolderAppDataDeviceManager"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableOutputLog {
            get {
                return ((bool)(this["EnableOutputLog"]));
            }
            set {
                this["EnableOutputLog"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool StoreSpectrographImages {
            get {
                return ((bool)(this["StoreSpectrographImages"]));
            }
            set {
                this["StoreSpectrographImages"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("_deleted_")]
        public string SubfolderBackupRemoved {
            get {
                return ((string)(this["SubfolderBackupRemoved"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%LOCALAPPDATA%")]
        public string FolderAppData {
            get {
                return ((string)(this["FolderAppData"]));
            }
            set {
                this["FolderAppData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%LOCALAPPDATA%/Thorlabs/Spectroscopy/Logs")]
        public string FolderLogData {
            get {
                return ((string)(this["FolderLogData"]));
            }
            set {
                this["FolderLogData"] = value;
            }
        }
    }
}
