using FTSUserInterface.Dialogs;
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Runtime.CompilerServices;

namespace FTSUserInterface
{
    /// <summary>
    /// runs forward and backward jumps
    /// </summary>
    abstract class SimplePageBrowser : IPageBrowser, INotifyPropertyChanged
    {
        private Stack<Page> _pagesShown;

        private Page _currentPage;

        protected SimplePageBrowser()
        {
            _pagesShown = new Stack<Page>();
        }

        #region interface

        public Page CurrentPage
        {
            get
            {
                return _currentPage;
            }
            // Null or the same page leaves the current page unchanged, but PropertyChanged is
            // raised either way.
            private set
            {
                if (_currentPage != value && value != null)
                {
                    _currentPage = value;
                }

                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// set the given page as the next page and puts the previous one out of discussion
        /// </summary>
        /// <param name="nextPage">the page that will be shown after the function is done</param>
        /// <returns></returns>
        public bool GotoNextPage(Page nextPage)
        {
            // Asking for the page already shown returns false and leaves the history untouched.
            if (CurrentPage != null && CurrentPage == nextPage)
                return false;

            // The page being left goes on the history so Back can return to it. The first page has
            // nothing to push.
            if (CurrentPage != null)
                _pagesShown.Push(CurrentPage);

            // The page binds to the browser itself.
            nextPage.DataContext = this;
            nextPage.HorizontalAlignment = HorizontalAlignment.Stretch;
            nextPage.VerticalAlignment = VerticalAlignment.Stretch;
            CurrentPage = nextPage;
            return true;
        }

        /// <summary>
        /// returns to the last page
        /// </summary>
        /// <returns></returns>
        public void Back()
        {
            if (_pagesShown.Count == 0)
                return;

            // The popped page is not stored again, so there is no forward history. An empty
            // history makes Back do nothing.
            Page nextPage = _pagesShown.Pop();

            CurrentPage = nextPage;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
