/*
 * Declares a printable movable-marker view. It raises events asking for a marker dialog or for the
 * view to close. It redraws on request, exposes its view model, opens titled settings windows,
 * shows a marker dialog by type and index, and toggles its y axis.
 */
using FTSUserInterface.Analysis;
using System;
using RalleLin;

namespace FTSUserInterface.MainWindow.Views
{
    public interface IMovableMarkerView : IPrintableUserControlAnalysis
    {
        event EventHandler<MovableMarkerEventArgs> OnShowMarkerDialog;

        event EventHandler OnCloseView;

        void UpdateDisplay();

        MovableMarkerDisplayViewModel Controller { get; }

        void ShowSettingsWindow(IAnalysisSettingsView view, string windowTitle);

        void CloseView();

        void ShowMarkerDialog(MovableMarker type, int index);

        void SetShowYAxis(bool show);
    }
}
