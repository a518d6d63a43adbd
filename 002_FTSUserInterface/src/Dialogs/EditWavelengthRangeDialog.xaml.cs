/*
 * Code-behind for a modal dialog that shows an explanation and an XAxisRange, binds both to the
 * window itself, and reports OK or Cancel through DialogResult.
 */
using System.Windows;
using RalleLin;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// Interaction logic for EditWavelengthRangeDialog.xaml
    /// </summary>
    public partial class EditWavelengthRangeDialog
    {
        public EditWavelengthRangeDialog()
        {
            InitializeComponent();
            // Explanation and Range raise no change notification, so set them before the window is
            // shown.
            DataContext = this;
        }

        #region Data Bound Properties

        public string Explanation { get; set; }

        public XAxisRange Range { get; set; }

        #endregion

        #region Button Clicks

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

        #endregion
    }
}
