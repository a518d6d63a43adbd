/*
 * Trace views: only Interferogram has an explicit value of 0, and the rest follow as 1 to 4.
 */
namespace RalleLin
{
    public enum DisplayView
    {
        Interferogram = 0,
        Spectrum,
        RawInterferogram,
        RawSpectrum,
        OscilloscopeSampling
    };
}
