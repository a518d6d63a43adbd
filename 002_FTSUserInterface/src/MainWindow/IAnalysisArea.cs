/*
 * Declares the analysis part of the main window: a visibility flag, and adding or removing both
 * analysis views and displayed analysis controls.
 */
using FTSUserInterface.Analysis;
using RalleLin.Analysis;

namespace FTSUserInterface.MainWindow
{
    public interface IAnalysisArea
    {
        bool Show { get; set; }

        void Add(IAnalysisView item);
        void Add(IDisplayedAnalysisControl item);
        void Remove(IAnalysisView item);
        void Remove(IDisplayedAnalysisControl item);
    }
}
