/*
 * Settings panel for peak/valley track analyses. It is bound to the view model passed in and opens
 * a colour picker on a rectangle click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using FTSUserInterface.Controls;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Interaction logic for PeakValleyTrackAnalysisSettingsView.xaml
    /// </summary>
    public partial class PeakValleyTrackAnalysisSettingsView : System.Windows.Controls.UserControl, IAnalysisSettingsView
    {
        private readonly PeakValleyTrackViewModel _viewModel;

        internal PeakValleyTrackAnalysisSettingsView(PeakValleyTrackViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Windows Forms dialog opens on the current analysis colour. Only OK assigns the
            // choice back through AnalysisColor, and the using block disposes the dialog.
            using (ColorDialog colorDialog = new ColorDialog())
            {
                colorDialog.Color = _viewModel.AnalysisColor;
                if (DialogResult.OK == colorDialog.ShowDialog())
                {
                    _viewModel.AnalysisColor = colorDialog.Color;
                }
            }
        }
    }
}
