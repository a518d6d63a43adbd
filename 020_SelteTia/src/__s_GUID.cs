/*
 * Declares a 16-byte native value marked UnsafeValueType, with only an int at offset 0 named.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct __s_GUID
{
    private int Data1_k0;
}
