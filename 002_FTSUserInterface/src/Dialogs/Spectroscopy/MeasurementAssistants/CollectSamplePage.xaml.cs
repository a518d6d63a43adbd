using DataPlot;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    /// <summary>
    /// Interaction logic for CollectSamplePage.xaml
    /// </summary>
    public partial class CollectSamplePage : Page
    {
        // the data plot control is used to display the spectrum and provides all the form functionality
        // for creating traces and updating them
        private readonly DataPlotControl _graph;

        /// <summary>
        /// Constructor with the graph to display the data in
        /// </summary>
        public CollectSamplePage( DataPlotControl graph )
        {
            if (graph == null)
            {
                throw new ArgumentNullException("graph", "Cannot create the CollectSamplePage with a null data graph.");
            }

            InitializeComponent();

            // keep the reference to the graph
            _graph = graph;

            // Attaching the graph on each load takes the shared graph back from whichever page
            // hosted it before.
            Loaded += CollectSamplePage_Loaded;
        }

        /// <summary>
        /// When the page is loaded, fill in the contents of the graph and do other housekeeping
        /// </summary>
        void CollectSamplePage_Loaded( object sender, RoutedEventArgs e )
        {
            // fill the contents of the graph in the Windows Forms host element
            GraphHost.Child = _graph;
        }
    }
}
