/*
 * A dialog for choosing a trace average count and a Fix flag, backed by a small view model that
 * loads its stored values when it is created and saves them on confirm. The window exposes
 * AverageNum and Fix as pass-throughs to the view model. OK saves and closes with a true
 * DialogResult, while Cancel discards the view model and closes with false. Preset buttons set a
 * count of 5, 10, 50, 100 or 1000 with Fix off or on and then take the OK path, so a preset is
 * saved just like a manual entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

using RalleLin;
using RalleLin.XML;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// Interaction logic for SetupTraceAverageDialog.xaml
    /// </summary>
    public partial class SetupTraceAverageDialog : Window
    {

        public SetupTraceAverageDialog()
        {
            InitializeComponent();
            // Creating the view model loads the stored settings, so the bound controls open with
            // the last saved values.
            _viewModel = new SetupTraceAverageDialogViewModel();
            DataContext = _viewModel;
        }

        private SetupTraceAverageDialogViewModel _viewModel;

        /// <summary>
        /// Forwarded to the view model, so it can only be read while the view model exists, which
        /// Cancel ends.
        /// </summary>
        public UInt32 AverageNum
        {
            get { return _viewModel.AverageNum; }
            set { _viewModel.AverageNum = value; }
        }
        public bool Fix
        {
            get { return _viewModel.Fix; }
            set { _viewModel.Fix = value; }
        }

        /// <summary>
        /// Saving happens before DialogResult is set, so the stored settings match what the caller
        /// reads afterwards.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // access the content of the dialog and use/safe them
            _viewModel.SaveSettings();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Nothing is saved, so the next dialog loads the previously stored values again.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Do not save anything, nullify settings. return false
            _viewModel = null;
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// The values are assigned before Ok_Click so that the saved configuration contains the
        /// preset.
        /// </summary>
        private void Button5_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 5;
            _viewModel.Fix = false;
            Ok_Click(sender, e);
        }

        private void Button10_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 10;
            _viewModel.Fix = false;
            Ok_Click(sender, e);
        }

        private void Button50_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 50;
            _viewModel.Fix = false;
            Ok_Click(sender, e);
        }

        private void Button100_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 100;
            _viewModel.Fix = false;
            Ok_Click(sender, e);
        }

        private void Button1000_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 1000;
            _viewModel.Fix = false;
            Ok_Click(sender, e);
        }

        /// <summary>
        /// The Fix variants differ from the plain presets only by setting Fix to true.
        /// </summary>
        private void Button5Fix_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 5;
            _viewModel.Fix = true;
            Ok_Click(sender, e);
        }

        private void Button10Fix_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 10;
            _viewModel.Fix = true;
            Ok_Click(sender, e);
        }

        private void Button50Fix_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 50;
            _viewModel.Fix = true;
            Ok_Click(sender, e);
        }

        private void Button100Fix_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 100;
            _viewModel.Fix = true;
            Ok_Click(sender, e);
        }

        private void Button1000Fix_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AverageNum = 1000;
            _viewModel.Fix = true;
            Ok_Click(sender, e);
        }


    }

    /// <summary>
    /// The UI could be accessed using settings and properties, but the safe path of using the view model
    /// should be used. this reduces bugs within the concept of using the INotifyProperty interface
    /// </summary>
    class SetupTraceAverageDialogViewModel : IConfigurableComponent
    {
        private const string XML_AverageNum = "AverageNum";
        private const string XML_Fix = "Fix";

        /// <summary>
        /// Loading in the constructor means each new dialog starts from the last saved values.
        /// </summary>
        public SetupTraceAverageDialogViewModel()
        {
            DialogConfiguration.Load(this);
        }

        public void SaveSettings()
        {
            DialogConfiguration.Save(this);
        }
        
        public UInt32 AverageNum { get; set; }
        public bool Fix { get; set; }

        #region XML_Configuration

        public XElement Configuration
        {
            get
            {
                // Stores both properties under the class name.
                var dialogConfiguration = new RalleLin.XML.DialogConfiguration(this.GetType().Name);

                dialogConfiguration.Add(XML_AverageNum, AverageNum);
                dialogConfiguration.Add(XML_Fix, Fix);

                return dialogConfiguration;
            }
            set
            {
                // A null element leaves both values unchanged; unlike the spectrum dialog's view
                // model, read errors are not caught here.
                if (value == null)
                    return;

                var dialogConfiguration = new RalleLin.XML.DialogConfiguration(value);

                // Each entry is read only if it is present, so a missing one keeps its current
                // value, which is 0 or false for a fresh instance.
                if (dialogConfiguration.ContainsValue(XML_AverageNum))
                    AverageNum = dialogConfiguration.GetValue<UInt32>(XML_AverageNum);
				if (dialogConfiguration.ContainsValue(XML_Fix))
                    Fix = dialogConfiguration.GetValue<bool>(XML_Fix);
            }
        }

        #endregion

    }

}
