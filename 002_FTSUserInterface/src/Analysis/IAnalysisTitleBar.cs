using System;
using System.Drawing;
using System.Windows;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Used to handle the Title bar inside the analysis windows.
    /// </summary>
    public interface IAnalysisTitleBar
    {
        /// <summary>
        /// This event is triggered when user clicked close.
        /// </summary>
        event EventHandler UserClickedClose;

        /// <summary>
        /// This event is triggered when user clicked expand.
        /// </summary>
        event EventHandler UserClickedExpand;

        /// <summary>
        /// This event is triggered when user clicked start time series.
        /// </summary>
        event EventHandler UserClickedStartTimeSeries;

        /// <summary>
        /// This event is triggered when user clicked the settings button.
        /// </summary>
        event EventHandler UserClickedSettingsButton;

        /// <summary>
        /// Sets the title of the analysis.
        /// </summary>
        /// <param name="title"></param>
        void UpdateTitle(string title);

        /// <summary>
        /// Sets the title and a warning. If warning is set to empty string, then the warning is not displayed.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="warning"></param>
        void UpdateTitle(string title, string warning);

        /// <summary>
        /// Updates the information of the trace label in the title bar.
        /// </summary>
        /// <param name="letter">The letter used to identify the trace.</param>
        /// <param name="visibility">Shown or hidden.</param>
        /// <param name="color">The color of the trace.</param>
        /// <param name="shown">Whether the trace is shown or not.</param>
        void UpdateTraceInformation(string letter, Visibility visibility, Color color, bool shown);



        /// <summary>
        /// Text shown as the analysis title.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Letter that identifies the trace, set through UpdateTraceInformation.
        /// </summary>
        string Letter { get; }

        Visibility TraceLabelVisibility { get; set; }

        Visibility ShowTimeSeriesButton { get; set; }

        Visibility ShowSettingsButton { get; set; }

        /// <summary>
        /// An empty string hides the warning, as with UpdateTitle.
        /// </summary>
        string Warning { get; set; }

        /// <summary>
        /// Whether the expand icon is offered; it is read-only here.
        /// </summary>
        bool ShowExpandIcon { get; }
    }
}
