/*
 * Declares an eight-byte native value; a single int fills its first half.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 8)]
[NativeCppClass]
internal struct _ldiv_t
{
    private int quot_k0;
}
