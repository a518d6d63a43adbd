/*
 * Holds the bounds and unit code of a fit region, two untyped pointers and a 512-byte inline
 * message buffer.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct FTSREFERENCEFIT
    {
        public double fitRegionLow;

        public double fitRegionHigh;

        public int fitRegionUnit;

        public unsafe void* fit;

        public unsafe void* result;

        public unsafe fixed sbyte userMessage[512];
    }
}
