/*
 * Static configuration and logging hub for the device manager. It resolves the application-data
 * and log folders either from the user settings in Location.Default or, when a valid local.xml can
 * be loaded from ..\config, from that CommonConfig. Initialize loads the local file, points the
 * shared logger at the right folder, creates the vendor, product and device-manager folder chain,
 * and initializes the logger. The Change methods write a new value into the settings and save
 * them; when the local file is in use they also copy the value into it and rewrite it. Logging
 * helpers swallow their own errors, so catch blocks here can call them without a second throw.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq;
using System.Collections.Generic;
using Thorlabs.ManagedDevice.Properties;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Management;

namespace Thorlabs.ManagedDevice.Trace
{
    internal static class DmCommon
    {
        /// <summary>
        /// On Windows this is the LocalAppData variable, elsewhere HOME. An unset variable yields
        /// an empty string, which makes the paths built from it relative to the working directory.
        /// </summary>
        public static readonly string SystemAppData = Environment.ExpandEnvironmentVariables
        (
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ?
            Environment.GetEnvironmentVariable("LocalAppData") ?? string.Empty
            : // Linux
            Environment.GetEnvironmentVariable("HOME") ?? string.Empty
        );

        /// <summary>
        /// Null until Initialize has run; IsInitialized below calls Initialize lazily on first
        /// access.
        /// </summary>
        private static bool? _isInitialized = null;
        // ReSharper disable once InconsistentNaming
        private static readonly Logger s_loggerDME = new Logger(LogData, Location.Default.NameExceptionFolder, EnableOutputLog, false);

        /// <summary>
        /// Example: "D:\Data" becomes "D:\Data\&lt;vendor&gt;\&lt;product&gt;\&lt;device
        /// manager&gt;", using the three folder names from Location.Default. A null argument is
        /// treated as empty, which gives a relative path. Because this is a public mutable field,
        /// callers can replace the mapping.
        /// </summary>
        public static Func<string, string> AppDataDeviceManagerPath = appDataPath =>
            Path.Combine(appDataPath ?? string.Empty, AppDataVendor, AppDataProduct, AppDataDeviceManager);
        
        #region Use local.xml/LocalConfig
        /// <summary>
        /// Together with _localConfig, this decides UseLocalConfig. It is set only after local.xml
        /// is loaded or written successfully.
        /// </summary>
        private static bool s_forceLocalConfig = false;

        public static CommonConfig? _localConfig = null;
        /// <summary>
        /// Loads local.xml if it exists. A missing file silently clears local mode, while a
        /// validation failure or an exception is logged as a warning before local mode is cleared.
        /// Returns the resulting local-mode flag rather than a separate success value.
        /// </summary>
        private static bool UploadLocalConfig(out CommonConfig? local)
        {
            bool success = false;
            local = null;
            Exception? exception = null;
            try
            {
                if (File.Exists(LocalConfigUri))
                {
                    local = ToolValidation.LoadSerializedObjectWithValidation(LocalConfigUri, typeof(CommonConfig), out success, out string? message) as CommonConfig;
                    if (success)
                    {
                        _localConfig = local;
                        s_forceLocalConfig = true;
                    }
                    else exception = new TracedDeviceException(null, LocalConfigUri, message!);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if(!success)
            {
                _localConfig = null;
                s_forceLocalConfig = false;
                if (exception is not null) WriteDeviceManagerExceptionLog($"{nameof(UploadLocalConfig)}", exception);
            }
            return s_forceLocalConfig;
        }

        /// <summary>
        /// Unlike UploadLocalConfig, this also copies the file's folders and flags into the user
        /// settings and saves them. A load that returns null or fails validation changes nothing
        /// and leaves the previous mode in place; only an exception clears local mode.
        /// </summary>
        private static bool ChangeSettingsFromLocalConfig(out CommonConfig? local)
        {
            try
            {
                local = ToolValidation.LoadSerializedObjectWithValidation(LocalConfigUri, typeof(CommonConfig), out bool success, out string? message) as CommonConfig;
                if (local is not null && success)
                {
                    Location.Default.FolderAppData = local.FolderDeviceManager;
                    Location.Default.FolderLogData = local.FolderLog;
                    Location.Default.StoreSpectrographImages = local.StoreSpectrographImages;

                    Location.Default.EnableOutputLog = local.EnableOutputLog;

                    Location.Default.Save();
                    _localConfig = local;
                    s_forceLocalConfig = true;
                }
            }
            catch (Exception ex)
            {
                local = null;
                _localConfig = null;
                s_forceLocalConfig = false;
                WriteDeviceManagerExceptionLog($"{nameof(ChangeSettingsFromLocalConfig)}", ex);
            }
            return s_forceLocalConfig;
        }

        /// <summary>
        /// Takes a CommonConfig snapshot of the current settings. Without writeOnDisk it only
        /// replaces the in-memory copy, and only when local mode is already on. With writeOnDisk it
        /// forces local mode and writes local.xml.
        /// </summary>
        private static bool CreateLocalConfig(bool writeOnDisk = false)
        {
            if (!s_forceLocalConfig && !writeOnDisk) return false;

            try
            {
                CommonConfig configNew = new CommonConfig
                {
                    FolderDeviceManager = Location.Default.FolderAppData,
                    FolderLog = Location.Default.FolderLogData,
                    StoreSpectrographImages = Location.Default.StoreSpectrographImages,

                    EnableOutputLog = Location.Default.EnableOutputLog
                };

                if (writeOnDisk) return UpdateLocalConfigForce(configNew);
                else if (s_forceLocalConfig) _localConfig = configNew;

                return true;
            }
            catch (Exception ex)
            {
                _localConfig = null;
                s_forceLocalConfig = false;
                WriteDeviceManagerExceptionLog($"{nameof(CreateLocalConfig)}", ex);
                return false;
            }
        }

        /// <summary>
        /// The flag must be set first because UpdateLocalConfig refuses to write unless local mode
        /// is on.
        /// </summary>
        private static bool UpdateLocalConfigForce(CommonConfig local)
        {
            s_forceLocalConfig = true;
            return UpdateLocalConfig(local);
        }
        
        /// <summary>
        /// Writes the given config, or the cached one when none is passed, to local.xml. Outside
        /// local mode, or with nothing to write, it returns false without touching the disk. A
        /// failed write switches local mode off and drops the cached config, so later reads fall
        /// back to the user settings.
        /// </summary>
        public static bool UpdateLocalConfig(CommonConfig? local = null)
        {
            if (!s_forceLocalConfig) return false;
            if (local is null && _localConfig is not null) local = _localConfig;
            if (local is null) return false;
            bool success = false;
            Exception? exception = null;
            try
            {
                // Stamped on the object before serialization, so the file records the time of this
                // write.
                local.DateTimeEdited = DateTime.Now;
                success = ToolValidation.WriteSerializableObject(local, typeof(CommonConfig), LocalConfigUri, out string? message);

                if (success)
                {
                    _localConfig = local;
                    s_forceLocalConfig = true;
                }
                else exception = new TracedDeviceException(null, LocalConfigUri, message!);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (!success)
            {
                _localConfig = null;
                s_forceLocalConfig = false;
                if (exception is not null) WriteDeviceManagerExceptionLog("UpdateLocalConfig", exception);
            }
            return s_forceLocalConfig;
        }

        public const string LocalConfigFilename = "local.xml";
        public const string LocalConfigPath = @"..\config";
        /// <summary>
        /// Resolves to ..\config\local.xml relative to the current working directory, so which file
        /// is found depends on where the process was started.
        /// </summary>
        private static string LocalConfigUri => Path.Combine(LocalConfigPath, LocalConfigFilename);

        #endregion

        #region Config: CommonConfig
        /// <summary>
        /// True only when both the flag is set and a config is held; every folder and flag getter
        /// below branches on it.
        /// </summary>
        public static bool UseLocalConfig => s_forceLocalConfig && _localConfig is not null;

        /// <summary>
        /// CommonConfig
        /// </summary>
        public static CommonConfig LocalConfig => _localConfig ?? new CommonConfig();
        /// <summary>
        /// The first access runs Initialize, which can throw TracedDeviceException.
        /// </summary>
        public static bool IsInitialized => _isInitialized ?? Initialize();
        /// <summary>
        /// In local mode the folder comes from the file with environment variables expanded, for
        /// example "%LOCALAPPDATA%" becomes the user's local app-data folder. Otherwise the
        /// platform default SystemAppData is used.
        /// </summary>
        public static string AppData => 
            UseLocalConfig ?
            Environment.ExpandEnvironmentVariables(LocalConfig.FolderDeviceManager)
            : SystemAppData;
        public static string AppDataVendor => Location.Default.FolderAppDataVendor;
        public static string AppDataProduct => Location.Default.FolderAppDataProduct;
        public static string AppDataDeviceManager => Location.Default.FolderAppDataDeviceManager;
        /// <summary>
        /// Always built on SystemAppData, whatever the local config says.
        /// </summary>
        public static string AppDataInstallPath => Path.Combine(SystemAppData, AppDataVendor, AppDataProduct);

        public static bool EnableOutputLog
            => UseLocalConfig ?
                LocalConfig.EnableOutputLog
                :
                Location.Default.EnableOutputLog;

        public static string LogData =>
            UseLocalConfig ?
            Environment.ExpandEnvironmentVariables(LocalConfig.FolderLog)
            :
            Path.Combine(AppData, AppDataVendor, AppDataProduct, @"Logs");

        public static bool StoreSpectrographImages
            => UseLocalConfig ?
                LocalConfig.StoreSpectrographImages 
                : 
                Location.Default.StoreSpectrographImages;

        /// <summary>
        /// Null or empty input returns an empty string without touching the disk. Otherwise the
        /// folder is created under the device-manager path for the current AppData and its full
        /// path is returned.
        /// </summary>
        public static string GetComponentPath(string appDataAdditionalPath)
        {
            if (string.IsNullOrEmpty(appDataAdditionalPath)) return string.Empty;

            string fileName = Path.Combine(AppDataDeviceManagerPath(AppData), appDataAdditionalPath);
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // On Windows the folder gets an access rule granting the world SID full control.
                // It is inherited by subfolders and files, and NoPropagateInherit limits
                // inheritance to the direct children.
                var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                var dSecurity = new DirectorySecurity();
                dSecurity.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));

                new DirectoryInfo(fileName).Create(dSecurity);
            }
            else Directory.CreateDirectory(fileName);

            return fileName;
        }

        /// <summary>
        /// levels of configuration
        /// </summary>
        public enum ConfigStatus
        { 
            /// <summary>
            /// intial state
            /// </summary>
            Initial,
            /// <summary>
            /// during reading
            /// </summary>
            Reading,
            /// <summary>
            /// reading not successfull
            /// </summary>
            Reject,
            /// <summary>
            /// reading success
            /// </summary>
            Accept,
            /// <summary>
            /// invalid configuration
            /// </summary>
            Invalid,
            /// <summary>
            /// alternative assumed
            /// </summary>
            Alternative
        }

        /// <summary>
        /// Moves the device-manager store to a new root. The path must exist and hold no invalid
        /// characters, and the target device-manager folder must have no files at its top level;
        /// subfolders there do not block the move. Files are copied, not moved, so the old location
        /// keeps its content. Every rejected case or exception returns false and is logged.
        /// </summary>
        public static bool ChangeApplicationFolder(string path)
        {
            try
            {
                if (CheckInvalidCharsInStringForPath(path) && Directory.Exists(path))
                {
                    // just set other storage
                    InitFolders(path);
                    // Example: path "D:\Store" gives "D:\Store\<vendor>\<product>\<device
                    // manager>". InitFolders has just created that folder, so GetFiles does not
                    // fail on a missing folder.
                    string newStorage = AppDataDeviceManagerPath(path);
                    if (Directory.GetFiles(newStorage).Length > 0)
                    {
                        WriteDeviceManagerLog("Cannot change Application folder to: " + path, "The new given storage is not empty");
                        return false;
                    }
                    // The source is taken from the current AppData before the setting is saved.
                    CopyFilesRecursively(AppDataDeviceManagerPath(AppData), newStorage);
                    Location.Default.FolderAppData = path;
                    Location.Default.Save();
                    // Makes sure the folder chain for the current AppData exists after the save.
                    InitFolders();
                    // In local mode the file is rewritten as well. LocalConfig returns the cached
                    // object here, so the assignment changes what UpdateLocalConfig writes.
                    if (UseLocalConfig)
                    {
                        LocalConfig.FolderDeviceManager = path;
                        UpdateLocalConfig();
                    }
                    WriteDeviceManagerLog("Application folder changed to: " + path);
                    return true;
                }
                else
                {
                    WriteDeviceManagerLog("Cannot change Application folder to: " + path, "The new given storage does not exist");
                    return false;
                }
            }
            catch (Exception ex)
            {
                WriteDeviceManagerExceptionLog("Cannot change Application folder to: " + path, ex);
                return false;
            }
        }

        /// <summary>
        /// Saves the flag in the user settings and, in local mode, in local.xml too. The return
        /// value is read back from the user setting.
        /// </summary>
        public static bool ChangeExtendedLogsMode(bool withLogs)
        {
            Location.Default.EnableOutputLog = withLogs;
            Location.Default.Save();
            if (UseLocalConfig)
            {
                LocalConfig.EnableOutputLog = withLogs;
                UpdateLocalConfig();
            }
            return Location.Default.EnableOutputLog;
        }

        /// <summary>
        /// Same pattern as ChangeExtendedLogsMode: save the user setting, mirror it into local.xml
        /// in local mode, and return the saved setting.
        /// </summary>
        public static bool ChangeStoreSpectrographImagesMode(bool storeImages)
        {
            Location.Default.StoreSpectrographImages = storeImages;
            Location.Default.Save();
            if (UseLocalConfig)
            {
                LocalConfig.StoreSpectrographImages = storeImages;
                UpdateLocalConfig();
            }
            return Location.Default.StoreSpectrographImages;
        }

        /// <summary>
        /// Unlike ChangeApplicationFolder, the target must be completely empty, with no files and
        /// no subfolders, and failures return false without any log entry. The current log contents
        /// are copied over, and nothing is deleted from the old folder.
        /// </summary>
        public static bool ChangeLogFolder(string path)
        {
            try
            {
                if (CheckInvalidCharsInStringForPath(path) && Directory.Exists(path))
                {
                    if (Directory.GetFiles(path).Length > 0 || Directory.GetDirectories(path).Length > 0) return false;
                    CopyFilesRecursively(LogData, path);
                    Location.Default.FolderLogData = path;
                    Location.Default.Save();

                    if (UseLocalConfig)
                    {
                        LocalConfig.FolderLog = path;
                        UpdateLocalConfig();
                    }

                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Logging
        /// <summary>
        /// The shared logger. Its output path is set from LogData during static initialization and
        /// set again in Initialize when local mode applies.
        /// </summary>
        public static Logger LoggerDME => s_loggerDME;

        /// <summary>
        /// Writes an info entry only once LoggerDME reports it is initialized; calls made earlier
        /// are dropped. Any exception from the logger is swallowed, so a failure while logging
        /// never reaches the caller.
        /// </summary>
        public static void WriteDeviceManagerLog(string header, string? message = null, string? deviceID = null)
        {
            try
            {
                if (LoggerDME is not null && LoggerDME.IsInitialized)
                {
                    if (string.IsNullOrEmpty(header)) header = "Device Manager Event";
                    if (!string.IsNullOrEmpty(deviceID)) header = $"{header}\r\nfrom DeviceID: {deviceID}";
                    if (message is null || string.IsNullOrEmpty(message)) message = "No Message from the DeviceManager itself.";
                    LoggerDME.WriteInfoLog(header, message);
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception) { }
        }

        /// <summary>
        /// The warning counterpart of WriteDeviceManagerLog; it uses the exception's full ToString
        /// text as the message.
        /// </summary>
        public static void WriteDeviceManagerExceptionLog(string header, Exception ex, string? deviceID = null)
        {
            try
            {
                if (LoggerDME is not null && LoggerDME.IsInitialized)
                {
                    if (string.IsNullOrEmpty(header)) header = "Device Manager Event";
                    if (!string.IsNullOrEmpty(deviceID)) header = $"{header}\r\nfrom DeviceID: {deviceID}";
                    string? message = ex is null ? "Exception is Empty" : ex.ToString();
                    LoggerDME.WriteWarningLog(header, message);
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception) { }
        }
        #endregion

        /// <summary>
        /// Initialize the Device Manager
        /// </summary>
        /// <returns>
        /// <c>true</c> if the initialization was successful;<br />
        /// otherwise, <c>false</c>
        /// </returns>
        /// <exception cref="TracedDeviceException">
        /// Thrown if the initialization failed
        /// </exception>
        public static bool Initialize(string? version = null)
        {
            try
            {
                // Must run first, because UseLocalConfig, EnableOutputLog and LogData below all
                // depend on what it loads. The return value is ignored because local mode is read
                // back through UseLocalConfig.
                _ = UploadLocalConfig(out _);

                // with a local config the log output path is set here again
                if (UseLocalConfig && EnableOutputLog)
                    s_loggerDME.SetOutputPath(LogData, Location.Default.NameExceptionFolder, false);

                bool isInit = true;
                // InitFolders either returns true or throws, so a folder failure surfaces as
                // TracedDeviceException rather than as false.
                isInit &= InitFolders();

                // The logger's own Initialize result is not included in isInit.
                if (LoggerDME is not null && !LoggerDME.IsInitialized) LoggerDME.Initialize();

                _isInitialized = isInit;
                return isInit;
            }
            catch (Exception ex)
            {
                // Built with a null logger, so this exception does not write a log entry itself.
                string message = $"Cannot initialize Device Manager Storage in settings path:\n\n{AppData}";
                throw new TracedDeviceException(null, message, ex);
            }
        }
        #region check AppData folder
        /// <summary>
        /// Creates the root folder and each level of vendor, product and device-manager folders,
        /// falling back to AppData when no root is given. CreateDirectory does nothing for folders
        /// that already exist.
        /// </summary>
        private static bool InitFolders(string? destination = null)
        {
            if (destination is null || string.IsNullOrEmpty(destination)) destination = AppData;
            Directory.CreateDirectory(destination);

            Directory.CreateDirectory(Path.Combine(destination, AppDataVendor));
            Directory.CreateDirectory(Path.Combine(destination, AppDataVendor, AppDataProduct));
            Directory.CreateDirectory(Path.Combine(destination, AppDataVendor, AppDataProduct, AppDataDeviceManager));
            return true;
        }
        #endregion

        #region check paths
        internal static bool CheckInvalidCharsInStringForPath(string pathComponent)
        {
            try
            {
                // Returns false for null, empty, or any character from GetInvalidPathChars.
                // Directory separators are valid path characters, so a value such as "a\b" passes.
                return !string.IsNullOrEmpty(pathComponent) && pathComponent.IndexOfAny(Path.GetInvalidPathChars()) < 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Per-device log folder: a valid id gives LogData\id, and anything else gives LogData
        /// itself. The folder is created on every call, and any error is wrapped in a
        /// TracedDeviceException without a logger.
        /// </summary>
        internal static string LogDataPathChecked_SubstanceDetectDevice(string deviceID)
        {
            try
            {
                string logDataPath = CheckInvalidCharsInStringForPath(deviceID) ?
                    Path.Combine(LogData, deviceID)
                    :
                    LogData;
                Directory.CreateDirectory(logDataPath);
                return logDataPath;
            }
            catch (Exception ex)
            {
                throw new TracedDeviceException(null, $"Cannot access Log Data Storage for Spectrometer {deviceID ?? "Unknown"}", ex);
            }
        }

        /// <summary>
        /// Resolves the device folder the same way, then adds the backup subfolder from the
        /// settings, for example LogData\A1\_deleted_ with the default value.
        /// </summary>
        public static string LogDataPathRemovedChecked_SubstanceDetectDevice(string deviceID)
        {
            try
            {
                string backUpRemoved = Path.Combine(
                    CheckInvalidCharsInStringForPath(deviceID) ?
                        Path.Combine(LogData, deviceID)
                        :
                        LogData,
                    Location.Default.SubfolderBackupRemoved);

                Directory.CreateDirectory(backUpRemoved);
                return backUpRemoved;
            }
            catch (Exception ex)
            {
                throw new TracedDeviceException(null, $"Cannot access Log Data Storage for Spectrometer {deviceID ?? "Unknown"}", ex);
            }
        }
        #endregion

        #region copy on moving
        /// <summary>
        /// Recreates the directory tree first and then copies every file, overwriting files with
        /// the same name. Example: source C:\A and target D:\B map C:\A\x\f.log to D:\B\x\f.log.
        /// </summary>
        private static void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            //Now Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sourcePath, $"*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
            }

            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(sourcePath, $"*.*", SearchOption.AllDirectories))
            {
                File.Copy(newPath, newPath.Replace(sourcePath, targetPath), true);
            }
        }
        #endregion

        /// <summary>
        /// Brings a device dictionary in line with the current resource list. Keys no longer listed
        /// are removed, new resources are added with default(T), and existing entries keep their
        /// values. Example: keys {A, B} with resources {B, C} leaves B unchanged, removes A and
        /// adds C. Null inputs return without changes, and duplicate resources are added once
        /// because of the ContainsKey check.
        /// </summary>
        internal static void UpdateDevices_DuplicateEvents<T>(Dictionary<string, T> devCollect, IEnumerable<string> resources)
        {
            if(devCollect is null || resources is null) return;

            // Works on a snapshot of the keys so the removals below do not change the collection
            // being enumerated.
            if (devCollect.Keys.ToArray().Clone() is not string[] devCollectKeys) return;
            if (resources.ToArray().Clone() is not string[] arr) return;
            List<string> toRemove = new List<string>();
            foreach (string key in devCollectKeys)
            {
                if (!resources.Any(x => x.Equals(key))) toRemove.Add(key);
            }

            foreach (string str in toRemove)
            {
                devCollect.Remove(str);
            }

            foreach (string str in arr)
            {
                if (!devCollect.ContainsKey(str)) devCollect.Add(str, default);
            }
        }
    }
}
