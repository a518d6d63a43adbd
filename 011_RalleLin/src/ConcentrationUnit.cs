/*
 * Concentration units for spectrum y values: a mass density in g/cm³, a number density in
 * molecules/cm³ and a molar concentration in mol/L, all described as "Concentration". The classes
 * only identify themselves through an integer code and a display string; none of them defines a
 * conversion. The two that report SI prefix support give a prefix order of 0, while the
 * molecules-per-volume unit keeps the inherited prefix behaviour.
 */
namespace RalleLin
{
    /// <summary>
    /// A ConcentrationUnit represents a concentration unit used in y-axis of a spectrum
    /// </summary>
    /// 
    /// <seealso cref="YAxisUnit" />
    public abstract class ConcentrationUnit : YAxisUnit
    {
        /// <inheritdoc />
        public override string Description()
        {
            return "Concentration";
        }
    }

    /// <inheritdoc />
    public class GramsPerCubicCentimeter : ConcentrationUnit
    {
        /// <inheritdoc />
        public override bool CanUseSIPrefix()
        {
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
            return Unit.gramsPercm3;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "g/cm³";
        }
    }

    /// <inheritdoc />
    public class MoleculesPerCubicCentimeter : ConcentrationUnit
    {
        /// <inheritdoc />
        public override int ToInt()
        {
            // This code must differ from every other unit's code, since the factory keys its table
            // by ToInt and adding a repeated key fails.
            return Unit.moleculesPercm3;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "molecules/cm³";
        }
    }

    /// <inheritdoc />
    public class MolPerLiter : ConcentrationUnit
    {
        /// <inheritdoc />
        public override bool CanUseSIPrefix()
        {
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
            return Unit.molPerLiter;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "mol/L";
        }
    }
}
