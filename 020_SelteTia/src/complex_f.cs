/*
 * Declares an eight-byte native value; a float fills the first four bytes and the rest is unnamed.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 8)]
[NativeCppClass]
internal struct complex_f
{
    private float re;
}
