/*
 * Formats for Phi values: none, a phase array, or an imaginary array.
 */
namespace RalleLin
{
    public enum PhiValueFormat
    {
        None = 0,
        PhaseArray = 1,
        ImaginaryArray = 2
    }
}
