using RalleLin.Analysis;

using FTSUserInterface.MainWindow;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Controlled analysis view interface. A controlled analysis view can run an analysis itself and display results.
    /// Since there are two analysis windows implemented, one attached to the main window and one floating, both need
    /// to be controlled the same way.
    /// The undelying analysis session can notify the view when to update due to changed settings in the session.
    /// </summary>
    public interface IControlledAnalysisView : IAnalysisView
    {
        /// <summary>
        /// Quit the analysis session and underlying analysis.
        /// </summary>
        /// <param name="e"></param>
        void Quit(RalleLin.Analysis.AnalysisEventArgs e);

        /// <summary>
        /// Triggers whether or not the Analysis controller hides the "shownregions" control.
        /// Used by the ValleyTrack
        /// </summary>
        /// <param name="e"></param>
        void ToggleExpand(RalleLin.Analysis.AnalysisEventArgs e);

        /// <summary>
        /// Instruct the underlying analysis session to re-update its settings.
        /// </summary>
        /// <param name="e"></param>
        void Update(RalleLin.Analysis.AnalysisEventArgs e);

        /// <summary>
        /// Start long term analysis operation
        /// </summary>
        /// <param name="e"></param>
        void StartLongTermAnalysis(RalleLin.Analysis.AnalysisEventArgs e);
        
        /// <summary>
        /// Runs the auto setup for an analysis. First time it calculates the analysis, then sets the values.
        /// </summary>
        /// <param name="e"></param>
        void RunAutoSetup(RalleLin.Analysis.AnalysisEventArgs e);

        /// <summary>
        /// The area where this viewis displayed in.
        /// </summary>
        IAnalysisArea AnalysisArea { get; set; }
    }
}
