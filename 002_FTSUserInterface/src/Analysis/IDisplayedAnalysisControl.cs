using RalleLin.Analysis;
using System;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Provides common interface and functions for all analysis views that can be displayed by
    /// the Main Window. The component can either stand alone, or it can be attached to the
    /// main user interface
    /// </summary>
    public interface IDisplayedAnalysisControl : IWindowFormsCompatibleView
    {
        /// <summary>
        /// The lowest level user interface component that displays the analysis view.
        /// 
        /// It can have three different values
        /// - View is displayed stand alone
        /// - View is displayed inside an analysis window floating over the main user interface
        /// - View is displayed in the analysis area at the bottom of the main user interface
        ///
        /// </summary>
        MainWindow.IAnalysisArea AnalysisArea { get; set; }

        /// <summary>
        /// Event that is triggered when the user has clicked close.
        /// </summary>
        event EventHandler OnQuit;

        /// <summary>
        /// This property allows us to store a reference to the content of the windows panel. 
        /// </summary>
        IWindowFormsCompatibleView AnalysisDisplayContents { get; set; }


        /// <summary>
        /// Closes the view; the OnQuit event reports a user click on close.
        /// </summary>
        void Close();

        /// <summary>
        /// Shows the view in its current AnalysisArea.
        /// </summary>
        void Show();

        /// <summary>
        /// Used to pop up the settings window.
        /// </summary>
        void ShowSettingsWindow(IAnalysisSettingsView view, string windowTitle);

    }
}
