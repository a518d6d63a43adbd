/*
 * Navigates between pages: GotoNextPage reports success as a bool, and Back steps back.
 */
using System.Windows.Controls;

namespace FTSUserInterface.Dialogs
{
    public interface IPageBrowser
    {
        bool GotoNextPage(Page nextPage);
        void Back();
    }
}
