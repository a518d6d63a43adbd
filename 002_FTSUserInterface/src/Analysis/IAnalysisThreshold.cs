using System.ComponentModel;
using System.Windows;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Threshold control for an analysis; changes are reported through PropertyChanged.
    /// </summary>
    public interface IAnalysisThreshold : INotifyPropertyChanged
    {
        /// <summary>
        /// Updates the value range of the control and its value
        /// </summary>
        /// <param name="options"></param>
        void SetThreshold(RalleLin.Analysis.IAnalysisOptions options);

        /// <summary>
        /// Used to detect if the control was changed or not.
        /// </summary>
        /// <returns></returns>
        RalleLin.PhysicalValue ThresholdValue();

        /// <summary>
        /// Used to create a string to display in the GUI. Used by WPF and win forms at the moment.
        /// </summary>
        string GetThresholdTitleAndValue { get; }

        /// <summary>
        /// Used to hide our show auto button.
        /// </summary>
        Visibility VisibilityOfAutoButton { get; set; }

        /// <summary>
        /// Triggered when the auto button is clicked.
        /// </summary>
        event System.EventHandler RunAutoSetup;
    }
}
