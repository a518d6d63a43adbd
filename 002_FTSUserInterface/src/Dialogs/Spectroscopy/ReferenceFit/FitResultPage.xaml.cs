/*
 * Page that shows the graph control handed in by its browsing window and passes the back button on
 * to that window's page history.
 */
using System.Windows;
using System.Windows.Controls;
using DataPlot;

namespace FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit
{
    public partial class FitResultPage : Page, IPageWithGraph
    {
        public FitResultPage(IPageBrowser parent)
        {
            InitializeComponent();
            _parent = parent;
        }

        public void SetGraph(DataPlotControl graph)
        {
            GraphHost.Child = graph;
        }

        private void BackButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _parent.Back();
        }

        private IPageBrowser _parent;
    }
}
