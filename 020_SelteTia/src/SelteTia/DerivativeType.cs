/*
 * Two derivative methods, 0 and 1; the five other names, alternate spellings included, alias them.
 */
namespace SelteTia
{
    public enum DerivativeType
    {
        FiniteDifference = 0,
        SavitskyGolay = 1,
        Finite = FiniteDifference,
        Differential = FiniteDifference,
        SavitzkyGolay = SavitskyGolay,
        SAVITZKY_GOLAY = SavitskyGolay,
        Smoof = SavitskyGolay,
    }
}
