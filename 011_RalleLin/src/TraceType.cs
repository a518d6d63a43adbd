/*
 * Trace kinds; Interferogram is 0, so it is the default value.
 */
namespace RalleLin
{
    public enum TraceType
    {
        Interferogram = 0,
        Spectrum = 1,
        Function = 2,
        RawInterferogram = 3,
        RawSpectrum = 4,
        OscilloscopeSampling = 5
    }
}
