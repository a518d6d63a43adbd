namespace Thorlabs.SpectraData.Analysis
{
    /// <summary>
    /// Kind of spectrum stored into a <see cref="Reference"/> dataset. Values of zero or less take
    /// the fingerprint-range spectrum of the measurement, positive values the high-frequency one.
    /// </summary>
    public enum TypeReferenceSources
    {
        /// <summary>
        /// Spectral (neon) lamp reference
        /// </summary>
        Lamp = -1,

        /// <summary>
        /// Raman reference in the fingerprint range
        /// </summary>
        Daylight = 0,

        /// <summary>
        /// Raman reference in the high-frequency range
        /// </summary>
        Dark = 1
    }
}
