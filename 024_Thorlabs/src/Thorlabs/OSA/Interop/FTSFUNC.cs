/*
 * Pairs a function type code with an untyped pointer, an array of parameter pointers and their
 * count.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct FTSFUNC
    {
        public uint type;

        public unsafe void* func;

        public unsafe FTSFunctionParameter** parameters;

        public uint numberOfParameters;
    }
}
