/*
 * Declares an eight-byte native value filled exactly by its one private long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 8)]
[NativeCppClass]
internal struct _iobuf
{
    private long _Placeholder_k0;
}
