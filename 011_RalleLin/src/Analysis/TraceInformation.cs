using System.Drawing;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Stores information about the trace to analyze o to draw on the screen
    /// </summary>
    public struct TraceInformation
    {
        /// <summary>
        /// The index of the trace. This parameter will be used by the core library to identify the trace.
        /// </summary>
        public uint index;
        /// <summary>
        /// Color of the trace
        /// </summary>
        public System.Drawing.Color color;
        /// <summary>
        /// Axis identifier
        /// </summary>
        public PlotAxis axis;
        /// <summary>
        /// X-axis unit
        /// </summary>
        public Unit xAxisUnit;
        /// <summary>
        /// Y-axis unit
        /// </summary>
        public Unit yAxisUnit;
        /// <summary>
        /// Resolution of the trace to analyze (this value referes to the resolution of the trace and not that of the analysis)
        /// </summary>
        public double resolution;
        /// <summary>
        /// Range of the x-axis (at the moment should always by set to the full range of the trace of interest)
        /// </summary>
        public XAxisRange xAxisRange;
        /// <summary>
        /// Excitation wavelength if the trace is in Raman shift unit
        /// </summary>
        public double excitationWavelength;


        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">Object to be copied.</param>
        public TraceInformation(TraceInformation other)
        {
            // Every field is copied, so the copy stands alone from the source; because this is a
            // struct, plain assignment would give the same result.
            this.index = other.index;
            this.color = other.color;
            this.axis = other.axis;
            // XAxisRange is copied as a value here, not rebuilt, so any reference it holds is
            // still shared with the source.
            this.xAxisRange = other.xAxisRange;
            this.xAxisUnit = other.xAxisUnit;
            this.yAxisUnit = other.yAxisUnit;
            this.excitationWavelength = other.excitationWavelength;
            this.resolution = other.resolution;
        }
    }
}
