using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Represents Torr as a unit.
    /// </summary>
    public class TorrPressure : PressureUnit
    {
        /// <summary>
        /// Obtain the integer representation of the unit
        /// </summary>
        /// <returns>The built-in integer type associated with the unit, e.g. torr</returns>
        public override int ToInt()
        {
            return Unit.torr;
        }
        /// <summary>
        /// Obtain the string representation of the unit
        /// </summary>
        /// <returns>The string associated with the unit, e.g. "torr"</returns>
        public override string ToString()
        {
            return "torr";
        }
    }
}
