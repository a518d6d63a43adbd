/*
 * Marks a fit parameter as Free (0) or Fixed (1); UseForFit and NotUsedForFit are alias names for
 * them.
 */
namespace SelteTia
{
    public enum ParameterOptionForFit
    {
        Free = 0,
        Fixed = 1,
        UseForFit = Free,
        NotUsedForFit = Fixed
    }
}
