/*
 * Declares a 16-byte native value; only its first four bytes are named, as an int.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
internal struct _GUID
{
    private int Data1_k0;
}
