/*
 * Lets the user edit a model function in a dialog. The window hands the function to a view model,
 * binds to it, and reads the possibly edited function back from it through Function. OK and Cancel
 * set DialogResult to true or false, so a caller using ShowDialog can tell which one closed it.
 */
namespace FTSUserInterface.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;
    using RalleLin.MathFunctions;


    public partial class EditFunctionDialog : Window
    {
        public EditFunctionDialog(IModelFunction function)
        {
            InitializeComponent();
            _viewModel = new EditFunctionDialogViewModel(this);
            // Function is set before DataContext, so the first bindings already see the function.
            _viewModel.Function = function;
            this.DataContext = _viewModel;
        }
        private EditFunctionDialogViewModel _viewModel;

        public IModelFunction Function
        {
            // Reads the view model's current function, so it reflects edits whether the dialog was
            // confirmed or cancelled.
            get { return _viewModel.Function; }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips focusing when there are no segments, which also avoids indexing an empty list.
            if(_viewModel.FunctionSegments != null && _viewModel.FunctionSegments.Count > 0)
            {
                _viewModel.FunctionSegments[0].Focus();
            }
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cell edits are forwarded to the view model.
            _viewModel.OnCellEditEnding(sender, e);
        }
    }
}
