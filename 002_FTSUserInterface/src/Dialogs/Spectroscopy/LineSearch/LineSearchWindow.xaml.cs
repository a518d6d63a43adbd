/*
 * Code-behind for the line-search window. It builds a plot with tick marks and no axis sliders,
 * and hosts it in GraphHost. It wraps the plot, the inputs and the current SynchronizationContext
 * in LineSearchResources, and binds a LineSearchViewModel as DataContext. Window size and position
 * are restored on opening. On closing, the view model's configuration and the window geometry are
 * saved.
 */
using System.Windows;
using System.Windows.Forms.Integration;
using DataPlot;
using FTSUserInterface.Controllers.Helpers;
using FTSUserInterface.Dialogs;
using RalleLin;
using RalleLin.Spectroscopy;

namespace FTSUserInterface.Dialogs.Spectroscopy.LineSearch
{
    public partial class LineSearchWindow : Window
    {
        public LineSearchWindow(ITraceCollection inputTraces, ReferenceDatabase references)
        {
            InitializeComponent();

            DataPlotControl graphView = GraphFactory.CreateDefaultGraph(this);
            graphView.UserSettings.Graph.tickMarksX = true;
            graphView.UserSettings.Graph.tickMarksY = true;
            graphView.LineWidth = 2;
            graphView.DisplayedAxis(PlotAxis.Left).ShowSlider = false;
            graphView.DisplayedAxis(PlotAxis.Right).ShowSlider = false;
            GraphHost.Child = graphView;
            // The context is captured here in the constructor, so it is the one of the thread that
            // creates the window.
            LineSearchResources resources = new LineSearchResources(inputTraces, references, graphView, System.Threading.SynchronizationContext.Current);
            LineSearchViewModel model = new LineSearchViewModel(resources);
            DataContext = model;
            Closing += LineSearchWindow_Closing;
            WindowSettings.RestoreWindowSizeAndLocation(this);
        }

        private void LineSearchWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var context = DataContext as LineSearchViewModel;
            // Configuration is saved only while DataContext is still the line-search view model.
            if (context != null)
            {
                DialogConfiguration.Save(context);
            }
            WindowSettings.SaveWindowSizeAndLocation(this);
        }
    }
}
