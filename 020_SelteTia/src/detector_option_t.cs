/*
 * Declares a 300-byte native block marked UnsafeValueType; an int at offset 0 is its only named
 * field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 300)]
[NativeCppClass]
[UnsafeValueType]
internal struct detector_option_t
{
    private int threadPrivority_k0;
}
