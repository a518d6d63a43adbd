namespace Thorlabs.SpectraData.Analysis
{
    /// <summary>
    /// Digits of a single-range <see cref="TypeMixtureAnalysis"/> code, read with
    /// ToolValidation.ParseCategoryFromEnumValue (position 1 is the most significant digit)
    /// </summary>
    public enum IdentificationMetrics
    {
        /// <summary>
        /// Position of the digit that holds the solver category
        /// </summary>
        TypeCategory = 2,

        /// <summary>
        /// Category 1: the fit uses the spectrum with the baseline removed (codes 11xx)
        /// </summary>
        TypeBaseline = 1,

        /// <summary>
        /// Category 2: the fit uses the spectrum with its baseline (codes 12xx, "_WithBaseline")
        /// </summary>
        TypeWeighting = 2
    }
}
