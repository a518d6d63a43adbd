/*
 * Describes an advanced math window where the user enters an expression, picks an output trace and
 * browses the input history. The controller pushes traces, history, explanations and errors in
 * through setters and reacts to clicks, history browsing, help requests and closing through the
 * events.
 */
using System.Collections.Generic;

namespace FTSUserInterface.Dialogs
{
    public interface IAdvancedMathWindow
    {
        void SetAvailableOutputTraces(string output);
        /// <summary>
        /// indexOfSelected picks which entry of output starts selected.
        /// </summary>
        void SetAvailableOutputTraces(string[] output, int indexOfSelected);
        bool EnableDisplayViewSwitching { get; set; }
        void DisplayCurrentView(string viewName);
        event System.EventHandler OnUserSwitchDisplayView;
        void SetUserInputHistory(IEnumerable<string> lines);
        void AddToHistory(string newLine);
        /// <summary>
        /// This overload records the calculated result alongside the input line.
        /// </summary>
        void AddToHistory(string newLine, string result);
        string ErrorMessage { get; set; }
        int SelectedOutputTrace { get; set; }
        bool EnableUserToggleSpectrumResampling { get; set; }
        bool UserAllowSpectrumResampling { get; set; }
        string ExpressionToCalculate { get; set; }
        string WindowTitle { get; set; }
        string ExplanationStringForUser { get; set; }
        IEnumerable<string> UserInputHistory();
        void SetupAndShow();
        void CloseWindow();
        void BringWindowToFront();
        event System.EventHandler OnUserClickedCalculate;
        event System.EventHandler OnDialogClosing;
        event System.EventHandler OnGetPreviousHistoryItem;
        event System.EventHandler OnGetNextHistoryItem;
        event System.EventHandler OnCancelHistoryBrowsing;
        event System.EventHandler OnRequestFunctionHelp;
    }
}
