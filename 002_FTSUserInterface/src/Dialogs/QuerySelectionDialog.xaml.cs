/*
 * Prompts for a single numeric value with a query text. The range and decimal count are set on the
 * ValueInput control and also kept on properties the bindings can read. OK re-checks the range and
 * keeps the dialog open on failure. The caller reads SelectedValue after DialogResult true.
 */
#pragma warning disable CS1591
namespace FTSUserInterface.Dialogs
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for QuerySelectionDialog.xaml.
    /// </summary>
    public partial class QuerySelectionDialog
    {
        public QuerySelectionDialog(string query, double initialValue, double minimumValue, double maximumValue, int numberOfDecimals)
        {
            InitializeComponent();
            Query = query;
            ValueInput.MinimumValue = minimumValue;
            ValueInput.MaximumValue = maximumValue;
            ValueInput.NumberOfDecimals = numberOfDecimals;
            // The initial value is not range-checked here; only the OK button enforces the limits.
            SelectedValue = initialValue;
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
            NumberOfDecimals = numberOfDecimals;

            DataContext = this;
        }

        public string Query { get; private set; }

        public double SelectedValue { get; set; }

        public double MinimumValue { get; set; }

        public double MaximumValue { get; set; }

        public int NumberOfDecimals { get; private set; }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Bounds are inclusive: with limits 0 and 10, a value of 10 passes. A value of 12
            // shows the error and returns without closing the dialog.
            if (SelectedValue < MinimumValue || SelectedValue > MaximumValue)
            {
                MessageBox.Show(string.Format("The value must be between {0} and {1}", MinimumValue, MaximumValue), Properties.Resources.InvalidValue, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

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
