/*
 * Hosts the reference fit dialog as setup and result pages that share one graph and one view
 * model. The constructor builds and styles the graph and wraps it in graph resources. It then
 * gives the graph's own trace collection to the view model as the fit output, so a fit writes its
 * traces straight into what is plotted. View-model events drive navigation and saving: a finished
 * fit moves to the result page and redraws, and any property change of the result display also
 * redraws. Page history is a stack that GotoNextPage pushes onto and Back pops from.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DataPlot;
using FTSUserInterface.Controllers.Helpers;
using RalleLin;
using RalleLin.Spectroscopy;

namespace FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit
{
    /// <summary>
    /// The reference fit dialog, which uses a model-viewmodel dialog to display and control
    /// a fit of traces and references from the current window resources.
    /// </summary>
    public partial class ReferenceFitWindow : Window, IPageBrowser, INotifyPropertyChanged, System.IDisposable
    {
        /// <summary>
        /// Initialize the reference fit dialog with a set of traces and a database of references to fit.
        /// </summary>
        /// <param name="traces">The traces used as input for the fit</param>
        /// <param name="referenceDatabase">The references used for fitting.</param>
        public ReferenceFitWindow(ITraceCollection traces, ReferenceDatabase referenceDatabase)
        {
            if(traces == null)
            {
                throw new System.ArgumentNullException("traces", "Cannot show a reference fit window if the traces is null.");
            }

            if (referenceDatabase == null)
            {
                throw new System.ArgumentNullException("referenceDatabase", "Cannot show a reference fit window if the reference database is null.");
            }

            InitializeComponent();

            DataPlotControl graph = GraphFactory.CreateDefaultGraph(this);
            graph.UserSettings.Graph.tickMarksX = true;
            graph.UserSettings.Graph.tickMarksY = true;
            graph.LineWidth = 2;
            graph.DisplayedAxis(PlotAxis.Left).ShowSlider = false;
            graph.DisplayedAxis(PlotAxis.Right).ShowSlider = false;
            graph.UserSettings.Graph.LegendOption = LegendShowOption.Name;
            // The synchronization context is captured from the thread running this constructor and
            // handed over together with the graph.
            _graphResources = new GraphOwningResources(graph, System.Threading.SynchronizationContext.Current);

            // Passing graph.Traces as the output collection is what makes the trace names set by
            // FitResultDisplay appear in the name legend configured above.
            _viewModel = new ReferenceFitViewModel(traces, graph.Traces, referenceDatabase);
            _viewModel.OnFitDone += OnFitDone;
            _viewModel.OnUserClickSaveScreenshot += OnSaveScreenshot;
            _viewModel.OnUserClickShowReferenceDialog += OnShowReferenceDialog;

            _viewModel.OwningWindow = this;
            _viewModel.ResultDisplay.PropertyChanged += ResultDisplay_PropertyChanged;

            DataContext = this;
            SetupPage = new SetupFitPage();
            ResultPage = new FitResultPage(this);

            // This call runs before the history stack exists; it works only because CurrentPage is
            // still null at this point, so nothing is pushed.
            GotoNextPage(SetupPage);
            _pagesShown = new System.Collections.Generic.Stack<Page>();
            Closing += Window_Closing;
            isDisposed = false;

            WindowSettings.RestoreWindowSizeAndLocation(this);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ~ReferenceFitWindow()
        {
            Dispose(false);
        }

        /// <summary>
        /// The dispose pattern implemented on the window
        /// </summary>
        /// <param name="disposing">true if Dispose() is call not the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            // Graph resources are released only on an explicit Dispose; the finalizer path just
            // sets the flag and leaves managed objects alone.
            if (disposing && _graphResources != null)
            {
                _graphResources.Dispose();
                _graphResources = null;
            }

            isDisposed = true;
        }

        private void ResultDisplay_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change of the display triggers a redraw, including a ShowPolynomial
            // toggle and the ExistsPolynomial notice raised at the end of each Display.
            _graphResources.UpdateGraph();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing stores the fit settings and the window placement but does not dispose the
            // graph resources.
            _viewModel.OnWindowClosing();
            WindowSettings.SaveWindowSizeAndLocation(this);
        }

        private void OnFitDone(object sender, System.EventArgs e)
        {
            // If the result page is already current, GotoNextPage returns false without pushing
            // anything, and the graph is simply redrawn.
            GotoNextPage(ResultPage);
            _graphResources.UpdateGraph();
        }

        private void OnShowReferenceDialog(object sender, System.EventArgs e)
        {
            SingletonResources.ShowReferenceDatabaseDialogue(this);
        }

        private void OnSaveScreenshot(object sender, System.EventArgs e)
        {
            _graphResources.SaveScreenshot();
        }

        public Page CurrentPage
        {
            get { return _currentPage; }
            private set
            {
                // Null and the page already shown are ignored, so no change notification is raised
                // for them.
                if (_currentPage != value && value != null)
                {
                    _currentPage = value;
                    NotifyPropertyChanged("CurrentPage");
                }
            }
        }

        public bool GotoNextPage(Page nextPage)
        {
            // Refusing the current page keeps it from being pushed onto its own history.
            if (CurrentPage != null && CurrentPage == nextPage)
            {
                return false; //already at the next page
            }

            if (CurrentPage != null)
            {
                _pagesShown.Push(CurrentPage);
            }

            // Every page gets the view model as its binding source, while the window itself stays
            // the DataContext for its own bindings.
            nextPage.DataContext = _viewModel;
            nextPage.HorizontalAlignment = HorizontalAlignment.Stretch;
            nextPage.VerticalAlignment = VerticalAlignment.Stretch;

            SetGraph(nextPage);
            CurrentPage = nextPage;
            return true;
        }

        public void Back()
        {
            // invariant: no page is recorded in the pages collection if it is the current page
            // the first page cannot be loaded by "Back", since it wouldn't be in the collection

            if (_pagesShown.Count == 0)
                return;

            // The page being left is not pushed, so Back only walks history; for example, setup
            // then result then Back leaves the stack empty and the setup page current.
            Page previousPage = _pagesShown.Pop();

            SetGraph(previousPage);
            CurrentPage = previousPage;
        }

        private void SetGraph(Page page)
        {
            IPageWithGraph pageWithGraph = page as IPageWithGraph;
            if (pageWithGraph != null)
            {
                // The single graph control goes to whichever page supports it; a page without
                // IPageWithGraph leaves the graph where it was.
                pageWithGraph.SetGraph(_graphResources.Graph);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private SetupFitPage SetupPage;
        private FitResultPage ResultPage;
        private System.Windows.Controls.Page _currentPage;
        private System.Collections.Generic.Stack<Page> _pagesShown;

        private ReferenceFitViewModel _viewModel;
        private GraphOwningResources _graphResources;
        private bool isDisposed;
    }
}
