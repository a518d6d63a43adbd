namespace SelteTia
{
    /// <summary>
    /// These values are not bit flags.
    /// </summary>
    public enum InstrumentSeries
    {
        OSA200Series = 0x0000000,
        RedstoneSeries = 0x0000001,
        UnknownSeries = 0x0000002,
        /// <summary>
        /// Other names of the series above, as callers use them. The OSA 1x0 series is not one
        /// that this library reports.
        /// </summary>
        OSA200 = OSA200Series,
        OSA20X = OSA200Series,
        OSA_201 = OSA200Series,
        OSA_203 = OSA200Series,
        OSA30X = RedstoneSeries,
        CALL_ME = RedstoneSeries,
        RDX200 = UnknownSeries,
        OSA120 = 0x0000003,
        OpticalSpectrumAnalyzer1X0 = OSA120,
    };
}
