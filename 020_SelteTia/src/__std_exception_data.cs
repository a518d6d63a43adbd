/*
 * Declares a 16-byte native value: one long at its start, with the other eight bytes unnamed.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[NativeCppClass]
internal struct __std_exception_data
{
    private long _What_k0;
}
