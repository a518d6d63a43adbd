using System;
using System.Collections.Generic;
using System.Windows;
using FTSUserInterface.Network;
using RalleLin.Plugins;

namespace FTSUserInterface.Dialogs.Update
{
    /// <summary>
    /// Offers the newer software version and the plugin updates, and shows the progress of a
    /// download that the user started.
    /// </summary>
    public partial class SoftwareUpdateDialog : Window
    {
        private readonly SoftwareUpdateViewModel _viewModel;

        public SoftwareUpdateDialog(string currentVersion, string versionOnServer)
        {
            InitializeComponent();
            _viewModel = new SoftwareUpdateViewModel(currentVersion, versionOnServer, SingletonResources.UpdateManager());
            _viewModel.CloseWindow += (sender, e) => Close();
            DataContext = _viewModel;
        }

        public void SetDownload(IFileDownloader downloader, string changeLogURL, string updateInstallerURL, int coreCompatibilityVersion)
        {
            _viewModel.SetDownloadInfo(downloader, changeLogURL, updateInstallerURL, coreCompatibilityVersion);
        }

        public void SetPluginUpdates(IEnumerable<DevicePluginSoftwareInfo> pluginUpdates)
        {
            _viewModel.SetPluginSoftwareUpdateList(pluginUpdates);
        }
    }
}
