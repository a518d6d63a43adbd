namespace RalleLin
{
    /// <summary>
    /// Base class for all time units, e.g. seconds, DateTimes, nanoseconds, etc.
    /// </summary>
    public abstract class TimeUnit : Unit
    {
        /// <summary>
        /// Converts to another unit only if that unit is a TimeUnit
        /// </summary>
        /// <param name="otherUnit">The other unit</param>
        /// <returns>False unless 'otherUnit' is also a type of TimeUnit</returns>
        public override bool CanConvertTo(Unit otherUnit)
        {
            // Decided by type alone, without attempting a conversion.
            return otherUnit is TimeUnit;
        }
    } // abstract class TimeUnit
} // Namespace RalleLin
