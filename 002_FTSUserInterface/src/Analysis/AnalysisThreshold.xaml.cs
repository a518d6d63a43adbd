/*
 * A user control that creates its own AnalysisThresholdViewModel, sets it as the DataContext and
 * exposes that same instance as IAnalysisThreshold.
 */
using System.Windows.Controls;

namespace FTSUserInterface.Analysis
{
    public partial class AnalysisThreshold : UserControl
    {
        private AnalysisThresholdViewModel _viewModel;

        public AnalysisThreshold()
        {
            InitializeComponent();

            _viewModel = new AnalysisThresholdViewModel();
            DataContext = _viewModel;
        }

        public IAnalysisThreshold ViewModel
        {
            get { return _viewModel; } 
        }
    }
}
