namespace RalleLin
{
    /// <summary>
    /// A ArbitraryUnit represents a arbitrary unit
    /// </summary>
    /// 
    /// <seealso cref="YAxisUnit" />
    public class ArbitraryUnit : YAxisUnit
    {
        /// <inheritdoc />
        public override int ToInt()
        {
            // A.U. marks values with no physical scale, so no conversion is defined for them here.
            return Unit.AU;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "A.U.";
        }

        /// <inheritdoc />
        public override string Description()
        {
            return "Arbitrary Unit";
        }
    }
}
