/*
 * Carries a single float threshold, which is four bytes wide, unlike the double fields used
 * elsewhere.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct color_analysis_parameters
    {
        public float threshold;
    }
}
