using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Simple string and integer type information for the milliWatt per x unit
    /// </summary>
    public class MilliWattPerXUnit : MilliWatt
    {
        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. mWNorm</returns>
        public override int ToInt()
        {
           // Distinct code from mW, so equality with mW is false even though the text is the same.
           return Unit.mWNorm;
        }

        /// <summary>
        /// Flag unit as normalized.
        /// </summary>
        /// <returns>True always.</returns>
        public override bool IsNormalized()
        {
            // Makes PowerMode report PowerDensity and steers the library conversions toward the
            // normalized form.
            return true;
        }

        /// <summary>
        /// Gets the equivalent logarithmic unit. In this case, its
        /// an instance of PowerdBmPerXUnit.
        /// </summary>
        /// <returns>PowerdBmPerXUnit instance.</returns>
        public override Unit GetEquivalentLogUnit()
        {
            // Keeps the normalized pairing when switching to log scale.
            return new PowerdBmPerXUnit();
        }
        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "mW"</returns>
        public override string ToString()
        {
            // Same text as mW; only ToInt and IsNormalized tell the two apart, and
            // IsEqualWithoutPrefix treats them as equal.
            return "mW";
        }
        /// <summary>
        /// Obtain the string representation of the unit, stripped of its prefix,
        /// e.g. W => W
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "W"</returns>
        public override string ToStringWithoutPrefix()
        {
            return "W";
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
