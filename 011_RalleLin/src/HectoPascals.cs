using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Represents the Hectopascals unit.
    /// </summary>
    public class HectoPascals : PressureUnit
    {

        /// <summary>
        /// Tests if hPa can use an SI prefix,
        /// e.g. kilo, mega, giga, milli, etc.
        /// </summary>
        /// <returns>True always</returns>
        public override bool CanUseSIPrefix()
        {
            return true;
        }
        /// <summary>
        /// Obtain the order of magnitude of the prefix as a power of 10.
        /// </summary>
        /// <returns>2 for hPa</returns>
        public override int PrefixOrder()
        {
            // Expressed as a power of ten (10^2), matching the prefix-free "Pa".
            return 2;
        }
        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. hPa</returns>
        public override int ToInt()
        {
            return Unit.hPa;
        }
        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "hPa"</returns>
        public override string ToString()
        {
            return "hPa";
        }
        /// <summary>
        /// Obtain the string representation of the unit, stripped of its prefix,
        /// e.g. hPa => Pa
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "Pa"</returns>
        public override string ToStringWithoutPrefix()
        {
            return "Pa";
        }
    }
}
