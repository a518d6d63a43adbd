using RalleLin.Analysis;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Used to communicate the view itself with the analysis controller manager.
    /// This can be used to requested the fields in the analysis view.
    /// </summary>
    public interface IAttachableAnalysisView : IAnalysisView
    {
        /// <summary>
        /// View which can control an attachable view.
        /// </summary>
        IDisplayedAnalysisControl View { get; set; }

        /// <summary>
        /// If the view is "Attachable" then we can query its default
        /// floating position when it is docked to the main window.
        /// (For convenience, this is NOT its default floating position used by
        /// ThorSpectra Cockpit which is determined by the tool window.)
        /// </summary>
        ViewDefaultPosition DefaultAnalysisWindowPosition { get; set; }


    }
}
