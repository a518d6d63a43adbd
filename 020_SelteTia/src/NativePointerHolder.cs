/*
 * Holds an eight-byte native value in managed code as exactly one private long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 8)]
[NativeCppClass]
internal struct NativePointerHolder
{
    private long _M_pfirst_k0;
}
