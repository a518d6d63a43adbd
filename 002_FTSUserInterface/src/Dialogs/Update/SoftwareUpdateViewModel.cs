/*
 * Drives the software update dialog as a small state machine held in DownloadStatus. While it is
 * Nothing, the dialog waits for the user, who can fetch the change log, download the core
 * installer in the dialog or in the background, update a device plugin, or ignore the update.
 * Starting a download sets the matching state, and this object receives progress and completion
 * for downloads it starts as receiver. On completion the code acts on the state (opens the log,
 * runs the installer and exits, or starts the plugin installer) and then returns to Nothing.
 * SetDownloadInfo and SetPluginSoftwareUpdateList must be called before downloads start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FTSUserInterface.Network;
using RalleLin;
using RalleLin.Plugins;
using System.Windows.Forms;

namespace FTSUserInterface.Dialogs.Update
{
    internal sealed class SoftwareUpdateViewModel : NotifyPropertyChangeBase, IDownloadProgressReceiver
    {
        /// <summary>
        /// Nothing means idle and waiting for user input. The other values record which download is
        /// running, so OnDownloadComplete knows what to do with the file.
        /// </summary>
        enum DownloadItem
        {
            Nothing,
            ChangeLog,
            UpdateInstaller,
            UpdateDevicePlugin
        }

        string _progressStr;
        double _percentProgress;
        DownloadItem _status;
        IFileDownloader _downloader;
        string _changeLogURL;
        string _updateURL;
        /// <summary>
        /// Minimum plugin core compatibility level the new release needs; plugins below it are
        /// reported as incompatible.
        /// </summary>
        int _coreCompatibilityVersion; 
        string _oldVersion;
        string _newVersion;
        ISoftwareUpdateManager _updateManager;
        ObservableCollection<DevicePluginSoftwareInfo> _plugins;

        public event EventHandler CancelDownload = delegate { };

        /// <summary>
        /// Invoked if the ViewModel wants to close the software update window.
        /// </summary>
        public EventHandler CloseWindow = delegate { };

        public SoftwareUpdateViewModel(string oldVersion, string newVersion, ISoftwareUpdateManager updateManager)
            : base()
        {
            _oldVersion = oldVersion;
            _newVersion = newVersion;

            // Starts idle, so the download options can be offered and the progress area is
            // collapsed.
            DownloadStatus = DownloadItem.Nothing;

            _updateManager = updateManager;
        }

        /// <summary>
        /// Must run before any download command, since the commands read these fields. The URLs are
        /// later passed to the Uri constructor, which throws on null or malformed strings.
        /// </summary>
        public void SetDownloadInfo(IFileDownloader download, string changeLogURL, string updateInstallerURL, int coreCompatibilityVersion)
        {
            _downloader = download;

            _changeLogURL = changeLogURL;

            _updateURL = updateInstallerURL;

            _coreCompatibilityVersion = coreCompatibilityVersion;
        }

        internal void SetPluginSoftwareUpdateList(IEnumerable<DevicePluginSoftwareInfo> plugins)
        {
            // Copies the sequence into a new observable collection.
            // CheckPluginCompatibilityAndContinue and ShowPluginCompatibilityWarning enumerate it,
            // so it must be set before those run.
            _plugins = new ObservableCollection<DevicePluginSoftwareInfo>(plugins);
        }

        /// <summary>
        /// Command to open a hyperlink in the browser.
        /// </summary>
        public ICommand ClickHyperlink
        {
            get
            {
                // Builds a new command object on each get; OpenHyperlinkInBrowser ignores empty or
                // null targets.
                return new RelayCommand<string>((string x)=> {
                        OpenHyperlinkInBrowser(x);
                    } 
                );
            }
        }

        /// <summary>
        /// Command to start downloading the new plugin installer
        /// </summary>
        public ICommand ClickUpdatePlugin
        {
            get
            {
                return new RelayCommand<DevicePluginSoftwareInfo>((DevicePluginSoftwareInfo x)=> {
                        DownloadAndInstallDevicePlugin(x);
                    } 
                );
            }
        }

        /// <summary>
        /// Starts downloading the change log.
        /// </summary>
        public ICommand ShowChangeLog
        {
            get
            {
                return new RelayCommand(DownloadChangeLog);
            }
        }

        public ICommand ClickCancelDownload
        {
            get
            {
                // Enabled only while a download is running, which is the reverse of the start
                // commands.
                return new RelayCommand(StopDownloadingInstaller,()=> !IsWaitingForUserInput);
            }
        }

        public ICommand StartDownloadOnUIThread
        {
            get
            {
                // Both start commands and IgnoreThisUpdate are enabled only in the idle state.
                return new RelayCommand(StartDownloadNow, () => IsWaitingForUserInput);
            }
        }

        public ICommand StartDownloadOnBackgroundThread
        {
            get
            {
                return new RelayCommand(StartBackgroundDownload, () => IsWaitingForUserInput);
            }
        }

        public ICommand IgnoreThisUpdate
        {
            get
            {
                return new RelayCommand(LabelThisUpdateAsIgnoredByUser, () => IsWaitingForUserInput);
            }
        }

        /// <summary>
        /// Is the control that shows the current status of the download visible?
        /// This will be false if the user hasn't decided whether to download a 
        /// change log/update installed yet.
        /// </summary>
        public Visibility ProgressStatusVisible
        {
            get
            {
                if(DownloadStatus != DownloadItem.Nothing)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Is the control that allows the user to download a new version visible?
        /// </summary>
        public Visibility DownloadOptionsVisible
        {
            get
            {
                // Offered only when idle and when the server version is higher than the installed
                // one; an equal or lower version hides the options.
                if(DownloadStatus == DownloadItem.Nothing && 
                   SoftwareVersionManagement.IsHigherVersion(_newVersion,_oldVersion) )
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Is the window currently waiting for the user to click on a download button?
        /// </summary>
        public bool IsWaitingForUserInput
        {
            get
            {
                return DownloadStatus == DownloadItem.Nothing;
            }
        }

        public bool IsChangeLogAvailable
        {
            // Needs both the idle state and a non-empty URL, because DownloadChangeLog builds a
            // Uri from the URL.
            get { return DownloadStatus == DownloadItem.Nothing && !string.IsNullOrEmpty(_changeLogURL); }
        }

        /// <summary>
        /// The current progress downloading (percentage and file size downloaded so far)
        /// </summary>
        public string ProgressString
        {
            get
            {
                return _progressStr;
            }
            private set
            {
                _progressStr = value;
                NotifyPropertyChanged("ProgressString");
            }
        }

        /// <summary>
        /// The current progress as a double value between 0 and 100, bound to a slider to give a visual indicator.
        /// </summary>
        public double PercentProgress
        {
            get
            {
                return _percentProgress;
            }
            set
            {
                _percentProgress = value;
                NotifyPropertyChanged("PercentProgress");
                // Also raises a change for TaskbarItemProgressValue, so anything bound to that
                // name refreshes together with the slider.
                NotifyPropertyChanged("TaskbarItemProgressValue");
            }
        }

        void DownloadChangeLog()
        {
            // The state is set before the download starts, so OnDownloadComplete opens the result
            // as the change log.
            DownloadStatus = DownloadItem.ChangeLog; 
            _downloader.DoDownload(new Uri(_changeLogURL),this );
        }

        /// <summary>
        /// Invoked when the user cancels the download of the update
        /// </summary>
        void StopDownloadingInstaller()
        {
            // Returns to idle at once, which re-enables the start commands.
            _downloader.CancelDownload();
            DownloadStatus = DownloadItem.Nothing;
        }

        /// <summary>
        /// Invoked when the user wants to download the update.
        /// </summary>
        void StartDownloadNow()
        {
            // The user may decline after seeing the incompatible plugins; in that case no state
            // changes.
            if (CheckPluginCompatibilityAndContinue() == false)
            {
                return;
            }

            // Clears any progress text left over from an earlier download.
            ProgressString = string.Empty;
            DownloadStatus = DownloadItem.UpdateInstaller;

            _downloader.DoDownload(new Uri(_updateURL), this);
        }

        /// <summary>
        /// Starts the download on a background thread and closes the update dialog such that
        /// the application can continue to be used.
        /// </summary>
        void StartBackgroundDownload()
        {
            if (CheckPluginCompatibilityAndContinue() == false)
            {
                return;
            }

            DownloadStatus = DownloadItem.UpdateInstaller;

            var progressWindow = new ProgressDialog();
            progressWindow.OperationDescription = "Downloading update";
            progressWindow.Show();

            // Progress goes to the separate progress dialog, passed as receiver instead of this
            // object. The file name comes back through the OnFileDownloadComplete event subscribed
            // here.
            _downloader.OnFileDownloadComplete += downloader_OnFileDownloadComplete; //register to receive the name of the downloaded file upon completion
            _downloader.DoDownload(new Uri(_updateURL), progressWindow);

            _updateManager.RegisterUpdateDownload(_downloader);

            // the background downloader will notify the software update manager once the download is complete
            // it will prompt the user to install the update at that point
            CloseSoftwareUpdateDialog();
        }

        bool CheckPluginCompatibilityAndContinue()
        {
            // A plugin counts as incompatible when the server lists no compatibility level for it,
            // or one below the new core's level. For example, with a required level of 3, plugins
            // at null or 2 are listed and a plugin at 3 is not.
            var incompatiblePlugins = _plugins.Where(p => p.CoreCompatibilityVersionServer == null || p.CoreCompatibilityVersionServer.Value < _coreCompatibilityVersion)
                                              .Select(p => p.Name).ToList();

            // With no incompatible plugins, the download proceeds without asking.
            if (incompatiblePlugins.Any())
            {
                var warning = new FTSMessageBox("Could not find any updates for one or more of the plugins.\n\n" 
                    + string.Join("\n", incompatiblePlugins ) 
                    + "\n\nThese plugins will stop working once the new ThorSpectra Core Software has been installed. Continue anyway?",
                        "Warning",
                        FTSMessageBoxIcon.Warning)
                {
                    AcceptButtonText = "Continue",
                    CancelButtonText = "Cancel"
                };
                warning.ShowDialog();

                // Any result other than OK stops the download.
                if (warning.DialogResult != DialogResult.OK)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs when the background download reports its file, passing that file to the update
        /// manager.
        /// </summary>
        void downloader_OnFileDownloadComplete(object sender, RalleLin.FileIO.FileIOProgressEventArgs e)
        {
            var localFileName = e.FileName;

            _updateManager.RegisterDownloadedInstaller(localFileName);
            NotifyPropertyChanged("IsChangeLogAvailable");

            // Unsubscribes itself, so the handler runs only once per background download even if
            // the same downloader is used again.
            _downloader.OnFileDownloadComplete -= downloader_OnFileDownloadComplete;
        }

        void LabelThisUpdateAsIgnoredByUser()
        {
            // Records this old and new version pair as ignored, then closes the dialog.
            _updateManager.IgnoreUpdate(_oldVersion,_newVersion);
            CloseSoftwareUpdateDialog();
        }

        /// <summary>
        /// Close the window controlling this view.
        /// </summary>
        void CloseSoftwareUpdateDialog()
        {
            // Raises CloseWindow with this view model as sender; subscribers do the actual
            // closing.
            CloseWindow(this, EventArgs.Empty);
        }

        void OpenHyperlinkInBrowser(string target)
        {
            if(string.IsNullOrEmpty(target))
            {
                return;
            }

            // Process.Start opens a URL or file path with the shell's default handler.
            Process.Start(target);
        }

        void DownloadAndInstallDevicePlugin(DevicePluginSoftwareInfo plugin)
        {
            ProgressString = string.Empty;
            // Plugin downloads report to this object, so OnDownloadComplete later starts the
            // downloaded file as an installer.
            DownloadStatus = DownloadItem.UpdateDevicePlugin;
            //download and then run the file
            _downloader.DoDownload(new Uri(plugin.DownloadUrl), this); 
        }

        DownloadItem DownloadStatus {
            get
            {
                return _status;
            }

            set
            {
                _status = value;
                // Each dependent computed property is announced here, because their getters read
                // DownloadStatus and bindings would otherwise keep stale values.
                NotifyPropertyChanged("DownloadStatus");
                NotifyPropertyChanged("IsChangeLogAvailable");
                NotifyPropertyChanged("ProgressStatusVisible");
                NotifyPropertyChanged("IsWaitingForUserInput");
                NotifyPropertyChanged("DownloadOptionsVisible"); 
            }
        }

        public ObservableCollection<DevicePluginSoftwareInfo> DevicePlugins
        {
            get { return _plugins; }
        }

        /// <summary>
        /// displays the current version of the software
        /// </summary>
        public string CurrentVersion
        {
            get { return "Current Version: " + _oldVersion;    }
        }

        /// <summary>
        /// displays the latest available version
        /// </summary>
        public string LatestVersion
        {
            get { return "Latest Version: " + _newVersion; }
        }

        public bool ShowPluginCompatibilityWarning
        {
            // Reads Value on each plugin's current compatibility level, so every plugin must have
            // one. Returns true when any plugin is below the level the new core needs.
            get { return DevicePlugins.Any(p => p.CurrentCoreCompatibilityVersion.Value < _coreCompatibilityVersion); }
        }

        /// <summary>
        /// Invoked when the download is progressing, keeps track of the % complete and the amount so far downloaded.
        /// </summary>
        public void OnUpdateProgress(double percentProgress, DownloadProgress progress)
        {
            // The progress text comes from DownloadProgress.ToString, and the percentage drives
            // the slider.
            ProgressString = progress.ToString();
            PercentProgress = percentProgress;
        }

        /// <summary>
        /// Invoked when the download is complete.
        /// </summary>
        public void OnDownloadComplete(string localFileName)
        {
            if (DownloadItem.ChangeLog == DownloadStatus)
            {
                try
                {
                    // Opens the change log with its default application. A missing file or a
                    // failure to open it is reported in a message box and the dialog stays open.
                    System.Diagnostics.Process.Start(localFileName);
                }
                catch (System.IO.FileNotFoundException)
                {
                    System.Windows.Forms.MessageBox.Show
                        (String.Format("Could not find the downloaded change log, please try to open the following file manually {0:S}.", localFileName), "Sorry!" );
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    System.Windows.Forms.MessageBox.Show
                        (String.Format("Failed to open the downloaded change log. The error was: {0:S}.", e.Message), "Sorry!" );
                }
            }
            else if (DownloadItem.UpdateInstaller == DownloadStatus)
            {
                try
                {
                    // The installer is registered and run before the application shuts down. If
                    // either step throws one of the caught exception types, the user gets a
                    // message box, with the file path in two of them, and the application keeps
                    // running.
                    _updateManager.RegisterDownloadedInstaller(localFileName);
                    _updateManager.RunInstaller();

                    ExitApplication();
                }
                catch (InvalidOperationException e)
                {
                    System.Windows.Forms.MessageBox.Show
                         (String.Format("Failed to start downloaded installer, please try to start the following file manually {0:S}." + 
                         " Error Message retrieved was {1:S}",localFileName, e.Message), "Sorry!" );
                }
                catch(FileNotFoundException e)
                {
                    System.Windows.Forms.MessageBox.Show
                         (String.Format("Failed to start the downloaded installer, the file could not be found." +
                         " Error Message retrieved was {0:S}", e.Message), "Sorry!" );
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    System.Windows.Forms.MessageBox.Show
                         (String.Format("Failed to start the downloaded installer, the file could not be opened." +
                                        " Please try to start the following file manually {0:S}." +
                                        " Error Message retrieved was {1:S}", localFileName, e.Message), "Sorry!" );
                }
            }
            else if (DownloadItem.UpdateDevicePlugin == DownloadStatus)
            {
                try
                {
                    System.Diagnostics.Process.Start(localFileName);
                }
                catch (System.IO.FileNotFoundException)
                {
                    System.Windows.Forms.MessageBox.Show
                        (String.Format("Could not find the downloaded plugin installer, please try to start the following file manually {0:S}.", localFileName), "Sorry!" );
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    System.Windows.Forms.MessageBox.Show
                        (String.Format("Failed to start the downloaded plugin installer, please try to start the following file manually {0:S}." +
                                       " Error Message retrieved was {1:S}", localFileName, e.Message), "Sorry!" );
                }
            }
            // Every branch, including the caught failures, returns to idle so the start commands
            // are enabled again.
            DownloadStatus = DownloadItem.Nothing;
        }

        static void ExitApplication()
        {
            // Uses WPF shutdown when a WPF application object exists; otherwise it uses the
            // Windows Forms exit.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Shutdown(0);
            }
            else
            {
                System.Windows.Forms.Application.Exit();
            }
        }

        public void OnDownloadFailed(bool cancelled)
        {
            // Cancelled and failed downloads both just return to idle.
            DownloadStatus = DownloadItem.Nothing;
        }
    }
}
