namespace RalleLin
{
    /// <summary>
    /// Base class for all power units like dBm, dBmNorm, mW, mWNorm, etc.
    /// </summary>
    public abstract class PowerUnit : YAxisUnit
    {
        /// <summary>
        /// Converts to another unit only if that unit is a PowerUnit
        /// </summary>
        /// <param name="otherUnit">The other unit</param>
        /// <returns>False unless 'otherUnit' is also a type of PowerUnit</returns>
        public override bool CanConvertTo(Unit otherUnit)
        {
            return otherUnit is PowerUnit;
        }
    }
}
