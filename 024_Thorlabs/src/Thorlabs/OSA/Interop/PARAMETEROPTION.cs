/*
 * Marks a fit parameter as free to vary (0) or fixed (1).
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public enum PARAMETEROPTION
    {
        FIT_FREE = 0,

        FIT_FIX = 1
    }
}
