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
        Wavelengths = 3
    }
}
