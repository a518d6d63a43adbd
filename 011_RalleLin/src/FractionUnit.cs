namespace RalleLin
{
    /// <summary>
    /// Base class for all dimensionless units, i.e. ratios of two different measurements.
    /// </summary>
    public abstract class FractionUnit : YAxisUnit
    {
        /// <summary>
        /// Converts to another unit only if that unit is a FractionUnit
        /// </summary>
        /// <param name="otherUnit">The other unit</param>
        /// <returns>False unless 'otherUnit' is also a type of FractionUnit</returns>
        public override bool CanConvertTo(Unit otherUnit)
        {
            // Decided by type alone; any two fraction units are reported convertible.
            return otherUnit is FractionUnit;
        }
    } // abstract class FractionUnit
} // Namespace RalleLin
