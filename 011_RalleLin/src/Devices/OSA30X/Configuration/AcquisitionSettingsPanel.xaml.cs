using System.Windows;

using RalleLin.Devices;
using RalleLin.Devices.Configuration;
using RalleLin.UserInterface;
using System.Windows.Forms.Integration;
using System.Windows.Controls;

namespace RalleLin.Devices.OSA30X.Configuration
{
    /// <summary>
    /// Interaction logic for AcquisitionSettingsPanel.xaml
    /// </summary>
    internal partial class AcquisitionSettingsPanel : UserControl, IOSASettingsPanel, IWinFormsCompatibleView
    {
        /// <summary>
        /// The view model used to connect the GUI to the inner logic. Note that WPF has its own
        /// handling of MVVM, so this isn't really compliant.
        /// </summary>
        private AcquisitionSettingsPanelViewModel _viewModel;

        private ElementHost _host = null;

        public AcquisitionSettingsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// RegisterDevice must be called before ReadOnly or the Store/Read methods; until then the
        /// view model is null and those calls throw.
        /// </summary>
        public void RegisterDevice(OSA device, ushort channelIndex)
        {
            _viewModel = new AcquisitionSettingsPanelViewModel(device, channelIndex);
            // The view model needs this dispatcher to marshal device events raised on other
            // threads.
            _viewModel.ThreadDispatcher = this.Dispatcher;
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Updates the property which allows to display controls as read only.
        /// </summary>
        public new bool ReadOnly
        {
            get { return _viewModel.ReadOnly; }
            set { _viewModel.ReadOnly = value; }
        }

        /// <summary>
        /// Stores all data from the controls in the settings tabs to the settings object.
        /// </summary>
        public void ReadValuesFromDialog()
        {
            _viewModel.ReadValuesFromDialog();
        }

        /// <summary>
        /// Loads information about current instrument state from the settings object to the controls
        /// in this object.
        /// </summary>
        public void StoreValuesToDialog()
        {
            _viewModel.StoreValuesToDialog();
        }

        public System.Windows.Forms.Control WindowsFormsComponent
        {
            get
            {
                // One host is created lazily and reused, because a WPF element can be the child of
                // only one ElementHost.
                if (_host == null)
                {
                    _host = new ElementHost();
                    _host.Child = this;
                }

                return _host;
            }
        }

        public FrameworkElement WPFComponent
        {
            get { return this; }
        }
    }
}
