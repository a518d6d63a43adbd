/*
 * Declares a 24-byte native value: one long at offset 0, then 16 unnamed bytes.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 24)]
[NativeCppClass]
internal struct _SECURITY_ATTRIBUTES
{
    private long nLength_k0;
}
