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
    };
}
