using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Simple string and integer type information for the dBm per x unit
    /// </summary>
    public class PowerdBmPerXUnit : PowerdBm
    {
        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. dBmNorm</returns>
        public override int ToInt()
        {
            // Distinct code from dBm even though ToString returns the same text.
            return Unit.dBmNorm;
        }

        /// <summary>
        /// Flag unit as normalized.
        /// </summary>
        /// <returns>True always.</returns>
        public override bool IsNormalized()
        {
            // Makes PowerMode report PowerDensity and selects the normalized library conversion.
            return true;
        }

        /// <summary>
        /// Gets the equivalent linear unit. In this case, its
        /// an instance of MilliWattPerXUnit.
        /// </summary>
        /// <returns>MilliWattPerXUnit instance.</returns>
        public override Unit GetEquivalentLinearUnit()
        {
            // Keeps the normalized pairing when switching to linear scale.
            return new MilliWattPerXUnit();
        }

        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "dBm"</returns>
        public override string ToString()
        {
            // Same text as dBm; ToInt is what distinguishes the two.
            return "dBm";
        }

        /// <summary>
        /// Obtain the 'X' or 'Y' axis label in human-readable language.
        /// 
        /// For instance, the 'X' axis label might be 'Wavenumbers' and the
        /// 'Y' axis label might be 'Intensity'.
        /// <returns>Power </returns>
        /// </summary>
        public override string Description()
        {
            return "Power";
        }
    }
}
