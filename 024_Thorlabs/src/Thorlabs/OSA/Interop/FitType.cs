/*
 * Chooses between linear least-squares fitting (0) and Levenberg-Marquardt fitting (1).
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public enum FitType
    {
        FIT_LINEAR_LEAST_SQUARES = 0,

        FIT_LEVENBERG_MARQUARD = 1
    }
}
