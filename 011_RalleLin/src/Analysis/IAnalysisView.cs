using System;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Interface for analysis view.
    /// </summary>
    public interface IAnalysisView
    {
        /// <summary>
        /// Event that is fired when a UpdateResult is called.
        /// </summary>
        event EventHandler<AnalysisEventArgs> OnUpdate;

        /// <summary>
        /// Event that is fired when Quit is called.
        /// </summary>
        event EventHandler<AnalysisEventArgs> OnQuit;

        /// <summary>
        /// Event that is fired when AutoSetup is called.
        /// </summary>
        event EventHandler<AnalysisViewEventArgs> OnAutoSetup;

        /// <summary>
        /// Event that is fired when OnStartLongTermAnalysis is called.
        /// </summary>
        event EventHandler<AnalysisEventArgs> OnStartLongTermAnalysis;

        /// <summary>
        /// Event that is fired when IAnalysisRequestToForm1 is called.
        /// </summary>
        event EventHandler<AnalysisEventArgs> OnRequestToForm1;

        /// <summary>
        /// This is the result of the analysis, usually belonging to the currently selected
        /// trace.
        /// 
        /// Setting this property to something else will cause the display of this view to match
        /// the result.
        /// 
        /// This can be used to switch to analyzing another trace.
        /// </summary>
        IAnalysisResult Result { get; set; }

        /// <summary>
        /// Options that are driving the current analysis.
        /// 
        /// The idea is that you can analyze the same data with different options.
        /// The analysis view must react to changes in these settings and must automatically
        /// re-run the analysis accordingly.
        /// </summary>
        IAnalysisOptions Options { get; set; }
        
        /// <summary>
        /// Number of available channels
        /// </summary>
        int NumberOfAvailableChannels { get; }

        /// <summary>
        /// Call this function to update the result.
        /// 
        /// (Will update result of IAnalysisController.
        /// 
        /// You can use this function when anything that is related to the current result of
        /// the analysis changes.
        /// </summary>
        void UpdateResult();

        /// <summary>
        /// Call this function to update result of multiple channel analysis controller.
        /// 
        /// (Will update result of IMultipleChannelAnalysisController.)
        /// </summary>
        /// <param name="channelIndex">channel index to update</param>
        void UpdateResultWithChannel(int channelIndex);

        /// <summary>
        /// Call this when you changed anything that relates to the current Options
        /// without going for the Result property.
        /// </summary>
        void UpdateOptions();

        /// <summary>
        /// Analysis view needs to call this function when new analysis is started.
        /// 
        /// New display unit of graph needs to be updated when new analysis is created.
        /// </summary>
        void OnNewAnalysisStarted();
    }
}
