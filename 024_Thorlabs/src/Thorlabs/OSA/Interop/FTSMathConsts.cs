/*
 * Names three convolution modes, numbered 0, 1 and 2.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public static class FTSMathConsts
    {
        public const int CONVOLVE_SAME = 0;

        public const int CONVOLVE_FAST = 1;

        public const int CONVOLVE_FULL = 2;
    }
}
