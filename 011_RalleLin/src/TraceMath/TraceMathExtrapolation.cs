namespace RalleLin.TraceMath
{
    /// <summary>
    /// This determines how math is done with different datasets which do not have the same X-axis range. To consider
    /// datasets equal or try to compare them, no actual data is taken into account, only wavenumber limits and spacing.
    /// </summary>
    public enum TraceMathExtrapolation
    {
        /// <summary>
        /// Performing the calculation on two sets with mismatching X-axis range will throw an exception.
        /// </summary>
        None,
        /// <summary>
        /// Performing the calculation will move the X-axis range to the intersection of the datasets.
        /// </summary>
        CutToIntersection,
        /// <summary>
        /// Performing the calculation with a function defined with the Parametric method, will create a converted 
        /// data object with X-axis range similar to the other argument.
        /// </summary>
        GetRangeFromSpectrum
    }
}
