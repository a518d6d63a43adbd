/*
 * Modal window that reads and edits a name and a molecular weight, and closes with a true or false
 * dialog result from its OK and Cancel buttons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    /// <summary>
    /// Interaction logic for QueryLineByLinePropertiesDialog.xaml
    /// </summary>
    public partial class QueryLineByLinePropertiesDialog : Window
    {
        public QueryLineByLinePropertiesDialog()
        {
            InitializeComponent();
        }
        public string SetName
        {
            get { return this.NameField.Text; }
            set { this.NameField.Text = value; }
        }
        public double SetMolecularWeight
        {
            // double.Parse uses the current culture and throws on empty or non-numeric text, so
            // callers read this only after valid input.
            get { return double.Parse(this.WeightField.Text); }
            set { this.WeightField.Text = value.ToString(); }
        }
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, this value becomes the return value of
            // ShowDialog.
            this.DialogResult = true;
            this.Close();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
