using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Represents Pounds per square inch as a unit.
    /// </summary>
    public class PsiPressure : PressureUnit
    {
        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. psi</returns>
        public override int ToInt()
        {
            return Unit.psi;
        }
        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "psi"</returns>
        public override string ToString()
        {
            return "psi";
        }
    }
}
