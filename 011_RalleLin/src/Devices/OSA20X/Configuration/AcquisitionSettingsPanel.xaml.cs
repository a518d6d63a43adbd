/*
 * Code-behind for a WPF settings panel that can also be embedded in a Windows Forms host.
 * RegisterDevice builds the view model for one device channel and binds it. ReadOnly and the two
 * dialog-transfer methods then forward straight to that view model.
 */
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using RalleLin.Devices;
using RalleLin.Devices.OSA20X;
using RalleLin.UserInterface;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA20X.Configuration
{
    /// <summary>
    /// Interaction logic for AcquisitionSettingsPanel.xaml
    /// </summary>
    internal partial class AcquisitionSettingsPanel : UserControl, IOSASettingsPanel, IWinFormsCompatibleView
    {
        public AcquisitionSettingsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before ReadOnly, ReadValuesFromDialog or StoreValuesToDialog are used, because
        /// those dereference _viewModel. Calling it again replaces both the view model and the
        /// DataContext.
        /// </summary>
        public void RegisterDevice(OSA device, ushort channelIndex)
        {
            _viewModel = new AcquisitionSettingsPanelViewModel(device, channelIndex);
            // Hands the view model this control's dispatcher before the binding is set up, so the
            // view model has it from the start.
            _viewModel.ThreadDispatcher = this.Dispatcher;
            this.DataContext = _viewModel;
        }
                
        public bool ReadOnly 
        {
            get { return _viewModel.ReadOnly; }
            set { _viewModel.ReadOnly = value; }
        }
       
        public void ReadValuesFromDialog() { _viewModel.ReadValuesFromDialog(); }
        public void StoreValuesToDialog() { _viewModel.StoreValuesToDialog(); }

        public System.Windows.Forms.Control WindowsFormsComponent
        {
            get
            {
                // The host is created lazily on first access and then reused. That keeps this
                // control parented by a single ElementHost however often the property is read.
                if (_host == null)
                {
                    ElementHost host = new System.Windows.Forms.Integration.ElementHost();
                    host.Child = this;
                    _host = host;
                }

                return _host;
            }
        }

        public System.Windows.FrameworkElement WPFComponent { get { return this; } }

        AcquisitionSettingsPanelViewModel _viewModel;
        System.Windows.Forms.Integration.ElementHost _host;
    }
}
