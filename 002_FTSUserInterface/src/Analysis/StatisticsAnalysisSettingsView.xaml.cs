/*
 * Settings panel for the statistics analysis, bound to the view model passed to its constructor.
 * Clicking the colour rectangle opens a Windows Forms colour dialog preset to the current
 * AnalysisColor. The new colour is written back only when the user confirms with OK.
 */
using FTSUserInterface.Analysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FTSUserInterface.Analysis {
    /// <summary>
    /// Interaction logic for StatisticsAnalysisSettingsView.xaml
    /// </summary>
    public partial class StatisticsAnalysisSettingsView : UserControl,IAnalysisSettingsView{
        StatisticsViewModel _viewModel;

        internal StatisticsAnalysisSettingsView(StatisticsViewModel viewModel){
            InitializeComponent();
            _viewModel = viewModel;
            this.DataContext = viewModel;
        }

        /// <summary>
        /// The using block disposes the dialog. Cancelling or closing it leaves AnalysisColor
        /// unchanged.
        /// </summary>
        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e){
            using (var colorDialog = new System.Windows.Forms.ColorDialog()) {
                colorDialog.Color = _viewModel.AnalysisColor;
                if (System.Windows.Forms.DialogResult.OK == colorDialog.ShowDialog())
                {
                    _viewModel.AnalysisColor = colorDialog.Color;
                }
            }
        }
    }
}
