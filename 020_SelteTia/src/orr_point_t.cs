/*
 * Declares a 16-byte native value; a double fills its first eight bytes.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct orr_point_t
{
    private double OPD_k0;
}
