/*
 * Code-behind for the curve-fit settings panel. Clicking a colour rectangle opens a Windows Forms
 * colour dialog preset with the current colour, then writes the chosen System.Drawing colour back
 * to the bound view model, whose setters redraw the plot.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Interaction logic for CurveFitAnalysisSettingsView.xaml
    /// </summary>
    public partial class CurveFitAnalysisSettingsView : UserControl, IAnalysisSettingsView
    {
        private CurveFitAnalysisViewModel _viewModel;

        internal CurveFitAnalysisSettingsView(CurveFitAnalysisViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        private void TermRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Color? newColor = QueryUserForColor(_viewModel.ColorOfTerms);
            if (newColor != null)
            {
                _viewModel.ColorOfTerms = (Color)newColor;
            }
        }

        private void SumRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Color? newColor = QueryUserForColor(_viewModel.ColorOfSum);
            if (newColor != null)
            {
                _viewModel.ColorOfSum = (Color)newColor;
            }
        }

        /// <summary>
        /// Returns null when the dialog closes with anything but OK, so the callers leave the
        /// colour unchanged. The dialog is disposed either way.
        /// </summary>
        private static Color? QueryUserForColor(Color initialColor)
        {
            using (var colorDialog = new System.Windows.Forms.ColorDialog { Color = initialColor })
            {
                return System.Windows.Forms.DialogResult.OK == colorDialog.ShowDialog() ? (Color?)colorDialog.Color : null;
            }
        }

        /// <summary>
        /// Same flow as QueryUserForColor, written inline, for AnalysisColor.
        /// </summary>
        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            using (var colorDialog = new System.Windows.Forms.ColorDialog { Color = _viewModel.AnalysisColor })
            {
                if (System.Windows.Forms.DialogResult.OK == colorDialog.ShowDialog())
                {
                    _viewModel.AnalysisColor = colorDialog.Color;
                }
            }
        }
    }
}
