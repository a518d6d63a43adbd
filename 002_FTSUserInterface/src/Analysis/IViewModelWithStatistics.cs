using System.Windows.Input;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Used to allow external access to the newly refactored statistics code outside of the analysis usercontrol.
    /// This is used to release the resources when our application is closed. Even if the control is not visible.
    /// BENEFITS: Separateion of concerns
    /// DRAWBACKS: We expose more access from our visible layer. This may not be neccessary.
    /// </summary>
    internal interface IViewModelWithStatistics
    {
        /// <summary>
        /// Commands exposed so statistics can be cleared and released outside the analysis user
        /// control.
        /// </summary>
        ICommand ClearStatistics { get; }

        ICommand ToggleShowStatistics { get; }

        AnalysisStatistics Statistics { get; }

        /// <summary>
        /// Whether statistics are shown; this is separate from the user's own choice and from
        /// whether they fit on screen.
        /// </summary>
        bool ShowStatistics { get; set; }

        bool UserChooseToShowStatistics { get; set; }

        bool StatisticsFitsOnScreen { get; set; }
    }
}
