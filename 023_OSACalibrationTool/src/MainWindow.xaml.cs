/*
 * Hosts the calibration wizard's pages as the window content, starting with the welcome page, and
 * keeps earlier pages on a stack so Back restores them newest first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace OSACalibrationTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainWindow
    {
        private Stack<Page> _pagesShown;

        public MainWindow()
        {
            InitializeComponent();
            _pagesShown = new Stack<Page>();
           
            GotoNextPage(new WelcomePage(this));
        }

        public void GotoNextPage(Page nextPage)
        {
            // Only a Page already shown is pushed, so the constructor's first call stores nothing
            // and Back on the welcome page does nothing.
            if (Content != null && Content is Page)
            {
                _pagesShown.Push((Page)Content);
            }

            this.Content = nextPage;
        }


        public void Back()
        {
            if (_pagesShown.Count == 0)
            {
                return;
            }

            Page page = _pagesShown.Pop();
            Content = page;
        }
    }
}
