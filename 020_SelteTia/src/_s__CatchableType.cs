/*
 * Declares a 36-byte native value marked UnsafeValueType; only the first four bytes are named, as
 * an int.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 36)]
[UnsafeValueType]
[NativeCppClass]
internal struct _s__CatchableType
{
    private int properties_k0;
}
