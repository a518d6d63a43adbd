/*
 * Declares a 16-byte native value marked UnsafeValueType; a single long fills its first half.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
internal struct _lldiv_t
{
    private long quot_k0;
}
