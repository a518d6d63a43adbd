using RalleLin.Data;

namespace RalleLin.TraceMath
{
    /// <summary>
    /// Much the same as TraceMathSettingsBase, but accepts more parameters to supply real-time information, for example the most recent trace.
    /// </summary>
    public class RealTimeMathSettings : TraceMathSettingsBase
    {
        public RealTimeMathSettings(ITraceCollection traces, DisplayView displayView, TraceDataWithArray newSpectrum)
            : base(traces, displayView)
        {
            // This is the most recent spectrum delivered in real time; it may be null if the
            // caller passes none.
            spectrum = newSpectrum;
        }
        /// <summary>
        /// Something else to operate with.
        /// </summary>
        public TraceDataWithArray UpdatedSpectrum
        {
            get { return spectrum; }
        }

        /// <summary>
        /// Fields.
        /// </summary>
        private TraceDataWithArray spectrum;

    }
}
