/*
 * Settings panel for a power analysis that binds to its view model; clicking the colour rectangle
 * opens a Windows Forms colour dialog seeded with the current analysis colour, and the chosen
 * colour is written back only when the dialog returns OK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RalleLin;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Interaction logic for PowerAnalysisSettingsView.xaml
    /// </summary>
    public partial class PowerAnalysisSettingsView : UserControl, IAnalysisSettingsView
    {
        private PowerAnalysisViewModel _viewModel;

        internal PowerAnalysisSettingsView(PowerAnalysisViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The using block disposes the dialog even if ShowDialog throws.
            using (System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog())
            {
                cd.Color = _viewModel.AnalysisColor;
                if (System.Windows.Forms.DialogResult.OK == cd.ShowDialog())
                {
                    _viewModel.AnalysisColor = cd.Color;
                }
            }
        }
    }
}
