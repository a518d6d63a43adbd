/*
 * Numbers the function kinds from 1 to 7, so no kind has the value zero; the last one is named
 * undefined.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public static class FTSFuncConsts
    {
        public const int FTS_FUNC_GAUSSIAN = 1;

        public const int FTS_FUNC_LORENTZIAN = 2;

        public const int FTS_FUNC_POLYNOMIAL = 3;

        public const int FTS_FUNC_VOIGT = 4;

        public const int FTS_FUNC_SPLINE = 5;

        public const int FTS_FUNC_COMPOSITE = 6;

        public const int FTS_FUNC_UNDEFINED = 7;
    }
}
