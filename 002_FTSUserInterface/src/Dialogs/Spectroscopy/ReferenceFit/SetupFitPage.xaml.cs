using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using DataPlot;

namespace FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit
{
    /// <summary>
    /// Interaction logic for SetupFitPage.xaml
    /// </summary>
    public partial class SetupFitPage : Page, IPageWithGraph
    {
        /// <summary>
        /// Default constructor needed by XAML
        /// </summary>
        public SetupFitPage()
        {
            // XAML requires the parameterless constructor; the graph is attached afterwards
            // through SetGraph.
            InitializeComponent();
        }

        /// <summary>
        /// Sets the graph of the page.
        /// </summary>
        /// <param name="graph"></param>
        public void SetGraph(DataPlotControl graph)
        {
            // A WinForms control can only have one host, so the same graph instance is moved here
            // when this page takes it.
            GraphHost.Child = graph;
        }
    }
}
