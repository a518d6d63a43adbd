/*
 * Adds per-channel updates and an array of results to the base controller. ChannelIndex starts at
 * -1 and can be set freely by callers.
 */
namespace RalleLin.Analysis
{
    public abstract class MultipleChannelAnalysisController : AnalysisController, IMultipleChannelAnalysisController
    {
        public abstract IAnalysisResult UpdateWithChannel(int channelIndex);
        public abstract IAnalysisResult UpdateWithChannel();

        public abstract IAnalysisResult[] LastResults { get; }

        protected MultipleChannelAnalysisController(IAnalysisMode mode) : base(mode)
        {
            ChannelIndex = -1;
        }
        public int ChannelIndex
        {
            get;
            set;
        }
    }
}
