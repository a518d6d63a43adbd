/*
 * Declares a splitter that exposes the display area and the analysis area, along with its own
 * Windows Forms control.
 */
using System.Windows.Forms;
using FTSUserInterface.Analysis;

namespace FTSUserInterface.MainWindow
{
    public interface IDisplaySplitter : IWindowFormsCompatibleView
    {
        IDisplayArea DisplayArea { get; }
        IAnalysisArea AnalysisArea { get; }
        Control WindowsFormsComponent { get; }
    }
}
