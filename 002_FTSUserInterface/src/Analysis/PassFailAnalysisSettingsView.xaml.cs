/*
 * Settings panel for the pass/fail test analysis. Its bindings resolve against the view model
 * given to the constructor, and a rectangle click opens a colour picker.
 */
using System.Windows.Controls;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Interaction logic for PassFailAnalysisSettingsView.xaml
    /// </summary>
    public partial class PassFailAnalysisSettingsView : UserControl, IAnalysisSettingsView
    {
        private readonly PassFailTestAnalysisViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the PassFailAnalysisSettingsView class.
        /// </summary>
        internal PassFailAnalysisSettingsView(PassFailTestAnalysisViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        private void Rectangle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens a Windows Forms colour dialog preset to the current analysis colour. Only OK
            // writes the choice back, through the AnalysisColor setter, and the dialog is disposed
            // on exit.
            using (System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog())
            {
                colorDialog.Color = _viewModel.AnalysisColor;
                if (System.Windows.Forms.DialogResult.OK == colorDialog.ShowDialog())
                {
                    _viewModel.AnalysisColor = colorDialog.Color;
                }
            }
        }
    }
}
