/*
 * Asks the user for CSV export options, offering column separators and newline styles as
 * ComboBoxStringItem lists bound through DataContext. The chosen strings are held in
 * SelectedColumnSeparator and SelectedNewlineCharacter, which stay null until set. The caller
 * reads them after the dialog returns DialogResult true.
 */
#pragma warning disable CS1591
namespace FTSUserInterface.Dialogs
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using RalleLin.FileIO;

    /// <summary>
    /// Interaction logic for QueryCSVExportOptionsDialog.xaml.
    /// </summary>
    public partial class QueryCSVExportOptionsDialog : Window
    {
        private ObservableCollection<ComboBoxStringItem> _availableColumnSeparators;
        private ObservableCollection<ComboBoxStringItem> _availableNewlineCharacters;

        public QueryCSVExportOptionsDialog()
        {
            InitializeComponent();
            _availableColumnSeparators = new ObservableCollection<ComboBoxStringItem> ();
            // Each item pairs the string written into the file with the label shown to the user,
            // listed in the order added here.
            _availableColumnSeparators.Add(new ComboBoxStringItem(";", "Semicolon"));
            _availableColumnSeparators.Add(new ComboBoxStringItem(",", "Comma"));
            _availableColumnSeparators.Add(new ComboBoxStringItem("\t", "Tab"));

            _availableNewlineCharacters = new ObservableCollection<ComboBoxStringItem>();
            // The newline strings come from FileSystem constants rather than literals.
            _availableNewlineCharacters.Add(new ComboBoxStringItem(FileSystem.NewLineWindows, "Windows (CR+LF)"));
            _availableNewlineCharacters.Add(new ComboBoxStringItem(FileSystem.NewLineUnixAndOSX, "Unix (LF)"));

            // Set after both lists are filled, so the bindings see them already populated.
            DataContext = this;
        }

        public ObservableCollection<ComboBoxStringItem> AvailableColumnSeparators
        {
            get
            {
                return _availableColumnSeparators;
            }
        }

        public ObservableCollection<ComboBoxStringItem> AvailableNewlineCharacters
        {
            get
            {
                return _availableNewlineCharacters;
            }
        }

        public string SelectedColumnSeparator { get; set; }

        public string SelectedNewlineCharacter { get; set; }

        /// <summary>
        /// DialogResult true tells the caller to apply the selected options; Cancel sets false
        /// instead.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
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
