/*
 * Lazily creates and caches one process-wide instance each of the device manager, user settings,
 * acquisition settings library, application history, system settings and file system. After the
 * first call, every later caller gets that same object. Each accessor checks its static field for
 * null, constructs the object on the first call and stores it. The device manager depends on the
 * user settings, so calling DeviceManager() first also creates the settings.
 */
using RalleLin;
using FTSUserInterface.Settings;
using RalleLin.FileIO;

namespace FTSGUI
{
    internal class GlobalData
    {
        /// <summary>
        /// Each field stays null until its matching accessor runs for the first time.
        /// </summary>
        static RalleLin.Plugins.IDeviceManagerWithPlugins _deviceManagerInstance;
        static SoftwareSettings _uSettingsInstance;
        static RalleLin.Settings.AcquisitionSettingsLibrary _acquisitionSettingsLibrary;
        static ApplicationHistory _applicationHistory;
        static ISystemSettings _settings;
        static IFileSystem _fileSystem;
        
        public static RalleLin.Plugins.IDeviceManagerWithPlugins DeviceManager()
        {
            if(null == _deviceManagerInstance)
            {
                // FirstInstance is read only once, at creation. A later change to that setting
                // does not rebuild the cached device manager.
                _deviceManagerInstance = new RalleLin.Devices.DeviceManager(UserSettings().FirstInstance);
            }
            return _deviceManagerInstance;
        }

        public static SoftwareSettings UserSettings()
        {
            if (null == _uSettingsInstance)
            {
                _uSettingsInstance = new SoftwareSettings();
            }
            return _uSettingsInstance;
        }

        public static RalleLin.Settings.AcquisitionSettingsLibrary AcquisitionSettingsLibrary()
        {
            if (null == _acquisitionSettingsLibrary)
            {
                _acquisitionSettingsLibrary = new RalleLin.Settings.AcquisitionSettingsLibrary();
            }
            return _acquisitionSettingsLibrary;
        }

        public static ApplicationHistory ApplicationHistory()
        {
            if (null == _applicationHistory)
            {
                _applicationHistory = new ApplicationHistory();
            }
            return _applicationHistory;
        }

        public static ISystemSettings SystemSettings()
        {
            if (null == _settings)
            {
                _settings = new RalleLin.SystemSettings();
            }
            return _settings;
        }

        public static IFileSystem FileSystem()
        {
            if (_fileSystem == null)
            {
                _fileSystem = new RalleLin.FileIO.FileSystem();
            }
            return _fileSystem;
        }

    }
}
