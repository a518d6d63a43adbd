using SelteTia;


namespace RalleLin
{
    /// <summary>
    /// Represents atmosphere as a unit.
    /// </summary>
    public class AtmospherePressure : PressureUnit
    {
        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. atmosphere</returns>
        public override int ToInt()
        {
            return Unit.atmosphere;
        }
        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "atm"</returns>
        public override string ToString()
        {
            return "atm";
        }
    }
}
