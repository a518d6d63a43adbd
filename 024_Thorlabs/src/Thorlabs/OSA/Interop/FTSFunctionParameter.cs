/*
 * Describes one fit parameter with a 16-byte inline name, its value, error and limits, and two
 * byte-sized flags.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct FTSFunctionParameter
    {
        public unsafe fixed sbyte name[16];

        public double Value;

        public double Error;

        public double LowerLimit;

        public double UpperLimit;

        public byte fixedValue;

        public byte linear;
    }
}
