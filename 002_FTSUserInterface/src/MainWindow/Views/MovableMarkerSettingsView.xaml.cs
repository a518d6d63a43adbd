using System;
using System.Linq;
using System.Windows.Controls;

namespace FTSUserInterface.MainWindow.Views
{
    /// <summary>
    /// Interaction logic for MovableMarkerSettingsView.xaml
    /// </summary>
    public partial class MovableMarkerSettingsView : UserControl, Analysis.IAnalysisSettingsView
    {
        /// <summary>
        /// Movable marker settings view
        /// </summary>
        /// <param name="viewModel"></param>
        /// <exception cref="ArgumentNullException">When the view model is null</exception>
        public MovableMarkerSettingsView(MovableMarkerDisplayViewModel viewModel)
        {
            // The view model becomes the DataContext, so it must exist before the XAML bindings
            // are built.
            if (null == viewModel)
            {
                throw new System.ArgumentNullException("viewModel", "Cannot create a movable marker settings view from a null view model.");
            }
            this._viewModel = viewModel;
            // InitializeComponent runs before DataContext is set, so the bindings resolve against
            // the view model once it is assigned.
            InitializeComponent();
            this.DataContext = this._viewModel;
        }

        MovableMarkerDisplayViewModel _viewModel;
    }
}
