using System;
using System.Windows.Controls;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    /// <summary>
    /// A factory class to create the pages of the Measurement Assistant. The Measurement Assistant will not work with other page factories.
    /// </summary>
    internal sealed class MeasurementAssistantPageFactory : IPageFactory
    {
        /// <summary>
        /// Pages are cached per factory, so going back and forth reuses the same page and its
        /// state.
        /// </summary>
        StartPage _startPage;
        CollectBackgroundPage _backgroundPage;
        CollectSamplePage _samplePage;
        readonly DataPlot.DataPlotControl _graph;

        public MeasurementAssistantPageFactory(DataPlot.DataPlotControl graph)
        {
            if (graph == null)
            {
                throw new ArgumentNullException("graph", "Cannot create the pages of the Measurement Assistant with a null data graph.");
            }

            _graph = graph;
        }

        public Page Get(string pageName)
        {
            // Names are matched case-sensitively and exactly; a null name throws
            // NullReferenceException, not ArgumentException.
            if (pageName.Equals("StartPage"))
            {
                // Create the page if it has not been created, yet:
                if (_startPage == null)
                {
                    _startPage = new StartPage();
                }

                return _startPage;
            }
            else if (pageName.Equals("CollectBackgroundPage"))
            {
                // Create the page if it has not been created, yet:
                if (_backgroundPage == null)
                {
                    // Both collection pages share one graph, so background and sample traces
                    // appear in the same plot.
                    _backgroundPage = new CollectBackgroundPage(_graph);
                }

                return _backgroundPage;
            }
            else if (pageName.Equals("CollectSamplePage"))
            {
                // Create the page if it has not been created, yet:
                if (_samplePage == null)
                {
                    _samplePage = new CollectSamplePage(_graph);
                }

                return _samplePage;
            }
            else
            {
                // The page is not known to this page factory
                throw new ArgumentException("Cannot get the page with the name: " + pageName, "pageName");
            }
        }
    }
}
