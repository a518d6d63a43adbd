namespace RalleLin.Analysis
{
    /// <summary>
    /// generic interface for analyzing multiple channel
    /// </summary>
    public interface IMultipleChannelAnalysisController : IAnalysisController
    {
        /// <summary>
        /// Analyzes the given channel; the overload without an argument uses ChannelIndex.
        /// </summary>
        IAnalysisResult UpdateWithChannel(int channelIndex);
        IAnalysisResult UpdateWithChannel();
        int ChannelIndex { get; set; }
        /// <summary>
        /// One result per channel, as opposed to the single LastResult of the base interface.
        /// </summary>
        IAnalysisResult[] LastResults { get; }
    }
}
