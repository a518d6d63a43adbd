namespace Thorlabs.SpectraData.Binary
{
    /// <summary>
    /// Type of data results on Y axis
    /// </summary>
    public enum TypeReconstructionLevel
    {
        /// <summary>
        /// Raw intensities
        /// </summary>
        Raw = 128,

        /// <summary>
        /// Smoothed intensities
        /// </summary>
        Smooth = 129,

        /// <summary>
        /// Instrument response corrected intensities
        /// </summary>
        Pure = 131,

        /// <summary>
        /// Auto-level intensities
        /// </summary>
        Process = 201,

        /// <summary>
        /// With baseline
        /// </summary>
        Baseline = 207,

        /// <summary>
        /// Baseline cleaned intensities
        /// </summary>
        Clean = 203
    }
}
