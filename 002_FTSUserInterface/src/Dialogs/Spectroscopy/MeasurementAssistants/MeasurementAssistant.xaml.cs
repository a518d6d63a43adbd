using FTSUserInterface.Controllers.Helpers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleLin;
using RalleLin.Plugins;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    /// <summary>
    /// A customized page browser with pages for background and sample collection. For these two
    /// types of collections, the this user interface owns the devices and is therefore promises
    /// to exclude any other process except for synchronized user interaction.
    /// </summary>
    public partial class MeasurementAssistant : Window
    {
        public MeasurementAssistant(IDeviceManagerWithPlugins deviceManager)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager", "Cannot select a device if the device manager is null.");
            }
            // We have our components:
            InitializeComponent();

            // This is a graph that we are going to use from the start, so that the traces could be collected before the window has been shown.
            DataPlot.DataPlotControl graph = GraphFactory.CreateDefaultGraph(this);

            // The graph is set up before the view model exists, so traces arriving early are drawn
            // with these settings.
            graph.UserSettings.Graph.tickMarksX = true;
            graph.UserSettings.Graph.tickMarksY = true;
            graph.LineWidth = 2;
            graph.DisplayedAxis(PlotAxis.Left).ShowSlider = false;
            graph.DisplayedAxis(PlotAxis.Right).ShowSlider = false;

            // Now we create our data context:
            MeasurementAssistantViewModel mav = new MeasurementAssistantViewModel(deviceManager,
                                                                           new MeasurementAssistantPageFactory(graph),
                                                                           graph,
                                                                           System.Threading.SynchronizationContext.Current);

            // The DataContext is set before the first page loads so the page's bindings find the
            // view model at once.
            DataContext = mav;

            // Load the first page:
            mav.GotoNextPage(new StartPage());

            // Assign a window event:
            this.Closing += Window_Closing;

            // Restore the position of the window and the constraints:
            WindowSettings.RestoreWindowSizeAndLocation(this);
        }

        /// <summary>
        /// Cancels running measurements and saves the position of the window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The view model is cancelled and disposed before the window position is saved, so a
            // running device is stopped even if saving fails.
            MeasurementAssistantViewModel vm = DataContext as MeasurementAssistantViewModel;
            if (vm != null)
            {
                // Cancelling measurements:
                vm.OnWindowClosing();

                // Disposing the view model:
                vm.Dispose();
            }


            // Save the position of the window and the user choices in the Settings file:
            WindowSettings.SaveWindowSizeAndLocation(this);
        }
    }
}
