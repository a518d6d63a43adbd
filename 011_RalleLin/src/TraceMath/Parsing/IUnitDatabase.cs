namespace RalleLin.TraceMath.Parsing
{
    /// <summary>
    /// GetUnit returns an invalid unit for an unrecognised token instead of failing. Test with
    /// IsValidUnit first when the difference matters.
    /// </summary>
    internal interface IUnitDatabase
    {
        /// <summary>
        /// Return true if the token represents a unit, false otherwise.
        /// </summary>
        /// <param name="token">Input string which may or may not represent a unit.</param>
        /// <returns>True if the input was recognized as a unit, false otherwise.</returns>
        bool IsValidUnit(string token);

        /// <summary>
        /// Return the unit that the specified token represents.
        /// </summary>
        /// <param name="token">Input string which may or may not represent a unit.</param>
        /// <returns>Unit if the input sting was a unit, or invalid unit.</returns>
        Unit GetUnit(string token);

        /// <summary>
        /// Get the power level of the unit if it represents a unit.
        /// </summary>
        /// <param name="token">Input string which may or may not represent a unit.</param>
        /// <returns>Power of the unit, in base 10. e.g. 3 if the unit string was 'THz'.</returns>
        int GetPrefixOrder(string token);
    }
}
