/*
 * Kinds of item that automatic saving can handle, numbered from Unknown at 0 up to
 * OscilloscopeSamplingTrace at 10.
 */
namespace RalleLin.AutoSaveData
{
    public enum AutoSaveItemType
    {
        /// <summary>
        /// Unknown is zero, so an uninitialized field of this type reads as Unknown.
        /// </summary>
        Unknown = 0,
        Spectrum = 1,
        Interferogram = 2,
        SpectrumTrace = 3,
        InterferogramTrace = 4,
        RawSpectrum = 5,
        RawInterferogram = 6,
        RawSpectrumTrace = 7,
        RawInterferogramTrace = 8,
        OscilloscopeSampling = 9,
        OscilloscopeSamplingTrace = 10,
    }
}
