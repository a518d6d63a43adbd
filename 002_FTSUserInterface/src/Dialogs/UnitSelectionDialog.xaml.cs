/*
 * Code-behind for a modal unit picker. The constructor builds a view model that lists the units
 * derived from a given base type, preselects initialUnit, and binds the model. SelectedUnit
 * converts between Unit and the int the view model stores, and OK and Cancel set DialogResult,
 * which ShowDialog then returns.
 */
using System;
using System.Windows;
using RalleLin;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// Interaction logic for UnitSelectionDialog.xaml
    /// </summary>
    public partial class UnitSelectionDialog : Window
    {
        private UnitSelectionDialogViewModel _viewModel;

        public UnitSelectionDialog(Type baseUnitType, Unit initialUnit)
        {
            InitializeComponent();

            _viewModel = new UnitSelectionDialogViewModel(baseUnitType, initialUnit);

            this.DataContext = _viewModel;            
        }

        /// <summary>
        /// Relies on Unit's explicit conversions to and from int. The getter returns whatever the
        /// bound control last wrote to CurrentUnit.
        /// </summary>
        public Unit SelectedUnit
        {
            get
            {
                return (Unit)(_viewModel.CurrentUnit);
            }
            set
            {
                _viewModel.CurrentUnit = (int)value;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
