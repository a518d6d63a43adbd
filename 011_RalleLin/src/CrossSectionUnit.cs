namespace RalleLin
{
    /// <summary>
    /// Base class for all Cross Section units, e.g. cm²/molecule
    /// </summary>
    public abstract class CrossSectionUnit : YAxisUnit
    {
        /// <summary>
        /// Get the 'X' or 'Y' axis label in human-readable language.
        /// 
        /// For instance, the 'X' axis label might be 'Wavenumbers' and the
        /// 'Y' axis label might be 'Intensity'.
        /// </summary>
        /// <returns>Cross Section </returns>
        public override string Description()
        {
            // Every cross-section unit shares this label.
            return "Cross Section";
        }

        /// <summary>
        /// Converts to another unit only if that unit is a CrossSectionUnit
        /// </summary>
        /// <param name="otherUnit">The other unit</param>
        /// <returns>False unless 'otherUnit' is also a type of CrossSectionUnit</returns>
        public override bool CanConvertTo(Unit otherUnit)
        {
            // Decided by type; ConvertValueTo still uses the YAxisUnit default, which only accepts
            // identity or no-unit sources.
            return otherUnit is CrossSectionUnit;
        }
    }
    /// <summary>
    /// Simple string and integer type information for the cm²/molecule unit
    /// </summary>
    public class SquareCentimeterPerMolecule : CrossSectionUnit
    {
        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. cm2PerMolecule</returns>
        public override int ToInt()
        {
            // Shares the cm2PerMolecule code with any other class the factory maps to it, since
            // equality is by code.
            return Unit.cm2PerMolecule;
        }
        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "cm²/molecule"</returns>
        public override string ToString()
        {
            return "cm²/molecule";
        }
    }
}
