/*
 * Describes one device plugin's installed and server-side versions and links, and decides whether
 * an update can be offered. Setting ServerVersion raises PropertyChanged with no property name,
 * which tells listeners that every property may have changed, so bound values such as
 * NewVersionExists refresh.
 */
using System;
using System.ComponentModel;

namespace RalleLin.Plugins
{
    public class DevicePluginSoftwareInfo : INotifyPropertyChanged
    {
        public string Name { get; set; }

        public string Description { get; internal set; }

        public string CurrentVersion { get; set; }

        public string DownloadUrl { get; set; }

        public string ChangeLogUrl { get; set; }

        public string MoreInfoUrl { get; set; }

        private string _serverVersion { get; set; }

        public string ServerVersion
        {
            get => _serverVersion;
            set
            {
                _serverVersion = value;
                OnPropertyChanged();
            }
        }

        public int? CoreCompatibilityVersionServer { get; internal set; }

        public int? CurrentCoreCompatibilityVersion { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public string NameAndVersion => Name + (string.IsNullOrEmpty(CurrentVersion) ? "" : " (" + CurrentVersion + ")");

        public bool NewVersionExists
        {
            get
            {
                Version serverVersion;
                Version currentVersion;
                // An update counts only if both versions parse, the server one is strictly newer,
                // and the server's compatibility number is known and at least the core version;
                // Version.TryParse needs at least major.minor, so "2" fails. Server 1.2.0, current
                // 1.1.5, compatibility 3, core 3 gives true; compatibility 2 gives false.
                if (!string.IsNullOrEmpty(ServerVersion)
                    && Version.TryParse(ServerVersion, out serverVersion)
                    && Version.TryParse(CurrentVersion, out currentVersion)
                    && serverVersion > currentVersion
                    && CoreCompatibilityVersionServer.HasValue)
                {
                    return CoreCompatibilityVersionServer.Value >= (int)PluginLoader.CoreVersion;
                }

                return false;
            }
        }

        public bool HasDownloadUrl => !string.IsNullOrEmpty(DownloadUrl);

        public bool HasChangeLogUrl => !string.IsNullOrEmpty(ChangeLogUrl);

        public bool HasMoreInfoUrl => !string.IsNullOrEmpty(MoreInfoUrl);
    }
}
