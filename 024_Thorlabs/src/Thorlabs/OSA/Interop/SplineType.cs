/*
 * Selects cubic (0) or quintic (1) Hermite spline interpolation.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public enum SplineType
    {
        SPLINE_CUBIC_HERMITE = 0,

        SPLINE_QUINTIC_HERMITE = 1
    }
}
