namespace Thorlabs.SpectraData.Exchange
{
    /// <summary>
    /// Type of analytically interested range within the Spectrum
    /// </summary>
    public enum TypeSpectralRange
    {
        /// <summary>
        /// Whole spectral range
        /// </summary>
        Whole = 0,

        /// <summary>
        /// Fingerprint spectral region
        /// </summary>
        Fingerprint = 1,

        /// <summary>
        /// High-Frequency spectral region
        /// </summary>
        HighFrequency = 2,

        /// <summary>
        /// Wavelengths region
        /// </summary>
        Wavelengths = 3,

        // Names under which the coded-aperture analysis reads the same ranges

        /// <summary>
        /// Range not split: the whole spectral range (same as Whole)
        /// </summary>
        UNDEFINED = Whole,

        /// <summary>
        /// Both ranges stitched into the whole spectral range (same as Whole)
        /// </summary>
        Stitched = Whole,

        /// <summary>
        /// Fingerprint spectral region (same as Fingerprint)
        /// </summary>
        FINGERPRINT = Fingerprint,

        /// <summary>
        /// Fingerprint spectral region (same as Fingerprint)
        /// </summary>
        FngrPrntR = Fingerprint,

        /// <summary>
        /// Fingerprint spectral region (same as Fingerprint)
        /// </summary>
        ForFingerPrint = Fingerprint,

        /// <summary>
        /// Single-range analysis in the fingerprint region (same as Fingerprint)
        /// </summary>
        TypeSingleRangeFngrPrntR = Fingerprint,

        /// <summary>
        /// Range of the primary excitation source: fingerprint (same as Fingerprint)
        /// </summary>
        Primary = Fingerprint,

        /// <summary>
        /// Range of the visible excitation: fingerprint (same as Fingerprint)
        /// </summary>
        Vis = Fingerprint,

        /// <summary>
        /// High-Frequency spectral region (same as HighFrequency)
        /// </summary>
        HIGHFREQUENCY = HighFrequency,

        /// <summary>
        /// High-Frequency spectral region (same as HighFrequency)
        /// </summary>
        HighFreqR = HighFrequency,

        /// <summary>
        /// High-Frequency spectral region (same as HighFrequency)
        /// </summary>
        ForHighFrequency = HighFrequency,

        /// <summary>
        /// Single-range analysis in the high-frequency region (same as HighFrequency)
        /// </summary>
        TypeSingleRangeHighFreqR = HighFrequency,

        /// <summary>
        /// Range of the secondary excitation source: high frequency (same as HighFrequency)
        /// </summary>
        Secondary = HighFrequency,

        /// <summary>
        /// Range of the near-infrared excitation: high frequency (same as HighFrequency)
        /// </summary>
        NIR = HighFrequency
    }
}
