namespace RalleLin
{
    /// <summary>
    /// Base class for all length units.
    /// </summary>
    public abstract class LengthUnit : XAxisUnit
    {
        /// <summary>
        /// Prevent external construction of this class.
        /// </summary>
        protected LengthUnit(){}
    }
}
