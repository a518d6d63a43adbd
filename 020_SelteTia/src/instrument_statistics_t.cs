/*
 * Declares a 40-byte native value marked UnsafeValueType; only the leading long is named, leaving
 * 32 bytes unnamed.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 40)]
[NativeCppClass]
[UnsafeValueType]
internal struct instrument_statistics_t
{
    private long WhiteLightStateEstimationIterationTime_k0;
}
