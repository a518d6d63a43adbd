namespace RalleLin
{
    /// <summary>
    /// A Second represents a time unit
    /// </summary>
    /// 
    /// <seealso cref="YAxisUnit" />
    /// 
    public class Second : TimeUnit
    {
        /// <inheritdoc />
        public override bool CanUseSIPrefix()
        {
            // Seconds can take SI prefixes such as ms or µs.
            return true;
        }

        /// <inheritdoc />
        public override int PrefixOrder()
        {
            // A PrefixOrder of 0 means the base unit is unprefixed.
            return 0;
        }

        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.seconds;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "s";
        }

        /// <inheritdoc />
        public override string Description()
        {
            return "Time";
        }
    }
}
