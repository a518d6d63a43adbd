/*
 * Declares the label control for one trace in the main window. SetData binds it to a data
 * collection, a trace index and a display view. It can refresh itself, open info, custom update
 * and trace menu dialogs, and switch to custom averaging. It reports a preferred width while
 * taking its actual width from the panel layout.
 */
using RalleLin;
using RalleLin.Data;

namespace FTSUserInterface.MainWindow
{
    public interface ITraceLabelControl
    {
        TraceLabelControlViewModel Controller { get; }

        string ToolTipForControl { get; set; }

        void Close();
        void SetData(IDataCollection data, uint index, DisplayView view);
        void ShowInfoWindow();
        void ShowCustomUpdateDialog();
        void UpdateDisplay();
        /// <summary>
        /// One overload takes a flag for fixing the trace once the average is complete; the other
        /// takes no arguments.
        /// </summary>
        void SetToCustomAverage(bool fixWhenAverageIsComplete);
        void SetToCustomAverage();
        void ShowTraceMenu();

        double SetWidth { get; set; }
        double PreferredWidth { get; }

    }
}
