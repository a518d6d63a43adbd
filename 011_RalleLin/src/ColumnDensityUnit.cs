namespace RalleLin
{
    /// <summary>
    /// A ColumnUnit represents a column unit used in y-axis of a spectrum
    /// </summary>
    /// 
    /// <seealso cref="YAxisUnit" />
    public abstract class ColumnUnit : YAxisUnit
    {
        /// <inheritdoc />
        public override string Description()
        {
            // All column units share this description.
            return "Column";
        }
    }

    /// <inheritdoc />
    public class MoleculesPerSquareCentimeter : ColumnUnit
    {
        /// <inheritdoc />
        public override int ToInt()
        {
            // Molecule counts take no SI prefix.
            return Unit.moleculesPercm2;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "molecules/cm²";
        }
    }

    /// <inheritdoc />
    public class GramsPerSquareCentimeter : ColumnUnit
    {
        /// <inheritdoc />
        public override bool CanUseSIPrefix()
        {
            // Grams can take SI prefixes such as mg/cm².
            return true;
        }

        /// <inheritdoc />
        public override int PrefixOrder()
        {
            return 0;
        }

        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.gramsPercm2;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "g/cm²";
        }
    }
}
