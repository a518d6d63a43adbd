using System.Windows;
using System.Windows.Controls;
using System.Drawing.Imaging;
using FTSUserInterface.Colors;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Properties;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// The view of the 1931/1960/1976 color space
    /// </summary>
    public partial class ChromaticityPlotControlView : UserControl
    {
        /// <summary>
        /// Creates a new instance of the class <see cref="ChromaticityPlotControlView"/>
        /// </summary>
        public ChromaticityPlotControlView()
        {
            InitializeComponent();
            _viewModel = new ChromaticityPlotControlModel();
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// The view model of this view
        /// </summary>
        ChromaticityPlotControlModel _viewModel;

        /// <summary>
        /// Gets the view model of this view
        /// </summary>
        public IChromaticityPlotControl ViewModel
        {
            get { return _viewModel; }
        }

        /// <summary>
        /// Canvas actual height and width is loaded at first time. Actual width and height is then used for changing the canvas size. 
        /// ActualWidth and ActualHeight are then setting the info to the model.
        /// </summary>
        void ColorAnalysisResultView_Loaded(object sender, RoutedEventArgs e)
        {
            // Height is set first because only the width setter triggers the redraw, and that
            // redraw needs both sizes. Inside the Viewbox these are the fixed 605 by 605 canvas
            // sizes.
            this._viewModel.CanvasActualHeight = this.CanvasName.ActualHeight;
            this._viewModel.CanvasActualWidth = this.CanvasName.ActualWidth;
        }
    }
}
