/*
 * Navigation contract that pages use to push a new page or step back.
 */
using System.Windows.Controls;

namespace OSACalibrationTool
{
    public interface IMainWindow
    {
        void GotoNextPage(Page nextPage);

        void Back();
    }
}
