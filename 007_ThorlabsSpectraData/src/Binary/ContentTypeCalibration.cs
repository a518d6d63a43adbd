namespace Thorlabs.SpectraData.Binary
{
    /// <summary>
    /// Type of dataseries provided within SPC object
    /// </summary>
    public enum ContentTypeCalibration
    {
        /// <summary>
        /// Spectrum acquired within 'fingerprint' region for standard Thorlabs Raman spectrometer
        /// </summary>
        Fingerprint,

        /// <summary>
        /// Spectrum acquired within 'high-frequency' region for standard Thorlabs Raman spectrometer
        /// </summary>
        HighFrequency,

        /// <summary>
        /// Atomic wavelength of Neon lamp for standard Thorlabs calibration process
        /// </summary>
        Neon
    }
}
