/*
 * Three color space choices with the implicit values 0, 1 and 2.
 */
using Thorlabs.OSA.Interop;

namespace Thorlabs.OSA.Interop;

public enum COLOR_SPACE
{
    COLOR_SPACE_1932_2DEG,
    COLOR_SPACE_1960,
    COLOR_SPACE_1976,
}
