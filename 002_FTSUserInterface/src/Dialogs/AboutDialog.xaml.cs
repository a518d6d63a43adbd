/*
 * Shows an about window listing version, build and architecture details as label and value pairs
 * that the window's XAML binds to.
 */
namespace FTSUserInterface.Dialogs
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;
    using FTSUserInterface.Dialogs.Components;

    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();

            VersionInfo versionInfo = new VersionInfo();

            Properties = new ObservableCollection<ItemProperty>();
            Properties.Add(new ItemProperty("GUI Version", versionInfo.GUIVersion));
            Properties.Add(new ItemProperty("Lib Version", versionInfo.LibVersionStr));
            Properties.Add(new ItemProperty("Build", versionInfo.BuildDateStr));
            Properties.Add(new ItemProperty("Architecture", versionInfo.Architechture));

            // The window is its own data context so bindings can reach Properties, which is
            // already filled by this point.
            DataContext = this;
        }

        public ObservableCollection<ItemProperty> Properties { get; private set; }

        /// <summary>
        /// Closes the window when the routed command bound to this handler runs.
        /// </summary>
        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
