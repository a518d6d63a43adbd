using DataPlot;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// Defines the interface for pages in the browser that contain graphs.
    /// </summary>
    public interface IPageWithGraph
    {
        /// <summary>
        /// Gives the page the graph control it should display.
        /// </summary>
        void SetGraph(DataPlotControl graph);
    }
}
