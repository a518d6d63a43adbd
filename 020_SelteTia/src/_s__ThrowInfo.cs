/*
 * Declares a 28-byte native value: one int named at its start, with the 24 bytes after it unnamed.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 28)]
[NativeCppClass]
internal struct _s__ThrowInfo
{
    private int attributes_k0;
}
