/*
 * Declares a 16-byte native value marked UnsafeValueType; only its first int is named.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
internal struct tagRECT
{
    private int left_k0;
}
