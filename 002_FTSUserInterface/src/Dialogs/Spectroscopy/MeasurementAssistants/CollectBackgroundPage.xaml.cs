using DataPlot;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    /// <summary>
    /// This page allows the user to trigger the acquisition of a background and resulting raw background data.
    /// It binds to the BackgroundCollectionViewModel class that implements all the logic.
    /// </summary>
    public partial class CollectBackgroundPage : Page
    {
        // the data plot control is used to display the spectrum and provides all the form functionality
        // for creating traces and updating them
        private readonly DataPlotControl _graph;

        /// <summary>
        /// Constructor of the collect background page.
        /// </summary>
        /// <param name="graph">The graph to display the spectrum in.</param>
        /// <exception cref="ArgumentNullException">graph cannot be null.</exception>
        public CollectBackgroundPage( DataPlotControl graph )
        {
            if (graph == null)
            {
                // Validated before InitializeComponent so that no half-built page is left with a
                // missing graph.
                throw new ArgumentNullException("graph", "Cannot create the CollectBackgroundPage with a null data graph.");
            }

            InitializeComponent();

            // keep the reference to the graph
            _graph = graph;

            // The graph is attached on Loaded rather than in the constructor, so it is moved into
            // this page's host each time the page is shown.
            Loaded += CollectBackgroundPage_Loaded;

        }

        /// <summary>
        /// When the page is loaded, fill in the contents of the graph and do other housekeeping
        /// </summary>
        void CollectBackgroundPage_Loaded( object sender, RoutedEventArgs e )
        {
            // fill the contents of the graph in the Windows Form host element, which is the only way to use an Winform control without
            // classical embedding
            GraphHost.Child = _graph;

            // and update the UI
            MeasurementAssistantViewModel viewModel = DataContext as MeasurementAssistantViewModel;
            // A missing or different DataContext skips the refresh silently. Every reload triggers
            // OnShowPage, which may start a new collection.
            if (viewModel != null)
                viewModel.Background.OnShowPage();
        }
    }
}
