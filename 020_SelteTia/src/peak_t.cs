/*
 * Declares a 120-byte native value whose only managed field is a leading long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 120)]
[NativeCppClass]
[UnsafeValueType]
internal struct peak_t
{
    private long peakNum_k0;
}
