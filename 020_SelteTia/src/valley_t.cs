/*
 * Declares a 136-byte native value; the double at offset 0 is its one named field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 136)]
[NativeCppClass]
[UnsafeValueType]
internal struct valley_t
{
    private double depth_k0;
}
